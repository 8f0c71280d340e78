/*
 * Collects per-module memory figures as a list of runs, where each run is a set of (class id,
 * module, bytes) rows that share one time stamp. A run can come from three places: the native
 * library through a size-then-fill call pair, heap log text lines, or a CSV file. Export writes
 * one CSV line per row, carrying its run's time as text. Import rebuilds runs by grouping
 * consecutive lines that have the same time text, and swaps them in only after the whole file has
 * been read. The static _instance holds one store that all callers share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace HeapAnalyzer
{
    /// <summary>
    /// Holds the memory that each running module (by class id) uses, one collection per run, and
    /// keeps one shared store in _instance.
    /// </summary>
    public static class ModuleMemStats
    {
        /// <summary>
        /// A single row of a run. The properties are read-only, while Export reads the internal
        /// fields directly.
        /// </summary>
        public class MemUsagePerClassEntry
        {
            public MemUsagePerClassEntry(string classId, string moduleName, uint memUsage)
            {
                this.classId = classId;
                this.moduleName = moduleName;
                this.memUsage = memUsage;
            }

            public string ClassId { get { return classId; } }

            public string ModuleName { get { return moduleName; } }

            public uint MemUsage { get { return memUsage; } }

            internal string classId;
            internal string moduleName;
            internal uint memUsage;
        }

        /// <summary>
        /// One run: the per-class rows read at the same moment.
        /// </summary>
        public class CollectionMemUsagePerClassEntry
        {
            public CollectionMemUsagePerClassEntry()
            {
                // Live reads keep this read time; runs built from log text or from files overwrite
                // it through SetTimeStamp.
                this.currentTime = DateTime.Now;
                this.CollMUPCE = new List<MemUsagePerClassEntry>();
            }

            /// <summary>
            /// Parses with DateTime.Parse, which follows the current culture. If the text does not
            /// parse, the failure is logged and a fixed fallback time is stored, so the run is
            /// still kept.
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

            internal DateTime currentTime;
            internal List<MemUsagePerClassEntry> CollMUPCE;
        }

        public class ModuleStatsStore
        {
            public ModuleStatsStore()
            {
                this.CollRunningModuleMemStats = new List<CollectionMemUsagePerClassEntry>();
            }

            /// <summary>
            /// The library is asked for the text size first, then fills a buffer of that size with
            /// "class id,module,bytes" rows separated by ';'. A failed read is logged and adds
            /// nothing.
            /// </summary>
            public void GetAndAddCurrentModuleMemStats(uint nCAL_Id)
            {
                // Called first with a null buffer and a size of 0, so that the library reports the
                // needed byte count in size.
                int size = 0;
                int maniCALerr = HeapDbgHelper.interop.HeapDbgFunctions.GetRunningModuleMemStats(nCAL_Id, null, ref size);
                // The buffer is allocated before the error check, but it is only read once both
                // calls have returned 0.
                byte[] buf = new byte[size];
                if (maniCALerr == 0)
                    maniCALerr = HeapDbgHelper.interop.HeapDbgFunctions.GetRunningModuleMemStats(nCAL_Id, buf, ref size);
                // A failure from either call is logged with the library's code and adds no run.
                // For example, target 7 logs code 2.
                if (maniCALerr != 0)
                {
                    Log.Debug.Invoke("ModuleMemStats!GetAndAddCurrentModuleMemStats:: Library returned: " + maniCALerr);
                    return;
                }
                CollectionMemUsagePerClassEntry run = new CollectionMemUsagePerClassEntry();
                // Only the first size bytes are decoded. Because empty entries are removed, a
                // trailing ';' does not produce an empty row. For example, "0x1,a.mod,5;" gives
                // one row: class id 0x1, module a.mod, 5 bytes.
                foreach (string row in System.Text.Encoding.ASCII.GetString(buf, 0, size).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] fields = row.Split(',');
                    run.CollMUPCE.Add(new MemUsagePerClassEntry(fields[0], fields[1], Convert.ToUInt32(fields[2])));
                }
                // The run is added only after every row has been parsed.
                this.CollRunningModuleMemStats.Add(run);
            }

            /// <summary>
            /// Each entry reads "APPLET class-id module: used/bytes bytes"; the figure after '/' is
            /// kept. An entry that does not read so is logged and skipped.
            /// </summary>
            public void AddMemClassEntryFromLog(string[] appletEntries, string timeStamp)
            {
                CollectionMemUsagePerClassEntry run = new CollectionMemUsagePerClassEntry();
                // The run carries the log's time instead of the moment of reading.
                run.SetTimeStamp(timeStamp);
                foreach (string appletEntry in appletEntries)
                {
                    try
                    {
                        // Trim drops a trailing space, and then the entry is split on single
                        // spaces. For example, "APPLET 0x1004000 fs:/mod/clock/clock.mod: 100/256
                        // bytes " gives class id 0x1004000 and module fs:/mod/clock/clock.mod
                        // (after the ':' is trimmed), and "100/256" keeps 256.
                        string[] parts = appletEntry.Trim().Split(' ');
                        run.CollMUPCE.Add(new MemUsagePerClassEntry(parts[1], parts[2].TrimEnd(':'), uint.Parse(parts[3].Split('/')[1])));
                    }
                    catch (Exception e)
                    {
                        // An entry with too few parts or a non-numeric figure is skipped, and the
                        // rest of the entries are still read.
                        Log.Debug.Invoke(e.Message + " while reading module stats: " + appletEntry);
                    }
                }
                // The run is added even when every entry failed, in which case it has no rows.
                this.CollRunningModuleMemStats.Add(run);
            }

            public void Export(string fileName)
            {
                try
                {
                    // FileMode.Create truncates an existing file, and FileShare.ReadWrite lets
                    // other readers open the file while it is being written.
                    using (StreamWriter ostream = new StreamWriter(new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)))
                    {
                        ostream.WriteLine("Class Id,Module,Memory Usage (Bytes),Time Stamp");
                        foreach (CollectionMemUsagePerClassEntry run in this.CollRunningModuleMemStats)
                            foreach (MemUsagePerClassEntry entry in run.CollMUPCE)
                                ostream.WriteLine(entry.classId + "," + entry.moduleName + "," + entry.memUsage + "," + run.currentTime.ToString());
                    }
                }
                catch (Exception e)
                {
                    // Failures are logged and not rethrown, so a file may be left partly written.
                    Log.Debug.Invoke(e.Message + " while exporting module memory stats");
                }
            }

            /// <summary>
            /// Replaces the collection with the file's rows, once all were read; consecutive rows of
            /// one time stamp make one run.
            /// </summary>
            public void Import(string fileName)
            {
                try
                {
                    // The whole file is read before any parsing starts.
                    string[] lines = File.ReadLines(fileName).ToArray();
                    // A missing header only causes a warning. Any line starting with "Class Id" is
                    // skipped, wherever it appears in the file.
                    if (!lines.Any(line => line.StartsWith("Class Id")))
                        Log.Debug.Invoke("Warning! Header is missing for the imported file.");
                    List<CollectionMemUsagePerClassEntry> runs = new List<CollectionMemUsagePerClassEntry>();
                    CollectionMemUsagePerClassEntry run = null;
                    string runTime = null;
                    foreach (string dataLine in lines.Where(line => line.Length > 0 && !line.StartsWith("Class Id")))
                    {
                        string[] fields = dataLine.Split(',');
                        // Rows with fewer than four fields are logged and skipped, and fields
                        // after the fourth are ignored.
                        if (fields.Length < 4)
                        {
                            Log.Debug.Invoke("Incorrect data format for importing module memory stats.");
                            continue;
                        }
                        // Runs are split by comparing time text, not parsed times. Times A, A, B,
                        // A give three runs: two rows, then one, then one.
                        if (run == null || fields[3] != runTime)
                        {
                            run = new CollectionMemUsagePerClassEntry();
                            run.SetTimeStamp(runTime = fields[3]);
                            runs.Add(run);
                        }
                        // A value that is not a number throws to the catch below, before the
                        // collection is touched.
                        run.CollMUPCE.Add(new MemUsagePerClassEntry(fields[0], fields[1], Convert.ToUInt32(fields[2])));
                    }
                    // The old runs are replaced only after every line has been read. Any failure
                    // before this point leaves them as they were.
                    this.CollRunningModuleMemStats.Clear();
                    this.CollRunningModuleMemStats.AddRange(runs);
                }
                catch (Exception e)
                {
                    Log.Debug.Invoke(e.Message + " while importing module memory stats");
                }
            }

            internal List<CollectionMemUsagePerClassEntry> CollRunningModuleMemStats;
        }

        /// <summary>
        /// Created once, when the type is initialized, and shared by every user of the static
        /// class.
        /// </summary>
        internal static ModuleStatsStore _instance = new ModuleStatsStore();
    }
}
