/*
 * Builds two msiexec command lines, one for install and one for uninstall, from the MSI file name
 * in the settings plus an arguments box and a transforms box in each group. Each line shows in a
 * read-only box, can be copied to the clipboard, or can be run as a test. The settings are read
 * when the lines are built, when a folder button is clicked, and once at load to set the elevation
 * checkboxes. Load builds the first lines, and each edit to an input box rebuilds its group's
 * line.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using MsiWrapper;
using MsiWrapper.Properties;

public sealed class MsiCommandDialog : Form
{
    /// <summary>
    /// Supplies MsiFileName to both command builders and Executable to the two folder buttons;
    /// InstallPrivileges is read only in the Load handler.
    /// </summary>
    private MsiWrapper.Settings m_Settings;
    private IContainer components;
    private TextBox txtInstallUI;
    private Label label4;
    private Button btnRunInstallUI;
    private TextBox txtInstallSilent;
    private Label label3;
    private Label label2;
    private TextBox txtInstallCommand;
    private GroupBox group1;
    private Button btnOpenMsiUIFolder;
    private Button btnInstallHelp;
    private Button btnCopyInstallUI;
    private Button btnCancel;
    private PictureBox boxInstallUI;
    private GroupBox group2;
    private PictureBox boxInstallSilent;
    private Button btnOpenMsiSilentFolder;
    private Button btnUninstallHelp;
    private Button btnCopyUninstallSilent;
    private Label label5;
    private Button btnRunUninstallSilent;
    private Label label7;
    private Label label8;
    private TextBox txtUninstallSilent;
    private TextBox txtUninstallUI;
    private TextBox txtUninstallCommand;
    private Button btnHelp;
    private CheckBox chkInstall;
    private CheckBox chkUninstall;
    /// <summary>
    /// Native error code matched by the exception filters in both run handlers; any other
    /// Win32Exception from Process.Start is not caught there.
    /// </summary>
    private const int ERROR_CANCELLED = 1223;

    /// <summary>
    /// The settings object is held by reference and read on every rebuild and run.
    /// </summary>
    public MsiCommandDialog(MsiWrapper.Settings settings)
    {
        // InitializeComponent sets no text on the four input boxes, so no TextChanged handler
        // reads m_Settings before it is assigned on the next line.
        this.InitializeComponent();
        this.m_Settings = settings;
    }

    /// <summary>
    /// btnCancel also carries DialogResult.Cancel and is the form's CancelButton, so Escape clicks
    /// it too; the explicit Close also ends a form that was shown modeless, where DialogResult
    /// alone does not close it.
    /// </summary>
    private void OnClose(object sender, EventArgs e)
    {
        this.Close();
    }

    private void BtnOpenInstallUiFolderClick(object sender, EventArgs e)
    {
        // The install-group button passes false and the uninstall-group button passes true; both
        // pass the same Executable from the settings.
        InstallerDetector.GetInstance().OpenInstallerSite(this.m_Settings.Executable, false);
    }

    private void BtnInstallHelpClick(object sender, EventArgs e)
    {
        this.OpenMsiDocumentation();
    }

    private void OpenMsiDocumentation()
    {
        Process.Start(Resources.MsiInstallerDocumentUrl);
    }

    private string GenerateUICommand(bool useTokens)
    {
        // Arguments are trimmed first; a blank box stays empty so the format slot adds nothing
        // instead of a bare parameter option.
        string installUIArg = this.txtInstallCommand.Text.Trim();
        if (!string.IsNullOrWhiteSpace(installUIArg))
        {
            // Example: a box holding " /x " trims to "/x", and "/x" fills the parameter option
            // format; a box of spaces only trims to "" and is passed on as "".
            installUIArg = string.Format(Resources.AdvancedParameterOption, installUIArg);
        }
        string transformArgument = this.txtInstallSilent.Text.Trim();
        // The transforms box feeds the transform option, not a silent-install switch; its token is
        // swapped for the replacement text before formatting, and an empty or blank box leaves the
        // slot as an empty string.
        if (!string.IsNullOrWhiteSpace(transformArgument))
        {
            transformArgument = string.Format(
                Resources.AdvancedTransformOption,
                transformArgument.Replace(Resources.TransformFileToken, Resources.TransformFileReplacement));
        }
        // The same format drives both the shown and the run line: useTokens is true only for the
        // displayed text, so the test run gets an empty fourth slot and never sees the token list.
        // Trim drops spaces left by empty slots at the ends, not between them.
        return string.Format(
            Resources.AdvancedMsiExecCondensedPackageCommand,
            new object[] {
                    this.m_Settings.MsiFileName,
                    installUIArg,
                    transformArgument,
                    useTokens ? Resources.MsiRelatedTokens : string.Empty}).Trim();
    }

    /// <summary>
    /// Called from Load and from both install TextChanged handlers; it replaces the whole read-only
    /// box each time, so any text there is rebuilt from the inputs rather than edited in place.
    /// </summary>
    private void UpdateInstallCommandLine()
    {
        this.txtInstallUI.Text = this.GenerateUICommand(true);
    }

    /// <summary>
    /// Mirrors GenerateUICommand but reads the uninstall boxes and uses the silent package command
    /// format; keep the two in step when either changes.
    /// </summary>
    private string GenerateUninstallCommand(bool useTokens)
    {
        string installParameters = this.txtUninstallCommand.Text.Trim();
        if (!string.IsNullOrWhiteSpace(installParameters))
        {
            installParameters = string.Format(Resources.AdvancedParameterOption, installParameters);
        }
        string transformArg = this.txtUninstallSilent.Text.Trim();
        if (!string.IsNullOrWhiteSpace(transformArg))
        {
            transformArg = string.Format(
                Resources.AdvancedTransformOption, transformArg.Replace(Resources.TransformFileToken, Resources.TransformFileReplacement));
        }
        // Only the format string and the source boxes differ from GenerateUICommand; the four
        // slots keep the same order, with the file name first and the token list last.
        return string.Format(
            Resources.AdvancedMsiExecSilentPackageCommand,
            new object[] {
                    this.m_Settings.MsiFileName,
                    installParameters,
                    transformArg,
                    useTokens ? Resources.MsiRelatedTokens : string.Empty}).Trim();
    }

    private void UpdateUninstallCommandLine()
    {
        this.txtUninstallUI.Text = this.GenerateUninstallCommand(true);
    }

    private void TxtInstallCommandTextChanged(object sender, EventArgs e)
    {
        this.UpdateInstallCommandLine();
    }

    private void TxtInstallSilentTextChanged(object sender, EventArgs e)
    {
        this.UpdateInstallCommandLine();
    }

    private void MsiCommandDialog_Load(object sender, EventArgs e)
    {
        // The command lines are built on load because the TextChanged handlers only fire after a
        // box is edited.
        this.UpdateInstallCommandLine();
        this.UpdateUninstallCommandLine();
        // Both checkboxes start from the stored privilege setting; later changes to them are not
        // written back to the settings.
        bool elevated = this.m_Settings.InstallPrivileges == MsiWrapper.Settings.InstallPrivilegesEnum.Elevated;
        this.chkInstall.Checked = elevated;
        this.chkUninstall.Checked = elevated;
    }

    private void BtnUninstallHelpClick(object sender, EventArgs e)
    {
        this.OpenMsiDocumentation();
    }

    private void BtnOpenSilentInstallFolderClick(object sender, EventArgs e)
    {
        InstallerDetector.GetInstance().OpenInstallerSite(this.m_Settings.Executable, true);
    }

    private void TxtUninstallCommandTextChanged(object sender, EventArgs e)
    {
        this.UpdateUninstallCommandLine();
    }

    private void TxtUninstallSilentTextChanged(object sender, EventArgs e)
    {
        this.UpdateUninstallCommandLine();
    }

    private void BtnCopyUninstallSilentClick(object sender, EventArgs e)
    {
        // Clearing first makes sure no earlier clipboard content survives if setting the text
        // fails partway.
        Clipboard.Clear();
        // This copies the displayed line, which was built with useTokens true and so includes the
        // token list; the Test button runs a line built without it, so the copied text and the
        // tested command can differ.
        Clipboard.SetText(this.txtUninstallUI.Text);
    }

    private void BtnCopyInstallUiClick(object sender, EventArgs e)
    {
        Clipboard.Clear();
        // Same as the uninstall copy: the clipboard gets the token-bearing display text, not the
        // line that Test runs.
        Clipboard.SetText(this.txtInstallUI.Text);
    }

    private void BtnRunInstallUiClick(object sender, EventArgs e)
    {
        // The line is built before the confirmation so it reflects the boxes at click time; only
        // Yes runs it, No and Cancel both do nothing.
        string arguments = this.GenerateUICommand(false);
        if (MessageBox.Show(Resources.AdvancedTestInstallMessage, Resources.AdvancedTestInstallCaption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation) == DialogResult.Yes)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            // The executable comes from MsiUtility, and the built line is passed only as
            // arguments, so the file name slot must carry the package and not the program.
            startInfo.FileName = MsiUtility.GetMsiExecPath();
            startInfo.Arguments = arguments;
            // Shell execution is required for the elevated verb to take effect; without it the
            // verb is ignored.
            startInfo.UseShellExecute = true;
            // The checkbox, not the settings, decides elevation here, so the user can override the
            // value loaded at startup.
            if (this.chkInstall.Checked)
            {
                startInfo.Verb = Resources.ElevatedVerb;
            }
            try
            {
                // The returned Process is not kept; the dialog neither waits for msiexec nor reads
                // its exit code, so a failed install gives no feedback here.
                Process.Start(startInfo);
            }
            catch (Win32Exception ex) when (ex.NativeErrorCode == ERROR_CANCELLED)
            {
                // The user declined the elevation prompt, so nothing runs.
            }
        }
    }

    private void BtnRunUninstallSilentClick(object sender, EventArgs e)
    {
        // Same flow as the install test, but it uses the uninstall builder and chkUninstall, so
        // each group's elevation choice is independent.
        string arguments = this.GenerateUninstallCommand(false);
        if (MessageBox.Show(Resources.AdvancedTestUninstallMessage, Resources.AdvancedTestUninstallCaption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation) == DialogResult.Yes)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = MsiUtility.GetMsiExecPath();
            startInfo.Arguments = arguments;
            startInfo.UseShellExecute = true;
            if (this.chkUninstall.Checked)
            {
                startInfo.Verb = Resources.ElevatedVerb;
            }
            try
            {
                Process.Start(startInfo);
            }
            catch (Win32Exception ex) when (ex.NativeErrorCode == ERROR_CANCELLED)
            {
                // The user declined the elevation prompt, so nothing runs.
            }
        }
    }

    private void BtnHelpClick(object sender, EventArgs e)
    {
        // Opens the help target with this dialog's topic; it is unrelated to the MSI documentation
        // link used by the two group help buttons.
        Utility.OpenWebSite(Utility.LinkTarget.Help, new string[] { Resources.AdvancedDialogHelpTopic });
    }

    /// <summary>
    /// Disposes designer components only on explicit disposal, not from the finalizer path.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
            this.components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out two groups with matching positions and wires Click on all ten buttons, TextChanged
    /// on the four input boxes, and Load on the form. The checkboxes get no handlers, so their
    /// state matters only when a Test button is clicked.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(MsiCommandDialog));
        this.txtInstallUI = new TextBox();
        this.label4 = new Label();
        this.btnRunInstallUI = new Button();
        this.txtInstallSilent = new TextBox();
        this.label3 = new Label();
        this.label2 = new Label();
        this.txtInstallCommand = new TextBox();
        this.group1 = new GroupBox();
        this.boxInstallUI = new PictureBox();
        this.btnOpenMsiUIFolder = new Button();
        this.btnInstallHelp = new Button();
        this.btnCopyInstallUI = new Button();
        this.btnCancel = new Button();
        this.group2 = new GroupBox();
        this.boxInstallSilent = new PictureBox();
        this.btnOpenMsiSilentFolder = new Button();
        this.btnUninstallHelp = new Button();
        this.btnCopyUninstallSilent = new Button();
        this.label5 = new Label();
        this.btnRunUninstallSilent = new Button();
        this.label7 = new Label();
        this.label8 = new Label();
        this.txtUninstallSilent = new TextBox();
        this.txtUninstallUI = new TextBox();
        this.txtUninstallCommand = new TextBox();
        this.btnHelp = new Button();
        this.chkInstall = new CheckBox();
        this.chkUninstall = new CheckBox();
        this.group1.SuspendLayout();
        ((ISupportInitialize)(this.boxInstallUI)).BeginInit();
        this.group2.SuspendLayout();
        ((ISupportInitialize)(this.boxInstallSilent)).BeginInit();
        this.SuspendLayout();
        // 
        // txtInstallUI
        // 
        this.txtInstallUI.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                    | AnchorStyles.Left)
                    | AnchorStyles.Right)));
        this.txtInstallUI.Location = new Point(47, 132);
        this.txtInstallUI.Multiline = true;
        this.txtInstallUI.Name = "txtInstallUI";
        this.txtInstallUI.ReadOnly = true;
        this.txtInstallUI.Size = new Size(501, 60);
        this.txtInstallUI.TabIndex = 7;
        this.txtInstallUI.TabStop = false;
        // 
        // label4
        // 
        this.label4.AutoSize = true;
        this.label4.Location = new Point(44, 116);
        this.label4.Name = "label4";
        this.label4.Size = new Size(80, 13);
        this.label4.TabIndex = 6;
        this.label4.Text = "Command Line:";
        // 
        // btnRunInstallUI
        // 
        this.btnRunInstallUI.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
        this.btnRunInstallUI.Location = new Point(473, 198);
        this.btnRunInstallUI.Name = "btnRunInstallUI";
        this.btnRunInstallUI.Size = new Size(75, 23);
        this.btnRunInstallUI.TabIndex = 9;
        this.btnRunInstallUI.Text = "Test";
        this.btnRunInstallUI.UseVisualStyleBackColor = true;
        this.btnRunInstallUI.Click += new System.EventHandler(this.BtnRunInstallUiClick);
        // 
        // txtInstallSilent
        // 
        this.txtInstallSilent.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                    | AnchorStyles.Right)));
        this.txtInstallSilent.Location = new Point(47, 93);
        this.txtInstallSilent.Name = "txtInstallSilent";
        this.txtInstallSilent.Size = new Size(420, 20);
        this.txtInstallSilent.TabIndex = 4;
        this.txtInstallSilent.TextChanged += new System.EventHandler(this.TxtInstallSilentTextChanged);
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.Location = new Point(44, 77);
        this.label3.Name = "label3";
        this.label3.Size = new Size(271, 13);
        this.label3.TabIndex = 3;
        this.label3.Text = "Transforms (tokens allowed):";
        // 
        // label2
        // 
        this.label2.AutoSize = true;
        this.label2.Location = new Point(44, 38);
        this.label2.Name = "label2";
        this.label2.Size = new Size(252, 13);
        this.label2.TabIndex = 0;
        this.label2.Text = "Command Line Arguments (tokens allowed):";
        // 
        // txtInstallCommand
        // 
        this.txtInstallCommand.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                    | AnchorStyles.Right)));
        this.txtInstallCommand.Location = new Point(47, 54);
        this.txtInstallCommand.Name = "txtInstallCommand";
        this.txtInstallCommand.Size = new Size(420, 20);
        this.txtInstallCommand.TabIndex = 1;
        this.txtInstallCommand.TextChanged += new System.EventHandler(this.TxtInstallCommandTextChanged);
        // 
        // group1
        // 
        this.group1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                    | AnchorStyles.Right)));
        this.group1.Controls.Add(this.chkInstall);
        this.group1.Controls.Add(this.boxInstallUI);
        this.group1.Controls.Add(this.btnOpenMsiUIFolder);
        this.group1.Controls.Add(this.btnInstallHelp);
        this.group1.Controls.Add(this.btnCopyInstallUI);
        this.group1.Controls.Add(this.label2);
        this.group1.Controls.Add(this.btnRunInstallUI);
        this.group1.Controls.Add(this.label3);
        this.group1.Controls.Add(this.label4);
        this.group1.Controls.Add(this.txtInstallSilent);
        this.group1.Controls.Add(this.txtInstallUI);
        this.group1.Controls.Add(this.txtInstallCommand);
        this.group1.Location = new Point(12, 12);
        this.group1.Name = "group1";
        this.group1.Size = new Size(554, 227);
        this.group1.TabIndex = 0;
        this.group1.TabStop = false;
        this.group1.Text = "Install Actions";
        // 
        // boxInstallUI
        // 
        this.boxInstallUI.Image = ImageResources.GetCb0214();
        this.boxInstallUI.Location = new Point(6, 19);
        this.boxInstallUI.Name = "boxInstallUI";
        this.boxInstallUI.Size = new Size(32, 32);
        this.boxInstallUI.SizeMode = PictureBoxSizeMode.CenterImage;
        this.boxInstallUI.TabIndex = 11;
        this.boxInstallUI.TabStop = false;
        // 
        // btnOpenMsiUIFolder
        // 
        this.btnOpenMsiUIFolder.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
        this.btnOpenMsiUIFolder.Location = new Point(473, 91);
        this.btnOpenMsiUIFolder.Name = "btnOpenMsiUIFolder";
        this.btnOpenMsiUIFolder.Size = new Size(75, 23);
        this.btnOpenMsiUIFolder.TabIndex = 5;
        this.btnOpenMsiUIFolder.Text = "View File";
        this.btnOpenMsiUIFolder.UseVisualStyleBackColor = true;
        this.btnOpenMsiUIFolder.Click += new System.EventHandler(this.BtnOpenInstallUiFolderClick);
        // 
        // btnInstallHelp
        // 
        this.btnInstallHelp.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
        this.btnInstallHelp.Location = new Point(473, 52);
        this.btnInstallHelp.Name = "btnInstallHelp";
        this.btnInstallHelp.Size = new Size(75, 23);
        this.btnInstallHelp.TabIndex = 2;
        this.btnInstallHelp.Text = "View File";
        this.btnInstallHelp.UseVisualStyleBackColor = true;
        this.btnInstallHelp.Click += new System.EventHandler(this.BtnInstallHelpClick);
        // 
        // btnCopyInstallUI
        // 
        this.btnCopyInstallUI.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
        this.btnCopyInstallUI.Location = new Point(392, 198);
        this.btnCopyInstallUI.Name = "btnCopyInstallUI";
        this.btnCopyInstallUI.Size = new Size(75, 23);
        this.btnCopyInstallUI.TabIndex = 8;
        this.btnCopyInstallUI.Text = "&Copy";
        this.btnCopyInstallUI.UseVisualStyleBackColor = true;
        this.btnCopyInstallUI.Click += new System.EventHandler(this.BtnCopyInstallUiClick);
        // 
        // btnCancel
        // 
        this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
        this.btnCancel.DialogResult = DialogResult.Cancel;
        this.btnCancel.Location = new Point(404, 482);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new Size(75, 23);
        this.btnCancel.TabIndex = 2;
        this.btnCancel.Text = "Close";
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Click += new System.EventHandler(this.OnClose);
        // 
        // group2
        // 
        this.group2.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                    | AnchorStyles.Right)));
        this.group2.Controls.Add(this.chkUninstall);
        this.group2.Controls.Add(this.boxInstallSilent);
        this.group2.Controls.Add(this.btnOpenMsiSilentFolder);
        this.group2.Controls.Add(this.btnUninstallHelp);
        this.group2.Controls.Add(this.btnCopyUninstallSilent);
        this.group2.Controls.Add(this.label5);
        this.group2.Controls.Add(this.btnRunUninstallSilent);
        this.group2.Controls.Add(this.label7);
        this.group2.Controls.Add(this.label8);
        this.group2.Controls.Add(this.txtUninstallSilent);
        this.group2.Controls.Add(this.txtUninstallUI);
        this.group2.Controls.Add(this.txtUninstallCommand);
        this.group2.Location = new Point(12, 245);
        this.group2.Name = "group2";
        this.group2.Size = new Size(554, 227);
        this.group2.TabIndex = 1;
        this.group2.TabStop = false;
        this.group2.Text = "Uninstall Actions";
        // 
        // boxInstallSilent
        // 
        this.boxInstallSilent.Image = ((Image)(resources.GetObject("boxInstallSilent.Image")));
        this.boxInstallSilent.Location = new Point(6, 19);
        this.boxInstallSilent.Name = "boxInstallSilent";
        this.boxInstallSilent.Size = new Size(32, 32);
        this.boxInstallSilent.SizeMode = PictureBoxSizeMode.CenterImage;
        this.boxInstallSilent.TabIndex = 11;
        this.boxInstallSilent.TabStop = false;
        // 
        // btnOpenMsiSilentFolder
        // 
        this.btnOpenMsiSilentFolder.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
        this.btnOpenMsiSilentFolder.Location = new Point(473, 91);
        this.btnOpenMsiSilentFolder.Name = "btnOpenMsiSilentFolder";
        this.btnOpenMsiSilentFolder.Size = new Size(75, 23);
        this.btnOpenMsiSilentFolder.TabIndex = 5;
        this.btnOpenMsiSilentFolder.Text = "View File";
        this.btnOpenMsiSilentFolder.UseVisualStyleBackColor = true;
        this.btnOpenMsiSilentFolder.Click += new System.EventHandler(this.BtnOpenSilentInstallFolderClick);
        // 
        // btnUninstallHelp
        // 
        this.btnUninstallHelp.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
        this.btnUninstallHelp.Location = new Point(473, 52);
        this.btnUninstallHelp.Name = "btnUninstallHelp";
        this.btnUninstallHelp.Size = new Size(75, 23);
        this.btnUninstallHelp.TabIndex = 2;
        this.btnUninstallHelp.Text = "View File";
        this.btnUninstallHelp.UseVisualStyleBackColor = true;
        this.btnUninstallHelp.Click += new System.EventHandler(this.BtnUninstallHelpClick);
        // 
        // btnCopyUninstallSilent
        // 
        this.btnCopyUninstallSilent.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
        this.btnCopyUninstallSilent.Location = new Point(392, 198);
        this.btnCopyUninstallSilent.Name = "btnCopyUninstallSilent";
        this.btnCopyUninstallSilent.Size = new Size(75, 23);
        this.btnCopyUninstallSilent.TabIndex = 8;
        this.btnCopyUninstallSilent.Text = "&Copy";
        this.btnCopyUninstallSilent.UseVisualStyleBackColor = true;
        this.btnCopyUninstallSilent.Click += new System.EventHandler(this.BtnCopyUninstallSilentClick);
        // 
        // label5
        // 
        this.label5.AutoSize = true;
        this.label5.Location = new Point(44, 38);
        this.label5.Name = "label5";
        this.label5.Size = new Size(252, 13);
        this.label5.TabIndex = 0;
        this.label5.Text = "Command Line Arguments (tokens allowed):";
        // 
        // btnRunUninstallSilent
        // 
        this.btnRunUninstallSilent.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
        this.btnRunUninstallSilent.Location = new Point(473, 198);
        this.btnRunUninstallSilent.Name = "btnRunUninstallSilent";
        this.btnRunUninstallSilent.Size = new Size(75, 23);
        this.btnRunUninstallSilent.TabIndex = 9;
        this.btnRunUninstallSilent.Text = "Test";
        this.btnRunUninstallSilent.UseVisualStyleBackColor = true;
        this.btnRunUninstallSilent.Click += new System.EventHandler(this.BtnRunUninstallSilentClick);
        // 
        // label7
        // 
        this.label7.AutoSize = true;
        this.label7.Location = new Point(44, 77);
        this.label7.Name = "label7";
        this.label7.Size = new Size(271, 13);
        this.label7.TabIndex = 3;
        this.label7.Text = "Transforms (tokens allowed):";
        // 
        // label8
        // 
        this.label8.AutoSize = true;
        this.label8.Location = new Point(44, 116);
        this.label8.Name = "label8";
        this.label8.Size = new Size(80, 13);
        this.label8.TabIndex = 6;
        this.label8.Text = "Command Line:";
        // 
        // txtUninstallSilent
        // 
        this.txtUninstallSilent.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                    | AnchorStyles.Right)));
        this.txtUninstallSilent.Location = new Point(47, 93);
        this.txtUninstallSilent.Name = "txtUninstallSilent";
        this.txtUninstallSilent.Size = new Size(420, 20);
        this.txtUninstallSilent.TabIndex = 4;
        this.txtUninstallSilent.TextChanged += new System.EventHandler(this.TxtUninstallSilentTextChanged);
        // 
        // txtUninstallUI
        // 
        this.txtUninstallUI.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                    | AnchorStyles.Left)
                    | AnchorStyles.Right)));
        this.txtUninstallUI.Location = new Point(47, 132);
        this.txtUninstallUI.Multiline = true;
        this.txtUninstallUI.Name = "txtUninstallUI";
        this.txtUninstallUI.ReadOnly = true;
        this.txtUninstallUI.Size = new Size(501, 60);
        this.txtUninstallUI.TabIndex = 7;
        this.txtUninstallUI.TabStop = false;
        // 
        // txtUninstallCommand
        // 
        this.txtUninstallCommand.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                    | AnchorStyles.Right)));
        this.txtUninstallCommand.Location = new Point(47, 54);
        this.txtUninstallCommand.Name = "txtUninstallCommand";
        this.txtUninstallCommand.Size = new Size(420, 20);
        this.txtUninstallCommand.TabIndex = 1;
        this.txtUninstallCommand.TextChanged += new System.EventHandler(this.TxtUninstallCommandTextChanged);
        // 
        // btnHelp
        // 
        this.btnHelp.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
        this.btnHelp.Location = new Point(485, 482);
        this.btnHelp.Name = "btnHelp";
        this.btnHelp.Size = new Size(75, 23);
        this.btnHelp.TabIndex = 9;
        this.btnHelp.Text = "Help";
        this.btnHelp.UseVisualStyleBackColor = true;
        this.btnHelp.Click += new System.EventHandler(this.BtnHelpClick);
        // 
        // chkInstall
        // 
        this.chkInstall.AutoSize = true;
        this.chkInstall.Location = new Point(47, 199);
        this.chkInstall.Name = "chkInstall";
        this.chkInstall.Size = new Size(123, 17);
        this.chkInstall.TabIndex = 12;
        this.chkInstall.Text = "Elevated privileges";
        this.chkInstall.UseVisualStyleBackColor = true;
        // 
        // chkUninstall
        // 
        this.chkUninstall.AutoSize = true;
        this.chkUninstall.Location = new Point(47, 198);
        this.chkUninstall.Name = "chkUninstall";
        this.chkUninstall.Size = new Size(123, 17);
        this.chkUninstall.TabIndex = 13;
        this.chkUninstall.Text = "Elevated privileges";
        this.chkUninstall.UseVisualStyleBackColor = true;
        // 
        // MsiCommandDialog
        // 
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.btnCancel;
        this.ClientSize = new Size(576, 517);
        this.Controls.Add(this.btnHelp);
        this.Controls.Add(this.group2);
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.group1);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "AdvancedDialog";
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = "Advanced MSI Command Line Actions";
        this.Load += new System.EventHandler(this.MsiCommandDialog_Load);
        this.group1.ResumeLayout(false);
        this.group1.PerformLayout();
        ((ISupportInitialize)(this.boxInstallUI)).EndInit();
        this.group2.ResumeLayout(false);
        this.group2.PerformLayout();
        ((ISupportInitialize)(this.boxInstallSilent)).EndInit();
        this.ResumeLayout(false);
    }
}
