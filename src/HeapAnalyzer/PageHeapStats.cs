/*
 * Collects page heap free-space samples and moves them to and from a comma-separated file. Each
 * sample pairs a contiguous-free byte count with a total-free byte count and a timestamp.
 * GetCurrentPageHeapStats asks a native helper for a live sample but does not store it, while
 * AddPageHeapEntry and Import fill the list that Export writes out. One collector is built by the
 * static constructor of PageHeapStatsHolder and reached through _instance. The second namespace
 * adds two F# function objects: one pairs a field carrying UiElementAttribute with a display name,
 * the other turns a message into a thrown exception.
 */
namespace HeapAnalyzer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// All implementation of page heap class
    /// </summary>
    static public class PageHeapStats
    {
        /// <summary>
        /// Every read returns the same holder-owned collector, so samples added through one caller
        /// are seen by all others.
        /// </summary>
        internal static PageHeapStatCollector _instance { get { return EventBindings.PageHeapStatsHolder.Default; } }
        
   
        [Serializable]
        public class PageHeapStatEntry
        {
            internal uint nTotalFree;
            internal uint nContFree;
            internal int CalId;
            internal DateTime currentTime;
            /// <summary>
            /// The timestamp starts as local DateTime.Now. SetTimeStamp can replace it later, which
            /// is how imported and added samples get their recorded time.
            /// </summary>
            public PageHeapStatEntry(uint nContFree, uint nTotalFree, int nCALID)
            {
                this.nContFree = nContFree;
                this.nTotalFree = nTotalFree;
                this.CalId = nCALID;
            
                currentTime = DateTime.Now; 
            }

            public uint ContFree { get { return nContFree; } }

            public uint TotalFree { get { return nTotalFree; } }

            public DateTime TimeStamp { get { return currentTime; } }

            public int PageHeapFragIndexInPercent
            {
                get
                {
                    // This is the share of free space lying outside the contiguous block. For
                    // example, ContFree 300 and TotalFree 1200 give 0.25, so 25 and a result of
                    // 75. A TotalFree of 0 is divided as 1, so an empty heap reads 100 instead of
                    // throwing.
                    return 100 - (int)Math.Round(((double)nContFree / (double)(nTotalFree == 0 ? 1 : nTotalFree)) * 100);
                }
            }

            public void SetTimeStamp(string timeString)
            {
                try
                {
                    // Parsing uses the current culture. Export writes timestamps with the same
                    // culture's ToString, so a round trip depends on both runs sharing a culture.
                    currentTime = DateTime.Parse(timeString);
                }
                catch (Exception ex)
                {
                    Log.Debug.Invoke(ex.Message + " Wrong format of time stamp");
                    // A bad string is logged and replaced with a fixed year-one time rather than
                    // rethrown, so one malformed timestamp never aborts an import.
                    currentTime = DateTime.Parse("01/01/0001 12:00:00");
                }
            }
        }

        [Serializable]
        public class PageHeapStatCollector
        {
            /// <summary>
            /// This list is shared by AddPageHeapEntry, Export and Import, and Import replaces its
            /// whole contents.
            /// </summary>
            internal List<PageHeapStats.PageHeapStatEntry> PageHeapStatCollection;
            
            
            public PageHeapStatCollector()
            {
                 PageHeapStatCollection= new List<PageHeapStatEntry>();
                 PageHeapStatCollection.Clear();          
            }

            public PageHeapStats.PageHeapStatEntry GetCurrentPageHeapStats(UInt32 nCAL_Id)
            {


                uint nContFreeBytes = 0;
                uint nTotalFreeBytes = 0;


                // The placeholder with CalId -1 is what callers get back when the native call
                // fails or throws. It lets them tell a failed query apart from a real sample.
                PageHeapStatEntry object1 = new PageHeapStatEntry (0,0,-1);

                try
                {
                    // A return value of 0 means success. The two byte counts are written through
                    // the ref arguments only then.
                    int nRetValue = HeapDbgHelper.interop.HeapDbgFunctions.GetPageHeapStatistics(nCAL_Id, ref nContFreeBytes, ref nTotalFreeBytes);
                    if (nRetValue == 0)
                    {
                        
                        // The id is cast from uint to int to fit CalId. The result is returned to
                        // the caller and is not added to PageHeapStatCollection.
                        object1 = new PageHeapStatEntry(nContFreeBytes, nTotalFreeBytes, (int)nCAL_Id); 
                        
                    }
                    else
                    {
                        Log.Debug.Invoke("PageHeapStats!GetCurrentPageHeapStats:: Library returned: " + nRetValue.ToString());
                    }

                }
                catch (Exception ex)
                {
                    Log.Debug.Invoke(ex.Message + " while GetCurrentPageHeapStats");
                }

                return object1;
            }

            public void AddPageHeapEntry(uint maxFree, uint totalFree, string timeStamp)
            {
                // Added samples carry CalId 0 and take their time from the supplied string rather
                // than from the clock.
                PageHeapStatEntry entry = new PageHeapStatEntry(maxFree, totalFree, 0);
                entry.SetTimeStamp(timeStamp);
                PageHeapStatCollection.Add(entry);
            }

            public void Export( string fileName)
            {
                try
                {
                    // FileMode.Create truncates any existing file. Export writes the header and
                    // then one row per sample, leaving CalId out.
                    FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                    using StreamWriter sw = new StreamWriter(fs);
                    sw.AutoFlush = true;

                    sw.WriteLine("Page Heap Continuouse Free (Bytes),Page Heap Total Free (Bytes),Time Stamp");
                    string strLine = "";

                    foreach (PageHeapStats.PageHeapStatEntry entry in  PageHeapStatCollection)
                    {
                        strLine = entry.nContFree.ToString() + "," + entry.nTotalFree.ToString() + "," + entry.currentTime.ToString();
                        sw.WriteLine(strLine);
                          
                    }

                    sw.Close();
                }
                catch (Exception ex)
                {
                    // Failures are only logged, so a caller cannot tell from this method whether
                    // the file was written.
                    Log.Debug.Invoke(ex.Message + " while exporting page Heap stats");
                }
            }
            public void Import(string fileName)
            {

                try
                {
                    // Any line containing "Page" counts as a header. Only the first such line is
                    // checked for three columns, and a missing header only logs a warning.
                    var lines1 = (from x in File.ReadLines(fileName) where (x.Contains("Page")) select x).ToArray();
                    if (lines1.Length == 0)
                    {
                        Log.Debug.Invoke("Warning! Header is missing for the imported file.");
                    }
                    else
                    {
                        String[] strHeader = lines1[0].Split(',');
                        if (strHeader.Length < 3)
                        {
                            Log.Debug.Invoke("Warning! Mising column headers.");
                        }
                    }

                    


                    // Data rows are every line without "Page", so the file is read a second time
                    // here.
                    var lines = (from x in File.ReadLines(fileName) where (!x.Contains("Page")) select x).ToArray();

                    // Existing samples are replaced, not merged, and only once every row was read,
                    // so a read failure or a bad row leaves the collection intact.
                    List<PageHeapStatEntry> imported = new List<PageHeapStatEntry>();

                    for (int i = 0; i < lines.Length; i++)
                    {
                        string strLine = lines[i];

                        // Blank lines are skipped silently.
                        if (strLine.Length > 0)
                        {
                            string[] strAllEntries = strLine.Split(',');
                            int nLineLength = strAllEntries.Length;

                            // Rows with fewer than three fields are logged and skipped, and fields
                            // past the third are ignored. A non-numeric count makes
                            // Convert.ToUInt32 throw, which ends the import in the catch below.
                            if (nLineLength >= 3)
                            {
                                PageHeapStatEntry entry = new PageHeapStatEntry(
                                                                    Convert.ToUInt32(strAllEntries[0]),
                                                                   Convert.ToUInt32(strAllEntries[1]),0);

                                entry.SetTimeStamp(strAllEntries[2]);
                                imported.Add(entry);

                            }
                            else
                            {
                                Log.Debug.Invoke("Incorrect data format for importing page heap stats.");
                            }

                        }
                    }
                    PageHeapStatCollection.Clear();
                    PageHeapStatCollection.AddRange(imported);

                }
                catch (Exception ex)
                {
                    Log.Debug.Invoke(ex.Message + " while importing page Heap stats");
                }
            }
        }// class core end    
      
    }
}


namespace EventBindings
{
    using System;
    using Microsoft.FSharp.Core;

    /// <summary>
    /// The static constructor builds Default once, before first use, and it is never reassigned.
    /// </summary>
    internal static class PageHeapStatsHolder
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly HeapAnalyzer.PageHeapStats.PageHeapStatCollector Default;

        static PageHeapStatsHolder()
        {
            Default = new HeapAnalyzer.PageHeapStats.PageHeapStatCollector();             
        }
    }



    internal static class UiElementHelpers
    {        

        [Serializable]
        internal class FieldNameSelector : FSharpFunc<System.Reflection.FieldInfo, FSharpOption<Tuple<System.Reflection.FieldInfo, string>>>
        {
            internal FieldNameSelector() { }


            /// <summary>
            /// Only attributes declared directly on the field are considered, because inherit is
            /// false. Returning null is F#'s None for fields without UiElementAttribute.
            /// </summary>
            public override FSharpOption<Tuple<System.Reflection.FieldInfo, string>> Invoke(System.Reflection.FieldInfo f)
            {
                var attributes = f.GetCustomAttributes(typeof (HeapAnalyzer.UiElementAttribute), false);

                if (attributes.Length == 0)
                {
                    return null;
                }

                var attribute = ((HeapAnalyzer.UiElementAttribute)LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<HeapAnalyzer.UiElementAttribute>(attributes[0]));

                // The attribute's Name is used as the label unless it is null or empty, in which
                // case the field's own name is used.
                return (FSharpOption<Tuple<System.Reflection.FieldInfo, string>>.Some(new Tuple<System.Reflection.FieldInfo,string>(f, string.IsNullOrEmpty(attribute.Name) ? f.Name : attribute.Name)));
            }
        }


        [Serializable]
        internal class ExceptionThrower : FSharpFunc<string, Unit>
        {
            internal ExceptionThrower() { }


            /// <summary>
            /// This always throws and never returns. The Unit return type exists only to fit
            /// FSharpFunc.
            /// </summary>
            public override Unit Invoke(string message)
            {
                throw (new Exception(message));
            }
        }
    }

}
