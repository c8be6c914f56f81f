/*
 * Plugs this product into the license client base: it supplies its own key type for validation,
 * opens the purchase page through Utility and lists keys to reject.
 */
using System.Windows.Forms;
using Mellator.License;

namespace MsiWrapper
{
  public class MsiWrapperLicenseClient : LicenseClient
  {
    public override LicenseKey NewLicenseKey()
    {
      return new MsiWrapperLicenseKey();
    }

    public override void Buy(IWin32Window owner)
    {
      Utility.OpenWebSite(Utility.LinkTarget.GoPro);
    }

    public override string[] Blacklist
    {
      get { return new []{ "XXXXXX-XXXXXX-XXXXXX-XXXXXX-XXXXXX-XXXXXX" }; }
    }

  }
}
