/*
 * Opens heap dump CSV files, both ones walked from the test target and ones written by hand after
 * a fixed header, and checks the tables that HeapDump derives from them. These include general
 * stats, free and allocated size tables, context id usage, pattern search, comparison aggregates,
 * and how rows are skipped. Hand-written rows follow the header's column order: Address, pLink1,
 * pLink2, pLink3, free, Owner, dwSize, dwFlags, TaskName, AppClsId, ts, NodeTrailer.
 */
using System;
using System.IO;
using System.Linq;
using HeapDbgHelper.interop;
using Xunit;

namespace HeapAnalyzer.Tests {
  public class HeapDumpTests {
    const string Header = "HeapWalk\nSource: Device\nv1.0\nNodeCnt: 0\nAddress,pLink1,pLink2,pLink3,free,Owner,dwSize,dwFlags,TaskName,AppClsId,ts,NodeTrailer(,Warnings)";

    /// <summary>
    /// Writes the header plus the given rows to a file under TestEnv.Root and opens it as a dump.
    /// </summary>
    static HeapDump Dump(string name, params string[] rows) {
      return new HeapDump(TestEnv.File(name, new[] { Header }.Concat(rows).ToArray()));
    }

    /// <summary>
    /// Renders each size row as "SizexCount=Percent%" so that a whole table can be compared in one
    /// assertion.
    /// </summary>
    static string[] Table(NodeBySize[] table) {
      return table.Select(n => n.Size + "x" + n.Count + "=" + n.Percent + "%").ToArray();
    }

    static string[] Table(AggregateStatsOnProperty[] table) {
      return table.Select(a => a.propVal + ":" + a.numNodes + "/" + a.totalSize).ToArray();
    }

    [Fact]
    public void DumpTakenFromTheTargetOpensWithItsTables() {
      string path = Path.Combine(HeapAnalyzerPaths.DumpDirectory, "SimPhone_test.csv");
      uint lastProgress = 0;
      // The progress callback keeps the last percent it was given, so the walk must report 100 by
      // the end.
      Assert.Equal(0, HeapDbgFunctions.WalkHeap(TestEnv.Target, path, (user, target, percent) => lastProgress = percent));
      Assert.Equal(100u, lastProgress);
      Assert.Contains("SimPhone_test.csv", HeapDumpManager._instance.HeapDumpFiles);

      HeapDump dump = new HeapDump(path);
      // The allocated size is the heap size minus the free size: 1048576 − 1036896 = 11680. That
      // matches the free table's sum, 128+512+4096+1032160 = 1036896, and the allocated table's
      // sum, 32+64·2+256+1024+2048+8192 = 11680. The 11 nodes are 4 free plus 7 allocated.
      Assert.Equal(new[] { "Heap Size (bytes)=1048576", "Heap Nodes=11", "Free Nodes=4", "Free Size (bytes)=1036896",
                           "Allocated Size (bytes)=11680", "Largest Free Node (bytes)=1032160" },
                   dump.GeneralStats.Select(g => g.PropName + "=" + g.PropVal));
      Assert.Equal(1048576, dump.HeapRawSize);
      Assert.Equal(new[] { "128x1=1%", "512x1=1%", "4096x1=1%", "1032160x1=100%" }, Table(dump.FreeNodes));
      Assert.Equal(new[] { "32x1=1%", "64x2=2%", "256x1=4%", "1024x1=13%", "2048x1=25%", "8192x1=100%" }, Table(dump.AllocatedNodes));
      // The largest free sizes, largest first.
      Assert.Equal(new double[] { 1032160, 4096, 512, 128 }, dump.TopTenFree);
      Assert.Equal(new[] { "0x1001000,fs:/mod/shell/shell.mod,3,160,1", "0x1002000,fs:/mod/browser/browser.mod,2,1280,1",
                           "NA,NA,1,2048,1", "0x1003000,fs:/mod/media/media.mod,1,8192,1" },
                   dump.ContextIdUsageTable.Select(p => p.ToString()));
    }

    [Fact]
    public void SearchKeepsTheRowsThatMatchThePattern() {
      string path = Path.Combine(TestEnv.Root, "search.csv");
      HeapDbgFunctions.WalkHeap(TestEnv.Target, path, null);
      HeapDump dump = new HeapDump(path);
      // The search works on any row collection, and returns the matching rows as objects that are
      // then cast back.
      Assert.Equal(new[] { "0x00100100", "0x00100c00" }, dump.SearchInCollection(dump.HeapNodes, "iweb").Cast<HeapNode>().Select(n => n.Address));
      // The dot is escaped, so the search text is taken as a pattern.
      Assert.Equal(new[] { "0x1003000" }, dump.SearchInCollection(dump.ContextIdUsageTable, "media\\.mod").Cast<PropertyBySize>().Select(n => n.ContextId));
    }

    [Fact]
    public void CompareTablesCountUiTaskAndUnknownOwnerNodesAsTheCodeDoes() {
      HeapDump dump = Dump("compare.csv",
        "0x00001000,0x0,0x0,ISHELL,0,fs:/mod/shell/shell.mod,16,0x1,UI,0x1001000,1,0x0",
        "0x00001010,0x0,0x0,0,0,fs:/mod/shell/shell.mod,32,0x1,Worker,0x1001000,1,0x0",
        "0x00001030,0x0,0x0,0,0,Untagged,64,0x1,NA,NA,1,0x0",
        "0x00001070,0x0,0x0,0,0,Untagged,128,0x1,UI,0x1001000,1,0x0",
        "0x000010f0,0x0,0x0,0,1,-1,256,0x0,NA,NA,1,0x0");
      // Fills the Tag, ContextId and Owner aggregate tables; the compared dump passed in is null.
      dump.CompareDumpsTables<object>(null);
      // The tag is the pLink3 column. Every row without ISHELL counts under "0": 32+64+128+256 =
      // 480 bytes over four nodes.
      Assert.Equal(new[] { "0:4/480", "ISHELL:1/16" }, Table(dump.TagAggStats));
      // The UI context id row keeps only the nodes of the UI task.
      Assert.Equal(new[] { "0x1001000:2/144", "NA:2/320" }, Table(dump.ContextIdAggStats));
      // "Untagged" becomes "Unknown" and keeps only the nodes without a context id.
      Assert.Equal(new[] { "-1:1/256", "Unknown:1/64", "fs:/mod/shell/shell.mod:2/48" }, Table(dump.OwnerAggStats));
    }

    [Fact]
    public void RowsWithoutAHexAddressAreSkippedAndOnlyKnownPropertiesAggregate() {
      // Only the first row is counted. The uppercase "0X" row, the all-zero address, the non-hex
      // address and the row with a leading space are all skipped.
      HeapDump dump = Dump("skips.csv",
        "0x00002000,0x0,0x0,0,0,Untagged,16,0x1,NA,NA,1,0x0",
        "0X00002010,0x0,0x0,0,0,Untagged,16,0x1,NA,NA,1,0x0",
        "0x00000000,0x0,0x0,0,0,Untagged,16,0x1,NA,NA,1,0x0",
        "0xZZ,0x0,0x0,0,0,Untagged,16,0x1,NA,NA,1,0x0",
        " 0x00002020,0x0,0x0,0,0,Untagged,16,0x1,NA,NA,1,0x0");
      Assert.Equal(1, dump.NumHeapNodes);
      // The one kept row has free set to 0, so no free nodes remain.
      Assert.Empty(dump.FreeNodes);
      Assert.Equal(0d, dump.NumFreeNodes);
      // Property names these functions do not match raise F#'s MatchFailureException instead of
      // returning an empty table.
      Assert.Throws<Microsoft.FSharp.Core.MatchFailureException>(() => dump.createAggregateStatsOnPropertyNodes("Size"));
      Assert.Throws<Microsoft.FSharp.Core.MatchFailureException>(() => dump.partitionByProperty("tag"));
    }
  }
}
