/*
 * Checks the license client against the per-user registry key it reads. With no stored key it is
 * unregistered and shows an empty key. Wrong keys given to Register are refused and nothing is
 * stored. A stored key that is not valid counts as unregistered and is not shown.
 */
using Microsoft.Win32;
using MsiWrapper;
using Xunit;

public class LicenseTests
{
  const string StorePath = @"Software\Mellator\MsiWrapperLicenseClient";

  /// <summary>
  /// Passing false makes a missing key no error, so each test can start clean whether or not an
  /// earlier run left a key behind.
  /// </summary>
  static void ClearStoredKey() => Registry.CurrentUser.DeleteSubKeyTree(StorePath, false);

  static string StoredKey()
  {
    using (var key = Registry.CurrentUser.OpenSubKey(StorePath))
      return key?.GetValue("LicenseKey") as string;
  }

  [Fact]
  public void UnregisteredWithoutAStoredKey()
  {
    ClearStoredKey();
    var client = new MsiWrapperLicenseClient();
    Assert.False(client.IsRegistered());
    Assert.Equal("", client.ScrambledKey());
  }

  [Fact]
  public void TheRegisterCheckRefusesWrongKeysAndStoresNone()
  {
    ClearStoredKey();
    var client = new MsiWrapperLicenseClient();
    Assert.False(client.Register("0123456789ABCDEF"));
    Assert.False(client.Register("000000-000000-000000-000000-000000-000001"));
    Assert.False(client.Register("XXXXXX-XXXXXX-XXXXXX-XXXXXX-XXXXXX-XXXXXX"));
    Assert.False(client.Register(""));
    Assert.Null(StoredKey());
    Assert.False(client.IsRegistered());
  }

  [Fact]
  public void AStoredKeyThatIsNotValidIsNeitherRegisteredNorShown()
  {
    using (var key = Registry.CurrentUser.CreateSubKey(StorePath))
      key.SetValue("LicenseKey", "000000-000000-000000-000000-000000-000001");
    try
    {
      var client = new MsiWrapperLicenseClient();
      Assert.False(client.IsRegistered());
      Assert.DoesNotContain("000001", client.ScrambledKey());
    }
    finally
    {
      ClearStoredKey();
    }
  }
}
