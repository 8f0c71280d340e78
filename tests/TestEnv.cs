/*
 * Sets up a unique temporary folder, redirects %APPDATA% and %TEMP% to it, creates the dump
 * directory, and registers a log collector. Test parallelization is disabled, so tests share these
 * globals one at a time. File writes a named fixture under the same folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace HeapAnalyzer.Tests {
  // Points %APPDATA% and %TEMP% at a fresh folder before the program's paths are first read, and
  // collects what the program logs.
  static class TestEnv {
    /// <summary>
    /// A new GUID per run, so runs never see each other's files.
    /// </summary>
    internal static readonly string Root = Path.Combine(Path.GetTempPath(), "heapanalyzer-tests-" + Guid.NewGuid().ToString("N"));
    internal static readonly List<string> Logged = new List<string>();
    /// <summary>
    /// The CAL id of the simulated target. Tests use 7 for a target the library refuses.
    /// </summary>
    internal const uint Target = 1;

    /// <summary>
    /// Runs before any test code, so the program's paths are first read after these variables are
    /// set.
    /// </summary>
    [ModuleInitializer]
    internal static void Init() {
      Directory.CreateDirectory(Root);
      Environment.SetEnvironmentVariable("APPDATA", Root);
      Environment.SetEnvironmentVariable("TEMP", Root);
      Directory.CreateDirectory(HeapAnalyzerPaths.DumpDirectory);
      // Trailing newlines are trimmed, so tests can match whole log lines.
      Log.Register.Invoke(FSharpFunc<string, Unit>.FromConverter(line => { lock (Logged) Logged.Add(line.TrimEnd()); return null; }));
    }

    internal static string File(string name, params string[] lines) {
      string path = Path.Combine(Root, name);
      System.IO.File.WriteAllLines(path, lines);
      return path;
    }
  }
}
