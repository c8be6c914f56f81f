// Stand-in for Microsoft.WindowsAPICodePack.Shell, which writes a file's properties through the
// Windows shell. For an MSI file those properties are its summary information, which this
// stand-in writes through Debian's libmsi when the file is disposed. An MSI's summary
// information has no Company field: Company is kept and not written.
using System;
using System.Collections.Generic;
using WindowsInstaller;

namespace Microsoft.WindowsAPICodePack.Shell
{
  public class ShellFile : IDisposable
  {
    readonly string _Path;

    ShellFile(string path)
    {
      _Path = path;
      Properties = new ShellProperties();
    }

    public static ShellFile FromFilePath(string path)
    {
      return new ShellFile(path);
    }

    public ShellProperties Properties { get; }

    /// <summary>
    /// Properties start as null instead of with the file's values, so an unassigned one is skipped
    /// below and its summary field is left as it was.
    /// </summary>
    public void Dispose()
    {
      var system = Properties.System;
      var database = new Installer().OpenDatabase(_Path, MsiOpenDatabaseMode.msiOpenDatabaseModeTransact);
      IntPtr error;
      var summary = LibMsi.libmsi_summary_info_new(database.Handle, 20, out error);
      LibMsi.Check(error, "summary information");
      var strings = new Dictionary<int, string>
      {
        { 2, system.Title.Value },
        { 3, system.Subject.Value },
        { 4, system.Author.Value == null ? null : string.Join(";", system.Author.Value) },
        { 6, system.Comment.Value },
        { 9, system.Document.RevisionNumber.Value },
        { 18, system.ApplicationName.Value },
      };
      foreach (var property in strings)
        if (property.Value != null)
        {
          LibMsi.libmsi_summary_info_set_string(summary, property.Key, property.Value, out error);
          LibMsi.Check(error, "summary property " + property.Key);
        }
      if (system.Document.WordCount.Value.HasValue)
      {
        LibMsi.libmsi_summary_info_set_int(summary, 15, system.Document.WordCount.Value.Value, out error);
        LibMsi.Check(error, "word count");
      }
      LibMsi.libmsi_summary_info_persist(summary, out error);
      LibMsi.Check(error, "summary information");
      database.Commit();
    }
  }

  public class ShellProperties
  {
    public PropertySystem System { get; } = new PropertySystem();
  }

  public class ShellProperty<T>
  {
    public T Value { get; set; }
  }

  public class PropertySystem
  {
    public ShellProperty<string[]> Author { get; } = new ShellProperty<string[]>();
    public ShellProperty<string> Company { get; } = new ShellProperty<string>();
    public ShellProperty<string> Title { get; } = new ShellProperty<string>();
    public ShellProperty<string> Subject { get; } = new ShellProperty<string>();
    public ShellProperty<string> ApplicationName { get; } = new ShellProperty<string>();
    public ShellProperty<string> Comment { get; } = new ShellProperty<string>();
    public PropertySystemDocument Document { get; } = new PropertySystemDocument();
  }

  public class PropertySystemDocument
  {
    public ShellProperty<string> RevisionNumber { get; } = new ShellProperty<string>();
    public ShellProperty<int?> WordCount { get; } = new ShellProperty<int?>();
  }
}
