/*
 * Static helpers shared by the builder and its callers: the note and separator Build appends to
 * unlicensed product names, the msiexec path, result message text and a license check.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace MsiWrapper
{
  public class MsiUtility
  {
    public static string UnregisteredNote
    {
      get
      {
        return @"UNREGISTERED - Wrapped using MSI Wrapper from www.msi-wrapper.example";
      }
    }

    public static string UnregisteredNoteSeparator
    {
      get
      {
        return " - ";
      }
    }

    /// <summary>
    /// Combines the system folder with msiexec.exe; whether the file exists is not checked.
    /// </summary>
    public static string GetMsiExecPath()
    {
      return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "msiexec.exe");
    }

    public static string GetWarnings(bool isPro, Settings settings)
    {
      var warnings = new StringBuilder();
      return warnings.ToString();
    }

    /// <summary>
    /// A non-empty status is placed after a blank line; null or empty leaves only the fixed
    /// sentence.
    /// </summary>
    public static string SuccessMessage(string status)
    {
      if (!string.IsNullOrEmpty(status))
        status = "\r\n\r\n" + status;
      return $"You've successfully built an MSI package.{status}";
    }

    public static string ErrorMessage(string status)
    {
      if (!string.IsNullOrEmpty(status))
        status = "\r\n\r\n" + status;
      return $"Something didn't work.{status}";
    }

    public static bool IsRegistered()
    {
      return false;
    }

    /// <summary>
    /// Accepts only the exact product code MW with feature set P, and unlike
    /// MsiWrapperLicenseKey.IsValid it does not check base validity.
    /// </summary>
    public static bool ValidateLicense(Mellator.License.LicenseKey licenseKey)
    {
      if (licenseKey.ProductCode != "MW") return false;
      if (licenseKey.Features != "P") return false;
      return true;
    }
  }
}
