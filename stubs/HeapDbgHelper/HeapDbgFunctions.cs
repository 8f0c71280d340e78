// Stand-in for the heap-debug helper library (HeapDbgHelper.dll), which can't be had here. It
// answers for the simulated target of the ConnectGW stand-in (SimTarget.cs): every figure is
// computed from that target's heap nodes and settings. Only the calls that HeapAnalyzer makes are
// here, with the signatures its callers use; 0 is success.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ConnectAL.Interop;

namespace HeapDbgHelper.interop
{
    public static class HeapDbgFunctions
    {
        public delegate void HeapDbg_ProgressUpdate(IntPtr pUser, uint nTargetID, uint nPercentDone);

        const int NoSuchTarget = 2;
        const int NotSupported = 5;
        const int BadValue = 6;
        const int AgentNotInstalled = 39;

        // Writes the target's heap as a dump CSV at path, reporting progress as it goes.
        public static int WalkHeap(uint handle, string path, HeapDbg_ProgressUpdate progress)
        {
            SimTarget target = SimTarget.Find(handle);
            if (target == null) return NoSuchTarget;
            if (!target.Modules.Contains("HeapDbgAgent")) return AgentNotInstalled;
            using (StreamWriter writer = new StreamWriter(path))
            {
                writer.Write("HeapWalk\nSource: Device\nv1.0\nNodeCnt: " + target.Rows.Count +
                             "\nAddress,pLink1,pLink2,pLink3,free,Owner,dwSize,dwFlags,TaskName,AppClsId,ts,NodeTrailer(,Warnings)\n");
                for (int i = 0; i < target.Rows.Count; i++)
                {
                    writer.Write(target.Rows[i] + "\n");
                    if (progress != null) progress(IntPtr.Zero, handle, (uint)((i + 1) * 100 / target.Rows.Count));
                }
            }
            return 0;
        }

        public static int GetSplitHeapStatistics(uint handle, ref uint totalSmall, ref uint maxFreeSmall, ref uint freeSmall,
                                                 ref uint totalBig, ref uint maxFreeBig, ref uint freeBig)
        {
            SimTarget target = SimTarget.Find(handle);
            if (target == null) return NoSuchTarget;
            uint[] split = target.SplitFigures();
            if (split == null) return NotSupported;
            totalSmall = split[0]; maxFreeSmall = split[1]; freeSmall = split[2];
            totalBig = split[3]; maxFreeBig = split[4]; freeBig = split[5];
            return 0;
        }

        public static int GetHeapStatistics(uint handle, ref uint total, ref uint maxFreeNode, ref uint free)
        {
            SimTarget target = SimTarget.Find(handle);
            if (target == null) return NoSuchTarget;
            uint[] figures = SimTarget.Figures(target.Rows);
            total = figures[0]; maxFreeNode = figures[1]; free = figures[2];
            return 0;
        }

        // With no buffer, reports the size of the text; else fills buf with it as ASCII:
        // "class id,module,bytes" for each running module, separated by ';'.
        public static int GetRunningModuleMemStats(uint handle, byte[] buf, ref int size)
        {
            SimTarget target = SimTarget.Find(handle);
            if (target == null) return NoSuchTarget;
            List<string> rows = new List<string>();
            foreach (Tuple<string, string, uint> module in target.ModuleUsage())
                rows.Add(module.Item1 + "," + module.Item2 + "," + module.Item3);
            byte[] text = System.Text.Encoding.ASCII.GetBytes(string.Join(";", rows));
            if (buf == null) { size = text.Length; return 0; }
            size = Math.Min(text.Length, buf.Length);
            Array.Copy(text, buf, size);
            return 0;
        }

        public static int GetPageHeapStatistics(uint handle, ref uint contFree, ref uint totalFree)
        {
            SimTarget target = SimTarget.Find(handle);
            if (target == null) return NoSuchTarget;
            uint[] page = target.PageFigures();
            contFree = page[0];
            totalFree = page[1];
            return 0;
        }

        public static int GetTotalBuckets(uint handle, ref int count)
        {
            SimTarget target = SimTarget.Find(handle);
            if (target == null) return NoSuchTarget;
            count = target.Setting("mallocProfile/totalBuckets");
            return 0;
        }

        // Fills buf with the buckets as ASCII text, "size:alloc:alloc HWM:bytes:bytes HWM" each,
        // separated by ';'.
        public static int GetBucketInfo(uint handle, int count, byte[] buf, ref int size)
        {
            SimTarget target = SimTarget.Find(handle);
            if (target == null) return NoSuchTarget;
            List<string> buckets;
            lock (target) buckets = target.Buckets();
            byte[] text = System.Text.Encoding.ASCII.GetBytes(string.Join(";", buckets.GetRange(0, Math.Min(count, buckets.Count))));
            size = Math.Min(text.Length, buf.Length);
            Array.Copy(text, buf, size);
            return 0;
        }

        public static int GetConfigSettings(uint handle, string name, ref int value)
        {
            SimTarget target = SimTarget.Find(handle);
            if (target == null) return NoSuchTarget;
            value = target.Setting(name);
            return 0;
        }

        // Values are decimal, or hex with a 0x prefix.
        public static int SetConfigSettings(uint handle, string name, string value)
        {
            SimTarget target = SimTarget.Find(handle);
            if (target == null) return NoSuchTarget;
            int parsed;
            bool ok = value.StartsWith("0x")
                ? int.TryParse(value.Substring(2), NumberStyles.HexNumber, null, out parsed)
                : int.TryParse(value, out parsed);
            if (!ok) return BadValue;
            target.Settings[name] = parsed;
            return 0;
        }
    }
}
