/*
 * Builds, parses and checks a 36-hex-digit key made of 18 bytes: 15 bytes of key data followed by
 * a 3-byte checksum. ParseLicenseKey passes the key data through Utilities.DecryptData and slices
 * the result by offset into a machine id, a 2-byte user id, a 3-byte Dummy field, a 3-byte day
 * count and 6 bytes of product settings. GetMachine packs those fields back into the same 15-byte
 * layout. IsValid hashes that layout together with a fixed secret string and compares the first
 * three hash bytes with the stored checksum. ToString prints the stored key data and checksum as
 * six dash-separated groups of six hex digits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Security.Cryptography;

namespace Mellator.License
{
  public class LicenseKey
  {
    private byte _MachineId;
    /// <summary>
    /// Fields map to fixed offsets in GetMachine's layout: _MachineId at 0, _UserId at 1–2, _Dummy
    /// at 3–5, _ProductKind at 6–8 and _ProductSettings at 9–14.
    /// </summary>
    private byte[] _UserId;
    private byte[] _Dummy;
    private byte[] _ProductKind;
    private byte[] _ProductSettings;
    /// <summary>
    /// Holds the key's first 15 bytes as parsed, before decryption. GetKeyData returns it and
    /// ToString writes it, so later field changes do not alter the printed key unless SetKeyData
    /// replaces it.
    /// </summary>
    private byte[] _MachineChecksum;
    /// <summary>
    /// The last 3 key bytes, which IsValid compares against GetMachineChecksum.
    /// </summary>
    private byte[] _OwnerChecksum;

    /// <summary>
    /// ThreadLocal gives each thread its own Random, because a single Random instance must not be
    /// shared across threads.
    /// </summary>
    private static readonly ThreadLocal<Random> _RandomWrapper = new ThreadLocal<Random>(() => new Random());

    /// <summary>
    /// A new key gets a random machine id from 0 to 255 and six settings bytes taken from an MD5 of
    /// a fresh Guid. Every other field stays null, so GetMachine leaves those offsets zero and
    /// ToString prints zeros until key data and checksum are set.
    /// </summary>
    public LicenseKey()
    {
      _MachineId = (byte) _RandomWrapper.Value.Next(256);
      _UserId = null;
      _Dummy = null;
      byte[] hash = MD5.Create().ComputeHash(Guid.NewGuid().ToByteArray());
      _ProductSettings = hash.Take(6).ToArray<byte>();
      _OwnerChecksum = null;
      _MachineChecksum = null;
      _ProductKind = null;
    }

    public LicenseKey(string key)
    {
      ParseLicenseKey(key);
    }

    public void ParseLicenseKey(string key)
    {
      // Dashes are removed first, so both ToString's grouped form and a bare 36-digit string are
      // accepted. Any other length throws LicenseKeyException.
      var keyAsString = key.Replace("-", string.Empty);
      if (keyAsString.Length > 36)
      {
        throw new LicenseKeyException("Key is too long");
      }
      else if (keyAsString.Length < 36)
      {
        throw new LicenseKeyException("Key is too short");
      }

      _MachineChecksum = Utilities.HexToByteArray(keyAsString.Substring(0, 30));
      // The slicing below needs at least 15 decrypted bytes. A shorter result makes Array.Copy
      // throw.
      var decrypted = Utilities.DecryptData(_MachineChecksum);
      _MachineId = decrypted[0];
      _UserId = new byte[2];
      Array.Copy(decrypted, 1, _UserId, 0, 2);

      _Dummy = new byte[3];
      Array.Copy(decrypted, 3, _Dummy, 0, 3);

      _ProductKind = new byte[3];
      Array.Copy(decrypted, 6, _ProductKind, 0, 3);

      _ProductSettings = new byte[6];
      Array.Copy(decrypted, 9, _ProductSettings, 0, 6);

      // Digits 30–35 become the 3 checksum bytes.
      _OwnerChecksum = Utilities.HexToByteArray(keyAsString.Substring(30, 6));
    }

    /// <summary>
    /// Reads and writes _UserId as UTF-8 text. Trailing NULs are trimmed, so parsed bytes 41 00
    /// read back as "A".
    /// </summary>
    public string ProductCode
    {
      get
      {
        if (_UserId == null)
        {
          throw new Exception("Owner name is not set.");
        }

        var result = Encoding.UTF8.GetString(_UserId);
        return result.TrimEnd('\0');
      }
      set
      {
        var bytes = Encoding.UTF8.GetBytes(value);
        // The limit counts bytes, not characters. "€" encodes to 3 UTF-8 bytes, so this single
        // character is rejected.
        if (bytes.Length > 2)
        {
          throw new Exception("Owner name cannot be longer than 2 bytes");
        }
        _UserId = bytes;
      }
    }

    /// <summary>
    /// Reads and writes _Dummy as UTF-8, trimming trailing NULs like ProductCode.
    /// </summary>
    public string Features
    {
      get
      {
        if (_Dummy == null)
        {
          throw new Exception("Dummy is not set.");
        }

        var result = Encoding.UTF8.GetString(_Dummy);
        return result.TrimEnd('\0');
      }
      set
      {
        var bytes = Encoding.UTF8.GetBytes(value);
        if (bytes.Length > 6)
        {
          throw new Exception("Dummy cannot be longer than 6 bytes");
        }
        _Dummy = bytes;
      }
    }

    /// <summary>
    /// Stores a date as a count of whole days since 1 January 2000, kept in 3 bytes. A count of 0
    /// means no date and reads back as null.
    /// </summary>
    public DateTime? ProductKind
    {
      get
      {
        // The 3 stored bytes are zero-padded to 4 so BitConverter can read an int.
        var intAsBytes = new byte[4];
        _ProductKind.CopyTo(intAsBytes, 0);
        var intValue = BitConverter.ToInt32(intAsBytes, 0);
        if (intValue == 0)
        {
          return null;
        }

        var date = new DateTime(2000, 1, 1);
        date += TimeSpan.FromDays(intValue);
        return date;
      }
      set
      {
        if (!value.HasValue)
        {
          _ProductKind = new byte[3]; // no date is stored as 0
          return;
        }

        // Only whole days are kept. On a little-endian machine, 11 January 2000 gives 10 days and
        // is stored as bytes 0A 00 00. A count of 16,777,216 or more sets the fourth byte and is
        // rejected. A date before 2000 gives a negative count whose top byte is FF, so it is
        // rejected as well.
        var days = value.Value - new DateTime(2000, 1, 1);
        var bytes = BitConverter.GetBytes(days.Days); // max length of byte[] is 4
        if (bytes[3] > 0)
        {
          throw new Exception("Date maximum value exceeded");
        }

        _ProductKind = new[] { bytes[0], bytes[1], bytes[2] };
      }
    }

    /// <summary>
    /// These setters store the given array reference as-is, with no length check or copy.
    /// </summary>
    public void SetOwnerChecksum(byte[] bytes)
    {
      _OwnerChecksum = bytes;
    }

    public byte[] GetKeyData()
    {
      return _MachineChecksum;
    }

    public void SetKeyData(byte[] bytes)
    {
      _MachineChecksum = bytes;
    }

    public void SetMachineId(byte machineId)
    {
      this._MachineId = machineId;
    }

    public void SetProductSettings(byte[] bytes)
    {
      this._ProductSettings = bytes;
    }

    /// <summary>
    /// Recomputes the checksum from the current fields and compares it with the stored one. Any
    /// exception, including the missing-checksum throw, is caught and turned into false.
    /// </summary>
    public virtual bool IsValid
    {
      get {
      try
      {
        if (_OwnerChecksum == null)
        {
          throw new Exception("Reregistration check is required but project is not properly licensed.");
        }

        // Verify user's licensing key
        var checksum = GetMachineChecksum();
        return _OwnerChecksum.SequenceEqual(checksum);
      }
      catch
      {
        return false;
      }
      }
    }

    public byte[] GetMachineChecksum()
    {
      // The 15-byte layout is followed by a fixed UTF-8 secret string, hashed with MD5 and cut to
      // 3 bytes so the result fits the key's checksum slot.
      var privateKeyBytes = Encoding.UTF8.GetBytes("PRIVATE_KEY_PLACEHOLDER");
      var byteToCheck = new byte[15 + privateKeyBytes.Length];
      GetMachine().CopyTo(byteToCheck, 0);
      privateKeyBytes.CopyTo(byteToCheck, 15);
      var checksum = MD5.Create().ComputeHash(byteToCheck).Take(3).ToArray<byte>();
      return checksum;
    }

    public byte[] GetMachine()
    {
      // A new byte array is already zero-filled, and Initialize does nothing further for bytes, so
      // any field left null contributes zeros at its offsets.
      var product = new byte[15];
      product.Initialize();

      product[0] = _MachineId;

      if (_UserId != null)
      {
        _UserId.CopyTo(product, 1);
      }

      if (_Dummy != null)
      {
        _Dummy.CopyTo(product, 3);
      }

      if (_ProductKind != null)
      {
        _ProductKind.CopyTo(product, 6);
      }

      if (_ProductSettings != null)
      {
        _ProductSettings.CopyTo(product, 9);
      }

      return product;
    }

    public override string ToString()
    {
      // 15 key-data bytes plus 3 checksum bytes. BitConverter.ToString gives 36 hex digits once
      // its dashes are stripped, and these are regrouped into the 6×6 form that ParseLicenseKey
      // accepts.
      var fullKey = new byte[18];
      fullKey.Initialize();
      if (GetKeyData() != null)
      {
        GetKeyData().CopyTo(fullKey, 0);
      }

      if (_OwnerChecksum != null)
      {
        _OwnerChecksum.CopyTo(fullKey, 15);
      }

      var str = BitConverter.ToString(fullKey);
      str = str.Replace("-", string.Empty);
      str = str.Substring(0, 6) + "-" +
             str.Substring(6, 6) + "-" +
             str.Substring(12, 6) + "-" +
             str.Substring(18, 6) + "-" +
             str.Substring(24, 6) + "-" +
             str.Substring(30, 6);
      return str;
    }

    /// <summary>
    /// Thrown by ParseLicenseKey when the key has the wrong length. The params overloads build the
    /// message with string.Format.
    /// </summary>
    [global::System.Serializable]
    public sealed class LicenseKeyException : Exception
    {
      public LicenseKeyException()
      {
      }
      public LicenseKeyException(string message) : base(message)
      {
      }

      public LicenseKeyException(string message, params object[] args)
        : base(string.Format(message, args))
      {
      }


      public LicenseKeyException(string message, Exception inner)
        : base(message, inner)
      {
      }

      public LicenseKeyException(string message, Exception inner, params object[] args)
        : base(string.Format(message, args), inner)
      {
      }

      /// <summary>
      /// The serialization constructor that pairs with the Serializable attribute, so the exception
      /// can be rebuilt from serialized data.
      /// </summary>
      protected LicenseKeyException(
        global::System.Runtime.Serialization.SerializationInfo info,
        global::System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
      { }
    }
  }

}
