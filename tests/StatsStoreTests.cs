using System.Linq;
using HeapDbgHelper.interop;
using Xunit;

namespace HeapAnalyzer.Tests {
  public class StatsStoreTests {
    static string[] Rows(BucketsInfo.BucketsInfoEntry entry) {
      return entry.bucketsCollection.Select(b => b.ToString()).ToArray();
    }

    [Fact]
    public void BucketsAreReadFromTheTargetExportedAndImported() {
      HeapDbgFunctions.SetConfigSettings(TestEnv.Target, "mallocProfile/totalBuckets", "2");
      HeapDbgFunctions.SetConfigSettings(TestEnv.Target, "mallocProfile/bucketSize1", "64");
      HeapDbgFunctions.SetConfigSettings(TestEnv.Target, "mallocProfile/bucketSize2", "1024");
      BucketsInfo.BucketsInfoStore store = new BucketsInfo.BucketsInfoStore();
      BucketsInfo.BucketsInfoEntry entry = store.GetCurrentBucketsInfo(TestEnv.Target);
      Assert.Equal(new[] { "64,3,3,160,160", "1024,2,2,1280,1280" }, Rows(entry));

      store.bucketsInfoCollection.Add(entry);
      string file = System.IO.Path.Combine(TestEnv.Root, "buckets.csv");
      store.Export(file);
      BucketsInfo.BucketsInfoStore imported = new BucketsInfo.BucketsInfoStore();
      imported.Import(file);
      BucketsInfo.BucketsInfoEntry back = Assert.Single(imported.bucketsInfoCollection);
      Assert.Equal(Rows(entry), Rows(back));
      Assert.Equal(entry.currentTime.ToString(), back.currentTime.ToString());
    }

    [Fact]
    public void BucketsFromHeapLogTextDropLabelsAndKeepTheTime() {
      BucketsInfo.BucketsInfoStore store = new BucketsInfo.BucketsInfoStore();
      store.AddBucketsEntry(new[] { "bucketSize:16 bytes,totalAlloc:3,allocHWM:4,totalSize:48 bytes,sizeHWM:64 bytes",
                                    "bucketSize:32 bytes,totalAlloc:1,allocHWM:2,totalSize:32 bytes,sizeHWM:64 bytes" },
                            "2026-12-14 10:20:30");
      BucketsInfo.BucketsInfoEntry entry = Assert.Single(store.bucketsInfoCollection);
      Assert.Equal(new[] { "16 ,3,4,48 ,64 ", "32 ,1,2,32 ,64 " }, Rows(entry));
      Assert.Equal(new System.DateTime(2026, 12, 14, 10, 20, 30), entry.currentTime);
    }

    [Fact]
    public void BucketCountOfAnUnknownTargetIsZeroAndLogged() {
      Assert.Equal(0, new BucketsInfo.BucketsInfoStore().TotalNumberofBuckets(7));
      Assert.Contains("Get total number of Buckets failed. error code: 2", TestEnv.Logged);
    }

    [Fact]
    public void SplitHeapIsReadFromTheTargetExportedAndImported() {
      SplitHeapStats.SplitHeapStatsStore store = new SplitHeapStats.SplitHeapStatsStore();
      Assert.True(store.IsSupported(TestEnv.Target));
      SplitHeapStats.SplitHeapStatsEntry entry = store.GetCurrentHeapStats(TestEnv.Target);
      Assert.Equal(new uint[] { 1056, 512, 640, 31712, 16352, 20448 },
                   new[] { entry.nTotalSmallHeap, entry.nMaxFreeSmallNode, entry.nFreeSmallHeap, entry.nTotalBigHeap, entry.nMaxFreeBigNode, entry.nFreeBigHeap });
      Assert.Equal(20, entry.SmallHeapFragIndexInPercent);

      store.heapStatCollection.Add(entry);
      string file = System.IO.Path.Combine(TestEnv.Root, "split.csv");
      store.Export(file);
      SplitHeapStats.SplitHeapStatsStore imported = new SplitHeapStats.SplitHeapStatsStore();
      imported.Import(file);
      SplitHeapStats.SplitHeapStatsEntry back = Assert.Single(imported.heapStatCollection);
      Assert.Equal(new uint[] { 1056, 512, 640, 31712, 16352, 20448 },
                   new[] { back.nTotalSmallHeap, back.nMaxFreeSmallNode, back.nFreeSmallHeap, back.nTotalBigHeap, back.nMaxFreeBigNode, back.nFreeBigHeap });
      Assert.Equal(entry.currentTime.ToString(), back.currentTime.ToString());
    }

    [Fact]
    public void SplitHeapOfAnUnknownTargetIsUnsupportedAndMarked() {
      SplitHeapStats.SplitHeapStatsStore store = new SplitHeapStats.SplitHeapStatsStore();
      Assert.False(store.IsSupported(7));
      Assert.Equal(-1, store.GetCurrentHeapStats(7).nCAL_ID);
    }

    [Fact]
    public void ImportsWarnOfAMissingHeaderAndSkipShortRows() {
      string file = TestEnv.File("noheader.csv", "1,2,3,4,5,6,2026-12-14 10:20:30", "1,2,3");
      SplitHeapStats.SplitHeapStatsStore split = new SplitHeapStats.SplitHeapStatsStore();
      split.Import(file);
      Assert.Equal(6u, Assert.Single(split.heapStatCollection).nFreeBigHeap);
      Assert.Contains("Warning! Header is missing for the imported file.", TestEnv.Logged);
      Assert.Contains("Incorrect data format for importing split heap stats.", TestEnv.Logged);

      BucketsInfo.BucketsInfoStore buckets = new BucketsInfo.BucketsInfoStore();
      buckets.Import(TestEnv.File("buckets-short.csv", "Bucket 0 Bucket Size (bytes), Total Alloc, Alloc HWM, Total Size (bytes), Size HWM (bytes), Time Stamp",
                                  "16,1,1,16,16,32,2026-12-14 10:20:30"));
      // Two fields short of a second bucket: that partial bucket is dropped.
      Assert.Equal(new[] { "16,1,1,16,16" }, Rows(Assert.Single(buckets.bucketsInfoCollection)));
      Assert.Contains("Warning! Mising column headers.", TestEnv.Logged);
    }
  }
}
