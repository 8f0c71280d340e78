/*
 * Collects heap samples (total, largest free node, free bytes, time), read live through a native
 * call or loaded from a CSV file. GetCurrentHeapStats returns a single sample without storing it,
 * while AddHeapStatsEntry appends to the store's list. Export writes that list as CSV, and Import
 * reads it back in the same four-column layout. IsHeapLog tells such files apart by their header
 * text. One store is shared through _instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace HeapAnalyzer
{
    /// <summary>
    /// Holds the total heap samples of a target whose heap is not split, and keeps one shared store
    /// in _instance.
    /// </summary>
    public static class HeapStats
    {
        /// <summary>
        /// One heap sample; its counters are fixed at construction, and only the time stamp can
        /// change later.
        /// </summary>
        public class HeapStatEntry
        {
            public HeapStatEntry(uint nTotalHeap, uint nMaxFreeNode, uint nFreeHeap, int nCALID)
            {
                this.nTotalHeap = nTotalHeap;
                this.nMaxFreeNode = nMaxFreeNode;
                this.nFreeHeap = nFreeHeap;
                this.nCAL_ID = nCALID;
                // The stamp starts as the local time of construction; SetTimeStamp replaces it for
                // imported rows.
                this.currentTime = DateTime.Now;
            }

            public uint TotalHeap { get { return nTotalHeap; } }

            public uint MaxFreeNode { get { return nMaxFreeNode; } }

            public uint FreeHeap { get { return nFreeHeap; } }

            /// <summary>
            /// 100 minus the largest free node as a share of all free heap, as for the split heap; a
            /// zero free heap is divided as 1.
            /// </summary>
            public int HeapFragIndexInPercent
            {
                // The doubles avoid integer division. Example: max 300, free 1000 gives 30, index
                // 70; max 1, free 8 gives 12.5, which Math.Round's default to-even rounding turns
                // into 12, index 88; zero max and zero free gives 100.
                get { return 100 - (int)Math.Round((double)this.nMaxFreeNode / (double)(this.nFreeHeap == 0 ? 1 : this.nFreeHeap) * 100); }
            }

            public DateTime TimeStamp { get { return currentTime; } }

            public void SetTimeStamp(String timeString)
            {
                try
                {
                    // Parses with the current culture, which is also the culture Export uses when
                    // it writes the stamp, so a file round-trips on the same machine settings.
                    currentTime = DateTime.Parse(timeString);
                }
                catch (Exception e)
                {
                    Log.Debug.Invoke(e.Message + " Wrong format of time stamp");
                    // A stamp that cannot be parsed is replaced by a fixed early date rather than
                    // keeping the construction time.
                    currentTime = DateTime.Parse("01/01/0001 12:00:00");
                }
            }

            internal uint nTotalHeap;
            internal uint nMaxFreeNode;
            internal uint nFreeHeap;
            internal int nCAL_ID;
            internal DateTime currentTime;
        }

        public class HeapStatsStore
        {
            public HeapStatsStore()
            {
                this.heapStatCollection = new List<HeapStatEntry>();
            }

            /// <summary>
            /// Always returns an entry; a failed read gives all zero counters and nCAL_ID -1.
            /// </summary>
            public HeapStatEntry GetCurrentHeapStats(uint nCAL_Id)
            {
                uint total = 0;
                uint maxFreeNode = 0;
                uint free = 0;
                // Fallback returned whenever the read fails, so callers can check for nCAL_ID -1
                // instead of null.
                HeapStatEntry currentStats = new HeapStatEntry(0, 0, 0, -1);
                try
                {
                    // The native call fills the three counters through ref; only a return of 0 is
                    // taken as success.
                    int maniCALerr = HeapDbgHelper.interop.HeapDbgFunctions.GetHeapStatistics(nCAL_Id, ref total, ref maxFreeNode, ref free);
                    if (maniCALerr == 0)
                        currentStats = new HeapStatEntry(total, maxFreeNode, free, (int)nCAL_Id);
                    else
                        Log.Debug.Invoke("HeapStats!GetCurrentHeapStats:: Library returned: " + maniCALerr);
                }
                catch (Exception e)
                {
                    Log.Debug.Invoke(e.Message + " while GetCurrentHeapStats");
                }
                return currentStats;
            }

            public void AddHeapStatsEntry(uint total, uint max, uint free, string timeStamp)
            {
                // Imported or added rows get ID 0, which sets them apart from the -1 of a failed
                // live read.
                HeapStatEntry entry = new HeapStatEntry(total, max, free, 0);
                entry.SetTimeStamp(timeStamp);
                this.heapStatCollection.Add(entry);
            }

            /// <summary>
            /// A total heap file has "Total Heap" in its header; a split heap file has not.
            /// </summary>
            public bool IsHeapLog(string fileName)
            {
                // ReadLines is lazy, so the scan stops at the first matching line; exceptions such
                // as a missing file are not caught here.
                return File.ReadLines(fileName).Any(line => line.Contains("Total Heap"));
            }

            public void Export(string fileName)
            {
                try
                {
                    // FileMode.Create truncates any existing file; FileShare.ReadWrite lets other
                    // readers and writers open it meanwhile.
                    using (StreamWriter ostream = new StreamWriter(new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)))
                    {
                        // This header contains "Total Heap", so IsHeapLog accepts exported files
                        // and Import treats the line as the header.
                        ostream.WriteLine("Total Heap (Bytes),Max Free Node Size (Bytes),Free Heap Size (Bytes),Time Stamp");
                        foreach (HeapStatEntry entry in this.heapStatCollection)
                            ostream.WriteLine(entry.nTotalHeap + "," + entry.nMaxFreeNode + "," + entry.nFreeHeap + "," + entry.currentTime.ToString());
                    }
                }
                catch (Exception e)
                {
                    Log.Debug.Invoke(e.Message + " while exporting Heap stats");
                }
            }

            /// <summary>
            /// Replaces the collection with the file's rows, once all were read; the header is the
            /// line with "Total".
            /// </summary>
            public void Import(string fileName)
            {
                try
                {
                    string[] header = File.ReadLines(fileName).Where(line => line.Contains("Total")).ToArray();
                    if (header.Length == 0)
                        Log.Debug.Invoke("Warning! Header is missing for the imported file.");
                    else if (header[0].Split(',').Length < 4)
                        Log.Debug.Invoke("Warning! Mising column headers.");

                    // The file is read a second time; every line without "Total" counts as data,
                    // including lines before the header.
                    string[] dataLines = File.ReadLines(fileName).Where(line => !line.Contains("Total")).ToArray();
                    HeapStatsStore imported = new HeapStatsStore();
                    // Empty lines are skipped, rows with fewer than four fields are logged and
                    // dropped, and extra fields are ignored.
                    foreach (string dataLine in dataLines.Where(line => line.Length > 0))
                    {
                        string[] fields = dataLine.Split(',');
                        if (fields.Length >= 4)
                            imported.AddHeapStatsEntry(Convert.ToUInt32(fields[0]), Convert.ToUInt32(fields[1]), Convert.ToUInt32(fields[2]), fields[3]);
                        else
                            Log.Debug.Invoke("Incorrect data format for importing heap stats.");
                    }
                    // Filling a separate store first means a bad row leaves the existing samples
                    // unchanged; only a full read replaces them.
                    this.heapStatCollection.Clear();
                    this.heapStatCollection.AddRange(imported.heapStatCollection);
                }
                catch (Exception e)
                {
                    Log.Debug.Invoke(e.Message + " while importing Heap stats");
                }
            }

            /// <summary>
            /// Kept in insertion order, which is the order Export writes rows.
            /// </summary>
            internal List<HeapStatEntry> heapStatCollection;
        }

        /// <summary>
        /// Single shared store, created once when the class is first used.
        /// </summary>
        internal static HeapStatsStore _instance = new HeapStatsStore();
    }
}
