/*
 * Keeps per-bucket heap allocation statistics as text and reads or writes them as comma-separated
 * files. Samples come either live, through the HeapDbgHelper interop calls, or from text. A bucket
 * is one colon-separated record of five fields, a sample groups several buckets with a time stamp,
 * and the store keeps the list of samples together with a bucket count. GetCurrentBucketsInfo asks
 * the library for the bucket count first and sizes its buffer from it, then parses the
 * semicolon-separated text it gets back. The shared count numBuckets is rewritten by live reads,
 * AddBucketsEntry and Import, and Export uses whichever value was written last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace HeapAnalyzer
{
    /// <summary>
    /// Groups the bucket record, the sample and the store types, with one shared store held in
    /// _instance.
    /// </summary>
    public static class BucketsInfo
    {
        /// <summary>
        /// One bucket as a colon-separated record; its fields stay as text and are never parsed as
        /// numbers.
        /// </summary>
        public class BucketInfoEntry
        {
            /// <summary>
            /// Empty input splits into one empty field, so every property then returns "". Fields
            /// after the fifth are kept but are not shown by any property or by ToString.
            /// </summary>
            public BucketInfoEntry(String bucketString)
            {
                fields = bucketString.Split(':');
            }

            /// <summary>
            /// Field 0. Each of the five properties reads its index through GetField, so a short
            /// record yields "" instead of throwing.
            /// </summary>
            public String BucketSize
            {
                get
                {
                    String[] bucketsString = this.fields;
                    return GetField(bucketsString, 0);
                }
            }

            public String TotalAlloc
            {
                get
                {
                    String[] bucketsString = this.fields;
                    return GetField(bucketsString, 1);
                }
            }

            public String AllocHWM
            {
                get
                {
                    String[] bucketsString = this.fields;
                    return GetField(bucketsString, 2);
                }
            }

            public String TotalSize
            {
                get
                {
                    String[] bucketsString = this.fields;
                    return GetField(bucketsString, 3); 
                }
            }

            public String SizeHWM
            {
                get
                {
                    String[] bucketsString = this.fields;
                    return GetField(bucketsString, 4); 
                }
            }

            /// <summary>
            /// Joins fields 0 to 4 with commas and fills missing ones with "", so the record 16:3:5
            /// gives 16,3,5,,. Export writes this form, five columns per bucket, and Import
            /// rebuilds the colon form from those columns.
            /// </summary>
            public override String ToString()
            {
                String[] bucketsString = this.fields;
                String data = GetField(bucketsString, 0) + ",";

                bucketsString = fields;
                data = data + GetField(bucketsString, 1) + ",";

                bucketsString = fields;
                data = data + GetField(bucketsString, 2) + ",";

                bucketsString = fields;
                data = data + GetField(bucketsString, 3) + ",";

                bucketsString = fields;
                data = data + GetField(bucketsString, 4);
                return data;
            }

            /// <summary>
            /// Any index error is caught and turned into "", and so is a null array.
            /// </summary>
            internal String GetField(String[] bucketsString, int n)
            {
                String data;

                try
                {
                    data = bucketsString[n];
                }
                catch (Exception e)
                {
                    data = "";
                }

                return data;
            }

            /// <summary>
            /// Raw split pieces of the record, in record order.
            /// </summary>
            internal String[] fields;

        }

        /// <summary>
        /// One sample: an ordered list of buckets and the time it was taken or imported.
        /// </summary>
        public class BucketsInfoEntry
        {

            /// <summary>
            /// The time stamp starts as construction time and changes only through SetTimeStamp.
            /// The capacity of 5 matches the five bucket columns, but the list can grow beyond it.
            /// </summary>
            public BucketsInfoEntry()
            {
                this.currentTime = DateTime.Now;
                this.bucketsCollection = new List<BucketInfoEntry>(5);
            }

            /// <summary>
            /// Appends to the buckets already present and returns the live list, not a copy. Text
            /// a:b;c:d adds two buckets. Empty text adds one bucket whose fields are all "".
            /// </summary>
            public List<BucketInfoEntry> AddBucket(String bucketsInfoString)
            {
                String[] bucketsString = bucketsInfoString.Split(';');
                for (int i = 0; i < bucketsString.Length; i++)
                {
                    String bucketEntry = bucketsString[i];
                    bucketsCollection.Add(new BucketInfoEntry(bucketEntry));
                }

                return this.bucketsCollection;
            }

            /// <summary>
            /// The grid's five bucket columns; a bucket this sample lacks shows "".
            /// </summary>
            public String Bucket1 { get { return Bucket(0); } }

            public String Bucket2 { get { return Bucket(1); } }

            public String Bucket3 { get { return Bucket(2); } }

            public String Bucket4 { get { return Bucket(3); } }

            public String Bucket5 { get { return Bucket(4); } }

            public DateTime TimeStamp { get { return currentTime; } }

            /// <summary>
            /// Shared by the five column properties. An index at or past the bucket count gives "".
            /// </summary>
            String Bucket(int n)
            {
                return n < bucketsCollection.Count ? bucketsCollection[n].ToString() : "";
            }

            /// <summary>
            /// On a bad string, or a null one, DateTime.Parse throws. The error is logged and a
            /// fixed fallback time is stored, so the sample still ends up with a time stamp.
            /// </summary>
            public void SetTimeStamp(String timeStamp)
            {
                try
                {
                    this.currentTime = DateTime.Parse(timeStamp);
                }
                catch (Exception e)
                {
                    Log.Debug.Invoke(e.Message + " Wrong format of time stamp");
                    this.currentTime = DateTime.Parse("01/01/0001 12:00:00");
                }
            }

            internal DateTime currentTime;
            internal List<BucketInfoEntry> bucketsCollection;

        }

        /// <summary>
        /// Holds the list of samples and the bucket count, and moves them to and from the library
        /// and CSV files.
        /// </summary>
        public class BucketsInfoStore
        {
            /// <summary>
            /// Starts with no samples and a bucket count of 0. Calling Clear on the new list
            /// changes nothing.
            /// </summary>
            public BucketsInfoStore()
            {
                this.bucketsInfoCollection = new List<BucketsInfoEntry>();
                this.numBuckets = 0;
                this.bucketsInfoCollection.Clear();
            }

            /// <summary>
            /// Reads one live sample for the given id. The sample keeps its construction time and
            /// is not added to bucketsInfoCollection. After a library error or an exception it
            /// comes back with no buckets, but numBuckets has already been updated by the count
            /// query.
            /// </summary>
            public BucketsInfoEntry GetCurrentBucketsInfo(UInt32 nCAL_Id)
            {
                BucketsInfoEntry infoEntry = new BucketsInfoEntry();
                int bufDataSize = 0;

                // The count must be fetched first, because it sizes the buffer passed to
                // GetBucketInfo below.
                this.numBuckets = TotalNumberofBuckets(nCAL_Id);

                try
                {
                    // With no buckets the buffer is empty and sizing it throws here, so the entry
                    // is returned with no buckets.
                    Char[] bucketsData = new Char[Marshal.SizeOf(typeof(Char)) * 100 * this.numBuckets];

                    // The byte size is the marshaled size of one char times the array length, so
                    // the buffer grows by 100 chars per bucket. The value of bufDataSize after the
                    // call is not used here.
                    int manibufsize = Marshal.SizeOf(bucketsData[0]) * bucketsData.Length;
                    byte[] bufData = new byte[manibufsize];

                    int maniCALerr = HeapDbgHelper.interop.HeapDbgFunctions.GetBucketInfo(nCAL_Id, this.numBuckets,
                                                                            bufData, ref bufDataSize);
                    if (maniCALerr == 0)
                    {
                        // The whole buffer is decoded as ASCII and NUL padding is trimmed from
                        // both ends. What remains are the semicolon-separated bucket records for
                        // AddBucket.
                        String bucketsInfoString = System.Text.Encoding.ASCII.GetString(bufData);
                        bucketsInfoString = bucketsInfoString.Trim('\0');

                        List<BucketInfoEntry> bucketsCollection = infoEntry.AddBucket(bucketsInfoString);
                    }
                    else
                    {
                        Log.Debug.Invoke("GetBucketsInfo:: Library returned: " + maniCALerr);
                    }
                }
                catch (Exception e)
                {
                    Log.Debug.Invoke(e.Message + " while GetBucketsInfo");
                }
                return infoEntry;
            }

            /// <summary>
            /// Adds one sample built from labeled text, one string per bucket, and makes its bucket
            /// count the store's numBuckets.
            /// </summary>
            public void AddBucketsEntry(String[] bucketsData, String timeStamp)
            {
                 BucketsInfoEntry bucketsEntry = new BucketsInfoEntry();
                 for (int i = 0; i < bucketsData.Length; i++)
                 {
                     var bucketString = bucketsData[i];

                     // Remove every label followed by :
                     var temp = Regex.Replace(bucketString, "[a-zA-Z]*:", "");
                     // Worked example: for "Size: 16 bytes, Count: 3" the regex removes both
                     // labels, this line removes "bytes", and the comma becomes a colon, giving "
                     // 16 : 3" with its spaces kept. Because the pattern allows zero letters, a
                     // bare colon is removed as well.
                     temp = temp.Replace("bytes", "");
                     // Replace the comma with colon, the field separator of a bucket entry
                     temp = temp.Replace(",", ":");

                     bucketsEntry.bucketsCollection.Add(new BucketInfoEntry(temp));
                 }

                 bucketsEntry.SetTimeStamp(timeStamp);
                 // Each call overwrites numBuckets, so the sample added last decides how many
                 // columns Export writes for every sample.
                 this.numBuckets = bucketsEntry.bucketsCollection.Count;
                
                BucketsInfoEntry entry = bucketsEntry;
                bucketsInfoCollection.Add(entry);
               
            }


            /// <summary>
            /// Reads a file in the layout Export writes. The header check only logs warnings and
            /// never stops the import.
            /// </summary>
            public void Import(string fileName)
            {
                try
                {
                    // The file is read twice: header lines are any lines containing Bucket, and
                    // data lines are lines not starting with Bucket.
                    var bucketsHeader = (from line in System.IO.File.ReadLines(fileName)
                                         where line.Contains("Bucket")
                                         select line).ToArray<string>();
                    if (bucketsHeader.Length == 0)
                    {
                        Log.Debug.Invoke("Warning! Header is missing for the imported file.");
                    }
                    else
                    {
                        // Firstline is supposed the header line
                        string[] headerData = bucketsHeader[0].Split(',');

                        // A header with fewer than 11 comma-separated columns is only logged, and
                        // data lines are still parsed.
                        if (headerData.Length < 11)
                        {
                            Log.Debug.Invoke("Warning! Mising column headers.");
                        }
                    }
                    // Fetch the data lines
                    var bucketsData = (from line in System.IO.File.ReadLines(fileName)
                                       where !line.StartsWith("Bucket")
                                       select line).ToArray<string>();

                    // Clear existing collection
                    this.bucketsInfoCollection.Clear();

                    // Assume the timestamp is the last field in the collection
                    for (int i = 0; i < bucketsData.Length; i++)
                    {
                        String dataLine = bucketsData[i];

                        // Empty lines are skipped. The collection was cleared before this loop, so
                        // an exception part way through leaves only the samples parsed so far.
                        if (dataLine.Length > 0 )
                        {
                            BucketsInfo.BucketsInfoEntry bucketsEntry = new BucketsInfoEntry();
                            // Hard coded as bucket * 5 + timestamp
                            string[] fields2 = dataLine.Split(',');
                            string[] fields3 = System.Linq.Enumerable.ToArray(fields2);
                            int j = 0; // track the line read
                            String bucketEntry = "";
                            // Every field except the last is bucket data. The fields are joined
                            // with colons and cut into a bucket after each fifth field. With 11
                            // fields, fields 0 to 4 and 5 to 9 become two buckets and j stops at
                            // 10, the time stamp. Fields left over short of five are dropped, so 8
                            // fields make only one bucket.
                            while (j < (fields3.Length-1))
                            {
                                bucketEntry = bucketEntry + fields3[j];
                                j++;
                                // Every 5 fields
                                if (j % 5 == 0)
                                {
                                    // we have read a complete entry. Add this entry
                                    // to the bucket collection.
                                    bucketsEntry.bucketsCollection.Add(new BucketInfoEntry(bucketEntry));
                                    bucketEntry = "";
                                }
                                else
                                {
                                    bucketEntry = bucketEntry + ":";
                                }
                            }// Every entry has been read in

                            // After the loop j is the last index, or 0 when the line has a single
                            // field. In that case that one field becomes the time stamp and the
                            // sample has no buckets.
                            bucketsEntry.SetTimeStamp(fields3[j]);
                            // As in AddBucketsEntry, the last line read sets numBuckets.
                            this.numBuckets = bucketsEntry.bucketsCollection.Count;

                            BucketsInfo.BucketsInfoEntry entry = bucketsEntry;
                            bucketsInfoCollection.Add(entry);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Debug.Invoke(e.Message + " while importing bucketizer info");
                }
            }

            /// <summary>
            /// Writes columns for numBuckets buckets, up to five, which comes from the most recent
            /// live read or added entry. Before either it is 0, so only time stamps are written.
            /// </summary>
            public void Export(string fileName)
            {
                try
                {
                    // FileMode.Create overwrites an existing file. FileShare.ReadWrite lets others
                    // open the file while it is being written.
                    System.IO.FileStream fstream = new System.IO.FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);

                    using System.IO.StreamWriter ostream = new System.IO.StreamWriter(fstream);
                    // AutoFlush pushes each line to the file as it is written, so rows written
                    // before a failure stay in the file.
                    ostream.AutoFlush = true;

                    String data = "";
                    // Each bucket adds five labeled columns, and the text ends in ", " before the
                    // next bucket or before Time Stamp.
                    for (int i = 0; i < Math.Min(this.numBuckets, 5); i++)
                    {
                        data = data + "Bucket " + i.ToString() + " Bucket Size (bytes), Total Alloc, Alloc HWM, Total Size (bytes), Size HWM (bytes), ";
                    }
                    ostream.WriteLine(data + "Time Stamp");

                    foreach(BucketsInfoEntry entry in this.bucketsInfoCollection)
                    {
                        // Columns follow numBuckets rather than each sample's own count, so every
                        // sample must hold at least that many buckets, up to five. A shorter
                        // sample makes the list index throw; the catch logs it and writing stops
                        // at that sample.
                        if (this.numBuckets >= 1)
                        {
                            data = entry.bucketsCollection[0].ToString();
                        }
                        if (this.numBuckets >= 2)
                        {
                            data = data + ",";
                            data = data + entry.bucketsCollection[1].ToString();
                        }
                        if (this.numBuckets >= 3)
                        {
                            data = data + ",";
                            data = data + entry.bucketsCollection[2].ToString();
                        }
                        if (this.numBuckets >= 4)
                        {
                            data = data + ",";
                            data = data + entry.bucketsCollection[3].ToString();
                        }
                        if (this.numBuckets >= 5)
                        {
                            data = data + ",";
                            data = data + entry.bucketsCollection[4].ToString();
                        }
                        data = data + ",";
                        data = data + entry.currentTime.ToString();

                        ostream.WriteLine(data);
                    }
                    ostream.Close();
                }
                catch (Exception e)
                {
                    Log.Debug.Invoke(e.Message + " while exporting bucket stats.");
                }
            }

            /// <summary>
            /// numBuckets is passed by ref, so the library writes the count straight into the
            /// field. The field is returned as it stands, even when the call reports an error or
            /// throws.
            /// </summary>
            internal int TotalNumberofBuckets(UInt32 nCAL_Id)
            {
                try
                {
                    int maniCALerr = HeapDbgHelper.interop.HeapDbgFunctions.GetTotalBuckets(nCAL_Id, ref this.numBuckets);
                    if (maniCALerr != 0)
                    {
                        Log.Debug.Invoke("Get total number of Buckets failed. error code: " + maniCALerr);
                    }

                }
                catch (Exception e)
                {
                    Log.Debug.Invoke(e.Message + " while GetTotalBuckets");
                }

                return this.numBuckets;
            }

            //
            // Internal member variables
            //
            internal List<BucketsInfoEntry> bucketsInfoCollection;
            /// <summary>
            /// Bucket count shared by GetCurrentBucketsInfo, AddBucketsEntry, Import and Export.
            /// See Export for how it limits the columns.
            /// </summary>
            internal int numBuckets;
         }

      
        /// <summary>
        /// The one store instance shared through the class.
        /// </summary>
        internal static BucketsInfoStore _instance = new BucketsInfoStore();

    }
}
