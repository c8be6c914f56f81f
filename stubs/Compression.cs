// Stand-in for Microsoft.Deployment.Compression(.Cab), the cabinet library of the WiX toolset's
// DTF, which is not to be had here. It packs real cabinets with Debian's gcab.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Microsoft.Deployment.Compression
{
  public enum CompressionLevel
  {
    None = 0,
    Min = 1,
    Normal = 6,
    Max = 10
  }

  public class ArchiveProgressEventArgs : EventArgs
  {
  }
}

namespace Microsoft.Deployment.Compression.Cab
{
  public class CabInfo
  {
    readonly string _CabFileName;

    public CabInfo(string path)
    {
      _CabFileName = Path.GetFullPath(path);
    }

    /// <summary>
    /// Packs every file of the folder (and its subfolders when recursive) under its relative path.
    /// </summary>
    public void Pack(string sourceDirectory, bool includeSubdirectories, CompressionLevel compLevel, EventHandler<ArchiveProgressEventArgs> progressHandler)
    {
      var files = Directory.GetFiles(sourceDirectory, "*", includeSubdirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
        .Select(f => f.Substring(sourceDirectory.TrimEnd(Path.DirectorySeparatorChar).Length + 1)).ToList();
      PackFiles(sourceDirectory, files, files, compLevel, progressHandler);
    }

    /// <summary>
    /// Packs the named files of the folder, each under the name at the same place in fileNames.
    /// </summary>
    public void PackFiles(string sourceDirectory, IList<string> sourceFileNames, IList<string> fileNames, CompressionLevel compLevel, EventHandler<ArchiveProgressEventArgs> progressHandler)
    {
      var staging = Path.Combine(Path.GetTempPath(), "cab" + Guid.NewGuid().ToString("N"));
      try
      {
        for (int i = 0; i < sourceFileNames.Count; i++)
        {
          var target = Path.Combine(staging, fileNames[i]);
          Directory.CreateDirectory(Path.GetDirectoryName(target));
          File.Copy(Path.Combine(sourceDirectory, sourceFileNames[i]), target);
        }
        var arguments = "-c " + (compLevel == CompressionLevel.None ? "" : "-z ") + Quote(_CabFileName) + " " + string.Join(" ", fileNames.Select(Quote));
        var start = new ProcessStartInfo("gcab", arguments) { WorkingDirectory = staging, UseShellExecute = false, RedirectStandardError = true };
        using (var process = Process.Start(start))
        {
          var errors = process.StandardError.ReadToEnd();
          process.WaitForExit();
          if (process.ExitCode != 0)
            throw new IOException($"gcab could not pack the cabinet: {errors}");
        }
      }
      finally
      {
        if (Directory.Exists(staging)) Directory.Delete(staging, true);
      }
    }

    static string Quote(string value)
    {
      return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
    }
  }
}
