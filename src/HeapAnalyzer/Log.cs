/*
 * Routes log lines to a Logger writing %TEMP%\heapanalyzer_log.txt. Debug passes each line to that
 * logger; Register stores a callback on it and then calls Begin.
 */
using System;
using Microsoft.FSharp.Core;

namespace HeapAnalyzer {
  public static class Log {
    /// <summary>
    /// The path's environment variable is expanded once, at type initialization.
    /// </summary>
    internal static readonly Logger outputLogger = new Logger(System.Environment.ExpandEnvironmentVariables("%TEMP%\\heapanalyzer_log.txt"));

    private static readonly FSharpFunc<string, Unit> debug = FSharpFunc<string, Unit>.FromConverter((String line) =>
      {outputLogger.WriteLine(line); return null;});

    private static readonly FSharpFunc<FSharpFunc<String, Unit>, Unit> register = FSharpFunc<FSharpFunc<String, Unit>, Unit>.FromConverter((FSharpFunc<String, Unit> callback) => {

      outputLogger.callBack = callback;
      outputLogger.Begin( );
      return null;
    });

    public static FSharpFunc<string, Unit> Debug { get { return debug; } }

    public static FSharpFunc<FSharpFunc<String, Unit>, Unit> Register { get { return register; } }
  }

}
