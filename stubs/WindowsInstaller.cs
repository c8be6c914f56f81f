// Stand-in for the Windows Installer service's automation interface (WindowsInstaller.Installer),
// which only Windows has. It does the real work over Debian's libmsi (package libmsi0): the
// database is opened, queried, given streams and committed.
using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace WindowsInstaller
{
  public enum MsiOpenDatabaseMode
  {
    msiOpenDatabaseModeReadOnly = 0,
    msiOpenDatabaseModeTransact = 1,
    msiOpenDatabaseModeDirect = 2,
    msiOpenDatabaseModeCreate = 3,
    msiOpenDatabaseModeCreateDirect = 4
  }

  [ProgId("WindowsInstaller.Installer")]
  public class Installer
  {
    public Database OpenDatabase(string databasePath, MsiOpenDatabaseMode openMode)
    {
      // Windows Installer gives Direct, Create and CreateDirect their own meanings, such as
      // creating a new database or writing without a transaction; here every mode but read-only
      // becomes libmsi's transact flag.
      return new Database(databasePath, openMode == MsiOpenDatabaseMode.msiOpenDatabaseModeReadOnly);
    }

    public Record CreateRecord(int count)
    {
      return new Record(LibMsi.libmsi_record_new((uint)count));
    }
  }

  public class Database
  {
    internal readonly IntPtr Handle;

    internal Database(string path, bool readOnly)
    {
      IntPtr error;
      Handle = LibMsi.libmsi_database_new(path, readOnly ? LibMsi.ReadOnly : LibMsi.Transact, readOnly ? null : path, out error);
      LibMsi.Check(error, "open " + path);
    }

    public View OpenView(string sql)
    {
      return new View(this, sql);
    }

    public void Commit()
    {
      IntPtr error;
      LibMsi.libmsi_database_commit(Handle, out error);
      LibMsi.Check(error, "commit");
    }
  }

  public class View
  {
    readonly Database _Database;
    readonly string _Sql;

    internal View(Database database, string sql)
    {
      _Database = database;
      _Sql = sql;
    }

    public void Execute(Record parameters = null)
    {
      Run(_Sql, parameters);
      // libmsi's DELETE removes every other matching row, so it is repeated until none is left.
      var delete = Regex.Match(_Sql, @"^\s*DELETE\s+FROM\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
      while (delete.Success && HasRows("SELECT * FROM " + delete.Groups[1].Value))
        Run(_Sql, parameters);
    }

    IntPtr Run(string sql, Record parameters)
    {
      IntPtr error;
      var query = LibMsi.libmsi_query_new(_Database.Handle, sql, out error);
      LibMsi.Check(error, sql);
      LibMsi.libmsi_query_execute(query, parameters == null ? IntPtr.Zero : parameters.Handle, out error);
      LibMsi.Check(error, sql);
      return query;
    }

    bool HasRows(string select)
    {
      IntPtr error;
      return LibMsi.libmsi_query_fetch(Run(select, null), out error) != IntPtr.Zero;
    }
  }

  public class Record
  {
    internal readonly IntPtr Handle;

    internal Record(IntPtr handle)
    {
      Handle = handle;
    }

    public void SetStream(int field, string filePath)
    {
      if (!LibMsi.libmsi_record_load_stream(Handle, (uint)field, filePath))
        throw new COMException($"Could not read the stream '{filePath}'.");
    }
  }

  /// <summary>
  /// The calls into Debian's libmsi; shared with the shell-property stand-in.
  /// </summary>
  public static class LibMsi
  {
    const string Library = "libmsi.so.0";
    public const uint ReadOnly = 1, Transact = 4;

    [DllImport(Library)] public static extern IntPtr libmsi_database_new(string path, uint flags, string persist, out IntPtr error);
    [DllImport(Library)] public static extern bool libmsi_database_commit(IntPtr database, out IntPtr error);
    [DllImport(Library)] public static extern IntPtr libmsi_query_new(IntPtr database, string query, out IntPtr error);
    [DllImport(Library)] public static extern bool libmsi_query_execute(IntPtr query, IntPtr record, out IntPtr error);
    [DllImport(Library)] public static extern IntPtr libmsi_query_fetch(IntPtr query, out IntPtr error);
    [DllImport(Library)] public static extern IntPtr libmsi_record_new(uint count);
    [DllImport(Library)] public static extern bool libmsi_record_load_stream(IntPtr record, uint field, string fileName);
    [DllImport(Library)] public static extern IntPtr libmsi_summary_info_new(IntPtr database, uint updateCount, out IntPtr error);
    [DllImport(Library)] public static extern bool libmsi_summary_info_set_string(IntPtr summary, int property, string value, out IntPtr error);
    [DllImport(Library)] public static extern bool libmsi_summary_info_set_int(IntPtr summary, int property, int value, out IntPtr error);
    [DllImport(Library)] public static extern bool libmsi_summary_info_persist(IntPtr summary, out IntPtr error);

    /// <summary>
    /// Turns a GError (domain, code, message) into an exception.
    /// </summary>
    public static void Check(IntPtr error, string what)
    {
      if (error == IntPtr.Zero) return;
      var message = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(error, 8));
      throw new COMException($"{what}: {message}");
    }
  }
}
