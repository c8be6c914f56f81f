/*
 * Drives the settings wizard form and the dialogs it opens, from a test thread, to check what each
 * page shows and does. Open shows a form and pumps its first messages, and Get and Call reach its
 * private controls and handlers through reflection. Click brings a button's tab page forward
 * before clicking it. Answering runs a click or other action while a Windows Forms timer hands
 * each dialog that opens to an answer function. MessageBoxAnswer, FileDialogAnswer and Either
 * build those functions, and some tests nest a second Answering inside an answer to reply to a
 * dialog's own message box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MsiWrapper;
using Xunit;

/// <summary>
/// The wizard under an X display: its own form and dialogs driven through their controls; a
/// timer answers each dialog the wizard opens while an action runs.
/// </summary>
public class WizardTests
{
  /// <summary>
  /// Private instance members only: every field and method these helpers reach is non-public on the
  /// form's concrete type.
  /// </summary>
  const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

  /// <summary>
  /// Reads a private field from the runtime type of owner. It looks only at that type, so a field
  /// declared on a base class is not found, and a wrong name gives a null FieldInfo and a
  /// NullReferenceException.
  /// </summary>
  internal static T Get<T>(object owner, string field) => (T)owner.GetType().GetField(field, Private).GetValue(owner);

  /// <summary>
  /// Invokes a private method with the given arguments and returns its result, or null for a void
  /// method. Event handlers are called this way with the sender and event args they would normally
  /// get.
  /// </summary>
  internal static object Call(object owner, string method, params object[] arguments) => owner.GetType().GetMethod(method, Private).Invoke(owner, arguments);

  /// <summary>
  /// Runs action while a timer hands every other open form to answer, until answer says it is
  /// done with it; returns the texts of the message boxes answered.
  /// </summary>
  internal static List<string> Answering(Form main, Func<Form, bool> answer, Action action)
  {
    // Texts are gathered only from message boxes that an answer accepted, in the order the ticks
    // reached them.
    var messages = new List<string>();
    // A form that was accepted is skipped on later ticks, so each dialog is answered at most once
    // per call. A form whose answer returned false is offered again on the next tick.
    var answered = new HashSet<Form>();
    // A Windows Forms timer ticks on the UI thread, and only while messages are pumped. A modal
    // dialog opened by action runs its own message loop, so the ticks fire inside it and can close
    // it, which lets action return.
    using (var timer = new Timer { Interval = 200 })
    {
      timer.Tick += (sender, e) =>
      {
        // ToList snapshots the open forms before any answer runs, because closing a form changes
        // Application.OpenForms during the loop. The main form and hidden forms are never offered.
        foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f != main && f.Visible && !answered.Contains(f)).ToList())
        {
          // Read before the answer closes the box. A form without that field gives null, so it
          // adds nothing to the list.
          var text = form.GetType().GetField("msgbox_text", Private)?.GetValue(form) as string;
          if (answer(form))
          {
            answered.Add(form);
            if (text != null) messages.Add(text);
          }
        }
      };
      timer.Start();
      // If no answer ever closes the modal dialog that action opens, action does not return and
      // the test hangs. The timer is disposed only after action ends.
      action();
    }
    return messages;
  }

  /// <summary>
  /// Accepts only forms whose type name contains MessageBox. Setting DialogResult on a modal form
  /// closes it and becomes the result returned by ShowDialog.
  /// </summary>
  internal static Func<Form, bool> MessageBoxAnswer(DialogResult result) => form =>
  {
    if (!form.GetType().FullName.Contains("MessageBox")) return false;
    form.DialogResult = result;
    return true;
  };

  /// <summary>
  /// The file name is set on the dialog component, not on its form, so the caller reads it after
  /// ShowDialog returns OK.
  /// </summary>
  internal static Func<Form, bool> FileDialogAnswer(FileDialog dialog, string fileName) => form =>
  {
    if (!form.GetType().FullName.Contains("DialogForm")) return false;
    dialog.FileName = fileName;
    // Mono's file dialog takes a close that its own buttons did not make for Cancel.
    typeof(FileDialog).GetField("disable_form_closed_event", Private).SetValue(dialog, true);
    form.DialogResult = DialogResult.OK;
    return true;
  };

  /// <summary>
  /// Clicks a button as a user does: its page shown first.
  /// </summary>
  internal static void Click(Button button)
  {
    // Each enclosing tab page is selected, from the innermost outwards, so the button is visible,
    // as PerformClick needs it to be.
    for (var parent = button.Parent; parent != null; parent = parent.Parent)
      if (parent is TabPage page) ((TabControl)page.Parent).SelectedTab = page;
    button.PerformClick();
  }

  /// <summary>
  /// Tries the answers in order and stops at the first that accepts the form, so one Answering call
  /// can handle a file dialog and a message box in turn.
  /// </summary>
  static Func<Form, bool> Either(params Func<Form, bool>[] answers) => form => answers.Any(answer => answer(form));

  /// <summary>
  /// Each form gets a fresh work folder unless one is given. DoEvents lets the Load handler and its
  /// queued messages run before the test touches controls.
  /// </summary>
  static SettingsForm Open(Settings settings = null, string workFolder = null)
  {
    var form = new SettingsForm(workFolder ?? SettingsTests.NewFolder(), false, settings);
    form.Show();
    Application.DoEvents();
    return form;
  }

  [Fact]
  public void LoadSettingsFillsEveryPage()
  {
    var folder = SettingsTests.NewFolder();
    var file = Path.Combine(folder, "settings.xml");
    // Every value is distinct so that each page's control can be matched to its own setting.
    new Settings(null) { Executable = "/setups/setup.exe", ProductName = "Loaded", PerUser = Settings.PerUserMode.PerMachine, UpgradeCode = "{CODE}", HelpLink = "http://help.example", UninstallArguments = "/uninstall", UILevelNoneInstallArguments = "/quiet", RunAfterInstall = "after.exe" }.Save(file);
    using (var form = Open())
    {
      // PrepareButton opens the file dialog first, then confirms with a message box, and Either
      // answers both on separate ticks.
      var messages = Answering(form, Either(FileDialogAnswer(Get<OpenFileDialog>(form, "openFileDialog"), file), MessageBoxAnswer(DialogResult.OK)), () => Click(Get<Button>(form, "PrepareButton")));
      Assert.Equal(new[] { "The settings were loaded." }, messages);
      Assert.Equal("/setups/setup.exe", Get<TextBox>(form, "textBox_Executable").Text);
      Assert.Equal("Loaded", Get<TextBox>(form, "textBox_ProductName").Text);
      Assert.Equal(Settings.PerUserMode.PerMachine, Get<ComboBox>(form, "comboBox_perUser_Mode").SelectedValue);
      Assert.Equal("{CODE}", Get<TextBox>(form, "textBoxUpgradeCode").Text);
      Assert.Equal("http://help.example", Get<TextBox>(form, "textBox_HelpLink").Text);
      Assert.Equal("/uninstall", Get<TextBox>(form, "textBox_UninstallArguments").Text);
      Assert.Equal("after.exe", Get<TextBox>(form, "textBox_RunAfterInstall").Text);
      // No control holds the install arguments. This box is checked because the loaded
      // UILevelNoneInstallArguments is not empty.
      Assert.True(Get<CheckBox>(form, "checkBoxInstallOptionsSet").Checked);
      // Loading records the folder of the chosen file as the last settings folder.
      Assert.Equal(folder, MsiWrapper.Properties.Settings.Default.LastSettingsFolder);
    }
  }

  [Fact]
  public void StartsShowingTheRegistrationStateWithTheUpdateLabelHidden()
  {
    using (var form = Open())
    {
      Assert.EndsWith(" - Unregistered Version", form.Text);
      Assert.Equal("Register...", Get<Button>(form, "buttonRegister").Text);
      Assert.Equal("Welcome", Get<Label>(form, "Label1").Text);
      Assert.False(Get<Button>(form, "buttonBack").Enabled);
      Assert.NotNull(Get<PictureBox>(form, "picIconBasicInformation").Image);
      // Pumps messages for two seconds so that any background update check can finish. With no
      // update server running, the label must stay hidden.
      for (var end = DateTime.Now.AddSeconds(2); DateTime.Now < end;) Application.DoEvents();
      Assert.False(Get<LinkLabel>(form, "labelUpgradeWebsite").Visible);
    }
  }

  [Theory]
  [InlineData(1, "New version {0} is available!")]
  [InlineData(0, "This is the latest version.")]
  public void StartsShowingWhatTheUpdateServerSays(int majorAhead, string message)
  {
    var own = new Version(AssemblyInfo.GetFileVersionInfo().ProductVersion);
    var served = new Version(own.Major + majorAhead, own.Minor, own.Build, own.Revision);
    using (var server = System.Diagnostics.Process.Start(Path.Combine(SettingsTests.Bin, "..", "stubs", "update-server"), served.ToString()))
    {
      try
      {
        // Waits up to ten seconds for the stub to accept connections on port 443 before the form
        // starts its check. If it never does, the test goes on and fails on the label.
        for (var end = DateTime.Now.AddSeconds(10); !Listening(443) && DateTime.Now < end;) System.Threading.Thread.Sleep(100);
        using (var form = Open())
        {
          var label = Get<LinkLabel>(form, "labelUpgradeWebsite");
          // The label becomes visible only once the reply is handled on the UI thread, so messages
          // are pumped while waiting.
          for (var end = DateTime.Now.AddSeconds(10); DateTime.Now < end && !label.Visible;) Application.DoEvents();
          Assert.True(label.Visible);
          Assert.Equal(string.Format(message, served), label.Text);
        }
      }
      finally
      {
        // Kill is in finally so the stub never outlives a failed assertion and blocks the port for
        // the next case.
        server.Kill();
        server.WaitForExit();
      }
    }
  }

  static bool Listening(int port)
  {
    // A refused or unreachable connection raises SocketException, which counts as not listening.
    // Other exceptions propagate.
    using (var client = new System.Net.Sockets.TcpClient())
      try { client.Connect("127.0.0.1", port); return true; } catch (System.Net.Sockets.SocketException) { return false; }
  }

  [Fact]
  public void ChoosingAnExecutableDefaultsTheMsiNameAndDetectsProperties()
  {
    // Name and version are set to come from the executable, while the manufacturer keeps its
    // default detection.
    using (var form = Open(new Settings(null) { DetectProductName = PropertyDetection.DetectionType.Executable, DetectProductVersion = PropertyDetection.DetectionType.Executable }))
    {
      var executable = Path.Combine(SettingsTests.Bin, "DummyExe.exe");
      Answering(form, FileDialogAnswer(Get<OpenFileDialog>(form, "openFileDialog"), executable), () => Click(Get<Button>(form, "buttonSelectExecutable")));
      var box = Get<TextBox>(form, "textBox_Executable");
      Assert.Equal(executable, box.Text);
      // The validation handlers fire only when focus leaves the box, so they are called directly
      // with the box as sender.
      Call(form, "EnterExecutable_Validating", box, new System.ComponentModel.CancelEventArgs());
      Call(form, "EnterExecutable_Validated", box, EventArgs.Empty);
      // The MSI name defaults to the executable's path with its extension changed to .msi.
      Assert.Equal(Path.Combine(SettingsTests.Bin, "DummyExe.msi"), Get<TextBox>(form, "textBox_MsiFileName").Text);
      Assert.Equal("MSI Wrapper", Get<TextBox>(form, "textBox_ProductName").Text);
      Assert.Equal("10.0.0.0", Get<TextBox>(form, "textBox_ProductVersion").Text);
      // Boxes filled by detection are disabled. The manufacturer, not set to Executable, stays
      // editable.
      Assert.False(Get<TextBox>(form, "textBox_ProductName").Enabled);
      Assert.True(Get<TextBox>(form, "textBox_Manufacturer").Enabled);
    }
  }

  [Fact]
  public void PerMachineLocksTheElevatedPrivilegesBox()
  {
    using (var form = Open())
    {
      var mode = Get<ComboBox>(form, "comboBox_perUser_Mode");
      var privileges = Get<CheckBox>(form, "checkBoxInstallPrivileges");
      // Unchecked first, so the next step shows that per-machine checks it.
      privileges.Checked = false;
      mode.SelectedValue = Settings.PerUserMode.PerMachine;
      Assert.True(privileges.Checked);
      Assert.False(privileges.Enabled);
      mode.SelectedValue = Settings.PerUserMode.PerUser;
      // Leaving per-machine unlocks the box but leaves it checked.
      Assert.True(privileges.Enabled);
      Assert.True(privileges.Checked);
    }
  }

  [Fact]
  public void ANewUpgradeCodeIsAskedForOnlyWhenOneIsThere()
  {
    using (var form = Open())
    {
      var code = Get<TextBox>(form, "textBoxUpgradeCode");
      var button = Get<Button>(form, "buttonUpgradeCode");
      Action click = () => Click(button);
      // With the code box empty, a click fills it without asking, so no message box is answered.
      Assert.Empty(Answering(form, MessageBoxAnswer(DialogResult.Yes), click));
      var first = code.Text;
      Assert.True(Guid.TryParse(first, out _));
      // The new code is a GUID in upper case.
      Assert.Equal(first.ToUpper(), first);
      // Once a code is present, a click asks exactly once. Answering No keeps the old code.
      Assert.Single(Answering(form, MessageBoxAnswer(DialogResult.No), click));
      Assert.Equal(first, code.Text);
      Answering(form, MessageBoxAnswer(DialogResult.Yes), click);
      Assert.NotEqual(first, code.Text);
    }
  }

  [Fact]
  public void TheProductPickerAddsTheChosenProduct()
  {
    // A unique key name under the current user, so the picker's list holds exactly one matching
    // row and runs do not clash.
    var name = "picker" + Guid.NewGuid().ToString("N");
    using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(name))
      key.SetValue("", "Picked Product");
    try
    {
      using (var form = Open())
      {
        Func<Form, bool> pick = dialog =>
        {
          if (!(dialog is ProductPickerForm)) return false;
          var list = Get<ListView>(dialog, "listViewProducts");
          // Column 1 of the list holds the key name, and Single fails if no row or more than one
          // row shows it.
          list.Items.Cast<ListViewItem>().Single(item => item.SubItems[1].Text == name).Selected = true;
          Get<Button>(dialog, "buttonOk").PerformClick();
          return true;
        };
        Answering(form, pick, () => Click(Get<Button>(form, "buttonSelectProducts")));
        // The chosen product is listed by its key name, and listing it enables the uninstall
        // arguments.
        Assert.Equal(name, Get<TextBox>(form, "textBoxApplicationIdList").Text);
        Assert.True(Get<TextBox>(form, "textBox_UninstallArguments").Enabled);
      }
    }
    finally
    {
      // Removed in finally, so the key does not remain if an assertion fails.
      Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(name);
    }
  }

  [Fact]
  public void DetectionCombosEnableAndDisableTheirBoxes()
  {
    using (var form = Open())
    {
      // Index 1 of a detection combo disables its text box.
      Get<ComboBox>(form, "comboBox_Manufacturer_Detection").SelectedIndex = 1;
      Get<ComboBox>(form, "comboBox_HelpLink_Detection").SelectedIndex = 1;
      Assert.False(Get<TextBox>(form, "textBox_Manufacturer").Enabled);
      Assert.False(Get<TextBox>(form, "textBox_HelpLink").Enabled);
      // The help link combo holds only two choices, where the others hold more.
      Assert.Equal(2, Get<ComboBox>(form, "comboBox_HelpLink_Detection").Items.Count);
      Get<ComboBox>(form, "comboBox_Manufacturer_Detection").SelectedIndex = 0;
      Assert.True(Get<TextBox>(form, "textBox_Manufacturer").Enabled);
      // Index 2 of the icon combo disables the button that picks an icon file.
      Get<ComboBox>(form, "comboBox_Icon_Detection").SelectedIndex = 2;
      Assert.False(Get<Button>(form, "buttonSelectIcon").Enabled);
    }
  }

  [Fact]
  public void AnInlineIconIsPreviewedAndSavedAs()
  {
    using (var form = Open())
    {
      var icon = MsiToolTests.IconBytes();
      // The base64: prefix stores the icon inline in the name box rather than as a path.
      Get<TextBox>(form, "textBox_IconFileName").Text = "base64:" + Convert.ToBase64String(icon);
      Call(form, "textBox_IconFileName_Validated", form, EventArgs.Empty);
      Assert.NotNull(Get<PictureBox>(form, "iconPictureBox").Image);
      var save = Get<Button>(form, "buttonModifyIcon");
      Assert.True(save.Enabled);
      var file = Path.Combine(SettingsTests.NewFolder(), "saved.ico");
      Answering(form, FileDialogAnswer(Get<SaveFileDialog>(form, "saveFileDialog"), file), () => Click(save));
      // Saving writes the decoded bytes, so the file is exactly as long as the icon data.
      Assert.Equal(icon.Length, new FileInfo(file).Length);
      Get<TextBox>(form, "textBox_IconFileName").Text = "missing.ico";
      Call(form, "textBox_IconFileName_Validated", form, EventArgs.Empty);
      // A name with no file behind it clears the preview and disables saving.
      Assert.Null(Get<PictureBox>(form, "iconPictureBox").Image);
      Assert.False(save.Enabled);
    }
  }

  [Fact]
  public void TheOptionsDialogsKeepOnOkAndRestoreOnCancel()
  {
    using (var form = Open())
    {
      // Builds an answer that types text into the options dialog and then presses the named
      // button.
      Func<string, string, Func<Form, bool>> edit = (text, button) => dialog =>
      {
        if (!(dialog is InstallOptionsForm)) return false;
        Get<TextBox>(dialog, "txtBoxFirst").Text = text;
        Get<Button>(dialog, button).PerformClick();
        return true;
      };
      Answering(form, edit("/quiet", "cmdConfigOk"), () => Click(Get<Button>(form, "buttonInstallOptions")));
      Assert.True(Get<CheckBox>(form, "checkBoxInstallOptionsSet").Checked);
      Assert.False(Get<CheckBox>(form, "checkBoxUninstallOptionsSet").Checked);
      // Cancel leaves the install arguments as set by the earlier OK, and the uninstall ones stay
      // empty.
      Answering(form, edit("/other", "cmdConfigCancel"), () => Click(Get<Button>(form, "buttonInstallOptions")));
      Answering(form, edit("/remove", "cmdConfigCancel"), () => Click(Get<Button>(form, "buttonUninstallOptions")));
      Assert.False(Get<CheckBox>(form, "checkBoxUninstallOptionsSet").Checked);
      var settings = (Settings)Call(form, "GetSettingsFromForm");
      Assert.Equal("/quiet", settings.UILevelNoneInstallArguments);
      Assert.Equal("", settings.UILevelNoneUninstallArguments);
      // Help leaves the dialog open with its edits; OK, clicked on a later tick, then keeps them.
      var helped = false;
      Func<Form, bool> helpThenOk = dialog =>
      {
        if (!(dialog is InstallOptionsForm)) return false;
        if (helped) return edit("/help", "cmdConfigOk")(dialog);
        helped = true;
        Get<TextBox>(dialog, "txtBoxFirst").Text = "/help";
        // No browser opens a web page under Mono here: the help link throws.
        try { Get<Button>(dialog, "cmdConfigHelp").PerformClick(); } catch (System.ComponentModel.Win32Exception) { }
        // Returning false leaves the dialog unanswered, so the next tick offers it again and the
        // second branch presses OK.
        return false;
      };
      Answering(form, helpThenOk, () => Click(Get<Button>(form, "buttonUninstallOptions")));
      Assert.True(Get<CheckBox>(form, "checkBoxUninstallOptionsSet").Checked);
    }
  }

  [Fact]
  public void SaveSettingsWritesTheFileAndShowsTheCommandLine()
  {
    using (var form = Open())
    {
      Get<TextBox>(form, "textBox_ProductName").Text = "Saved Product";
      var file = Path.Combine(SettingsTests.NewFolder(), "saved.xml");
      var messages = Answering(form, Either(FileDialogAnswer(Get<SaveFileDialog>(form, "saveFileDialog"), file), MessageBoxAnswer(DialogResult.OK)), () => Click(Get<Button>(form, "buttonSaveSettings")));
      // The one message shows the command line that rebuilds from the saved file: the program's
      // path and the file, each in quotes.
      Assert.Contains($"\"{Path.Combine(SettingsTests.Bin, "MsiWrapper.exe")}\" \"{file}\"", Assert.Single(messages));
      var saved = new Settings(null);
      saved.Load(file, false, null);
      Assert.Equal("Saved Product", saved.ProductName);
    }
  }

  [Fact]
  public void TheSummaryPageNamesTheProduct()
  {
    using (var form = Open())
    {
      Get<TextBox>(form, "textBox_ProductName").Text = "Summary Product";
      var tabs = Get<TabControl>(form, "tabControl");
      tabs.SelectedTab = Get<TabPage>(form, "TabPageSummary");
      // UpdateUI takes a private nested enum, so its Next value is found by name through
      // reflection.
      Call(form, "UpdateUI", Enum.Parse(form.GetType().GetNestedType("NavigationDirection", BindingFlags.NonPublic), "Next"));
      Assert.Contains("Product name: Summary Product", Get<TextBox>(form, "textBox_Summary").Text);
      // On the summary page the next button becomes the build button.
      Assert.Equal("&Build", Get<Button>(form, "buttonNext").Text);
    }
  }

  [Fact]
  public void BuildHandsTheEngineEachPathAsOneArgument()
  {
    var work = Path.Combine(SettingsTests.NewFolder(), "work folder");
    var log = Path.Combine(SettingsTests.NewFolder(), "arguments.log");
    var engine = Path.Combine(SettingsTests.Bin, "MsiWrapper.exe");
    // The real engine is moved aside and put back in finally, so a failure cannot leave the script
    // in its place.
    File.Move(engine, engine + ".engine");
    try
    {
      // In the engine's place, a script that writes its arguments a line each and succeeds.
      File.WriteAllText(engine, $"#!/bin/sh\nprintf '%s\\n' \"$@\" > \"{log}\"\n");
      System.Diagnostics.Process.Start("chmod", $"+x \"{engine}\"").WaitForExit();
      using (var form = Open(null, work))
      {
        Get<TabControl>(form, "tabControl").SelectedTab = Get<TabPage>(form, "TabPageSummary");
        // Clicking Next on the summary page builds, and the message box asked after building is
        // answered No.
        Answering(form, MessageBoxAnswer(DialogResult.No), () => Click(Get<Button>(form, "buttonNext")));
        Assert.Equal("You've successfully built an MSI package.", Get<TextBox>(form, "richTextBox_Results").Text);
      }
      // The work folder has a space in its name, so a path split by the shell would show up as
      // extra lines in the log.
      var paths = new[] { Path.Combine(work, "MsiWrapper.xml"), "-outlog", Path.Combine(work, "msiwrap-engine-out.log"), work };
      // The expected paths use AltDirectorySeparatorChar, which on Unix is the same '/' as the
      // main separator.
      Assert.Equal(paths.Select(path => path.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)), File.ReadAllLines(log));
    }
    finally
    {
      File.Delete(engine);
      File.Move(engine + ".engine", engine);
    }
  }

  [Fact]
  public void TheCommandLineDialogShowsCopiesAndTestsItsCommands()
  {
    var folder = SettingsTests.NewFolder();
    var log = Path.Combine(folder, "msiexec.log");
    // A fake msiexec that writes its arguments, and echo joins them with single spaces, so quoting
    // is lost in the log.
    File.WriteAllText(Path.Combine(folder, "msiexec.exe"), $"#!/bin/sh\necho \"$@\" > \"{log}\"\n");
    System.Diagnostics.Process.Start("chmod", $"+x \"{Path.Combine(folder, "msiexec.exe")}\"").WaitForExit();
    var path = Environment.GetEnvironmentVariable("PATH");
    // The script's folder goes first on PATH so that it is found before any other msiexec.
    Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
    try
    {
      using (var form = Open())
      {
        Get<TextBox>(form, "textBox_MsiFileName").Text = "/setups/setup.msi";
        string install = null, uninstall = null;
        Func<Form, bool> dialog = shown =>
        {
          if (!(shown is MsiCommandDialog)) return false;
          Get<TextBox>(shown, "txtInstallCommand").Text = "/s";
          install = Get<TextBox>(shown, "txtInstallUI").Text;
          uninstall = Get<TextBox>(shown, "txtUninstallUI").Text;
          Get<Button>(shown, "btnCopyInstallUI").PerformClick();
          // The copy button puts the shown install command on the clipboard.
          Assert.Equal(install, Clipboard.GetText());
          // A nested Answering confirms the dialog's own message box before running the command.
          Answering(shown, MessageBoxAnswer(DialogResult.Yes), Get<Button>(shown, "btnRunInstallUI").PerformClick);
          shown.Close();
          return true;
        };
        Answering(form, dialog, () => Click(Get<Button>(form, "buttonShowCommands")));
        Assert.StartsWith("/i \"/setups/setup.msi\" WRAPPED_ARGUMENTS=\"/s\"", install);
        Assert.StartsWith("/x \"/setups/setup.msi\" /qn", uninstall);
        // The command runs as a separate process, so the test waits up to five seconds for the log
        // file to appear.
        for (var end = DateTime.Now.AddSeconds(5); !File.Exists(log) && DateTime.Now < end;) System.Threading.Thread.Sleep(100);
        // Arguments appear unquoted because echo wrote each one as a plain word.
        Assert.Equal("/i /setups/setup.msi WRAPPED_ARGUMENTS=/s", File.ReadAllText(log).Trim());
      }
    }
    finally
    {
      // PATH is restored even if the test fails, since it is shared by the whole test process.
      Environment.SetEnvironmentVariable("PATH", path);
    }
  }

  [Fact]
  public void TheRegisterDialogRefusesAWrongKey()
  {
    using (var form = Open())
    {
      var messages = new List<string>();
      Func<Form, bool> register = dialog =>
      {
        // The register dialog is found by its title, not by its type.
        if (dialog.Text != "Register") return false;
        dialog.Controls["keyBox"].Text = "000000-000000-000000-000000-000000-000001";
        // The dialog's accept button checks the key, and its error box is answered OK while the
        // text is collected.
        messages.AddRange(Answering(dialog, MessageBoxAnswer(DialogResult.OK), ((Button)dialog.AcceptButton).PerformClick));
        // Setting Cancel closes the register dialog after the refusal.
        dialog.DialogResult = DialogResult.Cancel;
        return true;
      };
      Answering(form, register, () => Click(Get<Button>(form, "buttonRegister")));
      Assert.Equal(new[] { "The license key is not valid." }, messages);
      // The title still marks the copy as unregistered.
      Assert.EndsWith(" - Unregistered Version", form.Text);
    }
  }

  [Fact]
  public void ExitAsksFirst()
  {
    using (var form = Open())
    {
      // Exit asks once, and No keeps the form open.
      Assert.Single(Answering(form, MessageBoxAnswer(DialogResult.No), () => Click(Get<Button>(form, "buttonExit"))));
      Assert.True(form.Visible);
      Answering(form, MessageBoxAnswer(DialogResult.Yes), () => Click(Get<Button>(form, "buttonExit")));
      // Answering Yes closes the form.
      Assert.False(form.Visible);
    }
  }
}
