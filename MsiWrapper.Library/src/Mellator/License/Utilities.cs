using System;

namespace Mellator.License
{
  /// <summary>
  /// The key's data encoding is not in these sources: DecryptData hands the data on as it is.
  /// </summary>
  public static class Utilities
  {
    public static byte[] HexToByteArray(string hex)
    {
      var bytes = new byte[hex.Length / 2];
      for (int i = 0; i < bytes.Length; i++)
        bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
      return bytes;
    }

    public static byte[] DecryptData(byte[] data)
    {
      return (byte[])data.Clone();
    }
  }
}
