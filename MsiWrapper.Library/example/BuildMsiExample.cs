/*
 * Builds an MSI package from one settings file: it loads the file, fills in detected properties,
 * builds in a fresh temporary folder and prints the result. The exit code is 0 on success and 1 on
 * bad usage or a failed build.
 */
using System;
using System.IO;
using MsiWrapper;

/// <summary>
/// The library's example: builds the MSI package that a settings file describes.
/// Usage: mono BuildMsiExample.exe settings.xml
/// </summary>
static class BuildMsiExample
{
  static int Main(string[] args)
  {
    if (args.Length != 1)
    {
      Console.WriteLine("Usage: BuildMsiExample.exe settings.xml");
      return 1;
    }
    var workingFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    Directory.CreateDirectory(workingFolder);
    try
    {
      var settings = new Settings(workingFolder);
      settings.Load(args[0], false, null);
      settings.DetectProperties();
      string message;
      var built = MsiTool.Build(settings, workingFolder, out message, new MsiWrapperLicenseClient().IsRegistered());
      Console.WriteLine(built ? MsiUtility.SuccessMessage(message) : MsiUtility.ErrorMessage(message));
      return built ? 0 : 1;
    }
    finally
    {
      // Runs even when loading or building throws, and removes the folder with everything in it.
      Directory.Delete(workingFolder, true);
    }
  }
}
