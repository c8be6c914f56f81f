/*
 * Starts built programs as child processes to check their exit codes and output, and checks how
 * Parser splits name=value arguments. Splitting happens at the first equals sign, and a missing
 * value becomes empty. With false, keys are matched without regard to case, so two that differ
 * only in case throw; with true they stay separate.
 */
using System;
using System.Diagnostics;
using System.IO;
using SolroNor.CommandLine;
using Xunit;

public class ProgramTests
{
  static readonly string Bin = Path.GetDirectoryName(typeof(ProgramTests).Assembly.Location);

  /// <summary>
  /// Assemblies are run under mono from the test binaries' folder; the program path is quoted but
  /// the arguments are passed as given.
  /// </summary>
  internal static (int ExitCode, string Output) Run(string program, string arguments) => Start("mono", $"\"{Path.Combine(Bin, program)}\" {arguments}");

  internal static (int ExitCode, string Output) Start(string program, string arguments)
  {
    var start = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
    using (var process = Process.Start(start))
    {
      // All of standard output is read before WaitForExit, so a child that fills the pipe cannot
      // block while waiting for a reader; standard error is not captured.
      var output = process.StandardOutput.ReadToEnd();
      process.WaitForExit();
      return (process.ExitCode, output);
    }
  }

  [Fact]
  public void ParseSplitsAtTheFirstEqualsAndFoldsKeysWhenCaseIsIgnored()
  {
    var arguments = Parser.Parse(new[] { "Name=a=b", "flag", "Empty=" }, false);
    Assert.Equal("a=b", arguments["name"]);
    Assert.Equal("", arguments["flag"]);
    Assert.Equal("", arguments["empty"]);
    Assert.True(Parser.Parse(new[] { "Name=x" }, true).ContainsKey("Name"));
    Assert.Empty(Parser.Parse(null, false));
  }

  [Fact]
  public void ParseRefusesARepeatedKeyOnlyWhenCaseIsIgnored()
  {
    Assert.Throws<ArgumentException>(() => Parser.Parse(new[] { "Name=1", "name=2" }, false));
    Assert.Equal(2, Parser.Parse(new[] { "Name=1", "name=2" }, true).Count);
  }

  [Fact]
  public void DummyExePrintsItsLine()
  {
    var result = Run("DummyExe.exe", "ignored");
    Assert.Equal(0, result.ExitCode);
    Assert.Equal("This is a dummy executable used by the WIX template.", result.Output.Trim());
  }

  [Fact]
  public void EngineStopsAtItsFirstHiddenStringWithExitCodeOne()
  {
    Assert.Equal(1, Run("MsiWrapper.exe", "").ExitCode);
  }
}
