/*
 * Records split-heap figures for a given id as timed samples: total size, largest free node and
 * total free bytes, each for a small heap and a big heap. It turns the free figures into
 * fragmentation percentages. The store calls GetSplitHeapStatistics either to learn whether the
 * call succeeds or to build a sample, which it hands back without storing. The stored list is
 * filled from text or from a file. Export writes seven comma-separated columns in the order the
 * constructor takes them, and Import reads that layout back, so a file written by one loads in the
 * other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace HeapAnalyzer
{
    /// <summary>
    /// Holds the sample type and its store, with one shared store in _instance.
    /// </summary>
    public static class SplitHeapStats
    {
       /// <summary>
       /// One sample: six unsigned 32-bit counters, an id and a time stamp.
       /// </summary>
       public class SplitHeapStatsEntry
        {
            /// <summary>
            /// The time stamp starts as construction time. An id of -1 marks the default returned
            /// when a live read fails, and 0 marks entries added from text or from a file.
            /// </summary>
            public SplitHeapStatsEntry(uint nTotalSmallHeap,
                                        uint nMaxFreeSmallNode,
                                        uint nFreeSmallHeap,
                                        uint nTotalBigHeap,
                                        uint nMaxFreeBigNode,
                                        uint nFreeBigHeap,
                                        int nCALID)
            {
                this.nTotalSmallHeap   = nTotalSmallHeap;
                this.nMaxFreeSmallNode = nMaxFreeSmallNode;
                this.nFreeSmallHeap    = nFreeSmallHeap;
                this.nTotalBigHeap     = nTotalBigHeap;
                this.nMaxFreeBigNode   = nMaxFreeBigNode;
                this.nFreeBigHeap      = nFreeBigHeap;
                this.nCAL_ID           = nCALID;
                this.currentTime = DateTime.Now;
            }

 

            public uint TotalSmallHeap { get { return nTotalSmallHeap; } }

            public uint MaxFreeSmallNode { get { return nMaxFreeSmallNode; } }

            public uint FreeSmallHeap { get { return nFreeSmallHeap; } }

            public uint TotalBigHeap { get { return nTotalBigHeap; } }

            public uint MaxFreeBigNode { get { return nMaxFreeBigNode; } }

            public uint FreeBigHeap { get { return nFreeBigHeap; } }

            public DateTime TimeStamp { get { return currentTime; } }

            /// <summary>
            /// Fragmentation is 100 minus the largest free node as a share of all free small heap.
            /// With max free node 300 and free heap 1000, 300/1000*100 = 30, so this gives 70. A
            /// zero free heap is divided as 1, so no NaN or infinity reaches the cast to int.
            /// </summary>
            public int SmallHeapFragIndexInPercent
            {
                get
                    {
                        return 100 - (int)Math.Round((double)this.nMaxFreeSmallNode / (double)(this.nFreeSmallHeap == 0 ? 1 : this.nFreeSmallHeap) * 100);
                    }
            }

            /// <summary>
            /// Uses the same formula as the small heap. Math.Round rounds half to even, so 125 over
            /// 1000 gives 12.5, which rounds to 12, and the index is 88. The result has no bounds:
            /// a max free node of 1500 over a free heap of 1000 gives -50.
            /// </summary>
            public int BigHeapFragIndexInPercent
            {
                get
                {
                    return 100 - (int)Math.Round((double)this.nMaxFreeBigNode / (double)(this.nFreeBigHeap == 0 ? 1 : this.nFreeBigHeap) * 100);
                }
            }

            /// <summary>
            /// On a bad or null string the error is logged and a fixed fallback time replaces the
            /// construction time.
            /// </summary>
            public void SetTimeStamp(String timeString)
            {
                try
                {
                    currentTime = DateTime.Parse(timeString);


                }
                catch (Exception e)
                {
                    Log.Debug.Invoke(e.Message + " Wrong format of time stamp");
                    currentTime = DateTime.Parse("01/01/0001 12:00:00");
                }
            }
            

            /// <summary>
            /// Raw counters. Export reads these fields directly rather than through the properties.
            /// </summary>
            internal uint nTotalSmallHeap;
            internal uint nTotalBigHeap;
            internal uint nMaxFreeSmallNode;
            internal uint nMaxFreeBigNode;
            internal uint nFreeSmallHeap;
            internal uint nFreeBigHeap;
            /// <summary>
            /// -1 or 0 for the defaults described at the constructor, otherwise the queried id cast
            /// from uint.
            /// </summary>
            internal int nCAL_ID;
            internal DateTime currentTime;
        }

        /// <summary>
        /// Keeps the list of samples and moves them to and from the library and CSV files.
        /// </summary>
        public class SplitHeapStatsStore
        {
            /// <summary>
            /// Starts empty. Calling Clear on the new list changes nothing.
            /// </summary>
            public SplitHeapStatsStore()
            {
               
                this.heapStatCollection = new List<SplitHeapStatsEntry>();
                this.heapStatCollection.Clear();

            }

            /// <summary>
            /// Probes the library with a throwaway read and returns true only when
            /// GetSplitHeapStatistics returns 0. The filled values are discarded, and an exception
            /// is logged and reported as false.
            /// </summary>
            public bool IsSupported(uint nCAL_Id)
            {
                bool result = false;
                try
                {
                    uint oStats_nTotalSmallHeap = 0;
                    uint oStats_nMaxFreeSmallNode = 0;
                    uint oStats_nFreeSmallHeap = 0;
                    uint oStats_nTotalBigHeap = 0;
                    uint oStats_nMaxFreeBigNode = 0;
                    uint oStats_nFreeBigHeap = 0;
                    
                    
                    int maniCALerr = HeapDbgHelper.interop.HeapDbgFunctions.GetSplitHeapStatistics(nCAL_Id,
                                                                                        ref oStats_nTotalSmallHeap,
                                                                                        ref oStats_nMaxFreeSmallNode,
                                                                                        ref oStats_nFreeSmallHeap,
                                                                                        ref oStats_nTotalBigHeap,
                                                                                        ref oStats_nMaxFreeBigNode,
                                                                                        ref oStats_nFreeBigHeap
                                                                                        );
                    if (maniCALerr == 0)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
                catch (Exception e)
                {
                    Log.Debug.Invoke(e.Message + " while GetCurrentSplitHeapStats");
                }
                return result;
            }


            /// <summary>
            /// Reads one live sample, which is not stored in heapStatCollection. After a nonzero
            /// return or an exception the caller gets the all-zero sample with id -1, whose two
            /// fragmentation indexes both come out as 100.
            /// </summary>
            public SplitHeapStatsEntry GetCurrentHeapStats(uint nCAL_Id)
            {
                uint oStats_nTotalSmallHeap = 0;
                uint oStats_nMaxFreeSmallNode = 0;
                uint oStats_nFreeSmallHeap = 0;
                uint oStats_nTotalBigHeap = 0;
                uint oStats_nMaxFreeBigNode = 0;
                uint oStats_nFreeBigHeap = 0;
                SplitHeapStats.SplitHeapStatsEntry currentStats = new SplitHeapStats.SplitHeapStatsEntry(0, 0, 0, 0, 0, 0, -1);

                try
                {
                    int maniCALerr = HeapDbgHelper.interop.HeapDbgFunctions.GetSplitHeapStatistics(nCAL_Id,
                                                                                        ref oStats_nTotalSmallHeap,
                                                                                        ref oStats_nMaxFreeSmallNode,
                                                                                        ref oStats_nFreeSmallHeap,
                                                                                        ref oStats_nTotalBigHeap,
                                                                                        ref oStats_nMaxFreeBigNode,
                                                                                        ref oStats_nFreeBigHeap
                                                                                        );
                    if (maniCALerr == 0)
                    {
                        // This sample's time stamp is the moment of this construction, just after
                        // the library call.
                        currentStats = new SplitHeapStats.SplitHeapStatsEntry(
                                                                                oStats_nTotalSmallHeap,
                                                                                oStats_nMaxFreeSmallNode,
                                                                                oStats_nFreeSmallHeap,
                                                                                oStats_nTotalBigHeap,
                                                                                oStats_nMaxFreeBigNode,
                                                                                oStats_nFreeBigHeap,
                                                                                (int)nCAL_Id
                                                                                );
                    }
                    else
                    {
                        Log.Debug.Invoke("HeapStats!GetCurrentSplitHeapStats:: Library returned: " + maniCALerr);
                    }
                }
                catch (Exception e)
                {
                    Log.Debug.Invoke(e.Message + " while GetCurrentSplitHeapStats");
                }
                return currentStats;
            }

            /// <summary>
            /// Stores an entry with id 0 and the parsed time stamp, or the fallback time if parsing
            /// fails. The arguments run in the same order as the constructor and the Export
            /// columns.
            /// </summary>
            public void AddSplitHeapStatsEntry(uint totalSmall, uint maxSmall, uint freeSmall, uint totalBig, uint maxBig, uint freeBig, string timeStamp)
            {
                SplitHeapStatsEntry entry = new SplitHeapStatsEntry(totalSmall, maxSmall, freeSmall, totalBig, maxBig, freeBig, 0);
                entry.SetTimeStamp(timeStamp);
                this.heapStatCollection.Add(entry);
            }

            public void Export(string fileName)
            {
                try
                {
                    // FileMode.Create overwrites any existing file.
                    System.IO.FileStream fstream = new System.IO.FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);

                    using System.IO.StreamWriter ostream = new System.IO.StreamWriter(fstream);
                    ostream.AutoFlush = true;
                    // Seven columns in all. The first header column contains Total, which is how
                    // Import tells the header from the data rows.
                    ostream.WriteLine("Small Heap Total (Bytes)," +
                                        "Samll Heap Max Free Node Size (Bytes), " +
                                      "Small Heap Free Heap Size (Bytes)," +
                        
                                       "Big Heap Total (Bytes)," +
                                    "Big Heap Max Free Node Size (Bytes), " +
                                   "Big Heap Free Heap Size (Bytes)," +
                     
                                      "Time Stamp");

                    // Each row follows the header order: small heap then big heap, each as total,
                    // max free node and free. The time stamp is formatted by DateTime.ToString
                    // with the current culture, which DateTime.Parse in Import reads back under
                    // that culture.
                    string s = "";
                    foreach (SplitHeapStatsEntry entry in this.heapStatCollection)
                    {
                        s = entry.nTotalSmallHeap.ToString() + ",";
                        s = s + entry.nMaxFreeSmallNode.ToString() + ",";
                        s = s + entry.nFreeSmallHeap.ToString() + ",";
                        
                        s = s + entry.nTotalBigHeap.ToString() + ",";
                        s = s + entry.nMaxFreeBigNode.ToString() + ",";
                        s = s + entry.nFreeBigHeap.ToString() + ",";
                        s = s + entry.currentTime.ToString();

                        ostream.WriteLine(s);
                    }
                    ostream.Close();
                }
                catch (Exception e)
                {
                    Log.Debug.Invoke(e.Message + " while exporting split Heap stats");
                }
            }

            /// <summary>
            /// Replaces the whole collection with the rows in the file. Imported entries get
            /// nCAL_ID 0. If the file cannot be read or a number fails to convert, the error is
            /// logged and the collection is left as it was.
            /// </summary>
            public void Import(string fileName)
            {
                try
                {
                    // Header lines contain Total and data lines do not, so no line is ever taken
                    // as both.
                    var x = (from line in System.IO.File.ReadLines(fileName)
                             where line.Contains("Total")
                             select line).ToArray<string>();

                    if (x.Length == 0)
                    {
                        Log.Debug.Invoke("Warning! Header is missing for the imported file.");
                    }
                    else
                    {
                        string[] headerData = x[0].Split(',');

                        // Fewer than seven header columns is only logged, and rows are still
                        // parsed.
                        if (headerData.Length < 7)
                        {
                            Log.Debug.Invoke("Warning! Mising column headers.");
                        }
                    }
                    // Fetch the data lines
                    var bucketsData = (from line in System.IO.File.ReadLines(fileName)
                                       where !line.Contains("Total")
                                       select line).ToArray<string>();

                    // Rows are gathered in a separate list so the stored collection is replaced
                    // only after every line has parsed.
                    List<SplitHeapStatsEntry> imported = new List<SplitHeapStatsEntry>();
                    
                    for (int i = 0; i < bucketsData.Length; i++)
                    {
                        String dataLine = bucketsData[i];

                        if (dataLine.Length > 0 )
                        {
                            // Parse each line using "," as seperator
                            string[] fields = dataLine.Split(',');

                            // A row needs at least seven fields; extra fields are ignored. Shorter
                            // rows are logged and skipped without failing the import.
                            // Convert.ToUInt32 throws on empty, non-numeric, negative or too-large
                            // text, and that ends the whole import in the catch.
                            if (fields.Length >= 7)
                            {
                                SplitHeapStatsEntry entry = new SplitHeapStatsEntry(
                                                                Convert.ToUInt32(fields[0]),
                                                                Convert.ToUInt32(fields[1]),
                                                                Convert.ToUInt32(fields[2]),
                                                                Convert.ToUInt32(fields[3]),
                                                                Convert.ToUInt32(fields[4]),
                                                                Convert.ToUInt32(fields[5]),
                                                                0);
                                // The time stamp comes from the seventh field, index 6.
                                entry.SetTimeStamp(fields[6]);

                                imported.Add(entry);
                            }
                            else
                            {
                                Log.Debug.Invoke("Incorrect data format for importing split heap stats.");
                            }
                        }
                    }
                    this.heapStatCollection.Clear();
                    this.heapStatCollection.AddRange(imported);
                }
                catch (Exception e)
                {
                    Log.Debug.Invoke(e.Message + " while importing split Heap stats");
                }
                
            }

            /// <summary>
            /// Samples in the order they were added or read from the file. AddSplitHeapStatsEntry
            /// and Import write to it, and Export reads it.
            /// </summary>
            internal List<SplitHeapStats.SplitHeapStatsEntry> heapStatCollection;

        }

        /// <summary>
        /// The one store instance shared through the class.
        /// </summary>
        internal static SplitHeapStatsStore _instance = new SplitHeapStatsStore();
    }
}
