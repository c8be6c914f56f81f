/*
 * Produces an MSI package that wraps a setup executable. Build writes an embedded template
 * database into a working folder, hands it to PatchMsi, stamps shell document properties on the
 * result and copies it to the output name. PatchMsi opens the database in transacted mode and
 * rewrites rows of the Property, Upgrade, Icon, Binary, CustomAction and Registry tables through
 * SQL views, committing only at the end. Text values pass through SafeString before being embedded
 * in queries, and SetProperty deletes a row before inserting its replacement. The wrapped program
 * is packed into a cabinet by MakeCab and streamed into the Binary table, and temp files are
 * removed once the COM database has been released.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Deployment.Compression;
using Microsoft.Deployment.Compression.Cab;
using Microsoft.Win32;
using WindowsInstaller;
using Microsoft.WindowsAPICodePack.Shell;

namespace MsiWrapper
{
  public class MsiTool
  {
    /// <summary>
    /// Turns a value into an MSI SQL literal. Null or empty becomes the bare keyword NULL. Anything
    /// else is wrapped in single quotes, with each apostrophe replaced by a typographic one so the
    /// literal cannot end early: O'Brien becomes 'O’Brien'.
    /// </summary>
    static string SafeString(string input)
    {
      return string.IsNullOrEmpty(input) ? "NULL" : ("'" + input.Replace("'", "’") + "'");
    }

    /// <summary>
    /// Shorthand that keeps the property even when the value is blank.
    /// </summary>
    static void SetProperty(Database database, string propertyName, string propertyValue)
    {
      SetProperty(database, propertyName, propertyValue, false);
    }

    /// <summary>
    /// Runs a statement with no bound parameters. Any failure is rethrown with the query text,
    /// which PatchMsi then wraps again with its step hint.
    /// </summary>
    static void ExecuteMsiSql(Database database, string query)
    {
      try
      {
        database.OpenView(query).Execute(null);
      }
      catch (Exception ex)
      {
        throw new Exception($"Error running query on MSI file. Query: {query}", ex);
      }
    }

    /// <summary>
    /// Replaces a Property row by deleting any row with that name and then inserting a new one.
    /// With removeIfEmpty set, a null, empty or whitespace value skips the insert, so the property
    /// ends up absent. Without it the row is always inserted, and a null or empty value is stored
    /// as SQL NULL through SafeString. Errors are rethrown naming the property and value.
    /// </summary>
    static void SetProperty(Database database, string propertyName, string propertyValue, bool removeIfEmpty)
    {
      try
      {
        var query = $"DELETE FROM `Property` WHERE `Property`={SafeString(propertyName)}";
        database.OpenView(query).Execute(null);
        if (!string.IsNullOrWhiteSpace(propertyValue) || !removeIfEmpty)
        {
          query = $"INSERT INTO `Property` (`Property`, `Value`) VALUES ({SafeString(propertyName)}, {SafeString(propertyValue)})";
          database.OpenView(query).Execute(null);
        }
      }
      catch (Exception ex)
      {
        string valueName = propertyName ?? "<NULL>";
        string valueValue = propertyValue ?? "<NULL>";
        throw new Exception($"Error setting MSI property '{valueName}' to '{valueValue}'.", ex);
      }
    }

    /// <summary>
    /// Reports failure through the return value and message rather than by throwing. Without isPro
    /// it changes ProductName on the caller's Settings object itself. The resolved executable path
    /// also drives the default output name.
    /// </summary>
    public static bool Build(Settings settings, string workingFolder, out string message, bool isPro)
    {
      // Appended before patching so the note reaches both the ProductName property and the default
      // title and subject below.
      if (!isPro)
      {
        settings.ProductName = settings.ProductName + MsiUtility.UnregisteredNoteSeparator + MsiUtility.UnregisteredNote;
      }

      var tempMsiFileName = Path.Combine(workingFolder, "setup.msi");
      var patchFile = Path.Combine(workingFolder, "patch.xml");
      var patchmessageFile = Path.Combine(workingFolder, "patchmessage.xml");
      var tempIconFileName = settings.IconFileName == null ? "" : settings.MakeAbsolute(settings.IconFileName);
      var tempObjFileName = Path.Combine(workingFolder, "wrapper.wixobj");
      var setupExecutable = settings.MakeAbsolute(settings.Executable, settings.ExecutablePattern, settings.ExecutableScanMethod, settings.ExecutableScanPattern);
      var tempProxyFileName = Path.Combine(workingFolder, "proxy.exe");

      var msiFileName = settings.MsiFileName;
      // Output name: a regex replace over the full executable path when both pattern and
      // replacement are set, else the configured name, else one derived from the executable. For
      // example, pattern \.exe$ with replacement .msi turns C:\s\setup.exe into C:\s\setup.msi.
      if ((!string.IsNullOrEmpty(settings.MsiFileNamePattern)) && (!string.IsNullOrEmpty(settings.MsiFileNameReplace)))
        msiFileName = Regex.Replace(setupExecutable, settings.MsiFileNamePattern, settings.MsiFileNameReplace);
      else if (string.IsNullOrWhiteSpace(msiFileName))
        msiFileName = Settings.GetMsiFileName(setupExecutable);
      msiFileName = settings.MakeAbsolute(msiFileName);

      message = null;
      try
      {
        Console.WriteLine(@"Write template...");
        // The template is chosen by target platform, and the file in the working folder is
        // overwritten on each run.
        File.WriteAllBytes(tempMsiFileName, settings.MsiPlatform == Settings.MsiPlatformMode.x64 ? Files.Template64 : Files.Template);

        Console.WriteLine(@"Patch template...");
        // PatchMsi commits and releases its database before returning, and the shell property
        // handle below is opened only afterwards.
        PatchMsi(tempMsiFileName, tempIconFileName, isPro, setupExecutable, settings);

        Console.WriteLine(@"Modify file properties...");
        // Each value falls back to one derived from the product settings when its own field is
        // blank.
        using (var file = ShellFile.FromFilePath(tempMsiFileName))
        {
          file.Properties.System.Author.Value = new[] { !string.IsNullOrWhiteSpace(settings.FilePropertyAuthor) ? settings.FilePropertyAuthor : settings.Manufacturer };
          file.Properties.System.Company.Value = !string.IsNullOrWhiteSpace(settings.FilePropertyCompany) ? settings.FilePropertyCompany : settings.Manufacturer;
          file.Properties.System.Title.Value = !string.IsNullOrWhiteSpace(settings.FilePropertyTitle) ? settings.FilePropertyTitle : settings.ProductName + " " + settings.ProductVersion;
          file.Properties.System.Subject.Value = !string.IsNullOrWhiteSpace(settings.FilePropertySubject) ? settings.FilePropertySubject : settings.ProductName;
          file.Properties.System.ApplicationName.Value = !string.IsNullOrWhiteSpace(settings.FilePropertyApplicationName) ? settings.FilePropertyApplicationName : Helpers.AssemblyInformation.Attributes.GetProduct() + " (" + Helpers.AssemblyInformation.Attributes.GetVersion() + ")";
          // A new braced upper-case GUID on every build, so two builds never share this value even
          // with identical settings.
          file.Properties.System.Document.RevisionNumber.Value = Guid.NewGuid().ToString("B").ToUpper();
          file.Properties.System.Comment.Value = !string.IsNullOrWhiteSpace(settings.FilePropertyComment) ? settings.FilePropertyComment : settings.Comments;
          // Word count is 2 (compressed), or 10 when install privileges are limited (elevation not
          // required).
          file.Properties.System.Document.WordCount.Value = 2 + (settings.InstallPrivileges == Settings.InstallPrivilegesEnum.Normal ? 8 : 0);
        }

        Console.WriteLine(@"Copy to destination...");
        // Overwrites an existing output file; the copy in the working folder stays behind.
        File.Copy(tempMsiFileName, msiFileName, true);

        Console.WriteLine(msiFileName);
        Console.WriteLine(@"Done...");
        Console.WriteLine();
      }
      catch (PatchException ex)
      {
        message = $"Creation of the MSI definition threw the following exception:\r\n\r\n{ex.Message}";
        return false;
      }
      catch (Exception ex)
      {
        message = $"Error building MSI package.\r\n{ex.Message}";
        return false;
      }
      return true;
    }

    [Obfuscation(Exclude = true)]
    public static void PatchMsi(string tempMsiFileName, string iconFileName, bool isPro, string setupExecutable, Settings settings)
    {
      // Updated before each stage so the wrapping exception in the catch names the step that
      // failed.
      var debugHint = "Start of Internal PatchMsi";
      // Declared outside the try so that finally can release the database and delete whichever
      // temp files existed before a failure.
      string tempIconFile = null;
      string tempMsiFileToCabFileName = null;
      Database database = null;
      try
      {
        debugHint = "Clean install success codes";
        // Spaces are stripped, so "0, 1" is stored as "0,1". Null becomes empty and is later
        // replaced by "0".
        var installSuccessCodes = settings.InstallSuccessCodes == null ? "" : settings.InstallSuccessCodes.Replace(" ", "");

        // Created unconditionally and deleted in finally, even when no icon is set.
        tempIconFile = Path.GetTempFileName();

        debugHint = "Validate executable setup file";
        if (!File.Exists(setupExecutable))
          throw new PatchException($"The specified executable '{setupExecutable}' was not found.");

        debugHint = "Create the Windows Installer object";
        // Late-bound creation of the Windows Installer automation object through its ProgID.
        var installer = (Installer)Microsoft.VisualBasic.Interaction.CreateObject("WindowsInstaller.Installer");

        debugHint = "Open the MSI";
        // Transacted mode keeps every change pending until Commit at the end, so an exception
        // before that leaves the template unchanged on disk.
        database = installer.OpenDatabase(tempMsiFileName, MsiOpenDatabaseMode.msiOpenDatabaseModeTransact);

        debugHint = "Set properties";
        var productName = settings.ProductName;
        SetProperty(database, "ProductName", productName);
        SetProperty(database, "ProductVersion", settings.ProductVersion);
        // Manufacturer and the ARP values below are removed rather than stored when blank.
        SetProperty(database, "Manufacturer", settings.Manufacturer, true);
        SetProperty(database, "UpgradeCode", settings.UpgradeCode);

        debugHint = "Make a new product code if none was set";
        // A configured ProductId is used as given apart from adding any missing braces, so ABC
        // becomes {ABC}. A fresh GUID already carries braces. The product code therefore changes
        // per build unless it is set.
        var productCode = !string.IsNullOrWhiteSpace(settings.ProductId) ? settings.ProductId : Guid.NewGuid().ToString("B").ToUpper();
        productCode = (productCode.StartsWith("{") ? "" : "{") + productCode + (productCode.EndsWith("}") ? "" : "}");
        SetProperty(database, "ProductCode", productCode);
        SetProperty(database, "ARPHELPLINK", settings.HelpLink, true);
        SetProperty(database, "ARPURLINFOABOUT", settings.AboutLink, true);
        SetProperty(database, "ARPCOMMENTS", settings.Comments, true);
        SetProperty(database, "ARPCONTACT", settings.Contact, true);
        SetProperty(database, "ARPURLUPDATEINFO", settings.UpdateLink, true);
        SetProperty(database, "BZ.WRAPPED_APPID", settings.ApplicationIdList, true);
        SetProperty(database, "BZ.WRAPPED_REGISTRATION", settings.RegistrationWrapped.ToString(), true);
        SetProperty(database, "BZ.BASENAME", Path.GetFileName(setupExecutable), true);
        SetProperty(database, "BZ.ELEVATE_EXECUTABLE", settings.ElevateExecutable.ToString(), true);

        // Checksum of the final product code: each character's code plus its index, summed. For
        // {A} that is (123+0)+(65+1)+(125+2)=316. It is stored only when isPro; otherwise "0" is
        // stored.
        int versionValue = 0;
        for (int i = 0; i < productCode.Length; i++)
          versionValue += productCode[i] + i;
        SetProperty(database, "BZ.VER", isPro ? versionValue.ToString(CultureInfo.InvariantCulture) : "0");

        debugHint = "Write the version of the MSI Wrapper in a property for easier debugging";
        var wrapperVersion = Helpers.AssemblyInformation.Attributes.GetVersion();
        SetProperty(database, "BZ.WRAPPERVERSION", wrapperVersion, true);

        // EARLY for per-machine installs, or for per-user installs whose executable runs at the
        // level of the current process. Every other combination stays LATE.
        var installMode = "LATE";
        if (settings.PerUser == Settings.PerUserMode.PerMachine || settings.PerUser == Settings.PerUserMode.PerUser && settings.ElevateExecutable.Mode == Settings.ElevateExecutableMode.LevelOfCurrentProcess)
          installMode = "EARLY";
        SetProperty(database, "BZ.INSTALLMODE", installMode, true);

        // One of two placeholder tokens, chosen by whether the whole folder is packed along with
        // the executable (see MakeCab).
        SetProperty(database, "BZ.CURRENTDIR", settings.IncludeFiles ? "*FILESDIR*" : "*SOURCEDIR*", true);
        // Each non-blank argument string gets a trailing space, so /quiet is stored as "/quiet ".
        // A blank one adds nothing, and with removeIfEmpty its property is dropped.
        SetProperty(database, "BZ.FIXED_INSTALL_ARGUMENTS", settings.InstallArguments + (string.IsNullOrWhiteSpace(settings.InstallArguments) ? "" : " "), true);
        SetProperty(database, "BZ.UINONE_INSTALL_ARGUMENTS", settings.UILevelNoneInstallArguments + (string.IsNullOrWhiteSpace(settings.UILevelNoneInstallArguments) ? "" : " "), true);
        SetProperty(database, "BZ.UIBASIC_INSTALL_ARGUMENTS", settings.UILevelBasicInstallArguments + (string.IsNullOrWhiteSpace(settings.UILevelBasicInstallArguments) ? "" : " "), true);
        SetProperty(database, "BZ.UIREDUCED_INSTALL_ARGUMENTS", settings.UILevelReducedInstallArguments + (string.IsNullOrWhiteSpace(settings.UILevelReducedInstallArguments) ? "" : " "), true);
        SetProperty(database, "BZ.UIFULL_INSTALL_ARGUMENTS", settings.UILevelFullInstallArguments + (string.IsNullOrWhiteSpace(settings.UILevelFullInstallArguments) ? "" : " "), true);

        // Passed with removeIfEmpty false and defaulted to "0", so this property is always
        // present.
        SetProperty(database, "BZ.INSTALL_SUCCESS_CODES", string.IsNullOrWhiteSpace(installSuccessCodes) ? "0" : installSuccessCodes, false);

        SetProperty(database, "BZ.FIXED_UNINSTALL_ARGUMENTS", settings.UninstallArguments + (string.IsNullOrWhiteSpace(settings.UninstallArguments) ? "" : " "), true);
        SetProperty(database, "BZ.UINONE_UNINSTALL_ARGUMENTS", settings.UILevelNoneUninstallArguments + (string.IsNullOrWhiteSpace(settings.UILevelNoneUninstallArguments) ? "" : " "), true);
        SetProperty(database, "BZ.UIBASIC_UNINSTALL_ARGUMENTS", settings.UILevelBasicUninstallArguments + (string.IsNullOrWhiteSpace(settings.UILevelBasicUninstallArguments) ? "" : " "), true);
        SetProperty(database, "BZ.UIREDUCED_UNINSTALL_ARGUMENTS", settings.UILevelReducedUninstallArguments + (string.IsNullOrWhiteSpace(settings.UILevelReducedUninstallArguments) ? "" : " "), true);
        SetProperty(database, "BZ.UIFULL_UNINSTALL_ARGUMENTS", settings.UILevelFullUninstallArguments + (string.IsNullOrWhiteSpace(settings.UILevelFullUninstallArguments) ? "" : " "), true);

        // Each run-before or run-after command is split by SplitAction into file and parameters.
        // Each part is stored separately and dropped when empty.
        SetProperty(database, "BZ.RUN_BEFORE_INSTALL_FILE", GetActionFile(settings.RunBeforeInstall), true);
        SetProperty(database, "BZ.RUN_BEFORE_INSTALL_PARAMETERS", GetActionParameters(settings.RunBeforeInstall), true);
        SetProperty(database, "BZ.RUN_AFTER_INSTALL_FILE", GetActionFile(settings.RunAfterInstall), true);
        SetProperty(database, "BZ.RUN_AFTER_INSTALL_PARAMETERS", GetActionParameters(settings.RunAfterInstall), true);

        debugHint = "Update Upgrade table";
        // All Upgrade rows are cleared and replaced by two rows keyed on the upgrade code. One is
        // bounded above and one below by the current version, and each reports through its own
        // WIX_* action property.
        ExecuteMsiSql(database, "DELETE FROM `Upgrade`");
        ExecuteMsiSql(database, $"INSERT INTO `Upgrade` (`UpgradeCode`, `VersionMax`, `Attributes`, `ActionProperty`) VALUES ({SafeString(settings.UpgradeCode)}, {SafeString(settings.ProductVersion)}, 1, 'WIX_UPGRADE_DETECTED')");
        ExecuteMsiSql(database, $"INSERT INTO `Upgrade` (`UpgradeCode`, `VersionMin`, `Attributes`, `ActionProperty`) VALUES ({SafeString(settings.UpgradeCode)}, {SafeString(settings.ProductVersion)}, 2, 'WIX_DOWNGRADE_DETECTED')");

        #region Registration
        // Hidden keeps registration but sets ARPSYSTEMCOMPONENT. None removes the register and
        // publish actions from both execute sequences. Any other mode leaves the template as it
        // is.
        switch (settings.Registration)
        {
          case Settings.RegistrationMode.Hidden:
            SetProperty(database, "ARPSYSTEMCOMPONENT", "1");
            break;

          case Settings.RegistrationMode.None:
            ExecuteMsiSql(database, "DELETE FROM `InstallExecuteSequence` WHERE `Action`='RegisterProduct'");
            ExecuteMsiSql(database, "DELETE FROM `InstallExecuteSequence` WHERE `Action`='RegisterUser'");
            ExecuteMsiSql(database, "DELETE FROM `InstallExecuteSequence` WHERE `Action`='PublishProduct'");
            ExecuteMsiSql(database, "DELETE FROM `InstallExecuteSequence` WHERE `Action`='PublishFeatures'");
            ExecuteMsiSql(database, "DELETE FROM `AdvtExecuteSequence` WHERE `Action`='PublishProduct'");
            ExecuteMsiSql(database, "DELETE FROM `AdvtExecuteSequence` WHERE `Action`='PublishFeatures'");
            break;
        }
        #endregion

        #region Icon
        debugHint = "Delete old";
        // The ProductIcon row is always removed first, so a build without an icon carries none
        // over from the template.
        ExecuteMsiSql(database, $"DELETE FROM `Icon` WHERE `Name`='ProductIcon'");

        debugHint = "Insert new";
        // The value is either Settings.IconDataPrefix followed by encoded icon data (the prefix is
        // cut) or a file path, and is staged in a temp file because the stream is read from a
        // path.
        if (!string.IsNullOrWhiteSpace(iconFileName))
        {
          if (iconFileName.StartsWith(Settings.IconDataPrefix, StringComparison.InvariantCultureIgnoreCase))
          {
            var icon = PropertyDetection.Base64ToIcon(iconFileName.Substring(Settings.IconDataPrefix.Length));
            using (var stream = new FileStream(tempIconFile, FileMode.Create))
              icon.Save(stream);
          }
          else
          {
            File.Copy(iconFileName, tempIconFile, true);
          }
          UpdateMsiIcon(tempIconFile, installer, database);
        }
        else
        {
          debugHint = "Delete ARPPRODUCTICON property";
          // ARPPRODUCTICON is removed as well, since no ProductIcon row is inserted in this
          // branch.
          SetProperty(database, "ARPPRODUCTICON", null, true);
        }
        #endregion

        debugHint = "Per user or per machine installation";
        // Per-user mode removes ALLUSERS; other modes keep the template's value.
        if (settings.PerUser == Settings.PerUserMode.PerUser)
          SetProperty(database, "ALLUSERS", null, true);

        debugHint = "Delete old binary";
        // Deleted first because Name is the key of the Binary table, and the insert below would
        // otherwise collide with the template's row.
        ExecuteMsiSql(database, $"DELETE FROM `Binary` WHERE `Name`='bz.WrappedSetupProgram'");

        #region proxy.exe
        debugHint = "Insert new binary";
        // The cabinet is a temp file whose path is kept so finally can delete it after its stream
        // has been written.
        tempMsiFileToCabFileName = MakeCab(setupExecutable, settings.IncludeFiles, settings.CompressionLevel);
        UpdateMsiWrappedSetup(new FileInfo(tempMsiFileToCabFileName), installer, database);
        #endregion

        debugHint = "Custom Action In-Script Execution Options";
        // Both finish custom actions get one of two fixed Type values, chosen only by Impersonate.
        if (settings.Impersonate)
        {
          debugHint = "Enable impersonation Type 1";
          ExecuteMsiSql(database, $"UPDATE `CustomAction` SET `Type`=1025 WHERE `Action`='bz.InstallFinish1'");
          ExecuteMsiSql(database, $"UPDATE `CustomAction` SET `Type`=1025 WHERE `Action`='bz.UninstallFinish2'");
        }
        else
        {
          debugHint = "Disable impersonation Type 1";
          ExecuteMsiSql(database, $"UPDATE `CustomAction` SET `Type`=3073 WHERE `Action`='bz.InstallFinish1'");
          ExecuteMsiSql(database, $"UPDATE `CustomAction` SET `Type`=3073 WHERE `Action`='bz.UninstallFinish2'");
        }

        debugHint = "Changing the root";
        // Root -1 lets Windows Installer pick HKCU or HKLM for every registry row from the
        // per-user or per-machine install state.
        ExecuteMsiSql(database, $"UPDATE `Registry` SET `Root`=-1");

        debugHint = "Commit the changes";
        // Only here do the preceding changes reach the file.
        database.Commit();
      }
      catch (Exception ex)
      {
        // Every failure, a PatchException included, is rethrown as a plain Exception carrying the
        // step hint and the inner message.
        throw new Exception($"Error in internal PatchMsi. Debug hint is {debugHint}. {ex.Message}", ex);
      }
      finally
      {
        // The COM database is released and a collection is forced with finalizers run. This lets
        // the handle on the MSI go before temp files are deleted and the caller reopens the file.
        if (database != null && System.Runtime.InteropServices.Marshal.IsComObject(database))
          System.Runtime.InteropServices.Marshal.FinalReleaseComObject(database);
        GC.Collect();
        GC.WaitForPendingFinalizers();

        debugHint = "Delete temp file after commit";
        // Deletion errors are swallowed so cleanup never replaces the original exception or
        // result.
        if (!string.IsNullOrEmpty(tempIconFile))
        {
          if (File.Exists(tempIconFile)) 
            try { File.Delete(tempIconFile); } catch { }
        }

        debugHint = "Delete temp file after commit";
        if (!string.IsNullOrEmpty(tempMsiFileToCabFileName))
        {
          if (File.Exists(tempMsiFileToCabFileName))
            try { File.Delete(tempMsiFileToCabFileName); } catch { }
        }

        debugHint = "End of story";
      }
    }

    /// <summary>
    /// Splits a trimmed command line into file and parameters. A leading quote ends at the next
    /// quote: "C:\a b\x.exe" /q gives C:\a b\x.exe and /q, and without a closing quote the rest
    /// after the opening quote is the file. Otherwise the first space splits, so run.exe -v gives
    /// run.exe and -v. Null or blank input yields two empty strings.
    /// </summary>
    static void SplitAction(string action, out string file, out string parameters)
    {
      action = action?.Trim();

      file = "";
      parameters = "";

      if (string.IsNullOrEmpty(action))
        return;

      if (action.StartsWith("\""))
      {
        int pos = action.IndexOf("\"", 1);
        if (pos > 0)
        {
          file = action.Substring(1, pos - 1);
          if (action.Length > pos)
            parameters = action.Substring(pos + 1).Trim();
        }
        else
          file = action.Remove(0, 1);
      }
      else
      {
        int pos = action.IndexOf(" ", 0);
        if (pos > 0)
        {
          file = action.Substring(0, pos);
          if (action.Length > pos)
            parameters = action.Substring(pos + 1).Trim();
        }
        else file = action;
      }
    }

    static string GetActionParameters(string action)
    {
      string file, parameters;
      SplitAction(action, out file, out parameters);
      return parameters;
    }

    static string GetActionFile(string action)
    {
      string file, parameters;
      SplitAction(action, out file, out parameters);
      return file;
    }

    /// <summary>
    /// Thrown when the setup executable does not exist.
    /// </summary>
    [Serializable]
    class PatchException : Exception
    {
      public PatchException(string message) : base(message) { }
    }

    /// <summary>
    /// Inserts the cabinet as the bz.WrappedSetupProgram row. The ? placeholder is bound to field 1
    /// of a one-field record whose stream is read from the file path. This relies on the earlier
    /// delete of that row.
    /// </summary>
    static void UpdateMsiWrappedSetup(FileInfo cabFile, Installer installer, Database database)
    {
      var view = database.OpenView("INSERT INTO `Binary` (`Name`, `Data`) VALUES ('bz.WrappedSetupProgram', ?)");
      var record = installer.CreateRecord(1);
      record.SetStream(1, cabFile.FullName);
      view.Execute(record);
    }

    /// <summary>
    /// Packs into a fresh temp file and returns its path; the caller owns that file and deletes it.
    /// Unmapped modes fall back to no compression.
    /// </summary>
    static string MakeCab(string setupExecutable, bool includeOtherFiles, Settings.CompressionLevelMode compressionLevel)
    {
      CompressionLevel compLevel;
      switch (compressionLevel)
      {
        case Settings.CompressionLevelMode.Min:
          compLevel = CompressionLevel.Min;
          break;
        case Settings.CompressionLevelMode.Normal:
          compLevel = CompressionLevel.Normal;
          break;
        case Settings.CompressionLevelMode.Max:
          compLevel = CompressionLevel.Max;
          break;
        case Settings.CompressionLevelMode.None:
        default:
          compLevel = CompressionLevel.None;
          break;
      }

      // Create output
      var sourceFolder = new DirectoryInfo(Path.GetDirectoryName(setupExecutable));
      var resultFile = Path.GetTempFileName();
      var cabInfo = new CabInfo(resultFile);

      // With other files included, the executable's whole folder is packed, subfolders included.
      // Otherwise only the executable is packed, stored under its own file name.
      if (includeOtherFiles)
      {
        cabInfo.Pack(sourceFolder.FullName, true, compLevel, null);
        return resultFile;
      }

      cabInfo.PackFiles(sourceFolder.FullName, new List<string> { Path.GetFileName(setupExecutable) }, new List<string> { Path.GetFileName(setupExecutable) }, compLevel, null);
      return resultFile;
    }

    /// <summary>
    /// Uses the same record-stream pattern as the wrapped setup, reading the staged icon file into
    /// the ProductIcon row that PatchMsi has just deleted.
    /// </summary>
    static void UpdateMsiIcon(string tempIconFile, Installer installer, Database database)
    {
      var view = database.OpenView("INSERT INTO `Icon` (`Name`, `Data`) VALUES ('ProductIcon', ?)");
      var record = installer.CreateRecord(1);
      record.SetStream(1, tempIconFile);
      view.Execute(record);
    }
  }
}
