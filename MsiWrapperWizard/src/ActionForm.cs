/*
 * Defines a dialog form that keeps an install or uninstall mode, a confirmation flag and five
 * string values alongside its designer-built buttons, text boxes and link labels. It starts in
 * Install mode, unconfirmed, and releases its component container when disposed.
 */
using System.ComponentModel;
using System.Windows.Forms;

public sealed partial class ActionForm : Form
{
    public enum ActionMode
    {
        Install,
        Uninstall
    }

    private bool confirmed = false;

    private ActionMode mode = ActionMode.Install;

    private string firstValue;

    private string secondValue;

    private string thirdValue;

    private string fourthValue;

    private string fifthValue;

    private IContainer components;

    private Button button1;

    private Button button2;

    private Button button3;

    private GroupBox groupBox1;

    private Label label1;

    private Label label2;

    private Label label3;

    private Label label4;

    private TextBox textBox1;

    private Label label5;

    private TextBox textBox2;

    private Label label6;

    private TextBox textBox3;

    private Label label7;

    private TextBox textBox4;

    private Label label8;

    private Label label9;

    private TextBox textBox5;

    private Label label10;

    private Label label11;

    private Label label12;

    private GroupBox groupBox2;

    private LinkLabel linkLabel1;

    private LinkLabel linkLabel2;

    private LinkLabel linkLabel3;

    private LinkLabel linkLabel4;

    public ActionForm()
    {
        InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        // The container is released only on an explicit Dispose, not during finalization, and is
        // skipped when it is null.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
