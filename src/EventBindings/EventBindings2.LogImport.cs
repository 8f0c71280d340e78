/*
 * Adapts F# function values to the .NET delegates used when a log import runs on a
 * BackgroundWorker, and supplies line predicates for scanning log text. A factory turns a curried
 * F# callback into a RunWorkerCompletedEventHandler by way of an adapter whose Invoke is the
 * delegate target. When the worker finishes, the scheduler queues an ImportCompletionAction on the
 * UI dispatcher. That action refreshes the dump list, restores the import button, reports the
 * result from the window's importDumpFileName and hides the progress control. Each filter class
 * tests one line for fixed substrings.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Microsoft.FSharp.Core;
using HeapAnalyzer;

namespace EventBindings
{
    internal static partial class EventBindings2
    {
        /// <summary>
        /// Wraps a curried F# callback so it can be used as a RunWorkerCompleted handler.
        /// </summary>
        [Serializable]
        internal sealed class CompletedCallbackAdapter
        {
            /// <summary>
            /// The curried callback: applying it to the sender gives a function that takes the
            /// completion args. Keeping it in a field lets the bound Invoke method act as the
            /// delegate target.
            /// </summary>
            public FSharpFunc<object, FSharpFunc<RunWorkerCompletedEventArgs, Unit>> callback;

            public CompletedCallbackAdapter(FSharpFunc<object, FSharpFunc<RunWorkerCompletedEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            /// <summary>
            /// Its signature matches RunWorkerCompletedEventHandler, so the factory can pass this
            /// method group straight to that delegate's constructor. The Unit result is thrown
            /// away.
            /// </summary>
            internal void Invoke(object sender, RunWorkerCompletedEventArgs e)
            {
                // InvokeFast applies both curried arguments in one call.
                FSharpFunc<object, RunWorkerCompletedEventArgs>.InvokeFast<Unit>(callback, sender, e);
            }
        }

        [Serializable]
        internal class CompletedHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<RunWorkerCompletedEventArgs, Unit>>, RunWorkerCompletedEventHandler>
        {
            internal CompletedHandlerFactory()
            {
            }

            /// <summary>
            /// Each call makes a new adapter, and so a delegate with a new target. Two calls with
            /// the same callback give delegates that are not equal, so removing a handler needs the
            /// very instance that was added.
            /// </summary>
            public override RunWorkerCompletedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RunWorkerCompletedEventArgs, Unit>> callback)
            {
                return new RunWorkerCompletedEventHandler(new CompletedCallbackAdapter(callback).Invoke);
            }
        }

        /// <summary>
        /// Runs on the UI thread when an import finishes. It re-enables the import button and
        /// reports the result.
        /// </summary>
        [Serializable]
        internal sealed class ImportCompletionAction
        {
            public MainWindow @this;

            internal void Invoke()
            {
                // The list is refreshed before the new file name is selected below, so that the
                // name is already among the items when SelectedItem is set.
                this.@this.RefreshDumpFilesList<Unit>(null);
                this.@this.@this.contents.importButton.IsEnabled = true;
                this.@this.@this.contents.importButton.Visibility = Visibility.Visible;
                // An empty importDumpFileName means no file was produced, so a format warning is
                // shown instead.
                if (this.@this.importDumpFileName.Length > 0)
                {
                    // MessageBox.Show is modal, so the steps after it, including hiding the
                    // progress control, wait until the user closes the box.
                    MessageBox.Show("File Import Complete : " + this.@this.importDumpFileName, "Info");
                    this.@this.@this.contents.heapDumpsList.SelectedItem = this.@this.importDumpFileName;
                }
                else
                {
                    MessageBox.Show("Info: File import format issue. No import file created. View log window for more details", "Info");
                }
                // Runs on both branches, so the progress control is hidden whether or not a file
                // was produced.
                this.@this.@this.contents.importProgress.Visibility = Visibility.Hidden;
            }
        }

        [Serializable]
        internal class ImportCompletionScheduler : FSharpFunc<RunWorkerCompletedEventArgs, Unit>
        {
            public MainWindow @this;
            /// <summary>
            /// Captures the window whose controls the queued action will change.
            /// </summary>
            internal ImportCompletionScheduler(MainWindow @this)
            {
                this.@this = @this;
            }

            /// <summary>
            /// The worker's completion may arrive off the UI thread, so the UI work is queued on
            /// the dispatcher. It returns null because that is how F# represents unit.
            /// </summary>
            public override Unit Invoke(RunWorkerCompletedEventArgs args)
            {
                // The heap dump button's dispatcher is used to reach the UI thread. The empty
                // array passes no arguments to the Action. The completion args are not read, so a
                // failed or cancelled worker takes the same UI path as a successful one.
                this.@this.@this.contents.heapDumpButton.Dispatcher.BeginInvoke(new Action(new ImportCompletionAction { @this = this.@this }.Invoke), new object[0]);
                return null;
            }
        }

        [Serializable]
        internal class HeapTrackerBeginFilter : FSharpFunc<string, bool>
        {
            internal HeapTrackerBeginFilter()
            {
            }

            /// <summary>
            /// string.Contains is an ordinal, case-sensitive test, so "heap tracker begins" in
            /// lower case does not match. A null line throws NullReferenceException.
            /// </summary>
            public override bool Invoke(string line)
            {
                return line.Contains("HEAP TRACKER BEGINS");
            }
        }

        [Serializable]
        internal class TotalBigHeapFilter : FSharpFunc<string, bool>
        {
            internal TotalBigHeapFilter()
            {
            }

            public override bool Invoke(string line)
            {
                // Also case-sensitive. A line that matches here also passes BigOrSmallLineFilter,
                // because it contains "Big".
                return line.Contains("Total Big Heap");
            }
        }

        [Serializable]
        internal class PageHeapFilter : FSharpFunc<string, bool>
        {
            internal PageHeapFilter()
            {
            }

            public override bool Invoke(string line)
            {
                // True for any line holding "Page Heap" anywhere, for example inside a longer
                // label.
                return line.Contains("Page Heap");
            }
        }

        [Serializable]
        internal class BigOrSmallLineFilter : FSharpFunc<string, bool>
        {
            internal BigOrSmallLineFilter()
            {
            }

            public override bool Invoke(string line)
            {
                // Matches any line containing either word, so lines such as "Total Big Heap" also
                // pass here.
                return line.Contains("Big") || line.Contains("Small");
            }
        }

        [Serializable]
        internal class HeapTotalsFilter : FSharpFunc<string, bool>
        {
            internal HeapTotalsFilter()
            {
            }

            public override bool Invoke(string line)
            {
                // True when any one of the three labels appears. The checks stop at the first
                // match, left to right.
                return line.Contains("Total Heap") || line.Contains("Max Heap") || line.Contains("Avail Heap");
            }
        }

        [Serializable]
        internal class AppletLineFilter : FSharpFunc<string, bool>
        {
            internal AppletLineFilter()
            {
            }

            public override bool Invoke(string line)
            {
                // Matches only the upper-case "APPLET".
                return line.Contains("APPLET");
            }
        }

        [Serializable]
        internal class BucketSizeLineFilter : FSharpFunc<string, bool>
        {
            internal BucketSizeLineFilter()
            {
            }

            public override bool Invoke(string line)
            {
                // Matches the exact camel-case token "bucketSize". "BucketSize" or "bucket size"
                // do not match.
                return line.Contains("bucketSize");
            }
        }
    }
}
