/*
 * Builds MSI packages end to end from a temporary settings file and a copied dummy executable,
 * then inspects the result with the msiinfo and gcab command-line programs. Each test loads its
 * settings through Settings.Load and calls MsiTool.Build. It then reads back tables, summary
 * information or the wrapped cabinet as text and matches rows as tab-separated fields. The helpers
 * depend on one another: NewSettings lays out the folder that MakeAbsolute resolves against, and
 * Build's return value assumes the default MSI name.
 */
using System;
using System.Drawing;
using System.IO;
using MsiWrapper;
using Xunit;

public class MsiToolTests
{
  /// <summary>
  /// Only standard output is kept; the tool's exit code is dropped, so a failing tool shows up as
  /// missing text in the assertions.
  /// </summary>
  static string Tool(string program, string arguments) => ProgramTests.Start(program, arguments).Output;

  /// <summary>
  /// A blank 16x16 icon as an .ico file's bytes.
  /// </summary>
  internal static byte[] IconBytes()
  {
    using (var bitmap = new Bitmap(16, 16))
    using (var stream = new MemoryStream())
    {
      Icon.FromHandle(bitmap.GetHicon()).Save(stream);
      return stream.ToArray();
    }
  }

  static string Table(string msi, string table) => Tool("msiinfo", $"export \"{msi}\" {table}");

  static string Summary(string msi) => Tool("msiinfo", $"suminfo \"{msi}\"");

  static string WrappedCabinetListing(string msi)
  {
    var cab = Path.Combine(SettingsTests.NewFolder(), "wrapped.cab");
    // The extraction goes through sh -c so the shell's redirection writes the binary stream into a
    // cabinet file that gcab -l can then list.
    Tool("sh", $"-c \"msiinfo extract '{msi}' Binary.bz.WrappedSetupProgram > '{cab}'\"");
    return Tool("gcab", $"-l \"{cab}\"");
  }

  /// <summary>
  /// A settings file and a copy of DummyExe as setup.exe in a new folder; returns the settings.
  /// </summary>
  static Settings NewSettings(string settingsXml = "")
  {
    var folder = SettingsTests.NewFolder();
    File.Copy(Path.Combine(SettingsTests.Bin, "DummyExe.exe"), Path.Combine(folder, "setup.exe"));
    File.WriteAllText(Path.Combine(folder, "readme.txt"), "other file");
    var file = Path.Combine(folder, "settings.xml");
    // These five elements are the minimum a build needs here; settingsXml is appended inside the
    // root element so each test adds only the settings it varies.
    File.WriteAllText(file, "<MsiWrapper><Executable>setup.exe</Executable><ProductName>Product</ProductName><Manufacturer>Maker</Manufacturer>"
      + "<ProductVersion>1.2.3.4</ProductVersion><UpgradeCode>{11111111-2222-3333-4444-555555555555}</UpgradeCode>" + settingsXml + "</MsiWrapper>");
    var settings = new Settings(folder);
    // With false and no arguments, nothing from a command line overrides the file.
    settings.Load(file, false, null);
    return settings;
  }

  static string Build(Settings settings)
  {
    string message;
    Assert.True(MsiTool.Build(settings, SettingsTests.NewFolder(), out message, false), message);
    // With no MsiFileName the package is expected next to the settings, named after the
    // executable: setup.exe gives setup.msi.
    return settings.MakeAbsolute(string.IsNullOrEmpty(settings.MsiFileName) ? "setup.msi" : settings.MsiFileName);
  }

  [Fact]
  public void BuildsAnMsiFromASettingsFileAndAnExecutable()
  {
    var msi = Build(NewSettings());
    var properties = Table(msi, "Property");
    // An unlicensed build is expected to append the unregistered note to the product name, as in
    // "Product - " followed by the note.
    Assert.Contains("ProductName\tProduct - " + MsiUtility.UnregisteredNote, properties);
    Assert.Contains("ProductVersion\t1.2.3.4", properties);
    Assert.Contains("Manufacturer\tMaker", properties);
    Assert.Contains("UpgradeCode\t{11111111-2222-3333-4444-555555555555}", properties);
    Assert.Contains("BZ.BASENAME\tsetup.exe", properties);
    Assert.DoesNotContain("ARPPRODUCTICON", properties);
    var upgrade = Table(msi, "Upgrade");
    Assert.Contains("{11111111-2222-3333-4444-555555555555}\t\t1.2.3.4\t\t1\t\tWIX_UPGRADE_DETECTED", upgrade);
    Assert.Contains("{11111111-2222-3333-4444-555555555555}\t1.2.3.4\t\t\t2\t\tWIX_DOWNGRADE_DETECTED", upgrade);
    // The subtraction removes the export's three header lines and the empty piece after the final
    // newline: 3 + 2 rows + 1 = 6 pieces, which leaves exactly 2 rows.
    Assert.Equal(2, upgrade.Split('\n').Length - 4);
    Assert.Contains("setup.exe", WrappedCabinetListing(msi));
    // A registry root of -1 means HKCU for a per-user install and HKLM for a per-machine one.
    Assert.Contains("-1\tSoftware\\MSI Wrapper\\Template", Table(msi, "Registry"));
    var summary = Summary(msi);
    Assert.Contains("Author: Maker", summary);
    // The word count 2 marks a compressed package; the per-user test expects 10, which is 2 plus 8
    // for no elevated privileges needed.
    Assert.Contains("Source: 2 (2)", summary);
    // 24 is the length of the label, and 38 is a braced GUID. A second build and the template must
    // both carry a different revision, so every build gets a fresh package code.
    var revision = summary.Substring(summary.IndexOf("Revision number (UUID): ") + 24, 38);
    Assert.DoesNotContain(revision, Summary(Build(NewSettings())));
    var template = Path.Combine(SettingsTests.NewFolder(), "template.msi");
    File.WriteAllBytes(template, Files.Template);
    Assert.DoesNotContain(revision, Summary(template));
  }

  [Fact]
  public void PerUserLimitedHiddenAndImpersonated()
  {
    // Normal privileges with per-user install give no ALLUSERS and word count 10 below; Hidden
    // registration gives ARPSYSTEMCOMPONENT 1.
    var msi = Build(NewSettings("<PerUser>PerUser</PerUser><InstallPrivileges>Normal</InstallPrivileges><Registration>Hidden</Registration><Impersonate>true</Impersonate>"));
    var properties = Table(msi, "Property");
    Assert.DoesNotContain("ALLUSERS", properties);
    Assert.Contains("ARPSYSTEMCOMPONENT\t1", properties);
    Assert.Contains("BZ.INSTALLMODE\tEARLY", properties);
    Assert.Contains("RegisterProduct", Table(msi, "InstallExecuteSequence"));
    // Custom action type 1025 is 1024 (deferred) plus 1 (DLL in the Binary table); the
    // non-impersonated test expects 3073, which adds 2048 for no impersonation.
    Assert.Contains("bz.InstallFinish1\t1025", Table(msi, "CustomAction"));
    Assert.Contains("Source: 10 (a)", Summary(msi));
  }

  [Fact]
  public void PerMachineUnregisteredAndNotImpersonated()
  {
    var msi = Build(NewSettings("<PerUser>Auto</PerUser><Registration>None</Registration><Impersonate>false</Impersonate><ElevateExecutable>Elevated</ElevateExecutable>"));
    var properties = Table(msi, "Property");
    Assert.Contains("ALLUSERS\t1", properties);
    Assert.DoesNotContain("ARPSYSTEMCOMPONENT", properties);
    Assert.Contains("BZ.INSTALLMODE\tLATE", properties);
    // With Registration None the publish actions must leave both sequences, while InstallFinalize
    // stays, which proves the export was not simply empty.
    foreach (var table in new[] { "InstallExecuteSequence", "AdvtExecuteSequence" })
    {
      var sequence = Table(msi, table);
      Assert.DoesNotContain("PublishProduct", sequence);
      Assert.DoesNotContain("PublishFeatures", sequence);
      Assert.Contains("InstallFinalize", sequence);
    }
    Assert.DoesNotContain("RegisterProduct", Table(msi, "InstallExecuteSequence"));
    Assert.Contains("bz.UninstallFinish2\t3073", Table(msi, "CustomAction"));
  }

  [Fact]
  public void IncludedFilesAnIconFileAndAnMsiNameFromAPattern()
  {
    // The pattern is matched against the executable's name and replaced, so setup.exe becomes
    // wrapped-setup.msi; that is why this test calls MsiTool.Build directly rather than the
    // helper, which assumes setup.msi.
    var settings = NewSettings("<IncludeFiles>true</IncludeFiles><MsiFileNamePattern>setup\\.exe$</MsiFileNamePattern><MsiFileNameReplace>wrapped-setup.msi</MsiFileNameReplace>");
    File.WriteAllBytes(settings.MakeAbsolute("product.ico"), IconBytes());
    settings.IconFileName = "product.ico";
    string message;
    Assert.True(MsiTool.Build(settings, SettingsTests.NewFolder(), out message, false), message);
    var msi = settings.MakeAbsolute("wrapped-setup.msi");
    Assert.True(File.Exists(msi));
    var properties = Table(msi, "Property");
    // With IncludeFiles on, the other files in the folder such as readme.txt are packed into the
    // wrapped cabinet and the current directory is set to *FILESDIR*.
    Assert.Contains("BZ.CURRENTDIR\t*FILESDIR*", properties);
    Assert.Contains("ARPPRODUCTICON\tProductIcon", properties);
    Assert.Contains("ProductIcon", Table(msi, "Icon"));
    Assert.Contains("readme.txt", WrappedCabinetListing(msi));
  }

  [Fact]
  public void AnInlineBase64IconIsPackaged()
  {
    var settings = NewSettings();
    // A base64: prefix carries the icon inline, and MakeAbsolute leaves such a value untouched.
    settings.IconFileName = "base64:" + Convert.ToBase64String(IconBytes());
    Assert.Contains("ProductIcon", Table(Build(settings), "Icon"));
  }

  [Fact]
  public void AMissingExecutableGivesFalseAndAMessage()
  {
    var settings = NewSettings();
    settings.Executable = "missing.exe";
    string message;
    Assert.False(MsiTool.Build(settings, SettingsTests.NewFolder(), out message, false));
    Assert.Contains("missing.exe' was not found", message);
    // A failed build must leave no package behind, here checked under the name the missing
    // executable would give.
    Assert.False(File.Exists(settings.MakeAbsolute("missing.msi")));
  }

  [Fact]
  public void TheExampleBuildsTheMsiThatASettingsFileDescribes()
  {
    var settings = NewSettings();
    var file = settings.MakeAbsolute("example.xml");
    settings.Save(file);
    // The example program gets the saved settings file as its only argument and must write
    // setup.msi next to it.
    var result = ProgramTests.Run("BuildMsiExample.exe", $"\"{file}\"");
    Assert.Equal(0, result.ExitCode);
    Assert.Contains("You've successfully built an MSI package.", result.Output);
    Assert.Contains("ProductName\tProduct - ", Table(settings.MakeAbsolute("setup.msi"), "Property"));
  }
}
