/*
 * Provides small function objects and delegate adapters that connect BackgroundWorker,
 * FileSystemWatcher and WPF controls to curried F# callbacks for taking dumps, importing crash
 * dumps and filling statistics views. Most events are covered by a subscriber that adds a
 * delegate, an unsubscriber that removes it, and a factory that wraps an F# function taking sender
 * then args into a .NET delegate through an adapter object. Work items and the file event handler
 * forward straight to MainWindow methods, while the dump completion handler does not touch
 * controls itself but queues DumpCompletedUpdater on the dispatcher. Filters, predicates and
 * mappers keep no fields and work only on their argument, whereas updater objects capture a window
 * and a value at construction and apply them when invoked.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using HeapAnalyzer;
using Microsoft.FSharp.Core;

namespace EventBindings
{
    internal static partial class EventBindings2
    {
        /// <summary>
        /// Each Invoke reassigns ItemsSource from the manager's HeapDumpFiles, so the list shows
        /// whatever that property returns at that moment.
        /// </summary>
        internal sealed class HeapDumpsSourceBinder
        {
            public MainWindow window;
            internal HeapDumpsSourceBinder(MainWindow window)
            {
                this.window = window;
            }

            internal void Invoke()
            {
                // The cast throws InvalidCastException if the property value does not implement
                // IEnumerable; a null value clears the list's item source.
                window.heapDumpsList.ItemsSource = (IEnumerable)window.heapDumpManager.HeapDumpFiles;
            }
        }

        /// <summary>
        /// Forwards the user pointer, target id and percentage unchanged to
        /// MainWindow.ProgressUpdate; no conversion or thread switch happens here.
        /// </summary>
        internal sealed class ProgressReportHandler
        {
            public MainWindow window;
            internal ProgressReportHandler(MainWindow window)
            {
                this.window = window;
            }

            internal void Invoke(IntPtr pUser, uint nTargetID, uint nPercentDone)
            {
                window.ProgressUpdate(pUser, nTargetID, nPercentDone);
            }
        }

        /// <summary>
        /// With DoWorkUnsubscriber and DoWorkHandlerFactory this gives the add, remove and create
        /// functions that an F# event over the worker's DoWork needs.
        /// </summary>
        internal class DoWorkSubscriber : FSharpFunc<DoWorkEventHandler, Unit>
        {
            public BackgroundWorker worker;

            internal DoWorkSubscriber(BackgroundWorker worker)
            {
                this.worker = worker;
            }

            public override Unit Invoke(DoWorkEventHandler eventDelegate)
            {
                worker.DoWork += eventDelegate;
                // F# represents the unit value as null, so returning null is how a Unit-returning
                // function completes.
                return null;
            }
        }

        internal class DoWorkUnsubscriber : FSharpFunc<DoWorkEventHandler, Unit>
        {
            public BackgroundWorker worker;

            internal DoWorkUnsubscriber(BackgroundWorker worker)
            {
                this.worker = worker;
            }

            public override Unit Invoke(DoWorkEventHandler eventDelegate)
            {
                // Removal only matches a delegate equal to the one added, that is, the same
                // adapter instance and method; a delegate from a fresh factory call wraps a new
                // adapter and removes nothing.
                worker.DoWork -= eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Holds a curried F# callback and exposes a method with the DoWorkEventHandler shape, so
        /// the callback can be run as an ordinary event handler.
        /// </summary>
        internal sealed class DoWorkCallbackAdapter
        {
            public FSharpFunc<object, FSharpFunc<DoWorkEventArgs, Unit>> callback;

            public DoWorkCallbackAdapter(FSharpFunc<object, FSharpFunc<DoWorkEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, DoWorkEventArgs e)
            {
                // InvokeFast passes both arguments in one call when the callback is an optimized
                // two-argument closure, and otherwise applies sender first and then e to the
                // function that returns.
                FSharpFunc<object, DoWorkEventArgs>.InvokeFast<Unit>(callback, sender, e);
            }
        }

        internal class DoWorkHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<DoWorkEventArgs, Unit>>, DoWorkEventHandler>
        {
            internal DoWorkHandlerFactory()
            {
            }

            public override DoWorkEventHandler Invoke(FSharpFunc<object, FSharpFunc<DoWorkEventArgs, Unit>> callback)
            {
                // Each call builds a new adapter and delegate, so two calls with the same callback
                // give delegates that do not compare equal.
                return new DoWorkEventHandler(new DoWorkCallbackAdapter(callback).Invoke);
            }
        }

        internal class NewDumpWorkItem : FSharpFunc<DoWorkEventArgs, Unit>
        {
            public MainWindow window;
            public string selectedItem;
            internal NewDumpWorkItem(MainWindow window, string selectedItem)
            {
                this.window = window;
                this.selectedItem = selectedItem;
            }

            /// <summary>
            /// The DoWork arguments are ignored, so no result or cancellation is set through them;
            /// the dump is made from the item name captured at construction.
            /// </summary>
            public override Unit Invoke(DoWorkEventArgs args)
            {
                window.NewDump(selectedItem);
                return null;
            }
        }

        /// <summary>
        /// Adds completion handlers to the captured worker; the unsubscriber below removes them
        /// under the same equality rule as the DoWork pair.
        /// </summary>
        internal class RunWorkerCompletedSubscriber : FSharpFunc<RunWorkerCompletedEventHandler, Unit>
        {
            public BackgroundWorker worker;

            internal RunWorkerCompletedSubscriber(BackgroundWorker worker)
            {
                this.worker = worker;
            }

            public override Unit Invoke(RunWorkerCompletedEventHandler eventDelegate)
            {
                worker.RunWorkerCompleted += eventDelegate;
                return null;
            }
        }

        internal class RunWorkerCompletedUnsubscriber : FSharpFunc<RunWorkerCompletedEventHandler, Unit>
        {
            public BackgroundWorker worker;

            internal RunWorkerCompletedUnsubscriber(BackgroundWorker worker)
            {
                this.worker = worker;
            }

            public override Unit Invoke(RunWorkerCompletedEventHandler eventDelegate)
            {
                worker.RunWorkerCompleted -= eventDelegate;
                return null;
            }
        }

        internal sealed class RunWorkerCompletedCallbackAdapter
        {
            public FSharpFunc<object, FSharpFunc<RunWorkerCompletedEventArgs, Unit>> callback;

            public RunWorkerCompletedCallbackAdapter(FSharpFunc<object, FSharpFunc<RunWorkerCompletedEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, RunWorkerCompletedEventArgs e)
            {
                // Same two-step call as the DoWork adapter, with RunWorkerCompletedEventArgs as
                // the second argument.
                FSharpFunc<object, RunWorkerCompletedEventArgs>.InvokeFast<Unit>(callback, sender, e);
            }
        }

        internal class RunWorkerCompletedHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<RunWorkerCompletedEventArgs, Unit>>, RunWorkerCompletedEventHandler>
        {
            internal RunWorkerCompletedHandlerFactory()
            {
            }

            public override RunWorkerCompletedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RunWorkerCompletedEventArgs, Unit>> callback)
            {
                return new RunWorkerCompletedEventHandler(new RunWorkerCompletedCallbackAdapter(callback).Invoke);
            }
        }

        internal sealed partial class DumpCompletedUpdater
        {
            public MainWindow window;
            internal DumpCompletedUpdater(MainWindow window)
            {
                this.window = window;
            }

            /// <summary>
            /// Sets control properties, so it must run on the UI thread; DumpCompletedDispatcher
            /// queues it there.
            /// </summary>
            internal void Invoke()
            {
                // The list is rebound here, not queued, before the new file is selected, so that
                // the new name is already among the items when it becomes the selection.
                new HeapDumpsSourceBinder(window).Invoke();
                // Restores the dump button, both enabled and shown, once a dump has finished.
                window.heapDumpButton.IsEnabled = true;
                window.heapDumpButton.Visibility = Visibility.Visible;

                // An empty newDumpFileName skips selecting and logging; the list is still rebound
                // and the button still restored.
                if (!String.Equals(window.newDumpFileName, ""))
                {
                    window.heapDumpsList.SelectedItem = window.newDumpFileName;
                    Log.Debug.Invoke("Heap Walk Successful. New Dump File: " + window.newDumpFileName);
                }

                // The progress bar is hidden last, after the list and button are updated.
                window.dumpProgress.Visibility = Visibility.Hidden;
            }
        }

        internal class DumpCompletedDispatcher : FSharpFunc<RunWorkerCompletedEventArgs, Unit>
        {
            public MainWindow window;
            internal DumpCompletedDispatcher(MainWindow window)
            {
                this.window = window;
            }

            public override Unit Invoke(RunWorkerCompletedEventArgs args)
            {
                // BeginInvoke queues the updater on the button's dispatcher and returns without
                // waiting; the completion args, including any error or cancellation, are not
                // examined.
                window.heapDumpButton.Dispatcher.BeginInvoke(new Action(new DumpCompletedUpdater(window).Invoke), new object[0]);
                return null;
            }
        }

        internal class LineStartsWithZeroXFilter : FSharpFunc<string, bool>
        {
            internal LineStartsWithZeroXFilter()
            {
            }

            public override bool Invoke(string line)
            {
                // StartsWith(string) is culture-sensitive and case-sensitive, so "0X1f" and "
                // 0x1f" with a leading space are rejected; a null line throws
                // NullReferenceException.
                return line.StartsWith("0x");
            }
        }

        internal class NonEmptyPropertyFilter : FSharpFunc<ComparedAggTableEntry, bool>
        {
            internal NonEmptyPropertyFilter()
            {
            }

            public override bool Invoke(ComparedAggTableEntry nodes)
            {
                // A null property is not equal to the empty string, so such an entry is kept along
                // with every non-empty one.
                return !string.Equals(nodes.property, "");
            }
        }

        internal class StringPairStatsMapper : FSharpFunc<Tuple<string, string>, GeneralStatsNode>
        {
            internal StringPairStatsMapper()
            {
            }

            public override GeneralStatsNode Invoke(Tuple<string, string> tupledArg)
            {
                // A null first item becomes an empty name, but the second item is converted with
                // ToString, so it must not be null.
                string propName = tupledArg.Item1 ?? "";
                return new GeneralStatsNode(propName, tupledArg.Item2.ToString());
            }
        }

        internal class StringIntStatsMapper : FSharpFunc<Tuple<string, int>, GeneralStatsNode>
        {
            internal StringIntStatsMapper()
            {
            }

            public override GeneralStatsNode Invoke(Tuple<string, int> tupledArg)
            {
                string propName = tupledArg.Item1 ?? "";
                // Invariant formatting with the default format gives plain digits and a hyphen
                // sign whatever the current culture, so 12345 becomes "12345" and -42 becomes
                // "-42".
                string value = tupledArg.Item2.ToString(null, CultureInfo.InvariantCulture);
                return new GeneralStatsNode(propName, value);
            }
        }

        internal class ContextIdSelector : FSharpFunc<HeapNode, string>
        {
            internal ContextIdSelector()
            {
            }

            public override string Invoke(HeapNode hn)
            {
                return hn.ContextId;
            }
        }

        internal class StringPairStatsNodeMapper : FSharpFunc<Tuple<string, string>, GeneralStatsNode>
        {
            internal StringPairStatsNodeMapper()
            {
            }

            public override GeneralStatsNode Invoke(Tuple<string, string> tupledArg)
            {
                string propName = tupledArg.Item1 ?? "";
                // Both items may be null; each becomes an empty string, so no null reaches
                // GeneralStatsNode from this mapper.
                string value = tupledArg.Item2 ?? "";
                return new GeneralStatsNode(propName, value);
            }
        }

        internal class FilterStringPredicate : FSharpFunc<GeneralStatsNode, bool>
        {
            internal FilterStringPredicate()
            {
            }

            public override bool Invoke(GeneralStatsNode gsn)
            {
                // string.Equals is ordinal and case-sensitive, so only the exact text "Filter
                // String" matches; "filter string" does not.
                return string.Equals(gsn.PropName, "Filter String");
            }
        }

        internal class FileDeletedSubscriber : FSharpFunc<FileSystemEventHandler, Unit>
        {
            public FileSystemWatcher watcher;

            internal FileDeletedSubscriber(FileSystemWatcher watcher)
            {
                this.watcher = watcher;
            }

            public override Unit Invoke(FileSystemEventHandler eventDelegate)
            {
                // Adds a handler to the watcher's Deleted event, paired with
                // FileDeletedUnsubscriber and FileSystemEventHandlerFactory in the same add,
                // remove and create pattern as the worker events.
                watcher.Deleted += eventDelegate;
                return null;
            }
        }

        internal class FileDeletedUnsubscriber : FSharpFunc<FileSystemEventHandler, Unit>
        {
            public FileSystemWatcher watcher;

            internal FileDeletedUnsubscriber(FileSystemWatcher watcher)
            {
                this.watcher = watcher;
            }

            public override Unit Invoke(FileSystemEventHandler eventDelegate)
            {
                watcher.Deleted -= eventDelegate;
                return null;
            }
        }

        internal sealed class FileSystemEventCallbackAdapter
        {
            public FSharpFunc<object, FSharpFunc<FileSystemEventArgs, Unit>> callback;

            public FileSystemEventCallbackAdapter(FSharpFunc<object, FSharpFunc<FileSystemEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, FileSystemEventArgs e)
            {
                // Same two-step call as the other adapters, with FileSystemEventArgs as the second
                // argument.
                FSharpFunc<object, FileSystemEventArgs>.InvokeFast<Unit>(callback, sender, e);
            }
        }

        internal class FileSystemEventHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<FileSystemEventArgs, Unit>>, FileSystemEventHandler>
        {
            internal FileSystemEventHandlerFactory()
            {
            }

            public override FileSystemEventHandler Invoke(FSharpFunc<object, FSharpFunc<FileSystemEventArgs, Unit>> callback)
            {
                return new FileSystemEventHandler(new FileSystemEventCallbackAdapter(callback).Invoke);
            }
        }

        internal class RefreshOnFileSystemEvent : FSharpFunc<FileSystemEventArgs, Unit>
        {
            public MainWindow window;
            internal RefreshOnFileSystemEvent(MainWindow window)
            {
                this.window = window;
            }

            public override Unit Invoke(FileSystemEventArgs args)
            {
                // Passes the event args straight through; this runs on whichever thread the
                // watcher raises the event on, with no dispatcher hop here.
                window.RefreshDumpFilesList<FileSystemEventArgs>(args);
                return null;
            }
        }

        /// <summary>
        /// Captures a percentage at construction, so a queued instance applies the value from when
        /// it was created, not any later one.
        /// </summary>
        internal sealed class DumpProgressBarUpdater
        {
            public MainWindow window;
            public double percent;
            internal DumpProgressBarUpdater(MainWindow window, double percent)
            {
                this.window = window;
                this.percent = percent;
            }

            internal void Invoke()
            {
                window.dumpProgress.Value = percent;
            }
        }

        internal sealed class LogLineAppender
        {
            public MainWindow window;
            public string line;
            internal LogLineAppender(MainWindow window, string line)
            {
                this.window = window;
                this.line = line;
            }

            /// <summary>
            /// Appends the captured text as given; nothing is inserted between successive lines
            /// here.
            /// </summary>
            internal void Invoke()
            {
                window.logWindow.AppendText(line);
                // Scrolls the log to its end so that the newest text is in view.
                window.logWindow.ScrollToEnd();
            }
        }

        internal class PositiveSizeDeltaPredicate : FSharpFunc<ComparedAggTableEntry, bool>
        {
            internal PositiveSizeDeltaPredicate()
            {
            }

            public override bool Invoke(ComparedAggTableEntry node)
            {
                // With aTotalSize 150 and bTotalSize 100 the difference is 50, so the entry passes
                // here and fails the negative and zero predicates.
                return node.aTotalSize - node.bTotalSize > 0d;
            }
        }

        internal class NegativeSizeDeltaPredicate : FSharpFunc<ComparedAggTableEntry, bool>
        {
            internal NegativeSizeDeltaPredicate()
            {
            }

            public override bool Invoke(ComparedAggTableEntry node)
            {
                // With aTotalSize 80 and bTotalSize 100 the difference is -20, so the entry passes
                // only this predicate.
                return node.aTotalSize - node.bTotalSize < 0d;
            }
        }

        internal class ZeroSizeDeltaPredicate : FSharpFunc<ComparedAggTableEntry, bool>
        {
            internal ZeroSizeDeltaPredicate()
            {
            }

            public override bool Invoke(ComparedAggTableEntry node)
            {
                // Tests the difference for exact equality with zero; totals of 100 and 100 give 0
                // and pass.
                return node.aTotalSize - node.bTotalSize == 0d;
            }
        }

        /// <summary>
        /// Captures one line and hands it unchanged to Log.Debug when invoked, for use where a
        /// parameterless callback is needed.
        /// </summary>
        internal sealed class DebugLogLineWriter
        {
            public string line;

            public DebugLogLineWriter(string line)
            {
                this.line = line;
            }

            internal void Invoke()
            {
                Log.Debug.Invoke(line);
            }
        }

        /// <summary>
        /// Behaves the same as DebugLogLineWriter: the captured line goes unchanged to Log.Debug.
        /// </summary>
        internal sealed class DebugLogLineEmitter
        {
            public string line;

            public DebugLogLineEmitter(string line)
            {
                this.line = line;
            }

            internal void Invoke()
            {
                Log.Debug.Invoke(line);
            }
        }

        /// <summary>
        /// Like DumpProgressBarUpdater but for the import progress bar; the value is fixed when the
        /// object is created.
        /// </summary>
        internal sealed class ImportProgressBarUpdater
        {
            public MainWindow window;
            public double progress;
            internal ImportProgressBarUpdater(MainWindow window, double progress)
            {
                this.window = window;
                this.progress = progress;
            }

            internal void Invoke()
            {
                window.importProgress.Value = progress;
            }
        }

        internal class LineStartsWithAddressFilter : FSharpFunc<string, bool>
        {
            internal LineStartsWithAddressFilter()
            {
            }

            public override bool Invoke(string line)
            {
                // Culture-sensitive and case-sensitive prefix test, so "Address" or a line with
                // leading spaces is rejected; a null line throws.
                return line.StartsWith("address");
            }
        }

        /// <summary>
        /// Adds DoWork handlers for the import worker; with ImportDoWorkUnsubscriber and
        /// ImportDoWorkHandlerFactory it mirrors the dump worker's triple.
        /// </summary>
        internal class ImportDoWorkSubscriber : FSharpFunc<DoWorkEventHandler, Unit>
        {
            public BackgroundWorker worker;

            internal ImportDoWorkSubscriber(BackgroundWorker worker)
            {
                this.worker = worker;
            }

            public override Unit Invoke(DoWorkEventHandler eventDelegate)
            {
                worker.DoWork += eventDelegate;
                return null;
            }
        }

        internal class ImportDoWorkUnsubscriber : FSharpFunc<DoWorkEventHandler, Unit>
        {
            public BackgroundWorker worker;

            internal ImportDoWorkUnsubscriber(BackgroundWorker worker)
            {
                this.worker = worker;
            }

            public override Unit Invoke(DoWorkEventHandler eventDelegate)
            {
                worker.DoWork -= eventDelegate;
                return null;
            }
        }

        internal sealed class ImportDoWorkCallbackAdapter
        {
            public FSharpFunc<object, FSharpFunc<DoWorkEventArgs, Unit>> callback;

            public ImportDoWorkCallbackAdapter(FSharpFunc<object, FSharpFunc<DoWorkEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, DoWorkEventArgs e)
            {
                FSharpFunc<object, DoWorkEventArgs>.InvokeFast<Unit>(callback, sender, e);
            }
        }

        internal class ImportDoWorkHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<DoWorkEventArgs, Unit>>, DoWorkEventHandler>
        {
            internal ImportDoWorkHandlerFactory()
            {
            }

            public override DoWorkEventHandler Invoke(FSharpFunc<object, FSharpFunc<DoWorkEventArgs, Unit>> callback)
            {
                // Same wrapping as DoWorkHandlerFactory, through ImportDoWorkCallbackAdapter, so
                // each call again yields a distinct delegate.
                return new DoWorkEventHandler(new ImportDoWorkCallbackAdapter(callback).Invoke);
            }
        }

        internal class ImportCrashDumpWorkItem : FSharpFunc<DoWorkEventArgs, Unit>
        {
            public MainWindow window;
            public string filename;
            internal ImportCrashDumpWorkItem(MainWindow window, string filename)
            {
                this.window = window;
                this.filename = filename;
            }

            public override Unit Invoke(DoWorkEventArgs args)
            {
                // The DoWork args are ignored; the import reads only the file name captured at
                // construction.
                window.importCrashDumpToHAFormat(filename);
                return null;
            }
        }

        /// <summary>
        /// Adds completion handlers to the import worker; the unsubscriber that follows removes
        /// them, and only a delegate equal to the one added is removed.
        /// </summary>
        internal class ImportCompletedSubscriber : FSharpFunc<RunWorkerCompletedEventHandler, Unit>
        {
            public BackgroundWorker worker;

            internal ImportCompletedSubscriber(BackgroundWorker worker)
            {
                this.worker = worker;
            }

            public override Unit Invoke(RunWorkerCompletedEventHandler eventDelegate)
            {
                worker.RunWorkerCompleted += eventDelegate;
                return null;
            }
        }

        internal class ImportCompletedUnsubscriber : FSharpFunc<RunWorkerCompletedEventHandler, Unit>
        {
            public BackgroundWorker worker;

            internal ImportCompletedUnsubscriber(BackgroundWorker worker)
            {
                this.worker = worker;
            }

            public override Unit Invoke(RunWorkerCompletedEventHandler eventDelegate)
            {
                worker.RunWorkerCompleted -= eventDelegate;
                return null;
            }
        }
    }
}
