/*
 * Defines the wizard's main window, whose pages sit in a tab control with hidden headers, together
 * with the state it receives from Launcher and an update check. The constructor stores the
 * temporary work directory and any settings loaded from the command line, and creates its own
 * license client. UpdateCheckStateMachine fetches the latest version string over HTTP with TLS 1.2
 * enabled, compares it with the running product version and reports the outcome through
 * ShowUpdateResult. It pauses on the download and resumes in MoveNext, keeping its HTTP client
 * alive across the pause.
 */
using Microsoft.VisualBasic.PowerPacks;
using MsiWrapper;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Net;

public sealed partial class MainForm : Form
{
    /// <summary>
    /// Holds the temporary directory Launcher created for this run; Launcher deletes it after the
    /// form closes, so nothing stored there outlives the window.
    /// </summary>
    private string workPath;

    /// <summary>
    /// Holds the settings loaded from the command line before the form opened, or null when none
    /// were given.
    /// </summary>
    private Settings postLoadSettings;

    private string settingsFilePath;

    private MsiWrapperLicenseClient licenseClient;

    private ActionForm firstActionForm;

    private ActionForm secondActionForm;

    private IContainer components;

    /// <summary>
    /// Its tab headers are suppressed at run time, so the user cannot pick a page by clicking its
    /// header.
    /// </summary>
    private NoHeaderTabControl tabControl;

    private TabPage tabPage1;

    private TabPage tabPage2;

    private Label label1;

    private Button button1;

    private TabPage tabPage3;

    private TabPage tabPage4;

    private TabPage tabPage5;

    private TabPage tabPage6;

    private TabPage tabPage7;

    private Button button2;

    private Label label2;

    private TextBox textBox1;

    private Button button3;

    private Label label3;

    private TextBox textBox2;

    private Button button4;

    private Label label4;

    private TextBox textBox3;

    private Label label5;

    private TextBox textBox4;

    private TextBox textBox5;

    private Label label6;

    private Label label7;

    private TextBox textBox6;

    private TextBox textBox7;

    private Label label8;

    private Label label9;

    private TextBox textBox8;

    private Label label10;

    private TextBox textBox9;

    private Panel panel1;

    private Label label11;

    private Label label12;

    private PictureBox pictureBox1;

    private Label label13;

    private PictureBox pictureBox2;

    private Button button5;

    private Label label14;

    private TextBox textBox10;

    private TabPage tabPage8;

    private TextBox textBox11;

    private Label label15;

    private TextBox textBox12;

    private Label label16;

    private TextBox textBox13;

    private Label label17;

    private TextBox textBox14;

    private Label label18;

    private Button button6;

    private Label label19;

    private TextBox textBox15;

    private Button button7;

    private Button button8;

    private Button button9;

    private ShapeContainer shapeContainer1;

    private LineShape lineShape1;

    private LineShape lineShape2;

    private Label label20;

    private TextBox textBox16;

    private Button button10;

    private PictureBox pictureBox3;

    private PictureBox pictureBox4;

    private PictureBox pictureBox5;

    private PictureBox pictureBox6;

    private Label label21;

    private Button button11;

    private Button button12;

    private Label label22;

    private PictureBox pictureBox7;

    private PictureBox pictureBox8;

    private PictureBox pictureBox9;

    private Button button13;

    private Label label23;

    private TextBox textBox17;

    private OpenFileDialog openFileDialog;

    private SaveFileDialog saveFileDialog;

    private ToolTip toolTip;

    private Button button14;

    private Button button15;

    private PictureBox pictureBox10;

    private Button button16;

    private DetectionComboBox detectionComboBox1;

    private DetectionComboBox detectionComboBox2;

    private DetectionComboBox detectionComboBox3;

    private DetectionComboBox detectionComboBox4;

    private DetectionComboBox detectionComboBox5;

    private DetectionComboBox detectionComboBox6;

    private DetectionComboBox detectionComboBox7;

    private DetectionComboBox detectionComboBox8;

    private DetectionComboBox detectionComboBox9;

    private TabPage tabPage9;

    private CheckBox checkBox1;

    private CheckBox checkBox2;

    private CheckBox checkBox3;

    private GroupBox groupBox1;

    private CheckBox checkBox4;

    private Button button17;

    private CheckBox checkBox5;

    private Button button18;

    private Button button19;

    private Label label24;

    private CheckBox checkBox6;

    private TabPage tabPage10;

    private Label label25;

    private ComboBox comboBox1;

    private CheckBox checkBox7;

    private Label label26;

    private ComboBox comboBox2;

    private Label label27;

    private ComboBox comboBox3;

    private PictureBox pictureBox11;

    private PictureBox pictureBox12;

    private Label label28;

    private Label label29;

    private ComboBox comboBox4;

    private TabPage tabPage11;

    private Label label30;

    private Label label31;

    private TextBox textBox18;

    private Label label32;

    private TextBox textBox19;

    private PictureBox pictureBox13;

    private LinkLabel linkLabel1;

    private ImageList imageList;

    private Label label33;

    private LinkLabel linkLabel2;

    private LinkLabel linkLabel3;

    private LinkLabel linkLabel4;

    private LinkLabel linkLabel5;

    private Label label34;

    private Label label35;

    private ComboBox comboBox5;

    private TabPage tabPage12;

    private PictureBox pictureBox14;

    private Label label36;

    private Label label37;

    private Label label38;

    private ComboBox comboBox6;

    private Label label39;

    private ComboBox comboBox7;

    private Label label40;

    private Label label41;

    public MainForm(string wipPath, bool registered, Settings postLoadSettings)
    {
        InitializeComponent();
        workPath = wipPath;
        this.postLoadSettings = postLoadSettings;
        licenseClient = new MsiWrapperLicenseClient();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Drives the update check as a resumable method: any state other than 0 starts a new check, 0
    /// means the download is pending, -1 means it has resumed, and -2 means it has finished.
    /// </summary>
    private struct UpdateCheckStateMachine : IAsyncStateMachine
    {
        public int state;

        public AsyncVoidMethodBuilder builder;

        public MainForm owner;

        /// <summary>
        /// Kept as a field so the same client survives from the call that starts the download to
        /// the call that resumes after it.
        /// </summary>
        private HttpClient client;

        /// <summary>
        /// Holds the running product version across the pause; it is cleared once the result is
        /// shown.
        /// </summary>
        private Version currentVersion;

        private TaskAwaiter<string> pendingAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            int num = state;
            MainForm form = owner;
            try
            {
                try
                {
                    if (num != 0)
                    {
                        // Enables TLS 1.2 for the whole process before the first request,
                        // replacing any protocols previously set on ServicePointManager.
                        ServicePointManager.Expect100Continue = true;
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                        client = new HttpClient();
                    }

                    try
                    {
                        try
                        {
                            TaskAwaiter<string> awaiter;
                            if (num != 0)
                            {
                                currentVersion = new Version(AssemblyInfo.GetFileVersionInfo().ProductVersion);
                                string text = string.Format(Strings.Get(-917744828), currentVersion);
                                awaiter = client.GetStringAsync(text).GetAwaiter();

                                // When the download is still running, the awaiter is stored, state
                                // becomes 0 and MoveNext returns; the builder calls MoveNext again
                                // on completion, which then takes the else branch.
                                if (!awaiter.IsCompleted)
                                {
                                    num = (state = 0);
                                    pendingAwaiter = awaiter;
                                    builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                    return;
                                }
                            }
                            else
                            {
                                awaiter = pendingAwaiter;
                                pendingAwaiter = default(TaskAwaiter<string>);
                                // Setting state to -1 on resume lets the finally block dispose the
                                // client after this pass.
                                num = (state = -1);
                            }

                            string result = awaiter.GetResult();
                            // The response must parse as a Version; otherwise the FormatException
                            // ends the check through the empty catch, with no message shown.
                            var version = new Version(result);
                            if (currentVersion < version)
                                form.ShowUpdateResult(string.Concat(Strings.Get(-917744872), version.ToString(), Strings.Get(-917744851)), ResultKind.Update);
                            else
                                form.ShowUpdateResult(Strings.Get(-917746477), ResultKind.NoUpdate);

                            Console.WriteLine(result);
                            currentVersion = null;
                        }
                        catch (HttpRequestException ex)
                        {
                            // The network failure is rewrapped with a prefixed message, and the
                            // enclosing empty catch absorbs that exception too.
                            throw new Exception(Strings.Get(-917746442) + ex.Message);
                        }
                    }
                    finally
                    {
                        // While MoveNext is returning to wait, num is 0, so the client is kept for
                        // the resumed call; after resuming, num is -1 and the client is disposed.
                        if (num < 0 && client != null)
                            ((IDisposable)client).Dispose();
                    }

                    client = null;
                }
                catch
                {
                }
            }
            catch (Exception exception)
            {
                state = -2;
                builder.SetException(exception);
                return;
            }
            // Reached after any completed or abandoned check, since the inner catch absorbs
            // exceptions; state -2 marks the machine as finished.
            state = -2;
            builder.SetResult();
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            // Lets the builder attach the boxed copy of this struct, so resumption runs against
            // the same state.
            builder.SetStateMachine(stateMachine);
        }
    }
}
