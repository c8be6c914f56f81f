using System.IO;

namespace MsiWrapper
{
  /// <summary>
  /// The MSI templates, built from template/Template.wxs by wixl and embedded in this library.
  /// </summary>
  public static class Files
  {
    public static byte[] Template
    {
      get { return Read("MsiWrapper.Template.msi"); }
    }

    public static byte[] Template64
    {
      get { return Read("MsiWrapper.Template64.msi"); }
    }

    static byte[] Read(string name)
    {
      using (var stream = typeof(Files).Assembly.GetManifestResourceStream(name))
      using (var memory = new MemoryStream())
      {
        stream.CopyTo(memory);
        return memory.ToArray();
      }
    }
  }
}
