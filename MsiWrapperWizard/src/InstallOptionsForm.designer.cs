using MsiWrapper;

public sealed class InstallOptionsForm : System.Windows.Forms.Form
{
    private bool confirmed;
    private InstallMode mode;
    private string originalFirstText;
    private string originalSecondText;
    private string originalThirdText;
    private string originalFourthText;
    private string originalFifthText;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    public InstallOptionsForm()
    {
        InitializeComponent();
    }

    public bool IsConfirmed()
    {
        return confirmed;
    }

    private void SetConfirmed(bool value)
    {
        confirmed = value;
    }

    private void InstallOptionsForm_Load(object sender, System.EventArgs e)
    {
        this.Text = GetMode().ToString();
        SetConfirmed(false);
        originalFirstText = GetFirstText();
        originalSecondText = GetSecondText();
        originalThirdText = GetThirdText();
        originalFourthText = GetFourthText();
        originalFifthText = GetFifthText();
    }

    private void UpdateControlState()
    {
        grpBoxLaunchConditions.Enabled = GetMode() == InstallMode.Install;
    }

    public InstallMode GetMode()
    {
        return mode;
    }

    public void SetMode(InstallMode value)
    {
        mode = value;
        UpdateControlState();
    }

    public string GetFirstText()
    {
        return txtBoxFirst.Text;
    }

    public void SetFirstText(string value)
    {
        txtBoxFirst.Text = value;
    }

    public string GetSecondText()
    {
        return txtBoxSecond.Text;
    }

    public void SetSecondText(string value)
    {
        txtBoxSecond.Text = value;
    }

    public string GetThirdText()
    {
        return txtBoxThird.Text;
    }

    public void SetThirdText(string value)
    {
        txtBoxThird.Text = value;
    }

    public string GetFourthText()
    {
        return txtBoxFourth.Text;
    }

    public void SetFourthText(string value)
    {
        txtBoxFourth.Text = value;
    }

    public string GetFifthText()
    {
        return txtBoxOsVersion.Text;
    }

    public void SetFifthText(string value)
    {
        txtBoxOsVersion.Text = value;
    }

    public bool HasAnyText()
    {
        return !string.IsNullOrEmpty(GetFirstText()) || !string.IsNullOrEmpty(GetSecondText()) || !string.IsNullOrEmpty(GetThirdText()) || !string.IsNullOrEmpty(GetFourthText()) || !string.IsNullOrEmpty(GetFifthText());
    }

    private void cmdConfigOk_Click(object sender, System.EventArgs e)
    {
        SetConfirmed(true);
        Close();
    }

    private void cmdConfigCancel_Click(object sender, System.EventArgs e)
    {
        SetConfirmed(false);
        Close();
    }

    private void InstallOptionsForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
    {
        if (!IsConfirmed())
        {
            SetFirstText(originalFirstText);
            SetSecondText(originalSecondText);
            SetThirdText(originalThirdText);
            SetFourthText(originalFourthText);
            SetFifthText(originalFifthText);
        }
    }

    private void cmdConfigHelp_Click(object sender, System.EventArgs e)
    {
        Utility.OpenWebSite(Utility.LinkTarget.Help, new object[] { "" });
    }

    private void txtBoxOsVersion_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (!System.Text.RegularExpressions.Regex.IsMatch(txtBoxOsVersion.Text, ""))
        {
            System.Windows.Forms.MessageBox.Show(this, "" + System.Environment.NewLine + System.Environment.NewLine + "", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            e.Cancel = true;
        }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallOptionsForm));
        this.cmdConfigCancel = new System.Windows.Forms.Button();
        this.cmdConfigOk = new System.Windows.Forms.Button();
        this.cmdConfigHelp = new System.Windows.Forms.Button();
        this.grpBoxOptions = new System.Windows.Forms.GroupBox();
        this.lblFourthInformation = new System.Windows.Forms.Label();
        this.lblThirdInformation = new System.Windows.Forms.Label();
        this.lblSecondInformation = new System.Windows.Forms.Label();
        this.lblFirstInformation = new System.Windows.Forms.Label();
        this.txtBoxFourth = new System.Windows.Forms.TextBox();
        this.lblFourth = new System.Windows.Forms.Label();
        this.txtBoxThird = new System.Windows.Forms.TextBox();
        this.lblThird = new System.Windows.Forms.Label();
        this.txtBoxSecond = new System.Windows.Forms.TextBox();
        this.lblSecond = new System.Windows.Forms.Label();
        this.txtBoxFirst = new System.Windows.Forms.TextBox();
        this.lblFirst = new System.Windows.Forms.Label();
        this.lblOptionsInformation = new System.Windows.Forms.Label();
        this.txtBoxOsVersion = new System.Windows.Forms.TextBox();
        this.lblOsVersion = new System.Windows.Forms.Label();
        this.lblOsVersionInfo = new System.Windows.Forms.Label();
        this.lblOsVersionInformation = new System.Windows.Forms.Label();
        this.grpBoxLaunchConditions = new System.Windows.Forms.GroupBox();
        this.grpBoxOptions.SuspendLayout();
        this.grpBoxLaunchConditions.SuspendLayout();
        this.SuspendLayout();
        // 
        // cmdConfigCancel
        // 
        this.cmdConfigCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.cmdConfigCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cmdConfigCancel.Location = new System.Drawing.Point(374, 508);
        this.cmdConfigCancel.Name = "cmdConfigCancel";
        this.cmdConfigCancel.Size = new System.Drawing.Size(75, 23);
        this.cmdConfigCancel.TabIndex = 3;
        this.cmdConfigCancel.Text = "Cancel";
        this.cmdConfigCancel.UseVisualStyleBackColor = true;
        this.cmdConfigCancel.Click += new System.EventHandler(this.cmdConfigCancel_Click);
        // 
        // cmdConfigOk
        // 
        this.cmdConfigOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.cmdConfigOk.Location = new System.Drawing.Point(293, 508);
        this.cmdConfigOk.Name = "cmdConfigOk";
        this.cmdConfigOk.Size = new System.Drawing.Size(75, 23);
        this.cmdConfigOk.TabIndex = 2;
        this.cmdConfigOk.Text = "OK";
        this.cmdConfigOk.UseVisualStyleBackColor = true;
        this.cmdConfigOk.Click += new System.EventHandler(this.cmdConfigOk_Click);
        // 
        // cmdConfigHelp
        // 
        this.cmdConfigHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.cmdConfigHelp.DialogResult = System.Windows.Forms.DialogResult.None;
        this.cmdConfigHelp.Location = new System.Drawing.Point(212, 508);
        this.cmdConfigHelp.Name = "cmdConfigHelp";
        this.cmdConfigHelp.Size = new System.Drawing.Size(75, 23);
        this.cmdConfigHelp.TabIndex = 1;
        this.cmdConfigHelp.Text = "Help";
        this.cmdConfigHelp.UseVisualStyleBackColor = true;
        this.cmdConfigHelp.Click += new System.EventHandler(this.cmdConfigHelp_Click);
        // 
        // grpBoxOptions
        // 
        this.grpBoxOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.grpBoxOptions.Controls.Add(this.lblFourthInformation);
        this.grpBoxOptions.Controls.Add(this.lblThirdInformation);
        this.grpBoxOptions.Controls.Add(this.lblSecondInformation);
        this.grpBoxOptions.Controls.Add(this.lblFirstInformation);
        this.grpBoxOptions.Controls.Add(this.txtBoxFourth);
        this.grpBoxOptions.Controls.Add(this.lblFourth);
        this.grpBoxOptions.Controls.Add(this.txtBoxThird);
        this.grpBoxOptions.Controls.Add(this.lblThird);
        this.grpBoxOptions.Controls.Add(this.txtBoxSecond);
        this.grpBoxOptions.Controls.Add(this.lblSecond);
        this.grpBoxOptions.Controls.Add(this.txtBoxFirst);
        this.grpBoxOptions.Controls.Add(this.lblFirst);
        this.grpBoxOptions.Controls.Add(this.lblOptionsInformation);
        this.grpBoxOptions.Location = new System.Drawing.Point(12, 12);
        this.grpBoxOptions.Name = "grpBoxOptions";
        this.grpBoxOptions.Size = new System.Drawing.Size(439, 327);
        this.grpBoxOptions.TabIndex = 0;
        this.grpBoxOptions.TabStop = false;
        this.grpBoxOptions.Text = "";
        // 
        // lblFourthInformation
        // 
        this.lblFourthInformation.AutoSize = true;
        this.lblFourthInformation.ForeColor = System.Drawing.SystemColors.GrayText;
        this.lblFourthInformation.Location = new System.Drawing.Point(6, 294);
        this.lblFourthInformation.Name = "lblFourthInformation";
        this.lblFourthInformation.Size = new System.Drawing.Size(223, 13);
        this.lblFourthInformation.TabIndex = 12;
        this.lblFourthInformation.Text = "";
        // 
        // lblThirdInformation
        // 
        this.lblThirdInformation.AutoSize = true;
        this.lblThirdInformation.ForeColor = System.Drawing.SystemColors.GrayText;
        this.lblThirdInformation.Location = new System.Drawing.Point(6, 230);
        this.lblThirdInformation.Name = "lblThirdInformation";
        this.lblThirdInformation.Size = new System.Drawing.Size(196, 13);
        this.lblThirdInformation.TabIndex = 9;
        this.lblThirdInformation.Text = "";
        // 
        // lblSecondInformation
        // 
        this.lblSecondInformation.AutoSize = true;
        this.lblSecondInformation.ForeColor = System.Drawing.SystemColors.GrayText;
        this.lblSecondInformation.Location = new System.Drawing.Point(6, 166);
        this.lblSecondInformation.Name = "lblSecondInformation";
        this.lblSecondInformation.Size = new System.Drawing.Size(169, 13);
        this.lblSecondInformation.TabIndex = 6;
        this.lblSecondInformation.Text = "";
        // 
        // lblFirstInformation
        // 
        this.lblFirstInformation.AutoSize = true;
        this.lblFirstInformation.ForeColor = System.Drawing.SystemColors.GrayText;
        this.lblFirstInformation.Location = new System.Drawing.Point(6, 102);
        this.lblFirstInformation.Name = "lblFirstInformation";
        this.lblFirstInformation.Size = new System.Drawing.Size(137, 13);
        this.lblFirstInformation.TabIndex = 3;
        this.lblFirstInformation.Text = "";
        // 
        // txtBoxFourth
        // 
        this.txtBoxFourth.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.txtBoxFourth.Location = new System.Drawing.Point(9, 271);
        this.txtBoxFourth.Name = "txtBoxFourth";
        this.txtBoxFourth.Size = new System.Drawing.Size(424, 20);
        this.txtBoxFourth.TabIndex = 11;
        // 
        // lblFourth
        // 
        this.lblFourth.AutoSize = true;
        this.lblFourth.Location = new System.Drawing.Point(6, 255);
        this.lblFourth.Name = "lblFourth";
        this.lblFourth.Size = new System.Drawing.Size(40, 13);
        this.lblFourth.TabIndex = 10;
        this.lblFourth.Text = "";
        // 
        // txtBoxThird
        // 
        this.txtBoxThird.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.txtBoxThird.Location = new System.Drawing.Point(9, 207);
        this.txtBoxThird.Name = "txtBoxThird";
        this.txtBoxThird.Size = new System.Drawing.Size(424, 20);
        this.txtBoxThird.TabIndex = 8;
        // 
        // lblThird
        // 
        this.lblThird.AutoSize = true;
        this.lblThird.Location = new System.Drawing.Point(6, 191);
        this.lblThird.Name = "lblThird";
        this.lblThird.Size = new System.Drawing.Size(68, 13);
        this.lblThird.TabIndex = 7;
        this.lblThird.Text = "";
        // 
        // txtBoxSecond
        // 
        this.txtBoxSecond.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.txtBoxSecond.Location = new System.Drawing.Point(9, 143);
        this.txtBoxSecond.Name = "txtBoxSecond";
        this.txtBoxSecond.Size = new System.Drawing.Size(418, 20);
        this.txtBoxSecond.TabIndex = 5;
        // 
        // lblSecond
        // 
        this.lblSecond.AutoSize = true;
        this.lblSecond.Location = new System.Drawing.Point(6, 127);
        this.lblSecond.Name = "lblSecond";
        this.lblSecond.Size = new System.Drawing.Size(50, 13);
        this.lblSecond.TabIndex = 4;
        this.lblSecond.Text = "";
        // 
        // txtBoxFirst
        // 
        this.txtBoxFirst.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.txtBoxFirst.Location = new System.Drawing.Point(9, 79);
        this.txtBoxFirst.Name = "txtBoxFirst";
        this.txtBoxFirst.Size = new System.Drawing.Size(424, 20);
        this.txtBoxFirst.TabIndex = 2;
        // 
        // lblFirst
        // 
        this.lblFirst.AutoSize = true;
        this.lblFirst.Location = new System.Drawing.Point(6, 63);
        this.lblFirst.Name = "lblFirst";
        this.lblFirst.Size = new System.Drawing.Size(38, 13);
        this.lblFirst.TabIndex = 1;
        this.lblFirst.Text = "";
        // 
        // lblOptionsInformation
        // 
        this.lblOptionsInformation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.lblOptionsInformation.Location = new System.Drawing.Point(6, 26);
        this.lblOptionsInformation.Name = "lblOptionsInformation";
        this.lblOptionsInformation.Size = new System.Drawing.Size(427, 37);
        this.lblOptionsInformation.TabIndex = 0;
        this.lblOptionsInformation.Text = "";
        // 
        // txtBoxOsVersion
        // 
        this.txtBoxOsVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.txtBoxOsVersion.Location = new System.Drawing.Point(9, 95);
        this.txtBoxOsVersion.Name = "txtBoxOsVersion";
        this.txtBoxOsVersion.Size = new System.Drawing.Size(424, 20);
        this.txtBoxOsVersion.TabIndex = 0;
        this.txtBoxOsVersion.Validating += new System.ComponentModel.CancelEventHandler(this.txtBoxOsVersion_Validating);
        // 
        // lblOsVersion
        // 
        this.lblOsVersion.AutoSize = true;
        this.lblOsVersion.Location = new System.Drawing.Point(6, 79);
        this.lblOsVersion.Name = "lblOsVersion";
        this.lblOsVersion.Size = new System.Drawing.Size(97, 13);
        this.lblOsVersion.TabIndex = 1;
        this.lblOsVersion.Text = "Minimum Operating System Version";
        // 
        // lblOsVersionInfo
        // 
        this.lblOsVersionInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.lblOsVersionInfo.Location = new System.Drawing.Point(6, 26);
        this.lblOsVersionInfo.Name = "lblOsVersionInfo";
        this.lblOsVersionInfo.Size = new System.Drawing.Size(427, 44);
        this.lblOsVersionInfo.TabIndex = 2;
        this.lblOsVersionInfo.Text = resources.GetString("lblOsVersionInfo.Text");
        // 
        // lblOsVersionInformation
        // 
        this.lblOsVersionInformation.AutoSize = true;
        this.lblOsVersionInformation.Font = new System.Drawing.Font("", 7F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblOsVersionInformation.ForeColor = System.Drawing.SystemColors.GrayText;
        this.lblOsVersionInformation.Location = new System.Drawing.Point(6, 118);
        this.lblOsVersionInformation.Name = "lblOsVersionInformation";
        this.lblOsVersionInformation.Size = new System.Drawing.Size(169, 13);
        this.lblOsVersionInformation.TabIndex = 3;
        this.lblOsVersionInformation.Text = "e.g. 6.1.7601";
        // 
        // grpBoxLaunchConditions
        // 
        this.grpBoxLaunchConditions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.grpBoxLaunchConditions.Controls.Add(this.lblOsVersionInformation);
        this.grpBoxLaunchConditions.Controls.Add(this.lblOsVersionInfo);
        this.grpBoxLaunchConditions.Controls.Add(this.lblOsVersion);
        this.grpBoxLaunchConditions.Controls.Add(this.txtBoxOsVersion);
        this.grpBoxLaunchConditions.Location = new System.Drawing.Point(12, 345);
        this.grpBoxLaunchConditions.Name = "grpBoxLaunchConditions";
        this.grpBoxLaunchConditions.Size = new System.Drawing.Size(439, 151);
        this.grpBoxLaunchConditions.TabIndex = 4;
        this.grpBoxLaunchConditions.TabStop = false;
        this.grpBoxLaunchConditions.Text = "Launch Conditions";
        // 
        // InstallOptionsForm
        // 
        this.AcceptButton = this.cmdConfigOk;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.cmdConfigCancel;
        this.ClientSize = new System.Drawing.Size(461, 543);
        this.Controls.Add(this.grpBoxLaunchConditions);
        this.Controls.Add(this.grpBoxOptions);
        this.Controls.Add(this.cmdConfigHelp);
        this.Controls.Add(this.cmdConfigCancel);
        this.Controls.Add(this.cmdConfigOk);
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.Name = "InstallOptionsForm";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Advanced Options";
        this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.InstallOptionsForm_FormClosed);
        this.Load += new System.EventHandler(this.InstallOptionsForm_Load);
        this.grpBoxOptions.ResumeLayout(false);
        this.grpBoxOptions.PerformLayout();
        this.grpBoxLaunchConditions.ResumeLayout(false);
        this.grpBoxLaunchConditions.PerformLayout();
        this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.Button cmdConfigCancel;
    private System.Windows.Forms.Button cmdConfigOk;
    private System.Windows.Forms.Button cmdConfigHelp;
    private System.Windows.Forms.GroupBox grpBoxOptions;
    private System.Windows.Forms.Label lblFourthInformation;
    private System.Windows.Forms.Label lblThirdInformation;
    private System.Windows.Forms.Label lblSecondInformation;
    private System.Windows.Forms.Label lblFirstInformation;
    private System.Windows.Forms.TextBox txtBoxFourth;
    private System.Windows.Forms.Label lblFourth;
    private System.Windows.Forms.TextBox txtBoxThird;
    private System.Windows.Forms.Label lblThird;
    private System.Windows.Forms.TextBox txtBoxSecond;
    private System.Windows.Forms.Label lblSecond;
    private System.Windows.Forms.TextBox txtBoxFirst;
    private System.Windows.Forms.Label lblFirst;
    private System.Windows.Forms.Label lblOptionsInformation;
    private System.Windows.Forms.TextBox txtBoxOsVersion;
    private System.Windows.Forms.Label lblOsVersion;
    private System.Windows.Forms.Label lblOsVersionInfo;
    private System.Windows.Forms.Label lblOsVersionInformation;
    private System.Windows.Forms.GroupBox grpBoxLaunchConditions;

    public enum InstallMode
    {
        Install = 0,
        Uninstall = 1,
    }
}
