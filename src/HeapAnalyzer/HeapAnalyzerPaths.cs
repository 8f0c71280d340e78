/*
 * Fixed per-user folders under %APPDATA% for the heap analyzer: the application root plus its dump
 * and module statistics subfolders, each computed once when the type initializes.
 */
using System;

namespace HeapAnalyzer {
  public static class HeapAnalyzerPaths {
    private static readonly String appDirectory = Environment.ExpandEnvironmentVariables("%APPDATA%\\Talvavan\\Brew MP\\HeapAnalyzer");

    private static readonly String dumpDirectory = appDirectory + "\\HeapDumps";

    private static readonly String moduleStatsDirectory = appDirectory + "\\ModuleMemStats";

    public static string AppDirectory { get { return appDirectory; } }

    public static string DumpDirectory { get { return dumpDirectory; } }

    public static string ModuleStatsDirectory { get { return moduleStatsDirectory; } }
  }

}
