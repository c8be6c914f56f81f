using System.Diagnostics;
using System.Reflection;

namespace Helpers
{
  /// <summary>
  /// The attributes and file of the entry program (this library when there is none).
  /// </summary>
  public class AssemblyInformation
  {
    public static readonly AssemblyInformation Attributes = new AssemblyInformation();

    static Assembly Program
    {
      // GetEntryAssembly returns null when the process was started from unmanaged code.
      get { return Assembly.GetEntryAssembly() ?? typeof(AssemblyInformation).Assembly; }
    }

    static T Get<T>() where T : System.Attribute
    {
      // Returns null when the attribute is absent, so the getters give an empty string instead.
      return (T)System.Attribute.GetCustomAttribute(Program, typeof(T));
    }

    public string GetProduct()
    {
      return Get<AssemblyProductAttribute>()?.Product ?? "";
    }

    public string GetVersion()
    {
      return Program.GetName().Version.ToString();
    }

    public string GetCopyright()
    {
      return Get<AssemblyCopyrightAttribute>()?.Copyright ?? "";
    }

    public string GetCompany()
    {
      return Get<AssemblyCompanyAttribute>()?.Company ?? "";
    }

    public string GetFileName()
    {
      return Program.Location;
    }
  }
}

namespace MsiWrapper
{
  public static class AssemblyInfo
  {
    public static FileVersionInfo GetFileVersionInfo()
    {
      return FileVersionInfo.GetVersionInfo(Helpers.AssemblyInformation.Attributes.GetFileName());
    }
  }
}
