// Stand-in for the target connection library (ConnectAL, shipped as ConnectGW.dll), which can't be
// had here: it serves the one simulated target of SimTarget.cs. Only the calls that HeapAnalyzer
// makes are here, with the signatures its callers use; 0 is success.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace ConnectAL.Interop
{
    public static class CalFunctions
    {
        public delegate int ConnectAL_ProgressCallback(uint nTargetID, IntPtr pUser, uint nPercentDone, string cpszMsg);

        const int NoSuchTarget = 2;
        const int NotFound = 3;
        static Timer logTimer;

        public static int Initialize() { return 0; }

        public static int Uninitialize()
        {
            if (logTimer != null) logTimer.Dispose();
            return 0;
        }

        // With no buffer, reports the number of targets; else fills the buffer with their handles.
        public static int GetConnectedTargets(ref IntPtr targets, ref uint count)
        {
            if (targets == IntPtr.Zero)
                count = 1;
            else
                Marshal.WriteInt32(targets, (int)SimTarget.Handle);
            return 0;
        }

        public static int GetTargetName(uint handle, IntPtr name, ref uint size)
        {
            SimTarget target = SimTarget.Find(handle);
            return target == null ? NoSuchTarget : SimTarget.CopyOut(target.Name, name, ref size);
        }

        public static int GetTargetUniqueIdentifier(uint handle, IntPtr uid, ref uint size)
        {
            SimTarget target = SimTarget.Find(handle);
            return target == null ? NoSuchTarget : SimTarget.CopyOut(target.Uid, uid, ref size);
        }

        public static int GetTargetsInfo(IntPtr info, ref uint size)
        {
            return SimTarget.CopyOut("<Targets>" + TargetXml(SimTarget.Find(SimTarget.Handle)) + "</Targets>", info, ref size);
        }

        public static int GetTargetInfo(uint handle, IntPtr info, ref uint size)
        {
            SimTarget target = SimTarget.Find(handle);
            return target == null ? NoSuchTarget : SimTarget.CopyOut(TargetXml(target), info, ref size);
        }

        static string TargetXml(SimTarget target)
        {
            return "<Target><TargetHandle>" + SimTarget.Handle + "</TargetHandle><Name>" + target.Name + "</Name><IsSimTarget>"
                + target.IsSimTarget.ToString().ToLower() + "</IsSimTarget><DeveloperModeEnabled>"
                + target.DeveloperModeEnabled.ToString().ToLower() + "</DeveloperModeEnabled></Target>";
        }

        // Installs a module package: the module, named before the first '_' of the file name, is
        // then on the target.
        public static int InstallPackage(uint handle, string package, uint flags, string folder, ConnectAL_ProgressCallback progress, IntPtr user)
        {
            SimTarget target = SimTarget.Find(handle);
            if (target == null) return NoSuchTarget;
            if (!File.Exists(package)) return NotFound;
            target.Modules.Add(Path.GetFileName(package.Replace('\\', '/')).Split('_')[0]);
            if (progress != null) progress(handle, user, 100, package);
            return 0;
        }

        // The heap statistics applet: an interval in milliseconds starts on-device logging, a
        // heap-tracker sample at once and then one each interval; an empty argument stops it.
        public static int StartApplet(uint handle, uint appletUuid, string args, uint flags)
        {
            SimTarget target = SimTarget.Find(handle);
            if (target == null) return NoSuchTarget;
            if (logTimer != null) logTimer.Dispose();
            logTimer = null;
            if (args.Length > 0)
            {
                target.LogIntervalMs = int.Parse(args);
                logTimer = new Timer(_ => { lock (target) target.LogSample(DateTime.Now); }, null, 0, target.LogIntervalMs);
            }
            return 0;
        }

        // The target's only folder is the statistics agent's, which holds the heap log.
        public static int CopyDirFromTarget(uint handle, string source, string destination, bool recursive, ConnectAL_ProgressCallback progress, IntPtr user)
        {
            SimTarget target = SimTarget.Find(handle);
            if (target == null) return NoSuchTarget;
            Directory.CreateDirectory(destination);
            lock (target)
                File.WriteAllLines(Path.Combine(destination, "heapstatistics.log"), target.HeapLog);
            return 0;
        }
    }

    public static class Kernel32
    {
        // Loads the library and returns its module handle, or zero when it can't be loaded.
        public static IntPtr LoadLibrary(string fileName)
        {
            try
            {
                return Marshal.GetHINSTANCE(Assembly.LoadFrom(fileName).ManifestModule);
            }
            catch (Exception)
            {
                return IntPtr.Zero;
            }
        }
    }
}
