using System;
using System.Drawing;
using System.IO;

namespace MsiWrapper
{
  public static class PropertyDetection
  {
    /// <summary>
    /// Where a property's value comes from. The wizard's combo boxes map these by index, in this
    /// order.
    /// </summary>
    public enum DetectionType
    {
      Manual,
      Registry,
      Executable
    }

    public static Icon Base64ToIcon(string base64)
    {
      return new Icon(new MemoryStream(Convert.FromBase64String(base64)));
    }
  }
}
