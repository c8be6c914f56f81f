/*
 * Runs a WinForms wizard that collects the settings for wrapping an executable installer in an MSI
 * package and then builds the package with an external engine. Values move between a Settings
 * object and the controls in two directions: LoadSettings fills the controls, and
 * GetSettingsFromForm builds a fresh Settings from them. Changing the executable, the application
 * id list or a detection combo sends the form through that round trip with property detection in
 * between. Next and Back step through the tab pages, and each page's checks can hold the user on
 * it. Next on the Summary page saves the settings into the work folder, runs MsiWrapper.exe and
 * shows the outcome on the Results page. The two option dialogs, the help key and the remembered
 * dialog folders are state shared across these steps.
 */
using Helpers;
using MsiWrapper;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Windows.Forms;

/// <summary>
/// MsiWrapper GUI Main Implementation
/// </summary>
public sealed partial class SettingsForm : Form
{
    /// <summary>
    /// Chooses which remembered-folder value in the application settings the file dialogs read as
    /// their starting folder and update after a pick. Each of the four values maps to its own
    /// Last...Folder setting.
    /// </summary>
    private enum FolderKind
    {
        Settings,
        Executable,
        Msi,
        Icon
    }

    /// <summary>
    /// Picks the image, background color and click handler that DisplayUpgradeWebsite gives the
    /// version label.
    /// </summary>
    private enum UpdateStatus
    {
        NewVersionAvailable,
        UpToDate
    }

    /// <summary>
    /// Only Next runs a page's input checks, builds on Summary, closes on Results and refreshes the
    /// summary text, so Previous can always leave a page even when its input is invalid.
    /// </summary>
    private enum NavigationDirection
    {
        Next,
        Previous
    }

    /// <summary>
    /// When the icon text starts with this prefix, compared case-insensitively, the rest of the
    /// text is base64 icon data rather than a file path. UpdateIconPicturebox, IsIconModified and
    /// buttonModifyIcon_Click all test for it the same way.
    /// </summary>
    private const string IconDataPrefix = "base64:";

    /// <summary>
    /// Passed to every new Settings and used as the engine's working directory, where each build
    /// writes its settings file and log.
    /// </summary>
    private string _workFolder;
    /// <summary>
    /// The starting values given by the caller; when null, SettingsForm_Load uses defaults for the
    /// work folder instead. Later edits build new Settings objects and never write back to this
    /// field.
    /// </summary>
    private Settings _Settings;
    /// <summary>
    /// Help page key that UpdateUI sets for each page shown and buttonHelp_Click sends, so it
    /// always names the page shown last.
    /// </summary>
    private string _HelpUrl;
    /// <summary>
    /// Read for the title, the build and the save prompt. buttonRegister_Click uses a separate
    /// client of its own for the registration dialog.
    /// </summary>
    private MsiWrapperLicenseClient _LicenseClient;
    /// <summary>
    /// Both option dialogs live for the whole life of the form, so their text survives between
    /// openings. They are created in SettingsForm_Load, and GetSettingsFromForm and LoadSettings
    /// both read or write them, so those methods need Load to have run first.
    /// </summary>
    private InstallOptionsForm _arguments_install;
    private InstallOptionsForm _arguments_uninstall;

    /// <summary>
    /// Only stores its inputs and creates the license client. The controls get their values later,
    /// in SettingsForm_Load.
    /// </summary>
    public SettingsForm(string workFolder, bool isRegistered, Settings settings)
    {
        InitializeComponent();
        _workFolder = workFolder;
        _Settings = settings;
        _LicenseClient = new MsiWrapperLicenseClient();
    }

    /// <summary>
    /// Builds the caption from product name, version and license state, for example "Product -
    /// Version 1.2 - Registered Version", and gives the register button a matching label. It asks
    /// the license client each time, so calling it again after registering refreshes both.
    /// </summary>
    private void DisplayTitle()
    {
        string title;

        title = AssemblyInformation.Attributes.GetProduct() + " - Version " + AssemblyInformation.Attributes.GetVersion();
        title += " - " + (_LicenseClient.IsRegistered() ? "Registered" : "Unregistered") + " Version";

        this.Text = title;

        // The five option controls are set to the normal ControlText color whatever the license
        // state is.
        Color color = SystemColors.ControlText;

        if (_LicenseClient.IsRegistered())
        {
            buttonRegister.Text = "Get current license";
        }
        else
        {
            buttonRegister.Text = "Register...";
        }

        checkIncludeFiles.ForeColor = color;
        buttonInstallOptions.ForeColor = color;
        buttonUninstallOptions.ForeColor = color;
        label_RunBefore.ForeColor = color;
        label_RunAfter.ForeColor = color;
    }

    /// <summary>
    /// Order matters here: the combo data sources and both option dialogs must exist before
    /// LoadSettings runs, because it selects combo entries by index or value and writes into the
    /// dialogs. UpdateUI then sets the headings for the first page.
    /// </summary>
    private void SettingsForm_Load(object sender, EventArgs e)
    {
        // Removing the page takes it out of TabPages, so MoveNext and MovePrevious, which step by
        // index, pass straight over it.
        tabControl.Controls.Remove(TabPageUpgradeOptions);

        // The version label stays hidden until CheckVersion gets an answer; any failure in that
        // check leaves it hidden.
        _ShapeContainer1.Visible = false;
        labelUpgradeWebsite.Visible = false;
        DisplayTitle();

        // Enum.GetValues returns values sorted by number, so an entry's combo index equals its
        // value when the enum runs 0, 1, 2 and so on. LoadSettings depends on this when it sets
        // SelectedIndex from a cast enum.
        comboBoxCompressionLevel.DataSource = Enum.GetValues(typeof(Settings.CompressionLevelMode));
        comboBoxRegistration.DataSource = Enum.GetValues(typeof(Settings.RegistrationMode));

        comboBox_ProductName_Detection.PopulateItems(true);
        comboBox_Manufacturer_Detection.PopulateItems(true);
        comboBox_ProductVersion_Detection.PopulateItems(true);
        comboBox_Comments_Detection.PopulateItems(true);
        comboBox_Icon_Detection.PopulateItems(true);

        comboBox_HelpLink_Detection.PopulateItems(false);
        comboBox_UpdateLink_Detection.PopulateItems(false);
        comboBox_AboutLink_Detection.PopulateItems(false);
        comboBox_Contact_Detection.PopulateItems(false);

        // With DisplayMember and ValueMember bound, the list shows the Name text while
        // LoadSettings selects by SelectedValue and GetSettingsFromForm reads the enum back from
        // it.
        comboBox_perUser_Mode.DataSource = Settings.PerUserModeList;
        comboBox_perUser_Mode.DisplayMember = "Name";
        comboBox_perUser_Mode.ValueMember = "Value";

        comboBox_ElevateExecutable_Mode.DataSource = Settings.ElevateExecutableMode.ModeList;
        comboBox_ElevateExecutable_Mode.DisplayMember = "Name";
        comboBox_ElevateExecutable_Mode.ValueMember = "Value";

        _arguments_install = new InstallOptionsForm();
        _arguments_install.SetMode(InstallOptionsForm.InstallMode.Install);
        _arguments_uninstall = new InstallOptionsForm();
        _arguments_uninstall.SetMode(InstallOptionsForm.InstallMode.Uninstall);

        // In both cases properties are detected before the controls are filled, so detected values
        // show on first display.
        Settings s = _Settings;
        if (s == null)
        {
            s = new Settings(_workFolder);
        }

        s.DetectProperties();

        LoadSettings(s);

        UpdateUI(NavigationDirection.Next);

        // CheckVersion is async void and returns at its first await, so the form finishes loading
        // without waiting for the network.
        CheckVersion();
    }

    private async void CheckVersion()
    {
        try
        {
            HttpClient client;
            // Create an HttpClient instance 
            System.Net.ServicePointManager.Expect100Continue = true;
            // ServicePointManager settings apply to the whole process, so they also cover later
            // requests made through that stack.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            client = new HttpClient();

            try
            {
                // Send a request asynchronously continue when complete 
                string response = await client.GetStringAsync("https://updates.example/MsiWrapper/version-major.txt");

                Version assemblyVersion = new Version(AssemblyInfo.GetFileVersionInfo().ProductVersion);
                Version currentVersion = new Version(response);

                if (assemblyVersion < currentVersion)
                {
                    DisplayUpgradeWebsite("New version " + currentVersion.ToString() + " is available!", UpdateStatus.NewVersionAvailable);
                }
                else
                {
                    DisplayUpgradeWebsite("This is the latest version.", UpdateStatus.UpToDate);
                }

                Console.WriteLine(response);
            }
            catch (HttpRequestException e)
            {
                throw new Exception("Could not retrieve version information. " + e.Message);
            }
            finally
            {
                // The finally block disposes the client whether the request succeeded or failed.
                if (client != null) client.Dispose();
            }

        }
        catch
        {

        }
    }

    /// <summary>
    /// Builds a new Settings from the current control values on every call, without reading
    /// _Settings, so it includes unsaved edits. Most text is trimmed, but the install and uninstall
    /// arguments and the run-before and run-after commands are copied exactly as typed.
    /// </summary>
    private Settings GetSettingsFromForm()
    {
        Settings settings = new Settings(_workFolder);

        settings.Executable = textBox_Executable.Text.Trim();
        settings.IncludeFiles = checkIncludeFiles.Checked;
        settings.MsiFileName = textBox_MsiFileName.Text.Trim();
        settings.CompressionLevel = (Settings.CompressionLevelMode)comboBoxCompressionLevel.SelectedValue;
        // Index 0 means impersonate. LoadSettings writes the same mapping back, with true
        // selecting 0 and false selecting 1.
        settings.Impersonate = comboBox_Impersonate.SelectedIndex == 0;
        settings.PerUser = (Settings.PerUserMode)comboBox_perUser_Mode.SelectedValue;
        settings.ElevateExecutable = (Settings.ElevateExecutableMode)comboBox_ElevateExecutable_Mode.SelectedValue;
        settings.InstallPrivileges = checkBoxInstallPrivileges.Checked ? Settings.InstallPrivilegesEnum.Elevated : Settings.InstallPrivilegesEnum.Normal;
        settings.ApplicationIdList = textBoxApplicationIdList.Text.Trim();

        // The upgrade code is stored trimmed and upper-cased, so " {ab12...} " becomes
        // "{AB12...}".
        settings.UpgradeCode = textBoxUpgradeCode.Text.Trim().ToUpper();
        settings.Registration = (Settings.RegistrationMode)comboBoxRegistration.SelectedValue;

        settings.ProductName = textBox_ProductName.Text.Trim();
        settings.DetectProductName = comboBox_ProductName_Detection.GetDetectionType();
        settings.Manufacturer = textBox_Manufacturer.Text.Trim();
        settings.DetectManufacturer = comboBox_Manufacturer_Detection.GetDetectionType();
        settings.ProductVersion = textBox_ProductVersion.Text.Trim();
        settings.DetectProductVersion = comboBox_ProductVersion_Detection.GetDetectionType();
        settings.Comments = textBox_Comments.Text.Trim();
        settings.DetectComments = comboBox_Comments_Detection.GetDetectionType();
        settings.IconFileName = textBox_IconFileName.Text.Trim();
        settings.DetectIcon = comboBox_Icon_Detection.GetDetectionType();
        settings.HelpLink = textBox_HelpLink.Text.Trim();
        settings.DetectHelpLink = comboBox_HelpLink_Detection.GetDetectionType();
        settings.UpdateLink = textBox_UpdateLink.Text.Trim();
        settings.DetectUpdateLink = comboBox_UpdateLink_Detection.GetDetectionType();
        settings.AboutLink = textBox_AboutLink.Text.Trim();
        settings.DetectAboutLink = comboBox_AboutLink_Detection.GetDetectionType();
        settings.Contact = textBox_Contact.Text.Trim();
        settings.DetectContact = comboBox_Contact_Detection.GetDetectionType();

        settings.InstallArguments = textBox_InstallArguments.Text;
        settings.UninstallArguments = textBox_UninstallArguments.Text;

        // The first to fourth slots of each option dialog hold the None, Basic, Reduced and Full
        // UI-level arguments. The fifth slot of the install dialog holds the success codes.
        // LoadSettings fills the slots in the same order.
        settings.UILevelNoneInstallArguments = _arguments_install.GetFirstText();
        settings.UILevelBasicInstallArguments = _arguments_install.GetSecondText();
        settings.UILevelReducedInstallArguments = _arguments_install.GetThirdText();
        settings.UILevelFullInstallArguments = _arguments_install.GetFourthText();
        settings.InstallSuccessCodes = _arguments_install.GetFifthText();

        settings.UILevelNoneUninstallArguments = _arguments_uninstall.GetFirstText();
        settings.UILevelBasicUninstallArguments = _arguments_uninstall.GetSecondText();
        settings.UILevelReducedUninstallArguments = _arguments_uninstall.GetThirdText();
        settings.UILevelFullUninstallArguments = _arguments_uninstall.GetFourthText();

        settings.RunBeforeInstall = textBox_RunBeforeInstall.Text;
        settings.RunAfterInstall = textBox_RunAfterInstall.Text;

        return settings;
    }

    /// <summary>
    /// Copies every value of a Settings into the controls, the reverse of GetSettingsFromForm. It
    /// then refreshes enablement, the icon preview, the option checkboxes and the per-user lock,
    /// since all of these depend on the values just written.
    /// </summary>
    private void LoadSettings(Settings settings)
    {
        textBox_MsiFileName.Text = settings.MsiFileName;
        textBox_Executable.Text = settings.Executable;
        // Casts the enum to a combo index, which selects the right entry only while the enum
        // values run 0, 1, 2 and so on in the order of Enum.GetValues. The registration combo
        // below relies on the same rule.
        comboBoxCompressionLevel.SelectedIndex = (int)settings.CompressionLevel;
        checkIncludeFiles.Checked = settings.IncludeFiles;
        comboBox_Impersonate.SelectedIndex = settings.Impersonate ? 0 : 1;
        comboBox_perUser_Mode.SelectedValue = settings.PerUser;
        comboBox_ElevateExecutable_Mode.SelectedValue = settings.ElevateExecutable;
        checkBoxInstallPrivileges.Checked = settings.InstallPrivileges == Settings.InstallPrivilegesEnum.Elevated;
        textBoxApplicationIdList.Text = settings.ApplicationIdList;

        textBoxUpgradeCode.Text = settings.UpgradeCode;
        comboBoxRegistration.SelectedIndex = (int)settings.Registration;

        textBox_ProductName.Text = settings.ProductName;
        // Each value is written together with its detection type. Which text boxes are editable
        // follows from these types and is applied once, at the end.
        comboBox_ProductName_Detection.SetDetectionType(settings.DetectProductName);
        textBox_Manufacturer.Text = settings.Manufacturer;
        comboBox_Manufacturer_Detection.SetDetectionType(settings.DetectManufacturer);
        textBox_ProductVersion.Text = settings.ProductVersion;
        comboBox_ProductVersion_Detection.SetDetectionType(settings.DetectProductVersion);
        textBox_Comments.Text = settings.Comments;
        comboBox_Comments_Detection.SetDetectionType(settings.DetectComments);
        comboBox_Icon_Detection.SetDetectionType(settings.DetectIcon);
        textBox_IconFileName.Text = settings.IconFileName;
        textBox_HelpLink.Text = settings.HelpLink;
        comboBox_HelpLink_Detection.SetDetectionType(settings.DetectHelpLink);
        textBox_UpdateLink.Text = settings.UpdateLink;
        comboBox_UpdateLink_Detection.SetDetectionType(settings.DetectUpdateLink);
        textBox_AboutLink.Text = settings.AboutLink;
        comboBox_AboutLink_Detection.SetDetectionType(settings.DetectAboutLink);
        textBox_Contact.Text = settings.Contact;
        comboBox_Contact_Detection.SetDetectionType(settings.DetectContact);

        textBox_InstallArguments.Text = settings.InstallArguments;
        textBox_UninstallArguments.Text = settings.UninstallArguments;
        _arguments_install.SetFirstText(settings.UILevelNoneInstallArguments);
        _arguments_install.SetSecondText(settings.UILevelBasicInstallArguments);
        _arguments_install.SetThirdText(settings.UILevelReducedInstallArguments);
        _arguments_install.SetFourthText(settings.UILevelFullInstallArguments);
        _arguments_install.SetFifthText(settings.InstallSuccessCodes);
        _arguments_uninstall.SetFirstText(settings.UILevelNoneUninstallArguments);
        _arguments_uninstall.SetSecondText(settings.UILevelBasicUninstallArguments);
        _arguments_uninstall.SetThirdText(settings.UILevelReducedUninstallArguments);
        _arguments_uninstall.SetFourthText(settings.UILevelFullUninstallArguments);

        textBox_RunBeforeInstall.Text = settings.RunBeforeInstall;
        textBox_RunAfterInstall.Text = settings.RunAfterInstall;

        SetDetailsColorFromDetectionType();
    }

    private void SetDetailsColorFromDetectionType()
    {
        // A property text box is editable only when its combo is set to Manual, so detected values
        // can't be typed over. The icon browse button follows the icon combo in the same way.
        textBox_ProductName.Enabled = comboBox_ProductName_Detection.GetDetectionType() == PropertyDetection.DetectionType.Manual;
        textBox_ProductVersion.Enabled = comboBox_ProductVersion_Detection.GetDetectionType() == PropertyDetection.DetectionType.Manual;
        textBox_Manufacturer.Enabled = comboBox_Manufacturer_Detection.GetDetectionType() == PropertyDetection.DetectionType.Manual;
        textBox_Comments.Enabled = comboBox_Comments_Detection.GetDetectionType() == PropertyDetection.DetectionType.Manual;
        textBox_Contact.Enabled = comboBox_Contact_Detection.GetDetectionType() == PropertyDetection.DetectionType.Manual;
        textBox_HelpLink.Enabled = comboBox_HelpLink_Detection.GetDetectionType() == PropertyDetection.DetectionType.Manual;
        textBox_UpdateLink.Enabled = comboBox_UpdateLink_Detection.GetDetectionType() == PropertyDetection.DetectionType.Manual;
        textBox_AboutLink.Enabled = comboBox_AboutLink_Detection.GetDetectionType() == PropertyDetection.DetectionType.Manual;
        bool isModifyIconManual = comboBox_Icon_Detection.GetDetectionType() == PropertyDetection.DetectionType.Manual;
        textBox_IconFileName.Enabled = isModifyIconManual;
        buttonSelectIcon.Enabled = isModifyIconManual;

        // lock uninstall arguments
        bool enableUninstall = !String.IsNullOrWhiteSpace(textBoxApplicationIdList.Text);

        // The uninstall argument controls work only once the application id list has some content;
        // a list of only whitespace counts as empty.
        textBox_UninstallArguments.Enabled = enableUninstall;
        labelUninstallArguments.Enabled = enableUninstall;
        buttonDetectUninstallArguments.Enabled = enableUninstall;

        // These three refreshes follow every reload or detection change, because they derive from
        // control values that LoadSettings may have just replaced.
        UpdateIconPicturebox();
        UpdateArgumentTab();
        UpdatePerUserModeUI();
    }

    /// <summary>
    /// Shows a 48x48 preview taken either from embedded data or from an icon file path. Text that
    /// has no prefix and is not an existing file clears the preview, and a file that can't be read
    /// as an icon is caught and also gives an empty preview. It also enables the Modify button only
    /// for embedded data.
    /// </summary>
    private void UpdateIconPicturebox()
    {
        buttonModifyIcon.Enabled = IsIconModified();

        string iconBase64OrFileName = textBox_IconFileName.Text;
        Icon icon = null;

        if (iconBase64OrFileName.StartsWith(IconDataPrefix, StringComparison.InvariantCultureIgnoreCase))
        {
            // The data is decoded from after the seven-character prefix, so "base64:xyz" passes
            // "xyz". The file branch is tried only when the prefix is absent.
            icon = PropertyDetection.Base64ToIcon(iconBase64OrFileName.Substring(IconDataPrefix.Length));
        }
        else if (File.Exists(iconBase64OrFileName))
        {
            try
            {
                icon = new Icon(iconBase64OrFileName, new Size(48, 48));
            }
            catch { }
        }

        // The old image is disposed only after the picture box holds the new one or null, so the
        // control never refers to a disposed bitmap. The icon is disposed once the bitmap has been
        // made from its handle.
        Image previousImage = iconPictureBox.Image;
        if (icon == null)
        {
            iconPictureBox.Image = null;
        }
        else
        {
            iconPictureBox.Image = Bitmap.FromHicon(icon.Handle);
            icon.Dispose();
        }
        if (previousImage != null) previousImage.Dispose();
    }

    /// <summary>
    /// Sends the form through a round trip: it reads the controls into a Settings, reruns detection
    /// and writes everything back. It runs after the executable or application id list changes, and
    /// when a detection combo leaves Manual.
    /// </summary>
    private void PropertyDetection_RedetectFromExecutable()
    {
        Settings s = GetSettingsFromForm();
        s.DetectProperties();
        LoadSettings(s);
    }

    private void PropertyDetection_DetectionChanged(DetectionTypeComboBox comboBox)
    {
        // Leaving Manual triggers detection, so the text box is filled with the detected value.
        // Choosing Manual keeps the current text and only unlocks the box.
        if (comboBox.GetDetectionType() != PropertyDetection.DetectionType.Manual)
        {
            PropertyDetection_RedetectFromExecutable();
        }
        else
        {
            SetDetailsColorFromDetectionType();
        }
    }

    /// <summary>
    /// Advances only when the current page's Next checks pass and it is not the last page. On
    /// Summary the checks include the build, which returns true even when the build fails, so the
    /// wizard moves on to Results to show the outcome. On Results, Next closes the form, and the
    /// index test then stops the move.
    /// </summary>
    private void MoveNext()
    {
        if (UpdateTabControls(NavigationDirection.Next) && tabControl.SelectedIndex < tabControl.TabPages.Count - 1)
        {
            tabControl.SelectedIndex += 1;
            UpdateUI(NavigationDirection.Next);
        }
    }

    private void MovePrevious()
    {
        // With Previous every listed page returns true, so going back is refused only on the first
        // page or on a tab name that isn't listed.
        if (UpdateTabControls(NavigationDirection.Previous) && tabControl.SelectedIndex > 0)
        {
            tabControl.SelectedIndex -= 1;
            UpdateUI(NavigationDirection.Previous);
        }
    }

    /// <summary>
    /// Returns true when the current page may be left. A failed check breaks out of the switch to
    /// the shared end, which shows the check's message and returns false. The case strings must
    /// match the page names set in the designer, and any name not listed also falls through to
    /// return false.
    /// </summary>
    private bool UpdateTabControls(NavigationDirection direction)
    {
        string message = null;

        switch (tabControl.SelectedTab.Name)
        {
            case "TabPageBasic":
                return true;
            case "TabPageExecutable":
                // The validators fill message through the out parameter. These checks run only for
                // Next.
                if (direction == NavigationDirection.Next && !InputValidator.ValidateFilePath(textBox_Executable.Text, out message))
                {
                    // prevent moving to the next tab
                    break;
                }
                return true;
            case "TabPageSecurity":
                return true;
            case "TabPageUpgradeCode":
                if (direction == NavigationDirection.Next && !InputValidator.ValidateHostName(textBoxUpgradeCode.Text, out message))
                {
                    break;
                }
                return true;
            case "TabPageProperties":
                // The checks are joined with ||, so they run in order and stop at the first
                // failure, leaving message with that check's text. A blank product name, for
                // example, is reported before a bad version number.
                if (direction == NavigationDirection.Next &&
                    (!InputValidator.ValidateNotBlankName(textBox_ProductName.Text, out message) ||
                     !InputValidator.ValidateNotBlankLabel(textBox_Manufacturer.Text, out message) ||
                     !InputValidator.ValidateVersionNumber(textBox_ProductVersion.Text, out message)))
                {
                    break;
                }
                return true;
            case "TabPageLinks":
                return true;
            case "TabPageArguments":
                return true;
            case "TabPageRunSteps":
                return true;
            case "TabPageUpgradeOptions":
                return true;
            case "TabPageSummary":
                if (direction == NavigationDirection.Next)
                {
                    // Any answer except Yes, including Cancel, returns false without a message, so
                    // the wizard stays on Summary and nothing is built.
                    if (File.Exists(textBox_MsiFileName.Text.Trim()) && MessageBox.Show(string.Format("The file {0} already exists. Do you want to overwrite it?", textBox_MsiFileName.Text.Trim()), "Generate MSI", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning) != DialogResult.Yes)
                    {
                        return false;
                    }
                    // This prompt only offers the website; the build runs whatever the answer, and
                    // GenerateMsi receives the license state.
                    if (!_LicenseClient.IsRegistered() && MessageBox.Show("This version is not registered." + MsiUtility.UnregisteredNote + "Do you want to visit the website to get a license?", "Unregistered version", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    {
                        Utility.OpenWebSite(Utility.LinkTarget.GoPro);
                    }

                    // The wait cursor covers the build, which runs on the UI thread and blocks it
                    // until the engine exits.
                    this.Cursor = Cursors.WaitCursor;
                    if (GenerateMsi(out message, _LicenseClient.IsRegistered()))
                    {
                        // Bold text marks a successful build and regular text a failure. The
                        // message is set after the font, and the selection is moved back to the
                        // start.
                        richTextBox_Results.Font = new Font(richTextBox_Results.Font, FontStyle.Bold);
                    }
                    else
                    {
                        richTextBox_Results.Font = new Font(richTextBox_Results.Font, FontStyle.Regular);
                    }
                    richTextBox_Results.Text = message;
                    richTextBox_Results.Select(0, 0);

                    this.Cursor = Cursors.Default;
                }

                // Returns true even when the build failed, so the Results page always shows the
                // outcome.
                return true;
            case "TabPageResults":
                if (direction == NavigationDirection.Next)
                {
                    // Returns true after Close as well; MoveNext then finds that this is the last
                    // index and does not advance.
                    this.Close();
                }
                return true;
        }

        // Reached only through a break or an unlisted tab name. For an unlisted name message is
        // still null, so no box is shown.
        if (!String.IsNullOrEmpty(message))
        {
            MessageBox.Show(message, "Validation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        return false;
    }

    /// <summary>
    /// Sets the heading, subheading and help key for the page now shown. The reset at the top
    /// undoes the Build or Finish caption, the bold font and the disabled Back button left by an
    /// earlier page, because each case changes only what differs.
    /// </summary>
    private void UpdateUI(NavigationDirection direction)
    {
        // we may change the sender, so we must reset the button value

        buttonNext.Text = "Next";
        // Copying Back's font returns Next to the regular font after a bold Build or Finish
        // caption.
        buttonNext.Font = buttonBack.Font;
        buttonBack.Enabled = true;
        buttonNext.Enabled = true;

        switch (tabControl.SelectedTab.Name)
        {
            case "TabPageBasic":
                Label1.Text = "Welcome";
                Label2.Text = "Create an MSI package that wraps an executable installer.";
                // Back is disabled on the first page; MovePrevious would refuse to move there
                // anyway.
                buttonBack.Enabled = false;
                _HelpUrl = "welcome";
                break;
            case "TabPageExecutable":
                Label1.Text = "Executable";
                Label2.Text = "Select the executable to wrap and the MSI file to create.";
                _HelpUrl = "executable";
                break;
            case "TabPageSecurity":
                Label1.Text = "Security";
                Label2.Text = "Choose how the executable is run during the installation.";
                _HelpUrl = "security";
                break;
            case "TabPageUpgradeCode":
                Label1.Text = "Upgrade Code";
                Label2.Text = "Identify the application and how upgrades are handled.";
                _HelpUrl = "upgradecode";
                break;
            case "TabPageProperties":
                Label1.Text = "Properties";
                Label2.Text = "Enter or detect the properties shown in Programs and Features.";
                _HelpUrl = "properties";
                break;
            case "TabPageLinks":
                Label1.Text = "Links";
                Label2.Text = "Enter or detect the properties shown in Programs and Features.";
                _HelpUrl = "links";
                break;
            case "TabPageArguments":
                Label1.Text = "Arguments";
                Label2.Text = "Enter the command line arguments used to install and uninstall.";
                _HelpUrl = "arguments";
                break;
            case "TabPageRunSteps":
                Label1.Text = "Pre/post steps";
                Label2.Text = "Commands to run before and after the installation.";
                _HelpUrl = "runsteps";
                break;
            case "TabPageUpgradeOptions":
                Label1.Text = "Upgrade";
                Label2.Text = "Choose what happens to previous versions.";
                _HelpUrl = "upgrade";
                break;
            case "TabPageSummary":
                Label1.Text = "Summary";
                Label2.Text = "Review the settings and build the MSI package.";
                // The ampersand makes B the access key. The summary is rebuilt only when the page
                // is reached with Next, so going back from Results keeps the text from the last
                // build.
                buttonNext.Text = "&Build";
                buttonNext.Font = new Font(buttonNext.Font, FontStyle.Bold);
                if (direction == NavigationDirection.Next)
                {
                    textBox_Summary.Text = GetSettingsFromForm().GetSummary();
                    textBox_Summary.Select(0, 0);
                }
                _HelpUrl = "summary";
                break;
            case "TabPageResults":
                Label1.Text = "Results";
                Label2.Text = "The result of building the MSI package.";
                buttonNext.Text = "&Finish";
                buttonNext.Font = new Font(buttonNext.Font, FontStyle.Bold);
                _HelpUrl = "results";
                break;
        }
    }

    /// <summary>
    /// Reads the form again, reruns detection and builds. On success, message holds the warnings
    /// followed by the success text. On failure it holds only the error text built from Generate's
    /// out value.
    /// </summary>
    private bool GenerateMsi(out string message, bool registered)
    {
        message = string.Empty;

        Settings settings = GetSettingsFromForm();
        settings.DetectProperties();
        string msiFilename;
        // Generate creates the work folder when it is missing and writes the settings file and
        // the engine log into it.
        if (Generate(settings, _workFolder, out msiFilename, registered))
        {
            message += MsiUtility.GetWarnings(registered, settings);
            message += MsiUtility.SuccessMessage(msiFilename);
            return true;
        }
        else
        {
            // On failure, the out value holds the error text, not a file name.
            message = MsiUtility.ErrorMessage(msiFilename);
            return false;
        }
    }

    /// <summary>
    /// Prefers the engine that sits beside this program's file. Otherwise it returns the bare file
    /// name, which File.Exists resolves against the current directory. buttonSaveSettings_Click
    /// also shows this path in the command line it builds.
    /// </summary>
    private string GetMsiWrapperEnginePath()
    {
        string msiWrapperEngine = Path.Combine(Path.GetDirectoryName(AssemblyInformation.Attributes.GetFileName()), "MsiWrapper.exe");

        if (!File.Exists(msiWrapperEngine))
        {
            msiWrapperEngine = "MsiWrapper.exe";
        }
        return msiWrapperEngine;
    }

    /// <summary>
    /// Saves the settings as MsiWrapper.xml in the work folder and runs the engine hidden, with
    /// standard output redirected. Exit code 0 counts as success and sets the out value to null.
    /// Any other code puts the code and the captured output into it; exit 2, for example, gives
    /// "The build engine failed with exit code 2:" followed by the output.
    /// </summary>
    private bool Generate(Settings settings, string tempPath, out string msiFilename, bool registered)
    {
        if (!Directory.Exists(tempPath)) Directory.CreateDirectory(tempPath);

        Process process;

        string settingsFile = Path.Combine(tempPath, "MsiWrapper.xml");
        settings.Save(settingsFile);

        string outLog = Path.Combine(tempPath, "msiwrap-engine-out.log");
        string msiWrapperEngine, path = Path.GetDirectoryName(AssemblyInformation.Attributes.GetFileName());
        msiWrapperEngine = GetMsiWrapperEnginePath();

        // Backslashes become forward slashes in all three paths, for example
        // C:\work\MsiWrapper.xml becomes C:/work/MsiWrapper.xml. Each path is quoted, so paths
        // with spaces stay one argument.
        string execStr = string.Format("\"{0}\" -outlog \"{1}\" \"{2}\"", settingsFile.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), outLog.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), tempPath.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));

        // This check runs after the settings file is saved, so that file exists even when the
        // engine is missing. The error text names this program's folder.
        if (!File.Exists(msiWrapperEngine)) { msiFilename = string.Format("Could not find the required build engine in {0}.", path); return false; }

        ProcessStartInfo psi = new ProcessStartInfo()
        {
            FileName = msiWrapperEngine,
            Arguments = execStr,
            WorkingDirectory = tempPath,
            UseShellExecute = false,
            RedirectStandardOutput = true,
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true
        };

        process = Process.Start(psi);

        // Reading all output before WaitForExit keeps the engine from blocking on a full output
        // pipe while this process waits for it to exit.
        string stdOut = process.StandardOutput.ReadToEnd();
        process.WaitForExit();

        if (process.ExitCode != 0)
        {
            msiFilename = string.Format("The build engine failed with exit code {0}:\r\n{1}", process.ExitCode, stdOut);
            // Each branch disposes the process only after ExitCode has been read.
            process.Dispose();
            return false;
        }
        else
        {
            msiFilename = null;
            process.Dispose();
            return true;
        }
    }

    /// <summary>
    /// Opens the dialog seeded with the box's text. On OK it writes the picked path back, focuses
    /// the box and selects the text; on cancel the box is left unchanged.
    /// </summary>
    private void EnsureFileExists(string title, TextBox textbox, string filter, FolderKind folderKind)
    {
        string filename = textbox.Text;

        if (EnsureFileExists(title, ref filename, filter, folderKind))
        {
            textbox.Text = filename;
            textbox.Focus();
            textbox.SelectAll();
        }
    }

    /// <summary>
    /// Shows the open dialog, which requires an existing file. A path such as C:\tools\setup.exe
    /// starts the dialog in C:\tools with setup.exe preselected. A bare "setup.exe" or an empty
    /// string has no folder, so the dialog starts in the remembered folder for the kind with a
    /// blank name. On OK filename is replaced and the chosen folder is remembered for that kind; on
    /// cancel it returns false and filename is unchanged.
    /// </summary>
    private bool EnsureFileExists(string title, ref string filename, string filter, FolderKind folderKind)
    {
        string filenameDir = null;
        string folder = null;
        string dir = string.Empty;
        try
        {
            // Path.GetDirectoryName can throw on a malformed path. The catch leaves dir empty, so
            // the remembered folder is used instead.
            dir = Path.GetDirectoryName(filename);
        }
        catch { }

        string fileName = string.Empty;

        if (!String.IsNullOrEmpty(dir))
        {
            filenameDir = dir;
            fileName = Path.GetFileName(filename);
        }

        if (String.IsNullOrEmpty(filenameDir))
        {
            switch (folderKind)
            {
                case FolderKind.Settings:
                    filenameDir = MsiWrapper.Properties.Settings.Default.LastSettingsFolder;
                    break;
                case FolderKind.Executable:
                    filenameDir = MsiWrapper.Properties.Settings.Default.LastExecutableFolder;
                    break;
                case FolderKind.Msi:
                    filenameDir = MsiWrapper.Properties.Settings.Default.LastMsiFolder;
                    break;
                case FolderKind.Icon:
                    filenameDir = MsiWrapper.Properties.Settings.Default.LastIconFolder;
                    break;
            }
        }

        // A remembered folder that no longer exists is not applied, so the dialog keeps whatever
        // InitialDirectory it had before.
        if (Directory.Exists(filenameDir))
        {
            openFileDialog.InitialDirectory = filenameDir;
        }

        openFileDialog.FileName = fileName;
        openFileDialog.CheckFileExists = true;
        openFileDialog.Filter = filter;
        openFileDialog.Title = title;

        if (openFileDialog.ShowDialog() == DialogResult.OK)
        {
            filename = openFileDialog.FileName;

            // update history

            if (Directory.Exists(Path.GetDirectoryName(filename)))
            {
                folder = Path.GetDirectoryName(filename);

                switch (folderKind)
                {
                    case FolderKind.Settings:
                        MsiWrapper.Properties.Settings.Default.LastSettingsFolder = folder;
                        break;
                    case FolderKind.Executable:
                        MsiWrapper.Properties.Settings.Default.LastExecutableFolder = folder;
                        break;
                    case FolderKind.Msi:
                        MsiWrapper.Properties.Settings.Default.LastMsiFolder = folder;
                        break;
                    case FolderKind.Icon:
                        MsiWrapper.Properties.Settings.Default.LastIconFolder = folder;
                        break;
                }

                // Saving the user settings lets the next run of the program start in this folder
                // too.
                MsiWrapper.Properties.Settings.Default.Save();
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the same seeding and folder history as EnsureFileExists, but with the save dialog,
    /// which only requires the folder to exist, so a new file name is accepted. It sets no title.
    /// It shares saveFileDialog with buttonModifyIcon_Click, so each caller sets Filter before
    /// showing it.
    /// </summary>
    private bool SelectSaveFileName(ref string filename, string filter, FolderKind folderKind)
    {
        string filenameDir = null;
        string folder = null;

        string dir = string.Empty;

        try
        {
            dir = Path.GetDirectoryName(filename);
        }
        catch { }

        string fileName = string.Empty;

        if (!String.IsNullOrEmpty(dir))
        {
            filenameDir = dir;
            fileName = Path.GetFileName(filename);
        }

        if (String.IsNullOrEmpty(filenameDir))
        {
            switch (folderKind)
            {
                case FolderKind.Settings:
                    filenameDir = MsiWrapper.Properties.Settings.Default.LastSettingsFolder;
                    break;
                case FolderKind.Executable:
                    filenameDir = MsiWrapper.Properties.Settings.Default.LastExecutableFolder;
                    break;
                case FolderKind.Msi:
                    filenameDir = MsiWrapper.Properties.Settings.Default.LastMsiFolder;
                    break;
                case FolderKind.Icon:
                    filenameDir = MsiWrapper.Properties.Settings.Default.LastIconFolder;
                    break;
            }
        }

        if (Directory.Exists(filenameDir))
        {
            saveFileDialog.InitialDirectory = filenameDir;
        }

        saveFileDialog.FileName = fileName;
        saveFileDialog.CheckPathExists = true;
        saveFileDialog.Filter = filter;
        if (saveFileDialog.ShowDialog() == DialogResult.OK)
        {
            filename = saveFileDialog.FileName;

            // update history

            if (Directory.Exists(Path.GetDirectoryName(filename)))
            {
                folder = Path.GetDirectoryName(filename);

                switch (folderKind)
                {
                    case FolderKind.Settings:
                        MsiWrapper.Properties.Settings.Default.LastSettingsFolder = folder;
                        break;
                    case FolderKind.Executable:
                        MsiWrapper.Properties.Settings.Default.LastExecutableFolder = folder;
                        break;
                    case FolderKind.Msi:
                        MsiWrapper.Properties.Settings.Default.LastMsiFolder = folder;
                        break;
                    case FolderKind.Icon:
                        MsiWrapper.Properties.Settings.Default.LastIconFolder = folder;
                        break;
                }

                MsiWrapper.Properties.Settings.Default.Save();
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Writes the chosen path back to the box on OK; cancel leaves the text as it was.
    /// </summary>
    private void SelectSaveFileName(TextBox textbox, string filter, FolderKind folderKind)
    {
        string filename = textbox.Text;

        if (SelectSaveFileName(ref filename, filter, folderKind))
        {
            textbox.Text = filename;
        }
    }

    private void buttonBack_Click(object sender, EventArgs e)
    {
        MovePrevious();
    }

    private void EnterExecutable_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // trim quotes from the filename
        textBox_Executable.Text = textBox_Executable.Text.Trim(new char[] { '\"' });

        // if the msi filename hasn't been set then default to the executable's filename
        if (String.IsNullOrWhiteSpace(textBox_MsiFileName.Text))
        {
            textBox_MsiFileName.Text = Settings.GetMsiFileName(textBox_Executable.Text);
        }
    }

    private void EnterExecutable_Validated(object sender, EventArgs e)
    {
        // Validated runs after Validating, so detection sees the path without quotes.
        PropertyDetection_RedetectFromExecutable();
    }

    private void generateUpgradeCode_Click(object sender, EventArgs e)
    {
        // Asks before replacing a code that is already there; an empty or whitespace box is filled
        // without asking.
        if (!String.IsNullOrWhiteSpace(textBoxUpgradeCode.Text))
        {
            if (MessageBox.Show("Changing the upgrade code means that previous versions are no longer upgraded. Do you want to generate a new upgrade code?", "Upgrade Code", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
        }

        // The new code is upper-case and wrapped in braces, in the form
        // {0F8FAD5B-D9CB-469F-A165-70867728950E}.
        textBoxUpgradeCode.Text = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
    }

    private void textBox_IconFileName_Validated(object sender, EventArgs e)
    {
        // Refreshes enablement, and with it the preview, after the icon text has been edited and
        // had its quotes trimmed.
        SetDetailsColorFromDetectionType();
    }

    private void textBox_IconFileName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
        textBox_IconFileName.Text = textBox_IconFileName.Text.Trim(new char[] { '\"' });
    }

    private void buttonSelectExecutable_Click(object sender, EventArgs e)
    {
        EnsureFileExists("Select executable", textBox_Executable, "Executable files (*.exe;*.msi)|*.exe;*.msi|All files (*.*)|*.*", FolderKind.Executable);
    }

    private void buttonExit_Click(object sender, EventArgs e)
    {
        // Only Yes closes; No or Cancel keep the wizard open.
        if (MessageBox.Show("Do you want to exit?", "Exit", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
        {
            Close();
        }
    }

    /// <summary>
    /// Merges the ids picked in the dialog into the pipe-separated list. Nothing changes when the
    /// picker returns null or empty. For example, with the list "A|B", picking "B" and answering
    /// Yes gives "A|B|B"; splitting yields three entries, Distinct leaves two, the list becomes
    /// "A|B" and the duplicate notice is shown. Distinct uses default string equality, so ids that
    /// differ only in case are both kept.
    /// </summary>
    private void buttonSelectProducts_Click(object sender, EventArgs e)
    {
        ProductPickerForm picker = new ProductPickerForm();
        picker.ShowDialog();

        if (!String.IsNullOrEmpty(picker.SelectedProductNames))
        {
            string selected = picker.SelectedProductNames;
            if (selected != string.Empty)
            {
                if (textBoxApplicationIdList.Text == string.Empty)
                {
                    textBoxApplicationIdList.Text = selected;
                }
                else if (MessageBox.Show(this, "Add the selected products to the existing list?\r\nClick No to replace the list.", "Application Id", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // A separator is added only when the trimmed list doesn't already end with
                    // one, so "A|" plus "B" gives "A|B" rather than "A||B".
                    if (!textBoxApplicationIdList.Text.Trim().EndsWith("|"))
                    {
                        textBoxApplicationIdList.Text = textBoxApplicationIdList.Text.Trim() + "|";
                    }
                    textBoxApplicationIdList.Text = textBoxApplicationIdList.Text + selected;
                }
                else
                {
                    textBoxApplicationIdList.Text = selected;
                }
            }

            string[] ids = textBoxApplicationIdList.Text.Split(new char[] { '|' });
            int countBefore = ids.Length;
            ids = ids.Distinct().ToArray();
            int countAfter = ids.Length;
            textBoxApplicationIdList.Text = string.Join("|", ids);

            if (countBefore != countAfter)
            {
                MessageBox.Show(this, "Duplicate application ids were removed.", "Application Id", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            // ValidateChildren raises the Validating and Validated events of the child controls,
            // so handlers attached to them run against the new list.
            this.ValidateChildren();
        }
    }

    private void buttonSelectIcon_Click(object sender, EventArgs e)
    {
        EnsureFileExists("Select icon", textBox_IconFileName, "Icon files (*.ico;*.exe;*.dll)|*.ico;*.exe;*.dll|All files (*.*)|*.*", FolderKind.Icon);
        // Raises validation on the child controls so their handlers run against the newly picked
        // icon path.
        this.ValidateChildren();
    }

    private void buttonNext_Click(object sender, EventArgs e)
    {
        MoveNext();
    }

    private void buttonSelectMsiFileName_Click(object sender, EventArgs e)
    {
        SelectSaveFileName(textBox_MsiFileName, "MSI files (*.msi)|*.msi", FolderKind.Msi);
    }

    private void buttonSaveSettings_Click(object sender, EventArgs e)
    {
        // Starting from an empty name opens the dialog in the remembered settings folder. The form
        // values are saved as they are, without rerunning detection.
        string settingsFileName = string.Empty;

        if (SelectSaveFileName(ref settingsFileName, "Settings files (*.xml)|*.xml|All files (*.*)|*.*", FolderKind.Settings))
        {
            Settings settings = GetSettingsFromForm();
            settings.Save(settingsFileName);

            // Each path is quoted, so the shown command line still works when either path contains
            // spaces.
            string commandLine = string.Format("\"{0}\" \"{1}\"", GetMsiWrapperEnginePath(), settingsFileName);

            if (_LicenseClient.IsRegistered())
            {
                string message = string.Format("The settings were saved." + Environment.NewLine + Environment.NewLine + "The MSI package can be built from the command line with:\r\n{0}" + Environment.NewLine + Environment.NewLine + "Do you want to copy the command line to the clipboard?", commandLine);

                if (MessageBox.Show(this, message, AssemblyInformation.Attributes.GetProduct(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // The clipboard is cleared before the command line is set, so only the text is
                    // left on it.
                    Clipboard.Clear();
                    Clipboard.SetText(commandLine);
                }
            }
            else
            {
                string message = string.Format("The settings were saved. Building from the command line requires a license." + Environment.NewLine + Environment.NewLine + "The MSI package can be built from the command line with:\r\n{0}", commandLine);

                MessageBox.Show(this, message, AssemblyInformation.Attributes.GetProduct(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }

    private void buttonLoadSettings_Click(object sender, EventArgs e)
    {
        // Reads the file into a new Settings for the work folder and fills the controls. No
        // detection runs here before LoadSettings. The remembered folder is set again but not
        // saved here; EnsureFileExists has already saved the same folder when it existed.
        string settingsFileName = string.Empty;

        if (EnsureFileExists("Load settings", ref settingsFileName, "Settings files (*.xml)|*.xml|All files (*.*)|*.*", FolderKind.Settings))
        {
            MsiWrapper.Properties.Settings.Default.LastSettingsFolder = Path.GetDirectoryName(settingsFileName);

            Settings settings = new Settings(_workFolder);

            settings.Load(settingsFileName, false, null);
            LoadSettings(settings);
            this.ValidateChildren();

            MessageBox.Show(this, "The settings were loaded.", "Load settings", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    private void UpgradeCode_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
    }

    private void ApplicationId_Validated(object sender, EventArgs e)
    {
        // A changed id list can change detected values and also unlocks or locks the uninstall
        // argument controls.
        PropertyDetection_RedetectFromExecutable();
        SetDetailsColorFromDetectionType();
    }

    private void buttonOpenFolder_Click(object sender, EventArgs e)
    {
        // An existing MSI is opened with /select so Explorer highlights it. Otherwise the MSI's
        // folder is opened if it exists; for example, an unbuilt C:\out\app.msi whose folder
        // C:\out exists opens C:\out. If neither applies, a warning is shown.
        string arguments = null;
        if (File.Exists(textBox_MsiFileName.Text))
        {
            arguments = string.Format("/select,\"{0}\"", textBox_MsiFileName.Text);
        }
        else if (!String.IsNullOrWhiteSpace(textBox_MsiFileName.Text) && Directory.Exists(Path.GetDirectoryName(textBox_MsiFileName.Text)))
        {
            arguments = string.Format("\"{0}\"", Path.GetDirectoryName(textBox_MsiFileName.Text));
        }

        if (String.IsNullOrEmpty(arguments))
        {
            MessageBox.Show("Build the MSI package first.", "Open folder", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        Process.Start(new ProcessStartInfo()
        {
            FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "explorer.exe"),
            Arguments = arguments,
            UseShellExecute = true
        });
    }

    private void buttonDetectInstallArguments_Click(object sender, EventArgs e)
    {
        // The second argument is false here and true in the uninstall handler below.
        InstallerDetector.GetInstance().OpenInstallerSite(textBox_Executable.Text, false);
    }

    private void buttonDetectUninstallArguments_Click(object sender, EventArgs e)
    {
        InstallerDetector.GetInstance().OpenInstallerSite(textBox_Executable.Text, true);
    }

    private void buttonShowCommands_Click(object sender, EventArgs e)
    {
        new MsiCommandDialog(GetSettingsFromForm()).ShowDialog();
    }

    private void buttonRegister_Click(object sender, EventArgs e)
    {
        MsiWrapperLicenseClient licenseClient = new MsiWrapperLicenseClient();
        // The state is read before the dialog so that thanks are shown only when it changes from
        // unregistered to registered. DisplayTitle refreshes the caption whatever the result.
        bool wasRegistered = licenseClient.IsRegistered();
        licenseClient.ShowRegisterForm(this);
        DisplayTitle();

        if (!wasRegistered && licenseClient.IsRegistered())
        {
            MessageBox.Show(this, "Thank you for registering.", "Registration", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    private void buttonHelp_Click(object sender, EventArgs e)
    {
        // Sends the key that UpdateUI set for the page shown now.
        Utility.OpenWebSite(Utility.LinkTarget.Help, new object[] { _HelpUrl });
    }

    private void comboBox_Detection_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The as cast gives null for any sender that isn't a DetectionTypeComboBox, so this
        // handler fits only those combos.
        PropertyDetection_DetectionChanged(sender as DetectionTypeComboBox);
    }

    private void buttonArgumentInstall_Click(object sender, EventArgs e)
    {
        Editor(_arguments_install);
    }

    private void buttonArgumentUninstall_Click(object sender, EventArgs e)
    {
        Editor(_arguments_uninstall);
    }

    private void Editor(InstallOptionsForm options)
    {
        // The dialog is modal, and the checkboxes are refreshed after it closes, whichever button
        // closed it.
        options.ShowDialog();
        UpdateArgumentTab();
    }

    private void UpdateArgumentTab()
    {
        // Each checkbox shows whether its dialog holds any text.
        checkBoxInstallOptionsSet.Checked = _arguments_install.HasAnyText();
        checkBoxUninstallOptionsSet.Checked = _arguments_uninstall.HasAnyText();
    }

    private void UpgradeCode_TextChanged(object sender, EventArgs e)
    {
    }

    private void textBox_IconFileName_TextChanged(object sender, EventArgs e)
    {
    }

    private bool IsIconModified()
    {
        // True only for embedded icon data, so the Modify button and its handler act only when
        // there is data to export.
        return textBox_IconFileName.Text.StartsWith(IconDataPrefix, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Writes the decoded icon to a chosen .ico file; FileMode.Create replaces a file that already
    /// exists. The dialog keeps its starting folder and file name from its last use.
    /// </summary>
    private void buttonModifyIcon_Click(object sender, EventArgs e)
    {
        if (!IsIconModified())
        {
            return;
        }

        string iconBase64OrFileName = textBox_IconFileName.Text;

        if (iconBase64OrFileName.StartsWith(IconDataPrefix, StringComparison.InvariantCultureIgnoreCase))
        {
            Icon icon = PropertyDetection.Base64ToIcon(iconBase64OrFileName.Substring(IconDataPrefix.Length));

            saveFileDialog.Filter = "Icon files (*.ico)|*.ico";
            if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                using (FileStream stream = new FileStream(saveFileDialog.FileName, FileMode.Create))
                {
                    icon.Save(stream);
                }
            }
        }
    }

    private void comboBox_perUser_Installation_Mode_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdatePerUserModeUI();
    }

    /// <summary>
    /// PerMachine forces elevated install privileges and locks the checkbox. Auto and PerUser
    /// unlock it but keep its current state, so a box forced on by PerMachine stays checked after
    /// switching back. It needs a selected entry, which is why the combo's DataSource is bound in
    /// SettingsForm_Load before the first call.
    /// </summary>
    private void UpdatePerUserModeUI()
    {
        switch (((Settings.PerUserModeEntry)comboBox_perUser_Mode.SelectedItem).Value)
        {
            case Settings.PerUserMode.Auto:
                checkBoxInstallPrivileges.Enabled = true;
                break;
            case Settings.PerUserMode.PerMachine:
                checkBoxInstallPrivileges.Checked = true;
                checkBoxInstallPrivileges.Enabled = false;
                break;
            case Settings.PerUserMode.PerUser:
                checkBoxInstallPrivileges.Enabled = true;
                break;
        }
    }

    private void ShapeContainer1_Load(object sender, EventArgs e)
    {
    }

    #region Upgrade label support

    /// <summary>
    /// Shows the label with the message, plus the image, background color and click handler for the
    /// status. A new version links to the new-version page, and up to date links to the
    /// current-version page. It is called from CheckVersion after the await, on the UI thread.
    /// </summary>
    private void DisplayUpgradeWebsite(string message, UpdateStatus status)
    {
        labelUpgradeWebsite.ImageList = imageList1;

        labelUpgradeWebsite.Text = message;
        labelUpgradeWebsite.Visible = true;

        switch (status)
        {
            case UpdateStatus.NewVersionAvailable:
                labelUpgradeWebsite.Image = ImageResources.GetImgAdvanced128();
                labelUpgradeWebsite.BackColor = SystemColors.Info;
                labelUpgradeWebsite.LinkClicked += LabelHasNewVersion_NewVersionClick;
                break;
            case UpdateStatus.UpToDate:
                labelUpgradeWebsite.Image = ImageResources.GetBarLeft();
                labelUpgradeWebsite.BackColor = SystemColors.InactiveCaption;
                labelUpgradeWebsite.LinkClicked += LabelHasNewVersion_NewVersionUpdateClick;
                break;
        }
    }

    private void LabelHasNewVersion_NewVersionUpdateClick(object sender, LinkLabelLinkClickedEventArgs e)
    {
        // Opens the current-version page when the up-to-date label is clicked.
        Utility.OpenWebSite(Utility.LinkTarget.CurrentVersion);
    }

    private void LabelHasNewVersion_NewVersionClick(object sender, LinkLabelLinkClickedEventArgs e)
    {
        // Opens the new-version page when the label reporting a newer release is clicked.
        Utility.OpenWebSite(Utility.LinkTarget.NewVersion);
    }
    #endregion
}
