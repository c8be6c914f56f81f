/*
 * Holds every option of an MSI package build as writable properties, read from and written to XML
 * by reflection. Load matches each element or command-line argument to a property by
 * case-insensitive name and SetValue converts its text, while Save writes each property back as
 * text that SetValue can read again. Load must come before path resolution, because it records the
 * settings file's folder, which MakeAbsolute resolves against. DetectProperties then resolves the
 * executable, scanning by pattern when one is given, and overwrites detected properties from its
 * version information or from an installed product's Uninstall key in the registry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Win32;
using SolroNor.CommandLine;

namespace MsiWrapper
{
  /// <summary>
  /// What an MSI package is built from. Saved as XML, one element per property; relative paths
  /// are relative to the settings file's folder.
  /// </summary>
  public class Settings
  {
    public enum CompressionLevelMode { None, Min, Normal, Max }

    public enum PerUserMode { Auto, PerUser, PerMachine }

    public enum InstallPrivilegesEnum { Normal, Elevated }

    public enum RegistrationMode { Normal, Hidden, None }

    public enum MsiPlatformMode { x86, x64 }

    public class PerUserModeEntry
    {
      public string Name { get; set; }
      public PerUserMode Value { get; set; }
    }

    /// <summary>
    /// Display names for the installation context; GetSummary looks a value up here with First, so
    /// every PerUserMode value needs an entry.
    /// </summary>
    public static readonly List<PerUserModeEntry> PerUserModeList = new List<PerUserModeEntry>
    {
      new PerUserModeEntry { Name = "Auto", Value = PerUserMode.Auto },
      new PerUserModeEntry { Name = "Per-User", Value = PerUserMode.PerUser },
      new PerUserModeEntry { Name = "Per-Machine", Value = PerUserMode.PerMachine },
    };

    /// <summary>
    /// How the wrapped executable is elevated; saved and handed to the package by its Mode.
    /// </summary>
    public sealed class ElevateExecutableMode
    {
      public const string LevelOfCurrentProcess = "LevelOfCurrentProcess";
      public const string Elevated = "Elevated";
      public const string Normal = "Normal";

      /// <summary>
      /// These are the only instances, since the constructor is private; entry 0 is the default for
      /// ElevateExecutable, and Parse returns these same objects.
      /// </summary>
      public static readonly List<ElevateExecutableMode> ModeList = new List<ElevateExecutableMode>
      {
        new ElevateExecutableMode(LevelOfCurrentProcess, "Level of the installation"),
        new ElevateExecutableMode(Elevated, "Always elevated"),
        new ElevateExecutableMode(Normal, "Never elevated"),
      };

      ElevateExecutableMode(string mode, string name)
      {
        Mode = mode;
        Name = name;
      }

      public string Mode { get; }
      public string Name { get; }
      public ElevateExecutableMode Value => this;

      public static ElevateExecutableMode Parse(string mode)
      {
        // Matching ignores case, so 'elevated' gives the Elevated entry; an unknown mode throws,
        // and SetValue reports that with the setting's name.
        var found = ModeList.FirstOrDefault(m => string.Equals(m.Mode, mode, StringComparison.OrdinalIgnoreCase));
        if (found == null) throw new FormatException($"Unknown elevation mode '{mode}'.");
        return found;
      }

      /// <summary>
      /// Save writes this Mode text and Parse reads it back.
      /// </summary>
      public override string ToString() => Mode;
    }

    /// <summary>
    /// Marks inline icon data made by ExtractIcon; MakeAbsolute leaves such values alone instead of
    /// treating them as paths.
    /// </summary>
    internal const string IconDataPrefix = "base64:";
    /// <summary>
    /// FindInstalledProduct tries both paths under each registry hive and view.
    /// </summary>
    static readonly string[] UninstallKeys = { @"Software\Microsoft\Windows\CurrentVersion\Uninstall", @"Software\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall" };

    /// <summary>
    /// Null until Load, in which case MakeAbsolute resolves against the current folder.
    /// </summary>
    string _SettingsFolder;

    /// <summary>
    /// The work folder is where a build keeps its temporary files; the settings keep none there.
    /// </summary>
    public Settings(string workFolder)
    {
    }

    public string Executable { get; set; } = "";
    public string ExecutablePattern { get; set; } = "";
    /// <summary>Which file matching ExecutablePattern is taken: Newest (default), Name or Version.</summary>
    public string ExecutableScanMethod { get; set; } = "";
    /// <summary>A regular expression the matching file names must also fit.</summary>
    public string ExecutableScanPattern { get; set; } = "";
    public bool IncludeFiles { get; set; }
    public string MsiFileName { get; set; } = "";
    public string MsiFileNamePattern { get; set; } = "";
    public string MsiFileNameReplace { get; set; } = "";
    public MsiPlatformMode MsiPlatform { get; set; } = MsiPlatformMode.x86;
    public CompressionLevelMode CompressionLevel { get; set; } = CompressionLevelMode.Normal;
    public bool Impersonate { get; set; } = true;
    public PerUserMode PerUser { get; set; } = PerUserMode.Auto;
    public ElevateExecutableMode ElevateExecutable { get; set; } = ElevateExecutableMode.ModeList[0];
    public InstallPrivilegesEnum InstallPrivileges { get; set; } = InstallPrivilegesEnum.Elevated;
    /// <summary>
    /// Product ids separated by '|', looked up in order by FindInstalledProduct.
    /// </summary>
    public string ApplicationIdList { get; set; } = "";
    public string UpgradeCode { get; set; } = "";
    public RegistrationMode Registration { get; set; } = RegistrationMode.Normal;
    public RegistrationMode RegistrationWrapped { get; set; } = RegistrationMode.Normal;
    public string ProductId { get; set; } = "";
    public string ProductName { get; set; } = "";
    public PropertyDetection.DetectionType DetectProductName { get; set; }
    public string Manufacturer { get; set; } = "";
    public PropertyDetection.DetectionType DetectManufacturer { get; set; }
    public string ProductVersion { get; set; } = "";
    public PropertyDetection.DetectionType DetectProductVersion { get; set; }
    public string Comments { get; set; } = "";
    public PropertyDetection.DetectionType DetectComments { get; set; }
    public string IconFileName { get; set; } = "";
    public PropertyDetection.DetectionType DetectIcon { get; set; }
    public string HelpLink { get; set; } = "";
    public PropertyDetection.DetectionType DetectHelpLink { get; set; }
    public string UpdateLink { get; set; } = "";
    public PropertyDetection.DetectionType DetectUpdateLink { get; set; }
    public string AboutLink { get; set; } = "";
    public PropertyDetection.DetectionType DetectAboutLink { get; set; }
    public string Contact { get; set; } = "";
    public PropertyDetection.DetectionType DetectContact { get; set; }
    public string InstallArguments { get; set; } = "";
    public string UninstallArguments { get; set; } = "";
    public string UILevelNoneInstallArguments { get; set; } = "";
    public string UILevelBasicInstallArguments { get; set; } = "";
    public string UILevelReducedInstallArguments { get; set; } = "";
    public string UILevelFullInstallArguments { get; set; } = "";
    public string InstallSuccessCodes { get; set; } = "";
    public string UILevelNoneUninstallArguments { get; set; } = "";
    public string UILevelBasicUninstallArguments { get; set; } = "";
    public string UILevelReducedUninstallArguments { get; set; } = "";
    public string UILevelFullUninstallArguments { get; set; } = "";
    public string RunBeforeInstall { get; set; } = "";
    public string RunAfterInstall { get; set; } = "";
    public string FilePropertyAuthor { get; set; } = "";
    public string FilePropertyCompany { get; set; } = "";
    public string FilePropertyTitle { get; set; } = "";
    public string FilePropertySubject { get; set; } = "";
    public string FilePropertyApplicationName { get; set; } = "";
    public string FilePropertyComment { get; set; } = "";

    static IEnumerable<PropertyInfo> SettingProperties
    {
      // Reflected on each use; only public instance properties with a setter count, sorted by
      // metadata token so Save writes them in the same order every time.
      get { return typeof(Settings).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite).OrderBy(p => p.MetadataToken); }
    }

    static PropertyInfo FindProperty(string name)
    {
      // Null for an unknown name, which Load skips.
      return SettingProperties.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Converts text by the property's type. For example, CompressionLevel 'max' gives Max, while
    /// '7' parses as a number but is not a defined value, and 'Huge' makes Enum.Parse throw
    /// ArgumentException. Every such failure, and a bool other than true or false, is rethrown as
    /// one FormatException naming the setting and the value, with the original as inner exception.
    /// </summary>
    void SetValue(PropertyInfo property, string value)
    {
      try
      {
        if (property.PropertyType == typeof(string))
          property.SetValue(this, value);
        else if (property.PropertyType == typeof(bool))
          property.SetValue(this, bool.Parse(value));
        else if (property.PropertyType == typeof(ElevateExecutableMode))
          property.SetValue(this, ElevateExecutableMode.Parse(value));
        else if (Enum.IsDefined(property.PropertyType, Enum.Parse(property.PropertyType, value, true)))
          property.SetValue(this, Enum.Parse(property.PropertyType, value, true));
        else
          throw new FormatException();
      }
      catch (Exception ex) when (ex is FormatException || ex is ArgumentException)
      {
        throw new FormatException($"The setting '{property.Name}' has an invalid value '{value}'.", ex);
      }
    }

    /// <summary>
    /// Reads the settings file; with applyCommandLine, an argument that names a setting then
    /// overrides the file's value. Unknown elements and arguments are ignored.
    /// </summary>
    public void Load(string fileName, bool applyCommandLine, CommandLineDictionary commandLine)
    {
      // Taking the full path first gives a folder even for a bare file name such as settings.xml,
      // whose directory name would otherwise be empty.
      _SettingsFolder = Path.GetDirectoryName(Path.GetFullPath(fileName));
      // Only direct children of the root are read; a setting given twice keeps its last value, and
      // a bad value stops the load with SetValue's FormatException.
      foreach (var element in XDocument.Load(fileName).Root.Elements())
      {
        var property = FindProperty(element.Name.LocalName);
        if (property != null) SetValue(property, element.Value);
      }
      // Arguments are applied after the file, so their values win.
      if (applyCommandLine && commandLine != null)
      {
        foreach (var argument in commandLine)
        {
          var property = FindProperty(argument.Key);
          if (property != null) SetValue(property, argument.Value);
        }
      }
    }

    public void Save(string fileName)
    {
      // A null value is saved as an empty string; enums save their names and bools True or False,
      // which SetValue parses back.
      var root = new XElement("MsiWrapper", SettingProperties.Select(p => new XElement(p.Name, (p.GetValue(this) ?? "").ToString())));
      new XDocument(root).Save(fileName);
    }

    /// <summary>
    /// A relative path is taken from the settings file's folder (the current folder before a
    /// load); blank values and inline icon data stay as they are.
    /// </summary>
    public string MakeAbsolute(string path)
    {
      if (string.IsNullOrWhiteSpace(path) || path.StartsWith(IconDataPrefix, StringComparison.InvariantCultureIgnoreCase))
        return path;
      // Path.Combine keeps an already rooted path as it is, and GetFullPath resolves '..': with
      // settings in C:\cfg, '..\bin\app.exe' gives C:\bin\app.exe.
      return Path.GetFullPath(Path.Combine(_SettingsFolder ?? Directory.GetCurrentDirectory(), path));
    }

    /// <summary>
    /// Without a pattern this is the executable itself. With one, the executable's folder (or the
    /// settings folder) is searched for files matching the wildcard pattern and, when given, the
    /// scan pattern, and the newest, the last by name or the highest file version is taken. With
    /// no match the path of the pattern is returned, so the build reports it missing.
    /// </summary>
    public string MakeAbsolute(string executable, string pattern, string scanMethod, string scanPattern)
    {
      var path = MakeAbsolute(executable);
      if (string.IsNullOrWhiteSpace(pattern))
        return path;
      // A blank executable searches the settings folder, a folder path searches that folder, and a
      // file path searches its parent folder.
      var folder = string.IsNullOrWhiteSpace(path) ? MakeAbsolute(".") : Directory.Exists(path) ? path : Path.GetDirectoryName(path);
      // A missing folder gives no files rather than an exception.
      var files = Directory.Exists(folder) ? Directory.GetFiles(folder, pattern) : new string[0];
      // The regular expression is tried on the file name alone, ignoring case, and matches
      // anywhere in it unless anchored.
      if (!string.IsNullOrWhiteSpace(scanPattern))
        files = files.Where(f => Regex.IsMatch(Path.GetFileName(f), scanPattern, RegexOptions.IgnoreCase)).ToArray();
      // For example, C:\bin with pattern app*.exe and no match returns C:\bin\app*.exe.
      if (files.Length == 0)
        return Path.Combine(folder, pattern);
      // A blank or unknown method falls to the default, the newest file by last write time.
      switch ((scanMethod ?? "").ToLowerInvariant())
      {
        case "name":
          // Sorting ascending and taking the last gives the greatest name; this is text order, so
          // app9.exe wins over app10.exe.
          return files.OrderBy(f => f, StringComparer.OrdinalIgnoreCase).Last();
        case "version":
          return files.OrderBy(f => FileVersion(f)).Last();
        default:
          return files.OrderBy(File.GetLastWriteTimeUtc).Last();
      }
    }

    static Version FileVersion(string fileName)
    {
      var info = FileVersionInfo.GetVersionInfo(fileName);
      return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
    }

    public static string GetMsiFileName(string executable)
    {
      // For example, C:\bin\app.exe gives C:\bin\app.msi.
      return string.IsNullOrWhiteSpace(executable) ? "" : Path.ChangeExtension(executable, ".msi");
    }

    /// <summary>
    /// Fills each property whose detection is not Manual from the executable's version
    /// information or from the first product of ApplicationIdList found in the registry's
    /// Uninstall keys. A source that is not there leaves the value as it is.
    /// </summary>
    public void DetectProperties()
    {
      var executable = MakeAbsolute(Executable, ExecutablePattern, ExecutableScanMethod, ExecutableScanPattern);
      // Without an existing file there is no version information, so executable detection returns
      // null and keeps the current values.
      var info = !string.IsNullOrWhiteSpace(executable) && File.Exists(executable) ? FileVersionInfo.GetVersionInfo(executable) : null;
      // Opened once for all properties and closed in the finally block below.
      var product = FindInstalledProduct();
      try
      {
        ProductName = Detect(DetectProductName, ProductName, product, "DisplayName", () => info?.ProductName);
        Manufacturer = Detect(DetectManufacturer, Manufacturer, product, "Publisher", () => info?.CompanyName);
        ProductVersion = Detect(DetectProductVersion, ProductVersion, product, "DisplayVersion", () => info == null ? null : $"{info.ProductMajorPart}.{info.ProductMinorPart}.{info.ProductBuildPart}.{info.ProductPrivatePart}");
        Comments = Detect(DetectComments, Comments, product, "Comments", () => info?.Comments);
        IconFileName = Detect(DetectIcon, IconFileName, product, "DisplayIcon", () => info == null ? null : ExtractIcon(executable));
        // These four have no executable source, so only registry detection can change them.
        HelpLink = Detect(DetectHelpLink, HelpLink, product, "HelpLink", null);
        UpdateLink = Detect(DetectUpdateLink, UpdateLink, product, "URLUpdateInfo", null);
        AboutLink = Detect(DetectAboutLink, AboutLink, product, "URLInfoAbout", null);
        Contact = Detect(DetectContact, Contact, product, "Contact", null);
      }
      finally
      {
        product?.Close();
      }
    }

    /// <summary>
    /// Registry detection reads the named value only when a product was found, and a value that is
    /// not a string counts as missing; executable detection calls fromExecutable; any other
    /// detection type changes nothing. A blank result keeps the current value, and any other result
    /// is trimmed.
    /// </summary>
    static string Detect(PropertyDetection.DetectionType type, string current, RegistryKey product, string registryValue, Func<string> fromExecutable)
    {
      string detected = null;
      if (type == PropertyDetection.DetectionType.Registry && product != null)
      {
        detected = product.GetValue(registryValue) as string;
        // DisplayIcon may name an icon index after the file: "C:\app.exe",0
        if (registryValue == "DisplayIcon" && detected != null)
          detected = detected.Split(',')[0].Trim('"');
      }
      else if (type == PropertyDetection.DetectionType.Executable && fromExecutable != null)
        detected = fromExecutable();
      return string.IsNullOrWhiteSpace(detected) ? current : detected.Trim();
    }

    static string ExtractIcon(string executable)
    {
      // Any failure, such as a missing or unreadable file, returns null, so Detect keeps the
      // current icon.
      try
      {
        using (var icon = Icon.ExtractAssociatedIcon(executable))
        using (var stream = new MemoryStream())
        {
          icon.Save(stream);
          // The icon is stored inline as the prefix followed by Base64 of its saved bytes, not as
          // a file path.
          return IconDataPrefix + Convert.ToBase64String(stream.ToArray());
        }
      }
      catch (Exception)
      {
        return null;
      }
    }

    RegistryKey FindInstalledProduct()
    {
      // Splits on '|', drops empty entries and trims each id: '{A} | |{B}' gives {A} and {B}.
      var ids = (ApplicationIdList ?? "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(id => id.Trim());
      // For each id, the search order is the 64-bit view of the local machine hive, then its
      // 32-bit view, then the current user hive.
      var bases = new[] { RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64), RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32), Registry.CurrentUser };
      foreach (var id in ids)
        foreach (var hive in bases)
          foreach (var uninstall in UninstallKeys)
          {
            var key = hive.OpenSubKey(uninstall + @"\" + id);
            // The first id found anywhere wins; the key stays open and DetectProperties closes it.
            if (key != null) return key;
          }
      return null;
    }

    public string GetSummary()
    {
      var summary = new StringBuilder();
      summary.AppendLine($"Product name: {ProductName}");
      summary.AppendLine($"Manufacturer: {Manufacturer}");
      summary.AppendLine($"Product version: {ProductVersion}");
      // Shows Executable as entered, not the path a pattern scan would resolve.
      summary.AppendLine($"Executable: {Executable}");
      summary.AppendLine($"Include other files: {(IncludeFiles ? "Yes" : "No")}");
      summary.AppendLine($"MSI file: {MsiFileName}");
      summary.AppendLine($"Installation context: {PerUserModeList.First(m => m.Value == PerUser).Name}");
      summary.AppendLine($"Elevate the executable: {ElevateExecutable.Name}");
      summary.AppendLine($"Upgrade code: {UpgradeCode}");
      summary.AppendLine($"Registration: {Registration}");
      summary.AppendLine($"Install arguments: {InstallArguments}");
      summary.AppendLine($"Uninstall arguments: {UninstallArguments}");
      return summary.ToString();
    }
  }
}
