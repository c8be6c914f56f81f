using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Mellator.License
{
  /// <summary>
  /// Keeps the key the user registered, per user in the registry where every program of the
  /// product reads it, and answers whether it is valid.
  /// </summary>
  public abstract class LicenseClient
  {
    const string KeyValueName = "LicenseKey";

    public abstract LicenseKey NewLicenseKey();

    public abstract void Buy(IWin32Window owner);

    public virtual string[] Blacklist
    {
      get { return new string[0]; }
    }

    string RegistryPath
    {
      get { return @"Software\Mellator\" + GetType().Name; }
    }

    string StoredKey
    {
      get
      {
        using (var key = Registry.CurrentUser.OpenSubKey(RegistryPath))
          return key?.GetValue(KeyValueName) as string;
      }
    }

    public bool IsRegistered()
    {
      return IsValidKey(StoredKey);
    }

    /// <summary>
    /// A key is valid when it parses, passes the product's own checks and is not blacklisted.
    /// </summary>
    public bool IsValidKey(string key)
    {
      if (string.IsNullOrWhiteSpace(key)) return false;
      key = key.Trim().ToUpperInvariant();
      if (Blacklist.Contains(key)) return false;
      try
      {
        var licenseKey = NewLicenseKey();
        licenseKey.ParseLicenseKey(key);
        return licenseKey.IsValid;
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// Stores the key only when it is valid.
    /// </summary>
    public bool Register(string key)
    {
      if (!IsValidKey(key)) return false;
      using (var registryKey = Registry.CurrentUser.CreateSubKey(RegistryPath))
        registryKey.SetValue(KeyValueName, key.Trim().ToUpperInvariant());
      return true;
    }

    /// <summary>
    /// The registered key with all but its last group hidden; empty when unregistered.
    /// </summary>
    public string ScrambledKey()
    {
      if (!IsRegistered()) return string.Empty;
      var key = StoredKey;
      var visible = key.Substring(key.Length - 6);
      return new string(key.Substring(0, key.Length - 6).Select(c => c == '-' ? '-' : 'X').ToArray()) + visible;
    }

    public void ShowRegisterForm(IWin32Window owner)
    {
      using (var form = new Form { Text = "Register", FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(380, 110) })
      {
        var label = new Label { Text = "License key:", Location = new Point(12, 12), AutoSize = true };
        var keyBox = new TextBox { Name = "keyBox", Location = new Point(12, 32), Width = 356, Text = StoredKey ?? "" };
        var ok = new Button { Text = "OK", Location = new Point(130, 72) };
        var buy = new Button { Text = "Buy...", Location = new Point(211, 72) };
        var cancel = new Button { Text = "Cancel", Location = new Point(292, 72), DialogResult = DialogResult.Cancel };
        ok.Click += (sender, e) =>
        {
          if (Register(keyBox.Text))
            form.DialogResult = DialogResult.OK;
          else
            MessageBox.Show(form, "The license key is not valid.", "Register", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        };
        buy.Click += (sender, e) => Buy(form);
        form.Controls.AddRange(new Control[] { label, keyBox, ok, buy, cancel });
        form.AcceptButton = ok;
        form.CancelButton = cancel;
        form.ShowDialog(owner);
      }
    }
  }
}
