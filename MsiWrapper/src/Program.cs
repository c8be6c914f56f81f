/*
 * Runs a console tool that reads a settings file, builds an installer package from it and reports
 * the result in colored console text. Main parses the arguments and either prints help or hands
 * them to Build; both paths start by printing a header that shows the registration status. Build
 * checks the settings file, picks or creates a work folder, loads settings, detects properties,
 * and then calls MsiTool.Build. Input problems are raised as CommandException, and other failures
 * as plain exceptions. Main turns both into exit code 1, and the console color is set back to gray
 * on every path.
 */
using System;
using System.IO;
using System.Text;
using SolroNor.CommandLine;
using MsiWrapper;

sealed class Program
{
    static void PrintHeader()
    {
        Console.ForegroundColor = ConsoleColor.White;
        Console.WriteLine();
        Console.WriteLine(string.Format(StringDecryptor.Decrypt(-1915414651), Helpers.AssemblyInformation.Attributes.GetProduct(), Helpers.AssemblyInformation.Attributes.GetVersion()));
        Console.WriteLine(string.Format(StringDecryptor.Decrypt(-1915414605), Helpers.AssemblyInformation.Attributes.GetCopyright(), Helpers.AssemblyInformation.Attributes.GetCompany()));
        IsRegistered();

        var licenseClient = new MsiWrapperLicenseClient();
        if (licenseClient.IsRegistered())
        {
            Console.WriteLine(string.Format(StringDecryptor.Decrypt(-1915414621), licenseClient.ScrambledKey()));
        }
        else
        {
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine(StringDecryptor.Decrypt(-1915414950));
            Console.WriteLine(MsiUtility.UnregisteredNote);
        }

        Console.WriteLine();
        // Set the color back to gray so that later output is not left white or yellow.
        Console.ForegroundColor = ConsoleColor.Gray;
    }

    /// <summary>
    /// Marks the main thread as a single-threaded apartment.
    /// </summary>
    [STAThread]
    static int Main(string[] args)
    {
        // The registration status is read once here and passed to Build, where it reaches both
        // MsiTool.Build and the warning text.
        bool registered = false;
        try
        {
            registered = IsRegistered();
            CommandLineDictionary arguments = Parser.Parse(args, false);
            // An empty argument list, or any one of three switches, shows the header and usage and
            // exits with 0 without building anything.
            if (arguments.Count == 0 ||
                arguments.ContainsKey(StringDecryptor.Decrypt(-1915415027)) ||
                arguments.ContainsKey(StringDecryptor.Decrypt(-1915414986)) ||
                arguments.ContainsKey(StringDecryptor.Decrypt(-1915414977)))
            {
                PrintHeader();
                PrintUsage();
                return 0;
            }

            Build(registered, arguments);
            return 0;
        }
        catch (CommandException ex)
        {
            // A CommandException means the arguments or settings file were wrong, so a follow-up
            // hint line is printed in gray after the red message.
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine(ex.Message);
            Console.ForegroundColor = ConsoleColor.Gray;
            Console.WriteLine();
            Console.WriteLine(StringDecryptor.Decrypt(-1915414998));
            return 1;
        }
        catch (Exception ex)
        {
            // Every other failure lands here, including the Exception thrown by Build when
            // MsiTool.Build reports failure. Only its message is shown.
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine(ex.Message);
            return 1;
        }
        finally
        {
            // Runs after each return above as well, so the console never stays red.
            Console.ForegroundColor = ConsoleColor.Gray;
        }
    }

    static void PrintUsage()
    {
        // Only the bare executable name is kept, and it goes into the two formatted example lines
        // below.
        string fileName = Path.GetFileName(Helpers.AssemblyInformation.Attributes.GetFileName());
        // The whole usage text is built in memory and written with a single Console.Write.
        var usage = new StringBuilder(StringDecryptor.Decrypt(-1915414834));
        usage.AppendLine();
        usage.AppendLine();
        usage.AppendLine(StringDecryptor.Decrypt(-1915414815));
        usage.AppendLine(StringDecryptor.Decrypt(-1915416236));
        usage.AppendLine();
        usage.AppendLine(StringDecryptor.Decrypt(-1915416194));
        usage.AppendLine();
        usage.AppendLine();
        usage.AppendLine(StringDecryptor.Decrypt(-1915416276));
        usage.AppendLine();
        usage.AppendLine(string.Format(StringDecryptor.Decrypt(-1915416103), fileName));
        usage.AppendLine();
        usage.AppendLine(StringDecryptor.Decrypt(-1915416078));
        usage.AppendLine(StringDecryptor.Decrypt(-1915416170));
        usage.AppendLine(StringDecryptor.Decrypt(-1915416500));
        usage.AppendLine(StringDecryptor.Decrypt(-1915416549));
        usage.AppendLine();
        usage.AppendLine();
        usage.AppendLine(StringDecryptor.Decrypt(-1915416532));
        usage.AppendLine();
        usage.AppendLine(string.Format(StringDecryptor.Decrypt(-1915416357), fileName));
        usage.AppendLine();
        usage.AppendLine();
        usage.AppendLine(StringDecryptor.Decrypt(-1915416325));
        usage.AppendLine();
        usage.AppendLine(StringDecryptor.Decrypt(-1915416339));
        usage.AppendLine(StringDecryptor.Decrypt(-1915416417));
        usage.AppendLine();
        usage.AppendLine(StringDecryptor.Decrypt(-1915416433));
        usage.AppendLine();
        usage.AppendLine();
        Console.Write(usage.ToString());
    }

    static bool IsRegistered()
    {
        return new MsiWrapperLicenseClient().IsRegistered();
    }

    /// <summary>
    /// Parameter registered is passed on unchanged to MsiTool.Build and MsiUtility.GetWarnings. The
    /// finally block deletes the work folder only when this method created it.
    /// </summary>
    static void Build(bool registered, CommandLineDictionary arguments)
    {
        string workFolder = null;
        bool temporaryFolder = false;
        try
        {
            PrintHeader();

            string settingsFile = null;
            // The settings file is required. A missing, empty or whitespace-only value and a path
            // that does not exist both throw CommandException, so Main adds the usage hint.
            if (arguments.ContainsKey(StringDecryptor.Decrypt(-1915415689)))
            {
                settingsFile = arguments[StringDecryptor.Decrypt(-1915415689)];
            }

            if (string.IsNullOrWhiteSpace(settingsFile))
            {
                throw new CommandException(StringDecryptor.Decrypt(-1915415708));
            }

            if (!File.Exists(settingsFile))
            {
                throw new CommandException(string.Format(StringDecryptor.Decrypt(-1915415766), settingsFile));
            }

            if (arguments.ContainsKey(StringDecryptor.Decrypt(-1915415563)))
            {
                workFolder = arguments[StringDecryptor.Decrypt(-1915415563)];
            }

            // With no work folder given, a new folder with a GUID in its name is made under the
            // temp path. Only this branch sets temporaryFolder, so a folder the user names is
            // never deleted.
            if (string.IsNullOrEmpty(workFolder))
            {
                workFolder = Path.Combine(Path.GetTempPath(), StringDecryptor.Decrypt(-1915415578) + Guid.NewGuid().ToString(StringDecryptor.Decrypt(-1915415651)));
                if (!Directory.Exists(workFolder))
                {
                    Directory.CreateDirectory(workFolder);
                }

                temporaryFolder = true;
            }

            Console.WriteLine(StringDecryptor.Decrypt(-1915415675));
            // Load receives the parsed arguments along with the file. DetectProperties runs after
            // Load has filled the settings.
            var settings = new Settings(workFolder);
            settings.Load(settingsFile, true, arguments);

            Console.WriteLine(StringDecryptor.Decrypt(-1915415647));
            settings.DetectProperties();

            string message;
            // The message holds the success details when the call returns true and the failure
            // text when it returns false.
            if (MsiTool.Build(settings, workFolder, out message, registered))
            {
                // Any warnings are written in yellow before the green success line.
                string warnings = MsiUtility.GetWarnings(registered, settings);
                if (!string.IsNullOrEmpty(warnings))
                {
                    Console.ForegroundColor = ConsoleColor.Yellow;
                    Console.Write(warnings);
                }

                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine(MsiUtility.SuccessMessage(message));
                Console.ForegroundColor = ConsoleColor.Gray;
            }
            else
            {
                // Rethrown as a plain Exception so that Main prints it in red and returns 1. The
                // finally block still removes a temporary folder.
                throw new Exception(message);
            }
        }
        finally
        {
            // Deletes recursively, and only when this method created the folder and it still
            // exists.
            if (temporaryFolder && !string.IsNullOrEmpty(workFolder) && Directory.Exists(workFolder))
            {
                Directory.Delete(workFolder, true);
            }
        }
    }

    /// <summary>
    /// Marks input errors so that Main can tell them apart from build failures and add the usage
    /// hint.
    /// </summary>
    [Serializable]
    private sealed class CommandException : Exception
    {
        public CommandException(string message) : base(message)
        {
        }
    }
}
