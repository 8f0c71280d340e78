/*
 * Drives connected Brew MP targets through the ConnectAL interop layer and finds the dump folder,
 * packages and tools the analyzer needs. ListTargets enumerates targets and fills
 * targetsWithCALId. InstallModules takes a target handle, picks a build variant via
 * checkTargetType and IsTargetDesEnabled, then installs five packages found by GetPackagePath. The
 * native queries share one pattern: call with an empty pointer to learn a size, allocate unmanaged
 * memory, call again, copy the bytes out and free them. Each path helper probes an ordered
 * candidate list and returns the first file that exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace HeapAnalyzer
{
  public static partial class HeapDumpManager 
  {
    /// <summary>
    /// Single shared DumpManager; its targetsWithCALId state is rebuilt by each ListTargets call.
    /// </summary>
    internal static readonly DumpManager _instance = new DumpManager();

      [Serializable]
      public partial class DumpManager
    {
       
      /// <summary>
      /// Entries of the form "&lt;handle&gt; | &lt;name&gt;_[&lt;uid&gt;]", e.g. "3 | Phone_[ABC]",
      /// parallel to the list ListTargets returns; cleared and refilled on every call.
      /// </summary>
      internal List<string> targetsWithCALId;
      public DumpManager()
      {
        targetsWithCALId = new List<string>();
      }
      internal Process NewProcess() { return new Process(); }
      /// <summary>
      /// Enumerated afresh on every get and returns bare file names without the directory prefix;
      /// Directory.EnumerateFiles throws if the dump directory does not exist.
      /// </summary>
      public List<string> HeapDumpFiles
      {
        get
        {
          return new List<string>(
                                          System.IO.Directory.EnumerateFiles(HeapAnalyzerPaths.DumpDirectory, "*.*")
                                          .Select(x => System.IO.Path.GetFileName(x))
                                         );

        }
      }
      /// <summary>
      /// An empty selectedFile opens Explorer rooted at the dump directory; otherwise Explorer
      /// opens with that file selected. Returns whatever Process.Start reports.
      /// </summary>
      public bool ExploreDumps(string selectedFile)
      {
          Process proc = NewProcess();
          proc.StartInfo.FileName = "explorer.exe";
          if (selectedFile.Length > 0)
          {
              // Quotes are stripped from the name so it cannot end the quoted path early; e.g.
              // a.dmp yields /select,"<DumpDirectory>\a.dmp".
              proc.StartInfo.Arguments = " /select,\"" + HeapAnalyzerPaths.DumpDirectory + @"\" + selectedFile.Replace("\"", "") + @"""";
          }
          else
          {
              proc.StartInfo.Arguments = " /root,\"" + HeapAnalyzerPaths.DumpDirectory + @"""";
          }
          return proc.Start();
      }
      /// <summary>
      /// target is used only in messages; calidint is the ConnectAL handle. A simulator
      /// (IsSimTarget true) skips the DES check and gets Win32_Release. A device (false) must be
      /// DES enabled and gets RVCT22arm9_Release. Any other answer falls back to Win32_Release
      /// without the DES check. Any exception, including a package that cannot be found, is logged
      /// and stops the remaining installs.
      /// </summary>
      public void InstallModules(string target, uint calidint)
      {
        try
          {
              string checktarg = checkTargetType(calidint.ToString());
              bool isDESEnabled=true;
              if (checktarg.ToLower().Contains("false"))
              {
                isDESEnabled = IsTargetDesEnabled(calidint);
              }
            if (isDESEnabled)
            {
              string variant;
              if (checktarg.ToLower().Contains("true") ) { variant = "Win32_Release"; }
              else if (checktarg.ToLower().Contains("false")) { variant =  "RVCT22arm9_Release"; }
              else {variant = "Win32_Release";}

              var modulesInstall = FSharpList<String>.Cons("HeapDbgAgent",
                                                             FSharpList<String>.Cons("heap1wrapper",
                                                             FSharpList<String>.Cons("OEMNotifyListener",
                                                             FSharpList<String>.Cons("heapstatisticsagent",
                                                             FSharpList<String>.Cons("heap1stat", FSharpList<String>.Empty)))));


              // Modules are installed in list order. A nonzero InstallPackage result is logged and
              // the loop moves on, so one failed package does not stop the rest.
              ListModule.Iterate(FSharpFunc<String, Unit>.FromConverter((moduleName) =>
              {

                        string pathToPackage = GetPackagePath(variant, moduleName);

                        // Progress reports are accepted and ignored; the callback always returns
                        // 0.
                        var progress = new ConnectAL.Interop.CalFunctions.ConnectAL_ProgressCallback((uint nTargetID, IntPtr pUser, uint nPercentDone, string cpszMsg) => {return 0;});
                IntPtr cbData = new IntPtr();
                int result = ConnectAL.Interop.CalFunctions.InstallPackage(calidint, pathToPackage, 0, "SYSMods", progress, cbData);
                Log.Debug.Invoke("Installing Package: " + pathToPackage + " ...");
                if (result != 0)
                {
                  Log.Debug.Invoke("Error during module installation of " + pathToPackage + " on " + target + ". Error code: " + result);
                  return null;
                }
                Log.Debug.Invoke("Package installed successfully");

                return null;
              }), modulesInstall);
              // Shown after the loop whether or not any install failed, so failures are visible
              // only in the log.
              MessageBox.Show("Heap debug modules were installed on target " + target + ".\nA reset is required. Please retry after a reset." + "\n" + "Check Log window for error during module installation!", "Warning");
              Log.Debug.Invoke("Heap debug modules were installed on target " + target + ".\nA reset is required. Please retry after a reset.");
            }
            else { Log.Debug.Invoke("This device is not DES enabled, please use TargetManager to enable this device."); }
        }
        catch (Exception e) { Log.Debug.Invoke(e.Message + " while installing modules"); }
      }

     
      /// <summary>
      /// Returns display names "&lt;name&gt;_[&lt;uid&gt;]". On any exception the names gathered so
      /// far are returned and the error is logged.
      /// </summary>
      public List<string> ListTargets()
      {
        List<string> targets = new List<string>();
        targetsWithCALId.Clear();
        try
        {
          IntPtr dTargetsList = new IntPtr();
          uint sizeTargets = 0;
          // This first call passes a zero pointer and only reports how many targets are connected.
          int getTargetStatus = ConnectAL.Interop.CalFunctions.GetConnectedTargets(ref dTargetsList, ref sizeTargets);
          if (sizeTargets > 0)
          {
            int[] targetsList = new int[sizeTargets];
            int size = Marshal.SizeOf(targetsList[0]) * targetsList.Length;
            IntPtr pnt = Marshal.AllocHGlobal(size);
            // The second call fills the allocated buffer with sizeTargets handles, which are then
            // copied out as 32-bit integers.
            getTargetStatus = ConnectAL.Interop.CalFunctions.GetConnectedTargets(ref pnt, ref sizeTargets);
            Marshal.Copy(pnt, targetsList, 0, targetsList.Length);
            Marshal.FreeHGlobal(pnt);

            for (int i = 0; i < targetsList.Length; i++)
            {
              uint sizeName = 0;
              getTargetStatus = ConnectAL.Interop.CalFunctions.GetTargetName((uint)targetsList[i], dTargetsList, ref sizeName);

              char[] tName = new char[sizeName];
              for (int k = 0; k < sizeName; k++)
                tName[k] = 'a';
              int sizetname = Marshal.SizeOf(tName[0]) * tName.Length;
              IntPtr pntName = Marshal.AllocHGlobal(sizetname);


              getTargetStatus = ConnectAL.Interop.CalFunctions.GetTargetName((uint)targetsList[i], pntName, ref sizeName);
              for (int j = 0; j < sizetname; j++)
                tName[j] = (char)Marshal.ReadByte(pntName, j);
              Marshal.FreeHGlobal(pntName);

              sizeName = 0;
              getTargetStatus = ConnectAL.Interop.CalFunctions.GetTargetUniqueIdentifier((uint)targetsList[i], dTargetsList, ref sizeName);

              char[] tUId = new char[sizeName];
              for (int k = 0; k < sizeName; k++)
                tUId[k] = 'a';
              sizetname = Marshal.SizeOf(tUId[0]) * tUId.Length;
              pntName = Marshal.AllocHGlobal(sizetname);

              getTargetStatus = ConnectAL.Interop.CalFunctions.GetTargetUniqueIdentifier((uint)targetsList[i], pntName, ref sizeName);
              for (int j = 0; j < sizetname; j++)
                tUId[j] = (char)Marshal.ReadByte(pntName, j);
              Marshal.FreeHGlobal(pntName);

              targets.Add(new string(tName) + "_[" + new string(tUId) + "]");
              // Prefixing the numeric handle lets an entry be mapped back to the handle that
              // InstallModules and checkTargetType take.
              targetsWithCALId.Add(targetsList[i].ToString() + " | " + new string(tName) + "_[" + new string(tUId) + "]");
            }
          }
        }
        catch (Exception e) { Log.Debug.Invoke(e.Message + " while listing targets"); }
        return targets;

      }

      /// <summary>
      /// Probes the a1 folder beside this assembly, then %BREWMP_TOOLSET%\bin\a1, after expanding
      /// environment variables. Returns the directory of the first a1Host.dll that exists;
      /// ListModule.Find throws KeyNotFoundException when neither exists.
      /// </summary>
      internal string GetA1HostPath()
      {
        var path = FSharpList<String>.Cons(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\a1\\a1Host.dll",
            FSharpList<String>.Cons(@"%BREWMP_TOOLSET%\bin\a1\a1Host.dll",
                                   FSharpList<String>.Empty));

        var a1HostPath = ListModule.Find(FSharpFunc<String, bool>.FromConverter((x) => System.IO.File.Exists(x)), ListModule.Map(FSharpFunc<String, String>.FromConverter((x) => Environment.ExpandEnvironmentVariables(x)), path));

                return Path.GetDirectoryName(a1HostPath);
      }

      /// <summary>
      /// The package name is module_variant.brewmp, e.g. heap1stat_Win32_Release.brewmp. It is
      /// searched for beside the install tree, then under %BREWMP_TOOLSET%, then in a
      /// release_candidate layout, and GetFullPath collapses the ".." segments. No match throws
      /// KeyNotFoundException, which InstallModules catches.
      /// </summary>
      internal string GetPackagePath(string variant, String moduleName)
      {
        var filename = moduleName + "_" + variant + ".brewmp";
        var packagePath = FSharpList<String>.Cons(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\..\\utilities\\heapanalyzer\\" + filename,
                    FSharpList<String>.Cons(@"%BREWMP_TOOLSET%\utilities\heapanalyzer\" + filename,
                    FSharpList<String>.Cons(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\..\\..\\..\\release_candidate\\HeapAnalyzer\\utilities\\heapanalyzer\\" + filename,
                                            FSharpList<String>.Empty)));

        var pathToPackage = ListModule.Find(FSharpFunc<String, bool>.FromConverter((x) => System.IO.File.Exists(x)), ListModule.Map(FSharpFunc<String, String>.FromConverter((x) => Environment.ExpandEnvironmentVariables(x)), packagePath));

                return Path.GetFullPath(pathToPackage);
      }

      /// <summary>
      /// fileName is appended with no separator, so it must start with a backslash, e.g.
      /// "\tool.exe". It uses the same first-existing-candidate search as the other helpers and
      /// throws KeyNotFoundException on no match, but returns the expanded path without normalizing
      /// it.
      /// </summary>
      internal string GetToolLocation(string fileName)
      {
        var exepath = FSharpList<String>.Cons(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + fileName,
                  FSharpList<String>.Cons(@"%BREWMP_TOOLSET%\bin" + fileName,
                  FSharpList<String>.Cons(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\..\..\..\heapdump\Win32_Debug" + fileName
                                          , FSharpList<String>.Empty)));

        return ListModule.Find(FSharpFunc<String, bool>.FromConverter((x) => System.IO.File.Exists(x)), ListModule.Map(FSharpFunc<String, String>.FromConverter((x) => Environment.ExpandEnvironmentVariables(x)), exepath));
      }

      /// <summary>
      /// Every stdout line is forwarded to Log.Debug, then the call blocks until the process ends
      /// and returns its exit code. The caller must set RedirectStandardOutput with UseShellExecute
      /// false, or BeginOutputReadLine throws.
      /// </summary>
      internal int RunProcess(Process proc)
      {
        Log.Debug.Invoke(proc.StartInfo.FileName + " " + proc.StartInfo.Arguments);
        // Subscribing before Start means no early output line is missed. The F# event wrapper adds
        // and removes the handler on OutputDataReceived.
        CommonExtensions.AddToObservable(RuntimeHelpers.CreateEvent<DataReceivedEventHandler, DataReceivedEventArgs>(
                                                                                                      FSharpFunc<DataReceivedEventHandler, Unit>.FromConverter((DataReceivedEventHandler eventDelegate) => { proc.OutputDataReceived += eventDelegate; return null; }),
                                                                                                      FSharpFunc<DataReceivedEventHandler, Unit>.FromConverter((DataReceivedEventHandler eventDelegate) => { proc.OutputDataReceived -= eventDelegate; return null; }),
                                                                                                      FSharpFunc<FSharpFunc<object, FSharpFunc<DataReceivedEventArgs, Unit>>, DataReceivedEventHandler>.FromConverter((callback) => new DataReceivedEventHandler((object sender, DataReceivedEventArgs e) => FSharpFunc<object, DataReceivedEventArgs>.InvokeFast(callback, sender, e)))),
                                                                                                      FSharpFunc<DataReceivedEventArgs, Unit>.FromConverter((x) => Log.Debug.Invoke(x.Data)));
        proc.Start();
        proc.BeginOutputReadLine();
        proc.WaitForExit();
        Log.Debug.Invoke("Exited with " + proc.ExitCode);
        return proc.ExitCode;
      }

      /// <summary>
      /// Returns the IsSimTarget text for the handle, expected to be "true" or "false". It stays
      /// "true" when the query fails, returns no data, or anything throws.
      /// </summary>
      internal string checkTargetType(string calid)
      {
          string value = "true";
          try
          {
              IntPtr dTargetsList = new IntPtr();
              uint sizeTargets = 0;
              int getTargetStatus = ConnectAL.Interop.CalFunctions.GetTargetsInfo(dTargetsList, ref sizeTargets);
              if ((getTargetStatus == 0) && sizeTargets != 0)
              {
                  char[] xmlString = new char[sizeTargets];
                  int sizexml = Marshal.SizeOf(xmlString[0]) * xmlString.Length;

                  IntPtr pntXml = Marshal.AllocHGlobal(sizexml);

                  getTargetStatus = ConnectAL.Interop.CalFunctions.GetTargetsInfo(pntXml, ref sizeTargets);

                  for (int j = 0; j < sizexml; j++)
                      xmlString[j] = (char)Marshal.ReadByte(pntXml, j);
                  Marshal.FreeHGlobal(pntXml);

                  string targetsList = new string(xmlString);

                  // The value comes from the first IsSimTarget element after this handle's
                  // TargetHandle; 13 is the length of "<IsSimTarget>". For
                  // "<IsSimTarget>false</IsSimTarget>" at offset p, the substring starts at p+13
                  // with length 5, giving "false". If the handle is absent, start is -1 and
                  // IndexOf throws, so the default "true" is kept.
                  string strCALID = "<TargetHandle>" + calid + "</TargetHandle>";
                  int start = targetsList.IndexOf(strCALID);
                  int start2 = targetsList.IndexOf("<IsSimTarget>", start);
                  int end2 = targetsList.IndexOf("</IsSimTarget>", start);
                  int length = end2 - (start2 + 13);
                  value = targetsList.Substring(start2 + 13, length);
                  Log.Debug.Invoke("Is target type Simulator? : " + value);
              }
          }
          catch (Exception e) { Log.Debug.Invoke(e.Message + " while checking Target Type"); }
          return value;
      }

      /// <summary>
      /// Reads the target's info XML with the same size-then-fill pattern and reports whether
      /// DeveloperModeEnabled is true. A missing element or any failure yields false.
      /// </summary>
      internal bool IsTargetDesEnabled(uint calid)
        {
            bool enabled = false;
            try
            {
                IntPtr dTargetInfo = new IntPtr();
                uint sizeTargetInfo = 0;
                int getTargetInfoStatus;
                getTargetInfoStatus = ConnectAL.Interop.CalFunctions.GetTargetInfo(calid, dTargetInfo, ref sizeTargetInfo);

                IntPtr pntInfo = Marshal.AllocHGlobal((int)sizeTargetInfo); 
                char[] targetInfo = new char[sizeTargetInfo];
                getTargetInfoStatus = ConnectAL.Interop.CalFunctions.GetTargetInfo(calid, pntInfo, ref sizeTargetInfo);
                int sizetinfo = ((int)sizeTargetInfo - 1);
                for (int j = 0; j <= sizetinfo; j++)
                    targetInfo[j] = (char)Marshal.ReadByte(pntInfo, j);

                Marshal.FreeHGlobal(pntInfo);
                string targetInfoString = new string(targetInfo);
                int start = targetInfoString.IndexOf("<DeveloperModeEnabled>");
                int end = targetInfoString.IndexOf("</DeveloperModeEnabled>");

                // The slice still includes the opening tag, e.g. "<DeveloperModeEnabled>true", so
                // the value is tested with Contains rather than equality.
                string hasDES = targetInfoString.Substring(start, end - start);
                
                if(hasDES.ToLower().Contains("true"))
                {
                    enabled = true;
                    return enabled;
                }
                return false;
            }
            catch (Exception e) { Log.Debug.Invoke(e.Message + " while checking Des Enablement"); }
            return enabled;
        }
    }
  }
}
