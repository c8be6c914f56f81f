/*
 * Starts the wizard: it parses the command line, asks the license client whether the product is
 * registered, and runs MainForm with a fresh temporary work directory and optional preloaded
 * settings. Any exception is shown in a message box and gives exit code 1. The work directory is
 * deleted when the form closes or fails.
 */
using MsiWrapper;
using System;
using System.IO;
using System.Windows.Forms;

internal static class Launcher
{
    [STAThread]
    private static int Main(string[] args)
    {
        try
        {
            SolroNor.CommandLine.CommandLineDictionary commandLineDictionary = SolroNor.CommandLine.Parser.Parse(args, false);
            return Run(IsRegistered(), commandLineDictionary);
        }
        catch (Exception ex)
        {
            MessageBox.Show(string.Format(Strings.Get(-917749358), ex.Message), Helpers.AssemblyInformation.Attributes.GetProduct(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return 1;
        }
    }

    private static bool IsRegistered()
    {
        MsiWrapperLicenseClient msiWrapperLicenseClient = new MsiWrapperLicenseClient();
        return msiWrapperLicenseClient.IsRegistered();
    }

    private static int Run(bool registered, SolroNor.CommandLine.CommandLineDictionary args)
    {
        string text = null;
        try
        {
            // A new GUID per run gives each instance its own folder under the temp path.
            text = Path.Combine(Path.GetTempPath(), Strings.Get(-917739181) + Guid.NewGuid().ToString(Strings.Get(-917739163)));
            if (!Directory.Exists(text))
            {
                Directory.CreateDirectory(text);
            }
            Settings settings = null;
            string text2 = null;
            // Settings are loaded only when the option is present and not blank; otherwise
            // MainForm receives null.
            if (args.ContainsKey(Strings.Get(-917739139)) && !string.IsNullOrWhiteSpace(args[Strings.Get(-917739139)]))
            {
                text2 = args[Strings.Get(-917739139)];
                settings = new Settings(text);
                settings.Load(text2, false, null);
            }
            // These calls must come before the first window is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(text, registered, settings));
            return 0;
        }
        catch
        {
            throw;
        }
        finally
        {
            // This runs even when the form throws, so the folder and everything in it is removed
            // before the exception reaches Main.
            if (!string.IsNullOrEmpty(text) && Directory.Exists(text))
            {
                Directory.Delete(text, true);
            }
        }
    }
}
