// Stand-in: the simulated phone target behind the stand-in connection libraries (ConnectGW,
// HeapDbgHelper). The real target and its libraries can't be had here. The target's name, unique
// id and heap nodes come from SimTarget.txt beside this assembly, or from the file that the
// HEAPANALYZER_TARGET environment variable names; its settings and heap log live in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ConnectAL.Interop
{
    public sealed class SimTarget
    {
        public const uint Handle = 1;
        public string Name = "SimTarget";
        public string Uid = "0";
        public bool IsSimTarget = true;
        public bool DeveloperModeEnabled = true;
        public HashSet<string> Modules = new HashSet<string>();
        // Nodes smaller than this many bytes sit in the small heap; 0 means the heap is not split.
        public uint SplitHeapAt;
        // Heap rows in the dump CSV format: Address,pLink1,pLink2,pLink3,free,Owner,dwSize,...
        public List<string> Rows = new List<string>();
        public readonly Dictionary<string, int> Settings = new Dictionary<string, int>();
        public readonly List<string> HeapLog = new List<string>();
        public int LogIntervalMs;

        static SimTarget current;

        public static SimTarget Find(uint handle)
        {
            if (current == null)
            {
                string path = Environment.GetEnvironmentVariable("HEAPANALYZER_TARGET");
                current = Load(string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "SimTarget.txt") : path);
            }
            return handle == Handle ? current : null;
        }

        static SimTarget Load(string path)
        {
            SimTarget target = new SimTarget();
            foreach (string line in File.ReadLines(path))
            {
                if (line.StartsWith("0x")) { target.Rows.Add(line); continue; }
                int colon = line.IndexOf(':');
                if (line.StartsWith("#") || colon < 0) continue;
                string value = line.Substring(colon + 1).Trim();
                switch (line.Substring(0, colon))
                {
                    case "Name": target.Name = value; break;
                    case "UID": target.Uid = value; break;
                    case "IsSimTarget": target.IsSimTarget = bool.Parse(value); break;
                    case "DeveloperModeEnabled": target.DeveloperModeEnabled = bool.Parse(value); break;
                    case "Modules": target.Modules.UnionWith(value.Split(' ', StringSplitOptions.RemoveEmptyEntries)); break;
                    case "SplitHeapAt": target.SplitHeapAt = uint.Parse(value); break;
                }
            }
            return target;
        }

        public int Setting(string name)
        {
            int value;
            return Settings.TryGetValue(name, out value) ? value : 0;
        }

        public static string Field(string row, int n)
        {
            string[] fields = row.Split(',');
            return n < fields.Length ? fields[n] : "";
        }

        public IEnumerable<string> FreeRows { get { return Rows.Where(r => Field(r, 4) == "1"); } }

        public IEnumerable<string> UsedRows { get { return Rows.Where(r => Field(r, 4) != "1"); } }

        public static uint Size(string row) { return uint.Parse(Field(row, 6)); }

        // Writes text as single-byte characters into buf, or, with no buffer, reports its length.
        public static int CopyOut(string text, IntPtr buf, ref uint size)
        {
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(text);
            if (buf == IntPtr.Zero)
            {
                size = (uint)bytes.Length;
                return 0;
            }
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, buf, (int)Math.Min(size, (uint)bytes.Length));
            return 0;
        }

        static uint Sum(IEnumerable<string> rows) { return (uint)rows.Sum(r => (long)Size(r)); }

        static uint Max(IEnumerable<string> rows) { return rows.Select(Size).DefaultIfEmpty(0u).Max(); }

        // Total, largest free node and free bytes of the nodes given.
        public static uint[] Figures(IEnumerable<string> rows)
        {
            List<string> list = rows.ToList();
            List<string> free = list.Where(r => Field(r, 4) == "1").ToList();
            return new uint[] { Sum(list), Max(free), Sum(free) };
        }

        // Small heap figures, then big heap figures; null when the heap is not split.
        public uint[] SplitFigures()
        {
            if (SplitHeapAt == 0) return null;
            return Figures(Rows.Where(r => Size(r) < SplitHeapAt)).Concat(Figures(Rows.Where(r => Size(r) >= SplitHeapAt))).ToArray();
        }

        // Whole free pages: the largest contiguous run in one node, and all of them.
        public uint[] PageFigures()
        {
            const uint page = 4096;
            return new uint[] { Max(FreeRows) / page * page, (uint)FreeRows.Sum(r => (long)(Size(r) / page * page)) };
        }

        readonly Dictionary<int, uint[]> bucketHighWater = new Dictionary<int, uint[]>();

        // One "size:total alloc:alloc HWM:total size:size HWM" text a bucket, for the bucket
        // sizes set in mallocProfile; a used node falls in the first bucket that holds its size.
        public List<string> Buckets()
        {
            List<string> buckets = new List<string>();
            uint lower = 0;
            for (int i = 1; i <= Setting("mallocProfile/totalBuckets"); i++)
            {
                uint upper = (uint)Setting("mallocProfile/bucketSize" + i);
                List<string> inBucket = UsedRows.Where(r => Size(r) > lower && Size(r) <= upper).ToList();
                uint bytes = Sum(inBucket);
                uint[] hwm;
                if (!bucketHighWater.TryGetValue(i, out hwm)) bucketHighWater[i] = hwm = new uint[2];
                hwm[0] = Math.Max(hwm[0], (uint)inBucket.Count);
                hwm[1] = Math.Max(hwm[1], bytes);
                buckets.Add(upper + ":" + inBucket.Count + ":" + hwm[0] + ":" + bytes + ":" + hwm[1]);
                lower = upper;
            }
            return buckets;
        }

        // Bytes in use by each running module (owner "fs:..."), with its context id.
        public List<Tuple<string, string, uint>> ModuleUsage()
        {
            return UsedRows.Where(r => Field(r, 5).StartsWith("fs:"))
                .GroupBy(r => Field(r, 9) + "," + Field(r, 5))
                .Select(g => Tuple.Create(g.Key.Split(',')[0], g.Key.Split(',')[1], Sum(g))).ToList();
        }

        // One heap-tracker sample as the on-device logger writes it: a record per figure, each
        // "Label: value/value bytes" behind "dbgString: All,", big heap figures on a line of their own.
        public void LogSample(DateTime now)
        {
            string rec = " dbgString: All,";
            uint[] total = Figures(Rows);
            string line = "######HEAP TRACKER BEGINS <" + now.ToString("HH:mm:ss") + "> for \"\"######" + now.ToString("yyyy-MM-dd")
                + ",Total Heap: " + (total[0] - total[2]) + "/" + total[0] + " bytes";
            uint[] split = SplitFigures();
            if (split == null)
                line += rec + "Max Heap: " + total[1] + "/" + total[1] + " bytes" + rec + "Avail Heap: " + total[2] + "/" + total[2] + " bytes";
            else
                line += rec + "Total Small Heap: " + (split[0] - split[2]) + "/" + split[0] + " bytes" + rec + "Max Free Small Node: " + split[1] + "/" + split[1]
                    + " bytes" + rec + "Free Small Heap: " + split[2] + "/" + split[2] + " bytes";
            uint[] page = PageFigures();
            line += rec + "Page Heap Max Free: " + page[0] + "/" + page[0] + " bytes" + rec + "Page Heap Total Free: " + page[1] + "/" + page[1] + " bytes";
            foreach (string bucket in Buckets())
            {
                string[] f = bucket.Split(':');
                line += rec + "bucketSize:" + f[0] + " bytes,totalAlloc:" + f[1] + ",allocHWM:" + f[2] + ",totalSize:" + f[3] + " bytes,sizeHWM:" + f[4] + " bytes";
            }
            foreach (Tuple<string, string, uint> module in ModuleUsage())
                line += " APPLET " + module.Item1 + " " + module.Item2 + ": " + module.Item3 + "/" + module.Item3 + " bytes";
            HeapLog.Add(line);
            if (split != null)
                HeapLog.Add(rec.TrimStart() + "Total Big Heap: " + (split[3] - split[5]) + "/" + split[3] + " bytes" + rec + "Max Free Big Node: "
                    + split[4] + "/" + split[4] + " bytes" + rec + "Free Big Heap: " + split[5] + "/" + split[5] + " bytes");
        }
    }
}
