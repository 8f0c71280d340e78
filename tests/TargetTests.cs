/*
 * Checks target discovery and target info, the Log callback and its file, and the settings list
 * entries that accept only numbers of their own kind. All of these run against the one simulated
 * target that TestEnv points at.
 */
using System.Linq;
using Microsoft.FSharp.Core;
using Xunit;

namespace HeapAnalyzer.Tests {
  public class TargetTests {
    [Fact]
    public void ListTargetsNamesTheTargetAndKeepsItsCalId() {
      HeapDumpManager.DumpManager manager = HeapDumpManager._instance;
      Assert.Equal(new[] { "SimPhone_[5A3C-0001]" }, manager.ListTargets());
      string entry = Assert.Single(manager.targetsWithCALId);
      // targetsWithCALId pairs the CAL id with the display name, separated by " | ".
      Assert.Equal("1 | SimPhone_[5A3C-0001]", entry);
      // MainWindow.getCalIdFromTargetName keeps the text before the character ahead of '|'.
      Assert.Equal(1, System.Convert.ToInt32(entry.Substring(0, entry.IndexOf('|') - 1)));
    }

    [Fact]
    public void LogReachesTheRegisteredCallbackAndTheFile() {
      string got = null;
      Log.Register.Invoke(FSharpFunc<string, Unit>.FromConverter(line => { got = line; return null; }));
      try {
        Log.Debug.Invoke("a line for the log window");
        // The callback receives the line with a newline appended.
        Assert.Equal("a line for the log window" + System.Environment.NewLine, got);
        string file = System.Environment.ExpandEnvironmentVariables("%TEMP%\\heapanalyzer_log.txt");
        // TestEnv.Init has pointed %TEMP% at the test root, so this log file lives there.
        Assert.Contains("a line for the log window", System.IO.File.ReadAllLines(file));
      } finally {
        // Registering again puts back the collector that the other tests read.
        TestEnv.Init();
      }
    }

    [Fact]
    public void TargetTypeAndDeveloperModeAreReadFromTheTargetInfo() {
      HeapDumpManager.DumpManager manager = HeapDumpManager._instance;
      Assert.Equal("true", manager.checkTargetType("1"));
      Assert.True(manager.IsTargetDesEnabled(1));
      // An unknown target is logged and counts as not enabled.
      Assert.False(manager.IsTargetDesEnabled(7));
    }

    [Fact]
    public void SettingsListEntriesKeepOnlyNumbersOfTheirKind() {
      ListEntry size = new ListEntry(1, "16", false);
      // A size entry that is not hex rejects "0x20" and keeps "16".
      size.EntryString = "0x20";
      Assert.Equal("16", size.myEntry);
      size.EntryString = "32";
      Assert.Equal("32", size.myEntry);
      ListEntry classId = new ListEntry(1, "1A", true);
      // A class id entry is hex but without a prefix, so "0x2B" is rejected and "2B" is accepted.
      classId.EntryString = "0x2B";
      Assert.Equal("1A", classId.myEntry);
      classId.EntryString = "2B";
      Assert.Equal("2B", classId.myEntry);
      Assert.Contains("Invalid Hex string.", TestEnv.Logged);
    }
  }
}
