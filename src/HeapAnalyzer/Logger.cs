using System;
using Microsoft.FSharp.Core;

namespace HeapAnalyzer {
  /// <summary>
  /// Appends every line to the log file; once Begin has run, also hands it to callBack, with its
  /// line break, since the log window appends the text as given.
  /// </summary>
  public class Logger {
    internal readonly string path;
    internal FSharpFunc<string, Unit> callBack;
    internal bool begun;

    public Logger(string path) {
      this.path = path;
    }

    public void Begin() {
      begun = true;
    }

    public void WriteLine(string line) {
      lock (this) {
        System.IO.File.AppendAllText(path, line + Environment.NewLine);
      }
      if (begun && callBack != null)
        callBack.Invoke(line + Environment.NewLine);
    }
  }
}
