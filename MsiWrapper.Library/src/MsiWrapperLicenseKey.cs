/*
 * Extends base key validation with this product's code and feature requirements, both matched
 * exactly.
 */
using Mellator.License;

namespace MsiWrapper
{
  public class MsiWrapperLicenseKey : LicenseKey
  {
    public override bool IsValid
    {
      get
      {
        if (!base.IsValid) return false;
        if (ProductCode != "MW") return false;
        if (Features != "P") return false;
        return true;
      }
    }
  }
}
