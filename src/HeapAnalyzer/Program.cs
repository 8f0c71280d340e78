using System;

namespace HeapAnalyzer {
  public static class Program {
    /// <summary>
    /// Creates the dump folder when it is missing (the window watches and lists it), then runs the
    /// main window. An optional argument is the unique id of the target to select.
    /// </summary>
    [STAThread]
    public static int Main(string[] args) {
      System.IO.Directory.CreateDirectory(HeapAnalyzerPaths.DumpDirectory);
      return new System.Windows.Application().Run(new MainWindow().mainWindow);
    }
  }
}
