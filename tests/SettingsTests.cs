/*
 * Checks the Settings class. Settings saved to XML must load back equal. Command-line arguments
 * override the file only when asked to. Product properties are detected from an executable's
 * version information or from an uninstall registry entry. MakeAbsolute resolves relative paths
 * and wildcard patterns against the settings folder, and GetMsiFileName derives the package name.
 * NewFolder gives every test its own temporary folder, which MsiToolTests also uses.
 */
using System;
using System.IO;
using Microsoft.Win32;
using MsiWrapper;
using SolroNor.CommandLine;
using Xunit;

public class SettingsTests
{
  internal static readonly string Bin = Path.GetDirectoryName(typeof(SettingsTests).Assembly.Location);

  internal static string NewFolder()
  {
    // The N format gives 32 hex digits without hyphens, so each call gets a folder no other test
    // shares.
    var folder = Path.Combine(Path.GetTempPath(), "msiwrapper-test-" + Guid.NewGuid().ToString("N"));
    Directory.CreateDirectory(folder);
    return folder;
  }

  [Fact]
  public void SavedSettingsLoadBack()
  {
    var file = Path.Combine(NewFolder(), "settings.xml");
    var saved = new Settings(Path.GetTempPath())
    {
      ProductName = "Product", IncludeFiles = true, PerUser = Settings.PerUserMode.PerMachine, DetectIcon = PropertyDetection.DetectionType.Executable,
      ElevateExecutable = Settings.ElevateExecutableMode.Parse(Settings.ElevateExecutableMode.Elevated), InstallPrivileges = Settings.InstallPrivilegesEnum.Normal,
    };
    saved.Save(file);
    var loaded = new Settings(Path.GetTempPath());
    loaded.Load(file, false, null);
    Assert.Equal("Product", loaded.ProductName);
    Assert.True(loaded.IncludeFiles);
    Assert.Equal(Settings.PerUserMode.PerMachine, loaded.PerUser);
    Assert.Equal(PropertyDetection.DetectionType.Executable, loaded.DetectIcon);
    // ElevateExecutableMode.Parse hands out shared instances, so loading must yield the very same
    // object, not just an equal one.
    Assert.Same(saved.ElevateExecutable, loaded.ElevateExecutable);
    Assert.Equal(Settings.InstallPrivilegesEnum.Normal, loaded.InstallPrivileges);
  }

  [Fact]
  public void ACommandLineArgumentThatNamesASettingOverridesTheFile()
  {
    var file = Path.Combine(NewFolder(), "settings.xml");
    new Settings(null) { ProductName = "File", Manufacturer = "Maker" }.Save(file);
    // The lowercase keys still match setting names because false folds case, and "unknown" names
    // no setting and is ignored.
    var arguments = Parser.Parse(new[] { "productname=Argument", "registration=hidden", "unknown=1" }, false);
    var overridden = new Settings(null);
    // True applies the arguments over the file; the load with false further down keeps the file's
    // ProductName.
    overridden.Load(file, true, arguments);
    Assert.Equal("Argument", overridden.ProductName);
    Assert.Equal(Settings.RegistrationMode.Hidden, overridden.Registration);
    Assert.Equal("Maker", overridden.Manufacturer);
    var kept = new Settings(null);
    kept.Load(file, false, arguments);
    Assert.Equal("File", kept.ProductName);
    // A value that cannot be read for an enum or boolean setting throws FormatException instead of
    // being skipped.
    Assert.Throws<FormatException>(() => new Settings(null).Load(file, true, Parser.Parse(new[] { "PerUser=Nobody" }, false)));
    Assert.Throws<FormatException>(() => new Settings(null).Load(file, true, Parser.Parse(new[] { "Impersonate=maybe" }, false)));
  }

  [Fact]
  public void DetectsPropertiesFromTheExecutablesVersionInformation()
  {
    var settings = new Settings(null)
    {
      Executable = Path.Combine(Bin, "DummyExe.exe"), Comments = "kept",
      DetectProductName = PropertyDetection.DetectionType.Executable, DetectManufacturer = PropertyDetection.DetectionType.Executable,
      DetectProductVersion = PropertyDetection.DetectionType.Executable, DetectIcon = PropertyDetection.DetectionType.Executable,
    };
    settings.DetectProperties();
    // An icon detected from the executable is stored inline after base64:, and it decodes to a
    // 32-pixel-wide icon.
    Assert.Equal(32, PropertyDetection.Base64ToIcon(settings.IconFileName.Substring("base64:".Length)).Width);
    Assert.Equal("MSI Wrapper", settings.ProductName);
    Assert.Equal("Mellator", settings.Manufacturer);
    Assert.Equal("10.0.0.0", settings.ProductVersion);
    // Comments has no detection, so the value set beforehand must survive DetectProperties.
    Assert.Equal("kept", settings.Comments);
  }

  [Fact]
  public void DetectsPropertiesFromAnInstalledProductsUninstallEntry()
  {
    // A fresh braced, upper-case product code keeps this entry apart from any other under the
    // Uninstall key.
    var id = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
    var path = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + id;
    using (var key = Registry.CurrentUser.CreateSubKey(path))
    {
      key.SetValue("DisplayName", "Installed Product");
      key.SetValue("DisplayVersion", "2.3.4");
      // From "/opt/app/app.exe",0 detection must strip the quotes and the icon index, which leaves
      // /opt/app/app.exe.
      key.SetValue("DisplayIcon", "\"/opt/app/app.exe\",0");
      key.SetValue("HelpLink", "http://help.example");
    }
    try
    {
      var settings = new Settings(null)
      {
        ApplicationIdList = "{00000000-0000-0000-0000-000000000000}|" + id, Manufacturer = "kept",
        DetectProductName = PropertyDetection.DetectionType.Registry, DetectProductVersion = PropertyDetection.DetectionType.Registry,
        DetectIcon = PropertyDetection.DetectionType.Registry, DetectHelpLink = PropertyDetection.DetectionType.Registry,
        DetectManufacturer = PropertyDetection.DetectionType.Registry,
      };
      settings.DetectProperties();
      Assert.Equal("Installed Product", settings.ProductName);
      Assert.Equal("2.3.4", settings.ProductVersion);
      Assert.Equal("/opt/app/app.exe", settings.IconFileName);
      Assert.Equal("http://help.example", settings.HelpLink);
      Assert.Equal("kept", settings.Manufacturer);
    }
    finally
    {
      // The key is removed in finally so a failed assertion does not leave the test entry behind.
      Registry.CurrentUser.DeleteSubKeyTree(path);
    }
  }

  [Fact]
  public void MakeAbsoluteTakesRelativePathsFromTheSettingsFolder()
  {
    var folder = NewFolder();
    var file = Path.Combine(folder, "settings.xml");
    new Settings(null).Save(file);
    var settings = new Settings(null);
    settings.Load(file, false, null);
    // Relative names resolve against the folder of the loaded file; absolute paths and base64:
    // values pass through; an empty pattern behaves like the one-argument form.
    Assert.Equal(Path.Combine(folder, "setup.exe"), settings.MakeAbsolute("setup.exe"));
    Assert.Equal("/abs/setup.exe", settings.MakeAbsolute("/abs/setup.exe"));
    Assert.Equal("base64:AAAB/x", settings.MakeAbsolute("base64:AAAB/x"));
    Assert.Equal(Path.Combine(folder, "setup.exe"), settings.MakeAbsolute("setup.exe", "", null, null));
  }

  [Fact]
  public void MakeAbsoluteWithAPatternFindsTheNewestTheLastByNameOrNone()
  {
    var folder = NewFolder();
    File.WriteAllText(Path.Combine(folder, "setup-2.exe"), "");
    File.WriteAllText(Path.Combine(folder, "setup-1.exe"), "");
    // setup-2 is made a day older, so the newest match is setup-1 while the last by name is
    // setup-2; "-2" as the fourth argument also selects setup-2.
    File.SetLastWriteTimeUtc(Path.Combine(folder, "setup-2.exe"), DateTime.UtcNow.AddDays(-1));
    var settings = new Settings(null);
    var executable = Path.Combine(folder, "setup.exe");
    Assert.Equal(Path.Combine(folder, "setup-1.exe"), settings.MakeAbsolute(executable, "setup-*.exe", "", null));
    Assert.Equal(Path.Combine(folder, "setup-2.exe"), settings.MakeAbsolute(executable, "setup-*.exe", "Name", null));
    Assert.Equal(Path.Combine(folder, "setup-2.exe"), settings.MakeAbsolute(executable, "setup-*.exe", "", "-2"));
    // When nothing matches, the pattern itself comes back joined to the executable's folder.
    Assert.Equal(Path.Combine(folder, "other-*.exe"), settings.MakeAbsolute(executable, "other-*.exe", "", null));
  }

  [Fact]
  public void TheMsiFileNameDefaultsToTheExecutablesNameAndTheSummaryNamesTheProduct()
  {
    // The extension is swapped for .msi, and a blank name gives an empty string.
    Assert.Equal("/setups/setup.msi", Settings.GetMsiFileName("/setups/setup.exe"));
    Assert.Equal("", Settings.GetMsiFileName(" "));
    var summary = new Settings(null) { ProductName = "Summarised Product", PerUser = Settings.PerUserMode.PerUser }.GetSummary();
    Assert.Contains("Product name: Summarised Product", summary);
    Assert.Contains("Installation context: Per-User", summary);
  }
}
