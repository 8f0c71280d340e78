/*
 * Drives the statistics stores (buckets, split heap, total heap, page heap and module memory)
 * against the test target. Each store is checked on live reads, entries added from log text, and
 * an Export followed by Import into a fresh store. The tests also cover error paths: target 7,
 * which the library refuses with code 2, files without headers, short rows, and values that are
 * not numbers. Most checks read what the code logged, through TestEnv.Logged.
 */
using System.Linq;
using HeapDbgHelper.interop;
using Xunit;

namespace HeapAnalyzer.Tests {
  public class StatsStoreTests {
    /// <summary>
    /// Renders each bucket through its ToString, so a whole entry compares as text rows.
    /// </summary>
    static string[] Rows(BucketsInfo.BucketsInfoEntry entry) {
      return entry.bucketsCollection.Select(b => b.ToString()).ToArray();
    }

    [Fact]
    public void BucketsAreReadFromTheTargetExportedAndImported() {
      // Two bucket sizes are configured on the target before reading, so the live read returns
      // exactly the 64 and 1024 buckets.
      HeapDbgFunctions.SetConfigSettings(TestEnv.Target, "mallocProfile/totalBuckets", "2");
      HeapDbgFunctions.SetConfigSettings(TestEnv.Target, "mallocProfile/bucketSize1", "64");
      HeapDbgFunctions.SetConfigSettings(TestEnv.Target, "mallocProfile/bucketSize2", "1024");
      BucketsInfo.BucketsInfoStore store = new BucketsInfo.BucketsInfoStore();
      BucketsInfo.BucketsInfoEntry entry = store.GetCurrentBucketsInfo(TestEnv.Target);
      // Columns follow the log labels used below: bucket size, total alloc, alloc HWM, total size,
      // size HWM.
      Assert.Equal(new[] { "64,3,3,160,160", "1024,2,2,1280,1280" }, Rows(entry));

      store.bucketsInfoCollection.Add(entry);
      BucketsInfo.BucketsInfoStore imported = new BucketsInfo.BucketsInfoStore();
      // Export writes to a path under TestEnv.Root, and the fresh store imports that same file.
      imported.Import(Export(store.Export, "buckets.csv"));
      BucketsInfo.BucketsInfoEntry back = Assert.Single(imported.bucketsInfoCollection);
      Assert.Equal(Rows(entry), Rows(back));
      // Times are compared through their ToString text.
      Assert.Equal(entry.currentTime.ToString(), back.currentTime.ToString());

      // An imported store exports its buckets before any live read.
      BucketsInfo.BucketsInfoStore again = new BucketsInfo.BucketsInfoStore();
      again.Import(Export(imported.Export, "buckets-again.csv"));
      Assert.Equal(Rows(entry), Rows(Assert.Single(again.bucketsInfoCollection)));
    }

    [Fact]
    public void BucketsFromHeapLogTextDropLabelsAndKeepTheTime() {
      BucketsInfo.BucketsInfoStore store = new BucketsInfo.BucketsInfoStore();
      store.AddBucketsEntry(new[] { "bucketSize:16 bytes,totalAlloc:3,allocHWM:4,totalSize:48 bytes,sizeHWM:64 bytes",
                                    "bucketSize:32 bytes,totalAlloc:1,allocHWM:2,totalSize:32 bytes,sizeHWM:64 bytes" },
                            "2026-12-14 10:20:30");
      BucketsInfo.BucketsInfoEntry entry = Assert.Single(store.bucketsInfoCollection);
      // Labels and the word "bytes" are dropped, but the space before that word is kept, which
      // gives "16 " instead of "16".
      Assert.Equal(new[] { "16 ,3,4,48 ,64 ", "32 ,1,2,32 ,64 " }, Rows(entry));
      Assert.Equal(new System.DateTime(2026, 12, 14, 10, 20, 30), entry.currentTime);
    }

    [Fact]
    public void BucketCountOfAnUnknownTargetIsZeroAndLoggedAndItsReadHasNoBuckets() {
      // Target 7 is refused by the library with code 2. The count falls back to 0, and the read
      // that follows builds an entry with no buckets.
      Assert.Equal(0, new BucketsInfo.BucketsInfoStore().TotalNumberofBuckets(7));
      Assert.Contains("Get total number of Buckets failed. error code: 2", TestEnv.Logged);
      Assert.Empty(new BucketsInfo.BucketsInfoStore().GetCurrentBucketsInfo(7).bucketsCollection);
    }

    [Fact]
    public void SplitHeapIsReadFromTheTargetExportedAndImported() {
      SplitHeapStats.SplitHeapStatsStore store = new SplitHeapStats.SplitHeapStatsStore();
      Assert.True(store.IsSupported(TestEnv.Target));
      SplitHeapStats.SplitHeapStatsEntry entry = store.GetCurrentHeapStats(TestEnv.Target);
      Assert.Equal(new uint[] { 1056, 512, 640, 1047520, 1032160, 1036256 },
                   new[] { entry.nTotalSmallHeap, entry.nMaxFreeSmallNode, entry.nFreeSmallHeap, entry.nTotalBigHeap, entry.nMaxFreeBigNode, entry.nFreeBigHeap });
      // The small heap's free space is 640 bytes, of which the largest node is 512, giving 1 −
      // 512/640 = 20%.
      Assert.Equal(20, entry.SmallHeapFragIndexInPercent);

      store.heapStatCollection.Add(entry);
      SplitHeapStats.SplitHeapStatsStore imported = new SplitHeapStats.SplitHeapStatsStore();
      imported.Import(Export(store.Export, "split.csv"));
      SplitHeapStats.SplitHeapStatsEntry back = Assert.Single(imported.heapStatCollection);
      Assert.Equal(new uint[] { 1056, 512, 640, 1047520, 1032160, 1036256 },
                   new[] { back.nTotalSmallHeap, back.nMaxFreeSmallNode, back.nFreeSmallHeap, back.nTotalBigHeap, back.nMaxFreeBigNode, back.nFreeBigHeap });
      Assert.Equal(entry.currentTime.ToString(), back.currentTime.ToString());
    }

    [Fact]
    public void SplitHeapOfAnUnknownTargetIsUnsupportedAndMarked() {
      SplitHeapStats.SplitHeapStatsStore store = new SplitHeapStats.SplitHeapStatsStore();
      Assert.False(store.IsSupported(7));
      // A failed read still returns an entry, with nCAL_ID set to -1 to mark it.
      Assert.Equal(-1, store.GetCurrentHeapStats(7).nCAL_ID);
    }

    [Fact]
    public void ImportsWarnOfAMissingHeaderAndSkipShortRows() {
      // There is no header line, and the second row has only three fields.
      string file = TestEnv.File("noheader.csv", "1,2,3,4,5,6,2026-12-14 10:20:30", "1,2,3");
      SplitHeapStats.SplitHeapStatsStore split = new SplitHeapStats.SplitHeapStatsStore();
      split.Import(file);
      // The sixth field, 6, lands in nFreeBigHeap, and the seventh is the time.
      Assert.Equal(6u, Assert.Single(split.heapStatCollection).nFreeBigHeap);
      Assert.Contains("Warning! Header is missing for the imported file.", TestEnv.Logged);
      Assert.Contains("Incorrect data format for importing split heap stats.", TestEnv.Logged);

      BucketsInfo.BucketsInfoStore buckets = new BucketsInfo.BucketsInfoStore();
      // The header has fewer column names than expected, so the missing-header warning is logged.
      buckets.Import(TestEnv.File("buckets-short.csv", "Bucket 0 Bucket Size (bytes), Total Alloc, Alloc HWM, Total Size (bytes), Size HWM (bytes), Time Stamp",
                                  "16,1,1,16,16,32,2026-12-14 10:20:30"));
      // Two fields short of a second bucket: that partial bucket is dropped.
      Assert.Equal(new[] { "16,1,1,16,16" }, Rows(Assert.Single(buckets.bucketsInfoCollection)));
      Assert.Contains("Warning! Mising column headers.", TestEnv.Logged);
    }

    [Fact]
    public void ImportsWithABadNumberKeepTheEarlierSamples() {
      // Every field fails to parse as a number, so each import throws partway through and logs the
      // error.
      string bad = TestEnv.File("bad-number.csv", "abc,abc,abc,abc,abc,abc,abc");
      PageHeapStats.PageHeapStatCollector page = new PageHeapStats.PageHeapStatCollector();
      page.AddPageHeapEntry(4096, 8192, "2026-12-14 10:20:30");
      page.Import(bad);
      // Each store keeps its one earlier sample, because an import that fails leaves the
      // collection as it was.
      Assert.Single(page.PageHeapStatCollection);
      SplitHeapStats.SplitHeapStatsStore split = new SplitHeapStats.SplitHeapStatsStore();
      split.AddSplitHeapStatsEntry(1, 2, 3, 4, 5, 6, "2026-12-14 10:20:30");
      split.Import(bad);
      Assert.Single(split.heapStatCollection);
      HeapStats.HeapStatsStore total = new HeapStats.HeapStatsStore();
      total.AddHeapStatsEntry(4096, 512, 1024, "2026-12-14 10:20:30");
      total.Import(bad);
      Assert.Single(total.heapStatCollection);
      ModuleMemStats.ModuleStatsStore modules = new ModuleMemStats.ModuleStatsStore();
      modules.AddMemClassEntryFromLog(new[] { "APPLET 0x1005000 fs:/mod/a/a.mod: 1/2 bytes" }, "2026-12-14 10:20:30");
      modules.Import(bad);
      // Module stats behave the same way, because ModuleStatsStore.Import only clears the old runs
      // after the whole file has parsed.
      Assert.Equal(new[] { "0x1005000 fs:/mod/a/a.mod 2" }, Runs(modules));
      Assert.Contains(TestEnv.Logged, l => l.EndsWith(" while importing page Heap stats"));
    }

    /// <summary>
    /// Runs the given store's Export method on a file under TestEnv.Root and returns that path for
    /// Import.
    /// </summary>
    static string Export(System.Action<string> export, string name) {
      string file = System.IO.Path.Combine(TestEnv.Root, name);
      export(file);
      return file;
    }

    [Fact]
    public void TotalHeapIsReadFromTheTargetExportedAndImported() {
      HeapStats.HeapStatsStore store = new HeapStats.HeapStatsStore();
      HeapStats.HeapStatEntry entry = store.GetCurrentHeapStats(TestEnv.Target);
      // These match the dump test's heap size, largest free node and free size, taken from the
      // same target.
      Assert.Equal(new uint[] { 1048576, 1032160, 1036896 }, new[] { entry.TotalHeap, entry.MaxFreeNode, entry.FreeHeap });
      store.heapStatCollection.Add(entry);
      store.AddHeapStatsEntry(4096, 512, 1024, "2026-12-14 10:20:30");

      HeapStats.HeapStatsStore imported = new HeapStats.HeapStatsStore();
      imported.Import(Export(store.Export, "total.csv"));
      Assert.Equal(store.heapStatCollection.Select(e => e.TotalHeap + "," + e.MaxFreeNode + "," + e.FreeHeap + "," + e.TimeStamp),
                   imported.heapStatCollection.Select(e => e.TotalHeap + "," + e.MaxFreeNode + "," + e.FreeHeap + "," + e.TimeStamp));
      // The second entry has 512 as its largest free node out of 1024 free bytes: 1 − 512/1024 =
      // 50%.
      Assert.Equal(50, imported.heapStatCollection[1].HeapFragIndexInPercent);
    }

    [Fact]
    public void IsHeapLogTellsATotalHeapFileFromASplitHeapOne() {
      HeapStats.HeapStatsStore total = new HeapStats.HeapStatsStore();
      SplitHeapStats.SplitHeapStatsStore split = new SplitHeapStats.SplitHeapStatsStore();
      split.AddSplitHeapStatsEntry(1, 2, 3, 4, 5, 6, "2026-12-14 10:20:30");
      // Each file is written by the store named, and IsHeapLog accepts only the total-heap layout.
      Assert.True(total.IsHeapLog(Export(total.Export, "total-kind.csv")));
      Assert.False(total.IsHeapLog(Export(split.Export, "split-kind.csv")));
    }

    [Fact]
    public void PageHeapIsReadFromTheTargetAddedFromTheLogExportedAndImported() {
      PageHeapStats.PageHeapStatCollector store = new PageHeapStats.PageHeapStatCollector();
      PageHeapStats.PageHeapStatEntry entry = store.GetCurrentPageHeapStats(TestEnv.Target);
      Assert.Equal(new uint[] { 1028096, 1032192 }, new[] { entry.nContFree, entry.nTotalFree });
      store.PageHeapStatCollection.Add(entry);
      store.AddPageHeapEntry(4096, 8192, "2026-12-14 10:20:30");
      // 4096 contiguous free bytes out of 8192 free bytes: 1 − 4096/8192 = 50%.
      Assert.Equal(50, store.PageHeapStatCollection[1].PageHeapFragIndexInPercent);

      PageHeapStats.PageHeapStatCollector imported = new PageHeapStats.PageHeapStatCollector();
      imported.Import(Export(store.Export, "page.csv"));
      Assert.Equal(store.PageHeapStatCollection.Select(e => e.nContFree + "," + e.nTotalFree + "," + e.currentTime),
                   imported.PageHeapStatCollection.Select(e => e.nContFree + "," + e.nTotalFree + "," + e.currentTime));
    }

    /// <summary>
    /// Renders each run as its rows, "classId module bytes", joined by ';'. Stores then compare as
    /// one string per run.
    /// </summary>
    static string[] Runs(ModuleMemStats.ModuleStatsStore store) {
      return store.CollRunningModuleMemStats.Select(run => string.Join(";", run.CollMUPCE.Select(m => m.ClassId + " " + m.ModuleName + " " + m.MemUsage))).ToArray();
    }

    [Fact]
    public void ModuleMemoryIsReadFromTheTargetAddedFromTheLogExportedAndImported() {
      ModuleMemStats.ModuleStatsStore store = new ModuleMemStats.ModuleStatsStore();
      store.GetAndAddCurrentModuleMemStats(TestEnv.Target);
      // The trailing space after "bytes" is trimmed away before splitting, and the figure after
      // '/' (256) is kept.
      store.AddMemClassEntryFromLog(new[] { "APPLET 0x1004000 fs:/mod/clock/clock.mod: 100/256 bytes " }, "2026-12-14 10:20:30");
      Assert.Equal(new[] { "0x1001000 fs:/mod/shell/shell.mod 128;0x1002000 fs:/mod/browser/browser.mod 1280;0x1003000 fs:/mod/media/media.mod 8192",
                           "0x1004000 fs:/mod/clock/clock.mod 256" }, Runs(store));
      // The run built from log text carries the log's time, not the time it was read.
      Assert.Equal(new System.DateTime(2026, 12, 14, 10, 20, 30), store.CollRunningModuleMemStats[1].currentTime);

      ModuleMemStats.ModuleStatsStore imported = new ModuleMemStats.ModuleStatsStore();
      imported.Import(Export(store.Export, "modules.csv"));
      Assert.Equal(Runs(store), Runs(imported));
    }

    [Fact]
    public void StoreErrorPathsAreLoggedAndSkipped() {
      ModuleMemStats.ModuleStatsStore modules = new ModuleMemStats.ModuleStatsStore();
      // The first entry has only two parts, so indexing parts[2] fails and only that entry is
      // dropped.
      modules.AddMemClassEntryFromLog(new[] { "APPLET 0x1004000", "APPLET 0x1005000 fs:/mod/a/a.mod: 1/2 bytes" }, "2026-12-14 10:20:30");
      Assert.Equal(new[] { "0x1005000 fs:/mod/a/a.mod 2" }, Runs(modules));
      Assert.Contains(TestEnv.Logged, l => l.EndsWith("while reading module stats: APPLET 0x1004000"));
      modules.GetAndAddCurrentModuleMemStats(7);
      // The refused live read adds no run, so the log run stays the only one.
      Assert.Single(modules.CollRunningModuleMemStats);
      Assert.Contains("ModuleMemStats!GetAndAddCurrentModuleMemStats:: Library returned: 2", TestEnv.Logged);
      // The import replaces the log run with the file's one full row, and the two-field row is
      // skipped.
      modules.Import(TestEnv.File("modules-short.csv", "0x1,fs:/mod/a/a.mod,5,2026-12-14 10:20:30", "0x2,fs:/mod/b/b.mod"));
      Assert.Equal(new[] { "0x1 fs:/mod/a/a.mod 5" }, Runs(modules));
      Assert.Contains("Incorrect data format for importing module memory stats.", TestEnv.Logged);

      HeapStats.HeapStatsStore total = new HeapStats.HeapStatsStore();
      Assert.Equal(-1, total.GetCurrentHeapStats(7).nCAL_ID);
      // The header names only two columns, which triggers the warning. The row "1,2,3,time" is
      // kept with FreeHeap 3, and the row "1,2" is dropped as too short.
      total.Import(TestEnv.File("total-short.csv", "Total Heap (Bytes),Time Stamp", "1,2,3,2026-12-14 10:20:30", "1,2"));
      Assert.Equal(3u, Assert.Single(total.heapStatCollection).FreeHeap);
      Assert.Contains("Warning! Mising column headers.", TestEnv.Logged);
      Assert.Contains("Incorrect data format for importing heap stats.", TestEnv.Logged);
    }
  }
}
