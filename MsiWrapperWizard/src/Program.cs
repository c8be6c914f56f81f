/*
 * Holds the startup and helper pieces of a Windows Forms wizard. Main passes the license check and
 * the parsed command line to Run. Run creates a unique temp work folder, optionally loads settings
 * from a file named by an argument, shows SettingsForm, and deletes the folder in a finally block.
 * Around that are several helpers: static validators that return a bool and an error text through
 * an out parameter, and a resolver that serves assemblies stored as manifest resources, some
 * deflate-compressed. The rest are a singleton that classifies an installer file by regex and
 * opens a tips page for it, a combo box mapping indexes to detection types, and a dialog listing
 * products from registry uninstall keys.
 */
using Helpers;
using Microsoft.Win32;
using MsiWrapper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

internal sealed partial class InputValidator
{
	public InputValidator()
	{
	}

	/// <summary>
	/// Checks run in order and stop at the first failure: blank, missing file, then an extension
	/// not among the four allowed. The extension is lowercased first, so upper- and lower-case
	/// forms pass alike. Every error text is formatted with the same second argument.
	/// </summary>
	public static bool ValidateFilePath(string value, out string error)
	{
		error = null;
		bool result;
		if (string.IsNullOrWhiteSpace(value))
		{
			error = string.Format(StringDecoder.nz(1955952791), StringDecoder.nz(1955952883));
			result = false;
		}
		else if (!File.Exists(value))
		{
			error = string.Format(StringDecoder.nz(1955952681), StringDecoder.nz(1955952883));
			result = false;
		}
		else if (!(new string[]
		{
			StringDecoder.nz(1955952749),
			StringDecoder.nz(1955952736),
			StringDecoder.nz(1955952727),
			StringDecoder.nz(1955952714)
		}).Contains(Path.GetExtension(value).ToLower()))
		{
			error = string.Format(StringDecoder.nz(1955952705), StringDecoder.nz(1955952883));
			result = false;
		}
		else
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// A single case-insensitive regex match decides the result, and the pattern is built anew on
	/// each call.
	/// </summary>
	public static bool ValidateHostName(string value, out string error)
	{
		error = null;
		Regex regex = new Regex(StringDecoder.nz(1955948431), RegexOptions.IgnoreCase);
		bool result;
		if (!regex.IsMatch(value))
		{
			error = StringDecoder.nz(1955948482);
			result = false;
		}
		else
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Each of the four parts must fit in 0..65535. A group with digits too large for int fails
	/// the check.
	/// </summary>
	public static bool ValidateVersionNumber(string value, out string error)
	{
		error = null;
		Regex regex = new Regex(StringDecoder.nz(1955948379), RegexOptions.IgnoreCase);
		// Groups are read by name from the match. Digit runs beyond int range make int.Parse throw
		// OverflowException, which is caught so control falls through to the shared error. For
		// example, 99999999999 in any part fails just like 70000 does.
		if (regex.IsMatch(value))
		{
			Match match = regex.Match(value);
			try
			{
				int major = int.Parse(match.Groups[StringDecoder.nz(1955948236)].Value);
				int minor = int.Parse(match.Groups[StringDecoder.nz(1955948224)].Value);
				int build = int.Parse(match.Groups[StringDecoder.nz(1955948084)].Value);
				int revision = int.Parse(match.Groups[StringDecoder.nz(1955948072)].Value);
				if (major >= 0 && major <= 65535 && minor >= 0 && minor <= 65535 && build >= 0 && build <= 65535 && revision >= 0 && revision <= 65535)
				{
					return true;
				}
			}
			catch (OverflowException)
			{
			}
		}
		// Reached for a non-match, an overflow or an out-of-range part, all with one message.
		error = StringDecoder.nz(1955948058);
		return false;
	}

	/// <summary>
	/// Same whitespace check as ValidateNotBlankLabel, differing only in the error text.
	/// </summary>
	public static bool ValidateNotBlankName(string value, out string error)
	{
		error = null;
		bool result;
		if (!string.IsNullOrWhiteSpace(value))
		{
			result = true;
		}
		else
		{
			error = StringDecoder.nz(1955947951);
			result = false;
		}
		return result;
	}

	public static bool ValidateNotBlankLabel(string value, out string error)
	{
		error = null;
		bool result;
		if (!string.IsNullOrWhiteSpace(value))
		{
			result = true;
		}
		else
		{
			error = StringDecoder.nz(1955947915);
			result = false;
		}
		return result;
	}
}

/// <summary>
/// Serves assemblies the runtime cannot find. It first reuses an already-loaded assembly with the
/// same name and culture, then loads an image from this assembly's manifest resources. Requested
/// names that yield nothing are remembered in nullCache, so later requests for them return null at
/// once.
/// </summary>
internal static class AssemblyResolver
{
	/// <summary>
	/// Guards nullCache, since AssemblyResolve can be raised on more than one thread.
	/// </summary>
	private static object nullCacheLock = new object();

	/// <summary>
	/// Keyed by the full requested display name (args.Name), not by the lower-case short keys used
	/// in assemblyNames.
	/// </summary>
	private static Dictionary<string, bool> nullCache = new Dictionary<string, bool>();

	/// <summary>
	/// Maps a lower-case simple name, optionally prefixed by a culture name and separator, to a
	/// manifest resource name; the static constructor fills it once with ten entries.
	/// </summary>
	private static Dictionary<string, string> assemblyNames = new Dictionary<string, string>();

	/// <summary>
	/// Looked up with the same key as assemblyNames; when a symbol resource is found, the image is
	/// loaded together with its symbols.
	/// </summary>
	private static Dictionary<string, string> symbolNames = new Dictionary<string, string>();

	/// <summary>
	/// Holds 0 or 1 and is swapped atomically by AttachAssemblyResolver, so the handler is
	/// subscribed at most once.
	/// </summary>
	private static int isAttached = 0;

	static AssemblyResolver()
	{
		AssemblyResolver.assemblyNames.Add(StringDecoder.nz(1955944378), StringDecoder.nz(1955944360));
		AssemblyResolver.assemblyNames.Add(StringDecoder.nz(1955944321), StringDecoder.nz(1955944435));
		AssemblyResolver.assemblyNames.Add(StringDecoder.nz(1955944396), StringDecoder.nz(1955944254));
		AssemblyResolver.assemblyNames.Add(StringDecoder.nz(1955944219), StringDecoder.nz(1955944199));
		AssemblyResolver.assemblyNames.Add(StringDecoder.nz(1955944282), StringDecoder.nz(1955944113));
		AssemblyResolver.assemblyNames.Add(StringDecoder.nz(1955944175), StringDecoder.nz(1955944134));
		AssemblyResolver.assemblyNames.Add(StringDecoder.nz(1955943944), StringDecoder.nz(1955944030));
		AssemblyResolver.assemblyNames.Add(StringDecoder.nz(1955943839), StringDecoder.nz(1955943930));
		AssemblyResolver.assemblyNames.Add(StringDecoder.nz(1955943872), StringDecoder.nz(1955943705));
		AssemblyResolver.assemblyNames.Add(StringDecoder.nz(1955943769), StringDecoder.nz(1955943749));
	}

	/// <summary>
	/// A null culture maps to the empty string, so a neutral request compares equal to an assembly
	/// whose culture is null or invariant.
	/// </summary>
	private static string GetCultureName(CultureInfo culture)
	{
		string result;
		if (culture == null)
		{
			result = string.Empty;
		}
		else
		{
			result = culture.Name;
		}
		return result;
	}

	/// <summary>
	/// Compares only simple name and culture, both case-insensitively, so version and public key
	/// token are ignored. Returns the first match in load order, or null.
	/// </summary>
	private static Assembly FindLoadedAssembly(AssemblyName requestedName)
	{
		AssemblyName assemblyName = null;
		Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
		foreach (Assembly assembly in assemblies)
		{
			assemblyName = assembly.GetName();
			if (string.Equals(assemblyName.Name, requestedName.Name, StringComparison.InvariantCultureIgnoreCase) && string.Equals(AssemblyResolver.GetCultureName(assemblyName.CultureInfo), AssemblyResolver.GetCultureName(requestedName.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
			{
				return assembly;
			}
		}
		return null;
	}

	/// <summary>
	/// Copies in 81920-byte chunks until Read returns 0.
	/// </summary>
	private static void CopyTo(Stream source, Stream destination)
	{
		byte[] buffer = new byte[81920];
		int count;
		while ((count = source.Read(buffer, 0, buffer.Length)) != 0)
		{
			destination.Write(buffer, 0, count);
		}
	}

	/// <summary>
	/// Names with one particular suffix are treated as deflate-compressed. Their whole inflated
	/// content goes into a MemoryStream rewound to 0, so the result outlives the disposed resource
	/// and deflate streams. Other names return the raw resource stream.
	/// </summary>
	private static Stream LoadResourceStream(string resourceName)
	{
		Assembly executingAssembly = Assembly.GetExecutingAssembly();
		Stream result;
		if (resourceName.EndsWith(StringDecoder.nz(1955943576)))
		{
			using (Stream stream = executingAssembly.GetManifestResourceStream(resourceName))
			{
				using (DeflateStream deflateStream = new DeflateStream(stream, CompressionMode.Decompress))
				{
					Stream inflated = new MemoryStream();
					AssemblyResolver.CopyTo(deflateStream, inflated);
					inflated.Position = 0L;
					result = inflated;
				}
			}
		}
		else
		{
			result = executingAssembly.GetManifestResourceStream(resourceName);
		}
		return result;
	}

	private static Stream GetResourceStream(Dictionary<string, string> resourceNames, string name)
	{
		string resourceName;
		Stream result;
		if (resourceNames.TryGetValue(name, out resourceName))
		{
			result = AssemblyResolver.LoadResourceStream(resourceName);
		}
		else
		{
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Allocates one array of stream.Length bytes and fills it with a single Read call.
	/// </summary>
	private static byte[] ReadAllBytes(Stream stream)
	{
		byte[] bytes = new byte[stream.Length];
		stream.Read(bytes, 0, bytes.Length);
		return bytes;
	}

	/// <summary>
	/// The key is the lower-cased simple name, prefixed by the culture name and a separator for
	/// satellite requests. If no resource exists under the key, the method returns null.
	/// </summary>
	private static Assembly LoadEmbeddedAssembly(Dictionary<string, string> assemblyResources, Dictionary<string, string> symbolResources, AssemblyName requestedName)
	{
		string key = requestedName.Name.ToLowerInvariant();
		if (requestedName.CultureInfo != null && !string.IsNullOrEmpty(requestedName.CultureInfo.Name))
		{
			key = requestedName.CultureInfo.Name + StringDecoder.nz(1955943558) + key;
		}
		byte[] image;
		using (Stream stream = AssemblyResolver.GetResourceStream(assemblyResources, key))
		{
			if (stream == null)
			{
				return null;
			}
			image = AssemblyResolver.ReadAllBytes(stream);
		}
		using (Stream symbolStream = AssemblyResolver.GetResourceStream(symbolResources, key))
		{
			byte[] symbols;
			if (symbolStream != null)
			{
				symbols = AssemblyResolver.ReadAllBytes(symbolStream);
				return Assembly.Load(image, symbols);
			}
		}
		return Assembly.Load(image);
	}

	/// <summary>
	/// Runs in this order: nullCache short-circuit, already-loaded match, then embedded resource.
	/// The lock is released before loading, so a slow load does not block other lookups.
	/// </summary>
	public static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
	{
		lock (AssemblyResolver.nullCacheLock)
		{
			if (AssemblyResolver.nullCache.ContainsKey(args.Name))
			{
				return null;
			}
		}
		AssemblyName assemblyName = new AssemblyName(args.Name);
		Assembly assembly = AssemblyResolver.FindLoadedAssembly(assemblyName);
		Assembly result;
		if (assembly != null)
		{
			result = assembly;
		}
		else
		{
			assembly = AssemblyResolver.LoadEmbeddedAssembly(AssemblyResolver.assemblyNames, AssemblyResolver.symbolNames, assemblyName);
			if (assembly == null)
			{
				lock (AssemblyResolver.nullCacheLock)
				{
					AssemblyResolver.nullCache[args.Name] = true;
				}
				// A retargetable name with no embedded copy is handed to Assembly.Load, which may
				// raise AssemblyResolve again for the same name. The nullCache entry written just
				// above makes that nested call return null instead of recursing.
				if ((assemblyName.Flags & AssemblyNameFlags.Retargetable) != AssemblyNameFlags.None)
				{
					assembly = Assembly.Load(assemblyName);
				}
				result = assembly;
			}
			else
			{
				result = assembly;
			}
		}
		return result;
	}

	/// <summary>
	/// Call before any code needs an embedded assembly; repeated calls add no duplicate handler.
	/// </summary>
	public static void AttachAssemblyResolver()
	{
		if (Interlocked.Exchange(ref AssemblyResolver.isAttached, 1) != 1)
		{
			AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolver.OnAssemblyResolve;
		}
	}
}

/// <summary>
/// A lazily created singleton. It caches the type detected for the last file name, so repeated
/// calls for the same file skip rereading it.
/// </summary>
internal sealed class InstallerDetector
{
	private enum InstallerType
	{
		InnoSetup,
		Nsis,
		Unknown,
		Undetected
	}

	private static InstallerDetector instance;

	/// <summary>
	/// Undetected means no file has been examined yet; Unknown means a file was read and neither
	/// pattern matched.
	/// </summary>
	private InstallerDetector.InstallerType detectedType = InstallerDetector.InstallerType.Undetected;

	private string detectedFile = string.Empty;

	private InstallerDetector()
	{
	}

	public static InstallerDetector GetInstance()
	{
		if (InstallerDetector.instance == null)
		{
			InstallerDetector.instance = new InstallerDetector();
		}
		return InstallerDetector.instance;
	}

	/// <summary>
	/// Reads the whole file as text and tests the two patterns in order, so a file matching both is
	/// reported as InnoSetup.
	/// </summary>
	private InstallerDetector.InstallerType DetectInstallerType(string fileName)
	{
		string input;
		using (StreamReader reader = new StreamReader(fileName))
		{
			input = reader.ReadToEnd();
		}
		InstallerDetector.InstallerType result;
		if (Regex.IsMatch(input, StringDecoder.nz(1955947995)))
		{
			result = InstallerDetector.InstallerType.InnoSetup;
		}
		else if (Regex.IsMatch(input, StringDecoder.nz(1955947976)))
		{
			result = InstallerDetector.InstallerType.Nsis;
		}
		else
		{
			result = InstallerDetector.InstallerType.Unknown;
		}
		return result;
	}

	/// <summary>
	/// The enum name, for example Nsis, is passed as the formatting argument of the chosen tips
	/// link.
	/// </summary>
	public void OpenInstallerSite(string fileName, bool uninstall)
	{
		if (this.detectedType == InstallerDetector.InstallerType.Undetected || fileName != this.detectedFile)
		{
			this.detectedType = this.DetectInstallerType(fileName);
			this.detectedFile = fileName;
		}
		Utility.OpenWebSite(uninstall ? Utility.LinkTarget.UninstallTips : Utility.LinkTarget.InstallTips, new object[]
		{
			this.detectedType.ToString()
		});
	}
}

/// <summary>
/// Item order is fixed as index 0 Manual, 1 Registry and 2 Executable. GetDetectionType and
/// SetDetectionType depend on the order PopulateItems uses.
/// </summary>
internal sealed class DetectionTypeComboBox : ComboBox
{
	public DetectionTypeComboBox()
	{
		this.DropDownStyle = ComboBoxStyle.DropDownList;
	}

	/// <summary>
	/// Clears the list first, so a repeat call rebuilds it; the third item exists only when
	/// includeExecutable is true.
	/// </summary>
	public void PopulateItems(bool includeExecutable)
	{
		this.Items.Clear();
		this.Items.Add(StringDecoder.nz(1955943678));
		this.Items.Add(StringDecoder.nz(1955943667));
		if (includeExecutable)
		{
			this.Items.Add(StringDecoder.nz(1955943650));
		}
	}

	/// <summary>
	/// No selection (-1) or any other index falls back to Manual.
	/// </summary>
	public MsiWrapper.PropertyDetection.DetectionType GetDetectionType()
	{
		MsiWrapper.PropertyDetection.DetectionType result;
		switch (this.SelectedIndex)
		{
		case 0:
			result = MsiWrapper.PropertyDetection.DetectionType.Manual;
			break;
		case 1:
			result = MsiWrapper.PropertyDetection.DetectionType.Registry;
			break;
		case 2:
			result = MsiWrapper.PropertyDetection.DetectionType.Executable;
			break;
		default:
			result = MsiWrapper.PropertyDetection.DetectionType.Manual;
			break;
		}
		return result;
	}

	/// <summary>
	/// Leaves the selection unchanged when the requested item is absent, for example Executable
	/// after PopulateItems(false).
	/// </summary>
	public void SetDetectionType(MsiWrapper.PropertyDetection.DetectionType detectionType)
	{
		switch (detectionType)
		{
		case MsiWrapper.PropertyDetection.DetectionType.Manual:
			if (this.Items.Count > 0)
			{
				this.SelectedIndex = 0;
			}
			break;
		case MsiWrapper.PropertyDetection.DetectionType.Registry:
			if (this.Items.Count > 1)
			{
				this.SelectedIndex = 1;
			}
			break;
		case MsiWrapper.PropertyDetection.DetectionType.Executable:
			if (this.Items.Count > 2)
			{
				this.SelectedIndex = 2;
			}
			break;
		}
	}
}

internal static class Program
{
	/// <summary>
	/// Windows Forms needs a single-threaded apartment on the UI thread. The license check and
	/// argument parsing run inside the try, so their exceptions are shown and give exit code 1.
	/// </summary>
	[STAThread]
	private static int Main(string[] args)
	{
		int result;
		try
		{
			result = Program.Run(Program.IsRegistered(), SolroNor.CommandLine.Parser.Parse(args, false));
		}
		catch (Exception ex)
		{
			MessageBox.Show(string.Format(StringDecoder.nz(1955941337), ex.Message), AssemblyInformation.Attributes.GetProduct(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			result = 1;
		}
		return result;
	}

	private static bool IsRegistered()
	{
		MsiWrapperLicenseClient msiWrapperLicenseClient = new MsiWrapperLicenseClient();
		return msiWrapperLicenseClient.IsRegistered();
	}

	/// <summary>
	/// The folder name joins a fixed prefix with a new Guid, so concurrent runs get distinct
	/// folders. settings stays null when the argument is absent or blank, and SettingsForm then
	/// starts without loaded settings.
	/// </summary>
	private static int Run(bool isRegistered, SolroNor.CommandLine.CommandLineDictionary arguments)
	{
		string workFolder = null;
		int result;
		try
		{
			workFolder = Path.Combine(Path.GetTempPath(), StringDecoder.nz(1955947818) + Guid.NewGuid().ToString(StringDecoder.nz(1955947800)));
			if (!Directory.Exists(workFolder))
			{
				Directory.CreateDirectory(workFolder);
			}
			Settings settings = null;
			string settingsFileName = null;
			if (arguments.ContainsKey(StringDecoder.nz(1955947792)) && !string.IsNullOrWhiteSpace(arguments[StringDecoder.nz(1955947792)]))
			{
				settingsFileName = arguments[StringDecoder.nz(1955947792)];
				settings = new Settings(workFolder);
				settings.Load(settingsFileName, false, null);
			}
			// These must run before the first window is created, so they come before the form is
			// constructed.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new SettingsForm(workFolder, isRegistered, settings));
			result = 0;
		}
		finally
		{
			// Runs after the form closes or after any exception, removing the folder and
			// everything written into it.
			if (!string.IsNullOrEmpty(workFolder) && Directory.Exists(workFolder))
			{
				Directory.Delete(workFolder, true);
			}
		}
		return result;
	}
}

/// <summary>
/// Lists products from up to three registry sources. Accepting returns the key names of the chosen
/// rows in SelectedProductNames.
/// </summary>
public sealed class ProductPickerForm : Form
{
	/// <summary>
	/// Holds the selected rows' key names joined by a separator. It stays null if the dialog is
	/// cancelled or closed without accepting.
	/// </summary>
	public string SelectedProductNames;

	private IContainer components;

	private ListView listViewProducts;

	private ColumnHeader columnHeaderName;

	private ColumnHeader columnHeaderProductCode;

	private Button buttonOk;

	private Button buttonCancel;

	private Label labelInfo;

	private ColumnHeader columnHeaderSource;

	private ColumnHeader columnHeaderType;

	public ProductPickerForm()
	{
		this.InitializeComponent();
	}

	/// <summary>
	/// If the first key opens, the second lookup uses the 64-bit registry view, otherwise the
	/// default view. The current user's hive is read last, and column widths are set after filling.
	/// </summary>
	private void ProductPickerForm_Load(object sender, EventArgs e)
	{
		bool use64BitView = false;
		RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(StringDecoder.nz(1955946431));
		if (registryKey != null)
		{
			this.AddProducts(registryKey, StringDecoder.nz(1955946489));
			use64BitView = true;
			registryKey.Close();
		}
		RegistryKey machineKey;
		if (use64BitView)
		{
			machineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
		}
		else
		{
			machineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
		}
		registryKey = machineKey.OpenSubKey(StringDecoder.nz(1955946474));
		if (registryKey != null)
		{
			this.AddProducts(registryKey, StringDecoder.nz(1955946288));
			registryKey.Close();
		}
		machineKey.Close();
		registryKey = Registry.CurrentUser.OpenSubKey(StringDecoder.nz(1955946474));
		if (registryKey != null)
		{
			this.AddProducts(registryKey, StringDecoder.nz(1955946277));
			registryKey.Close();
		}
		this.listViewProducts.Columns[0].Width = 270;
		this.listViewProducts.Columns[1].Width = 270;
	}

	/// <summary>
	/// A subkey becomes a row only when one value is non-empty and its display-name value is not
	/// blank. The row's columns hold the display name, subkey name, source label, and one of two
	/// labels chosen by whether another value equals a fixed string.
	/// </summary>
	private void AddProducts(RegistryKey parentKey, string source)
	{
		string[] subKeyNames = parentKey.GetSubKeyNames();
		for (int i = 0; i < subKeyNames.Length; i++)
		{
			string keyName = subKeyNames[i];
			RegistryKey registryKey = parentKey.OpenSubKey(keyName);
			string installerFlag = registryKey.GetValue(StringDecoder.nz(1955946264), string.Empty).ToString();
			if (!string.IsNullOrEmpty(registryKey.GetValue(StringDecoder.nz(1955946242), string.Empty).ToString()))
			{
				string displayName = registryKey.GetValue(StringDecoder.nz(1955946348), string.Empty).ToString();
				if (!string.IsNullOrWhiteSpace(displayName))
				{
					ListViewItem listViewItem = this.listViewProducts.Items.Add(displayName);
					listViewItem.SubItems.Add(keyName);
					listViewItem.SubItems.Add(source);
					listViewItem.SubItems.Add((installerFlag == StringDecoder.nz(1955946330)) ? StringDecoder.nz(1955946315) : StringDecoder.nz(1955946322));
				}
			}
			registryKey.Close();
		}
	}

	private void buttonCancel_Click(object sender, EventArgs e)
	{
		base.Close();
	}

	private void buttonOk_Click(object sender, EventArgs e)
	{
		this.AcceptSelection();
	}

	/// <summary>
	/// With nothing selected, warns and keeps the dialog open. Otherwise joins column 2 of each
	/// selected row, so rows with keys A and B give A, the separator, then B.
	/// </summary>
	private void AcceptSelection()
	{
		if (this.listViewProducts.SelectedItems.Count == 0)
		{
			MessageBox.Show(StringDecoder.nz(1955946305), StringDecoder.nz(1955946127), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			return;
		}
		string selectedNames = string.Empty;
		foreach (ListViewItem listViewItem in this.listViewProducts.SelectedItems)
		{
			if (selectedNames != string.Empty)
			{
				selectedNames += StringDecoder.nz(1955946227);
			}
			selectedNames += listViewItem.SubItems[1].Text;
		}
		this.SelectedProductNames = selectedNames;
		base.Close();
	}

	/// <summary>
	/// Double-click goes through the same path as OK, including the empty-selection warning.
	/// </summary>
	private void listViewProducts_MouseDoubleClick(object sender, MouseEventArgs e)
	{
		this.AcceptSelection();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Wires Load, both button clicks and the list's double-click. Cancel is also the form's
	/// CancelButton with DialogResult.Cancel, so Escape closes without setting
	/// SelectedProductNames.
	/// </summary>
	private void InitializeComponent()
	{
		ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ProductPickerForm));
		this.listViewProducts = new ListView();
		this.columnHeaderName = new ColumnHeader();
		this.columnHeaderProductCode = new ColumnHeader();
		this.columnHeaderSource = new ColumnHeader();
		this.buttonOk = new Button();
		this.buttonCancel = new Button();
		this.labelInfo = new Label();
		this.columnHeaderType = new ColumnHeader();
		base.SuspendLayout();
		this.listViewProducts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.listViewProducts.Columns.AddRange(new ColumnHeader[]
		{
			this.columnHeaderName,
			this.columnHeaderProductCode,
			this.columnHeaderSource,
			this.columnHeaderType
		});
		this.listViewProducts.FullRowSelect = true;
		this.listViewProducts.Location = new Point(16, 15);
		this.listViewProducts.Margin = new Padding(4, 4, 4, 4);
		this.listViewProducts.Name = StringDecoder.nz(1955946219);
		this.listViewProducts.Size = new Size(781, 277);
		this.listViewProducts.Sorting = SortOrder.Ascending;
		this.listViewProducts.TabIndex = 0;
		this.listViewProducts.UseCompatibleStateImageBehavior = false;
		this.listViewProducts.View = View.Details;
		this.listViewProducts.MouseDoubleClick += this.listViewProducts_MouseDoubleClick;
		this.columnHeaderName.Text = StringDecoder.nz(1955946203);
		this.columnHeaderProductCode.Text = StringDecoder.nz(1955946190);
		this.columnHeaderSource.Text = StringDecoder.nz(1955946183);
		this.buttonOk.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
		this.buttonOk.Location = new Point(591, 346);
		this.buttonOk.Margin = new Padding(4, 4, 4, 4);
		this.buttonOk.Name = StringDecoder.nz(1955946038);
		this.buttonOk.Size = new Size(100, 28);
		this.buttonOk.TabIndex = 1;
		this.buttonOk.Text = StringDecoder.nz(1955946022);
		this.buttonOk.UseVisualStyleBackColor = true;
		this.buttonOk.Click += this.buttonOk_Click;
		this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
		this.buttonCancel.DialogResult = DialogResult.Cancel;
		this.buttonCancel.Location = new Point(699, 346);
		this.buttonCancel.Margin = new Padding(4, 4, 4, 4);
		this.buttonCancel.Name = StringDecoder.nz(1955943409);
		this.buttonCancel.Size = new Size(100, 28);
		this.buttonCancel.TabIndex = 2;
		this.buttonCancel.Text = StringDecoder.nz(1955943393);
		this.buttonCancel.UseVisualStyleBackColor = true;
		this.buttonCancel.Click += this.buttonCancel_Click;
		this.labelInfo.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.labelInfo.Location = new Point(16, 297);
		this.labelInfo.Margin = new Padding(4, 0, 4, 0);
		this.labelInfo.Name = StringDecoder.nz(1955942874);
		this.labelInfo.Size = new Size(783, 46);
		this.labelInfo.TabIndex = 3;
		this.labelInfo.Text = StringDecoder.nz(1955946011);
		this.columnHeaderType.Text = StringDecoder.nz(1955945857);
		base.AcceptButton = this.buttonOk;
		base.AutoScaleDimensions = new SizeF(8f, 16f);
		base.AutoScaleMode = AutoScaleMode.Font;
		base.CancelButton = this.buttonCancel;
		base.ClientSize = new Size(815, 389);
		base.Controls.Add(this.labelInfo);
		base.Controls.Add(this.buttonCancel);
		base.Controls.Add(this.buttonOk);
		base.Controls.Add(this.listViewProducts);
		base.Icon = (Icon)componentResourceManager.GetObject(StringDecoder.nz(1955942403));
		base.Margin = new Padding(4, 4, 4, 4);
		base.Name = StringDecoder.nz(1955945960);
		base.StartPosition = FormStartPosition.CenterParent;
		this.Text = StringDecoder.nz(1955946127);
		base.Load += this.ProductPickerForm_Load;
		base.ResumeLayout(false);
	}
}

/// <summary>
/// Outside design mode, answers window message 4904 with result 1 itself instead of passing it to
/// the base TabControl. All other messages are handled normally.
/// </summary>
internal sealed class NoEraseTabControl : TabControl
{
	public NoEraseTabControl()
	{
	}

	protected override void WndProc(ref Message m)
	{
		if (m.Msg == 4904 && !this.DesignMode)
		{
			m.Result = (IntPtr)1;
		}
		else
		{
			base.WndProc(ref m);
		}
	}
}
