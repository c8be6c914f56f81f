/*
 * Opens product web pages: each LinkTarget is turned into a dispatch URL carrying the product
 * name, this assembly's version and an action, and the URL is passed to Process.Start.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Helpers;

namespace MsiWrapper
{
  public class Utility
  {
    public enum LinkTarget
    {
      InstallTips,
      UninstallTips,
      GoPro,
      Help,
      CurrentVersion,
      NewVersion,
      RegistrationInformation,
      Macros
    }

    public static void OpenWebSite(LinkTarget linkTarget)
    {
      OpenWebSite(linkTarget, new object[] { });
    }

    /// <summary>
    /// InstallTips, UninstallTips and Help read parameters[0]. The one-argument overload passes an
    /// empty array, so those targets fail with an index error there; the other targets ignore
    /// parameters.
    /// </summary>
    public static void OpenWebSite(LinkTarget linkTarget, object[] parameters)
    {
      var webSite = $"http://www.msi-wrapper.example/dispatch/?product=MsiWrapper&version={AssemblyInformation.Attributes.GetVersion()}";
      string target;
      switch (linkTarget)
      {
        case LinkTarget.InstallTips:
          target = $"{webSite}&action=InstallerHelp&isuninstall=0&installertype={parameters[0]}";
          break;
        case LinkTarget.UninstallTips:
          target = $"{webSite}&action=InstallerHelp&isuninstall=1&installertype={parameters[0]}";
          break;
        case LinkTarget.GoPro:
          target = $"{webSite}&action=GoPro";
          break;
        case LinkTarget.RegistrationInformation:
          target = $"{webSite}&action=RegistrationInformation";
          break;
        case LinkTarget.NewVersion:
          // Version targets also add the file version's product version, which is separate from
          // the assembly version already in the base URL.
          target = $"{webSite}&action=NewVersion&Version={AssemblyInfo.GetFileVersionInfo().ProductVersion}";
          break;
        case LinkTarget.CurrentVersion:
          target = $"{webSite}&action=CurrentVersion&Version={AssemblyInfo.GetFileVersionInfo().ProductVersion}";
          break;
        case LinkTarget.Help:
          // Only the help context is URI-escaped; the installer type values above go in as raw
          // ToString text.
          target = $"{webSite}&action=Help&context={Uri.EscapeUriString(parameters[0].ToString())}";
          break;
        case LinkTarget.Macros:
          target = $"{webSite}&action=Macros";
          break;
        default:
          // Values outside the enum, such as a cast integer, throw before anything is started.
          throw new Exception($"Unknown LinkTarget '{linkTarget}'.");
      }
      System.Diagnostics.Process.Start(target);
    }

    public static void ShowCommandLineMacros()
    {
      OpenWebSite(LinkTarget.Macros);
    }
  }
}
