/*
 * Connects WPF control events, a DispatcherTimer tick and BackgroundWorker completion to handlers
 * on BucketizerDialog and MainWindow, using small F# function objects. Each event uses the same
 * three pieces. A factory wraps a curried callback (sender, then event args) in an adapter object
 * and returns a typed .NET delegate bound to that adapter's Invoke. A subscriber object adds that
 * delegate to the event of the control it captured, and its paired unsubscriber removes it.
 * Handler objects hold a reference to a window or dialog and pass the event args to one of its
 * methods. Removal only works when the caller keeps and reuses the exact delegate the factory
 * returned, because each factory call builds a new adapter.
 */
namespace EventBindings {
  internal static partial class EventBindings2 {
    /// <summary>
    /// Holds a curried callback that takes the sender and then the completion args, and exposes it
    /// through a method with the RunWorkerCompletedEventHandler shape.
    /// RunWorkerCompletedAdapterFactory creates one of these for each delegate it returns.
    /// </summary>
    [global::System.Serializable()]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet=global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
    internal sealed class RunWorkerCompletedAdapter {
      /// <summary>
      /// Set once by the constructor and never reassigned, so each adapter always forwards to the
      /// callback it was built with.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.ComponentModel.RunWorkerCompletedEventArgs,global::Microsoft.FSharp.Core.Unit>> callback;
      public RunWorkerCompletedAdapter(global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.ComponentModel.RunWorkerCompletedEventArgs,global::Microsoft.FSharp.Core.Unit>> callback) {
        this.callback = callback;
      }
      /// <summary>
      /// InvokeFast applies the curried callback to sender and e in one call, so no partially
      /// applied function is built for each event. The Unit result is dropped so the method fits
      /// the void delegate signature.
      /// </summary>
      internal void Invoke(object sender, global::System.ComponentModel.RunWorkerCompletedEventArgs e) { global::Microsoft.FSharp.Core.FSharpFunc<object,global::System.ComponentModel.RunWorkerCompletedEventArgs>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.callback, sender, (global::System.ComponentModel.RunWorkerCompletedEventArgs)e); }
    }

    /// <summary>
    /// Turns a curried completion callback into a RunWorkerCompletedEventHandler. Each call creates
    /// a new adapter, and delegate equality compares the target object. Two calls with the same
    /// callback therefore give delegates that are not equal, so an unsubscriber only removes the
    /// handler when it gets the instance returned here.
    /// </summary>
    [global::System.Serializable()]
    internal class RunWorkerCompletedAdapterFactory : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.ComponentModel.RunWorkerCompletedEventArgs,global::Microsoft.FSharp.Core.Unit>>,global::System.ComponentModel.RunWorkerCompletedEventHandler> {

      /// <summary>
      /// Has no state, so one factory instance can serve any number of callbacks.
      /// </summary>
      internal RunWorkerCompletedAdapterFactory() {}

      public override global::System.ComponentModel.RunWorkerCompletedEventHandler Invoke(global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.ComponentModel.RunWorkerCompletedEventArgs,global::Microsoft.FSharp.Core.Unit>> callback) {
        // The returned delegate targets the new adapter's Invoke. That adapter stays alive for as
        // long as the delegate is attached to an event.
        return new global::System.ComponentModel.RunWorkerCompletedEventHandler(new global::EventBindings.EventBindings2.RunWorkerCompletedAdapter(callback).Invoke);
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable()]
    [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet=global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName()]
    internal sealed partial class BucketStatsRefresher {
      /// <summary>
      /// The dialog whose statistics grid is refreshed. It is shared with the
      /// WorkerCompletedRefreshHandler that created this object.
      /// </summary>
      public global::HeapAnalyzer.BucketizerDialog @this;
      internal BucketStatsRefresher(global::HeapAnalyzer.BucketizerDialog @this) {
        this.@this = @this;
      }
      /// <summary>
      /// Rebinds the bucket statistics grid to the dialog's current list and scrolls to the newest
      /// row. It must run on the grid's dispatcher thread, which is why
      /// WorkerCompletedRefreshHandler posts it with BeginInvoke instead of calling it directly.
      /// </summary>
      internal void Invoke() {
        // WPF does not report a change when a dependency property is set to the same reference it
        // already holds, and List<T> sends no change notifications. Clearing ItemsSource first
        // makes the next assignment count as a change, so the grid rebuilds its rows from whatever
        // the list holds now.
        this.@this.dGridBucketStats.ItemsSource = null;
        // The list is read at the moment of the refresh, not when the refresh was queued. Entries
        // added between posting and running are therefore shown.
        global::System.Collections.Generic.List<global::HeapAnalyzer.BucketsInfo.BucketsInfoEntry> bucketsInfoCollection = this.@this.bucketsInfoObj.bucketsInfoCollection;
        this.@this.dGridBucketStats.ItemsSource = bucketsInfoCollection;
        // The count is read after rebinding, from the same list the grid now displays, so the
        // index used below belongs to a row the grid has.
        int num = bucketsInfoCollection.Count;
        // An empty list skips the scroll, since index num - 1 would be -1 and throw. For example,
        // with 5 entries the grid scrolls to bucketsInfoCollection[4], the last entry.
        if (num > 0) {
          this.@this.dGridBucketStats.ScrollIntoView(bucketsInfoCollection[num - 1]);
          return;
        }
      }
    }

    /// <summary>
    /// A completion callback that ignores its args and queues a refresh of the bucket statistics
    /// grid on the UI dispatcher. Posting through the dispatcher lets the handler run correctly
    /// whichever thread raises the completion event.
    /// </summary>
    [global::System.Serializable()]
    internal class WorkerCompletedRefreshHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::System.ComponentModel.RunWorkerCompletedEventArgs,global::Microsoft.FSharp.Core.Unit> {

      /// <summary>
      /// The class has no constructor, so whoever creates the handler must assign this field before
      /// Invoke runs. Otherwise the first access in Invoke throws NullReferenceException.
      /// </summary>
      public global::HeapAnalyzer.BucketizerDialog @this;
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.ComponentModel.RunWorkerCompletedEventArgs args) {
        // Uses the dispatcher of btnHeapStatStart, which belongs to the dialog's UI thread, to
        // reach that thread. BeginInvoke returns without waiting, so the refresh runs later. The
        // empty argument array matches the parameterless Action.
        this.@this.btnHeapStatStart.Dispatcher.BeginInvoke(new global::System.Action(new global::EventBindings.EventBindings2.BucketStatsRefresher(this.@this).Invoke), new object[]{});
        // Returning null is how an F# unit result is expressed in C#.
        return null;
      }
    }

    /// <summary>
    /// Attaches a completion handler to the worker captured at construction. It is paired with
    /// WorkerCompletedUnsubscriber, which can remove the handler only if it gets the same delegate
    /// instance.
    /// </summary>
    internal class WorkerCompletedSubscriber : global::Microsoft.FSharp.Core.FSharpFunc<global::System.ComponentModel.RunWorkerCompletedEventHandler, global::Microsoft.FSharp.Core.Unit> {
      /// <summary>
      /// The worker whose RunWorkerCompleted event is changed. It is fixed at construction, so a
      /// given subscriber only ever affects one worker.
      /// </summary>
      public global::System.ComponentModel.BackgroundWorker worker;
      internal WorkerCompletedSubscriber(global::System.ComponentModel.BackgroundWorker worker) {
        this.worker = worker;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.ComponentModel.RunWorkerCompletedEventHandler eventDelegate) {
        // Adding the same delegate twice makes it run twice per completion, and each copy then
        // needs its own removal.
        this.worker.RunWorkerCompleted += eventDelegate;
        return null;
      }
    }

    /// <summary>
    /// Detaches a completion handler from the worker captured at construction. It is the
    /// counterpart of WorkerCompletedSubscriber and must be given the same delegate instance that
    /// was added.
    /// </summary>
    internal class WorkerCompletedUnsubscriber : global::Microsoft.FSharp.Core.FSharpFunc<global::System.ComponentModel.RunWorkerCompletedEventHandler, global::Microsoft.FSharp.Core.Unit> {
      public global::System.ComponentModel.BackgroundWorker worker;
      internal WorkerCompletedUnsubscriber(global::System.ComponentModel.BackgroundWorker worker) {
        this.worker = worker;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.ComponentModel.RunWorkerCompletedEventHandler eventDelegate) {
        // Removal drops the most recently added matching entry. A delegate that is not attached
        // leaves the event unchanged and throws nothing. A delegate added twice stays attached
        // once after a single removal.
        this.worker.RunWorkerCompleted -= eventDelegate;
        return null;
      }
    }

    /// <summary>
    /// Another adapter with the same shape and behaviour as RunWorkerCompletedAdapter: it keeps a
    /// curried sender-then-args callback and exposes it as a method that matches
    /// RunWorkerCompletedEventHandler.
    /// </summary>
    [global::System.Serializable()]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet=global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
    internal sealed class RunWorkerCompletedForwarder {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.ComponentModel.RunWorkerCompletedEventArgs,global::Microsoft.FSharp.Core.Unit>> callback;
      public RunWorkerCompletedForwarder(global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.ComponentModel.RunWorkerCompletedEventArgs,global::Microsoft.FSharp.Core.Unit>> callback) {
        this.callback = callback;
      }
      /// <summary>
      /// Applies both arguments through InvokeFast and discards the Unit result, the same way as
      /// RunWorkerCompletedAdapter.Invoke.
      /// </summary>
      internal void Invoke(object sender, global::System.ComponentModel.RunWorkerCompletedEventArgs e) { global::Microsoft.FSharp.Core.FSharpFunc<object,global::System.ComponentModel.RunWorkerCompletedEventArgs>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.callback, sender, (global::System.ComponentModel.RunWorkerCompletedEventArgs)e); }
    }

    /// <summary>
    /// Builds RunWorkerCompletedEventHandler delegates backed by RunWorkerCompletedForwarder. Every
    /// call yields a new delegate that is not equal to earlier ones, so the result must be stored
    /// if it is ever to be removed.
    /// </summary>
    [global::System.Serializable()]
    internal class RunWorkerCompletedForwarderFactory : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.ComponentModel.RunWorkerCompletedEventArgs,global::Microsoft.FSharp.Core.Unit>>,global::System.ComponentModel.RunWorkerCompletedEventHandler> {

      internal RunWorkerCompletedForwarderFactory() {}

      public override global::System.ComponentModel.RunWorkerCompletedEventHandler Invoke(global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.ComponentModel.RunWorkerCompletedEventArgs,global::Microsoft.FSharp.Core.Unit>> callback) {
        return new global::System.ComponentModel.RunWorkerCompletedEventHandler(new global::EventBindings.EventBindings2.RunWorkerCompletedForwarder(callback).Invoke);
      }
    }

    /// <summary>
    /// A completion callback that ignores its args and asks WPF's CommandManager to re-evaluate
    /// CanExecute for commands. Controls bound to commands can then update their enabled state
    /// after background work finishes without waiting for the next input event.
    /// </summary>
    [global::System.Serializable()]
    internal class RequerySuggestedInvoker : global::Microsoft.FSharp.Core.FSharpFunc<global::System.ComponentModel.RunWorkerCompletedEventArgs,global::Microsoft.FSharp.Core.Unit> {

      internal RequerySuggestedInvoker() {}

      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.ComponentModel.RunWorkerCompletedEventArgs args) {
        // InvalidateRequerySuggested only queues the re-query. The CanExecute checks run later on
        // the dispatcher, not inside this call.
        global::System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        return null;
      }
    }

    /// <summary>
    /// Adds a handler to the Tick event of the captured DispatcherTimer. Tick is raised on the
    /// timer's dispatcher thread, so handlers attached here can touch UI objects on that thread.
    /// </summary>
    internal class TimerTickSubscriber : global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventHandler, global::Microsoft.FSharp.Core.Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Windows.Threading.DispatcherTimer eventTarget;
      internal TimerTickSubscriber(global::System.Windows.Threading.DispatcherTimer eventTarget) {
        this.eventTarget = eventTarget;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.EventHandler eventDelegate) {
        // Attaching does not start the timer. Ticks only arrive while the timer is enabled.
        this.eventTarget.Tick += eventDelegate;
        return null;
      }
    }

    /// <summary>
    /// Removes a Tick handler from the captured DispatcherTimer. It needs the same delegate
    /// instance that TimerTickSubscriber added. A delegate that is not attached leaves the event
    /// unchanged.
    /// </summary>
    internal class TimerTickUnsubscriber : global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventHandler, global::Microsoft.FSharp.Core.Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Windows.Threading.DispatcherTimer eventTarget;
      internal TimerTickUnsubscriber(global::System.Windows.Threading.DispatcherTimer eventTarget) {
        this.eventTarget = eventTarget;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.EventHandler eventDelegate) {
        // Removing the handler does not stop the timer. It keeps running with any remaining
        // handlers.
        this.eventTarget.Tick -= eventDelegate;
        return null;
      }
    }

    /// <summary>
    /// Adapts a curried sender-then-EventArgs callback to the plain System.EventHandler signature,
    /// which is the shape the DispatcherTimer Tick event expects.
    /// </summary>
    [global::System.Serializable()]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet=global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
    internal sealed class EventArgsForwarder {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventArgs,global::Microsoft.FSharp.Core.Unit>> callback;
      public EventArgsForwarder(global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventArgs,global::Microsoft.FSharp.Core.Unit>> callback) {
        this.callback = callback;
      }
      /// <summary>
      /// InvokeFast supplies sender and e together and the Unit result is dropped to fit the void
      /// signature.
      /// </summary>
      internal void Invoke(object sender, global::System.EventArgs e) { global::Microsoft.FSharp.Core.FSharpFunc<object,global::System.EventArgs>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.callback, sender, (global::System.EventArgs)e); }
    }

    /// <summary>
    /// Produces System.EventHandler delegates from curried callbacks, each backed by a new
    /// EventArgsForwarder. A delegate passed to TimerTickUnsubscriber must be the same instance
    /// this returned, or the tick handler stays attached.
    /// </summary>
    [global::System.Serializable()]
    internal class EventArgsForwarderFactory : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventArgs,global::Microsoft.FSharp.Core.Unit>>,global::System.EventHandler> {

      internal EventArgsForwarderFactory() {}

      public override global::System.EventHandler Invoke(global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventArgs,global::Microsoft.FSharp.Core.Unit>> callback) {
        return new global::System.EventHandler(new global::EventBindings.EventBindings2.EventArgsForwarder(callback).Invoke);
      }
    }

    /// <summary>
    /// Passes the event args it receives to the dialog's AsyncBucketsInfoStats. Its type, a
    /// function from EventArgs to Unit, matches what remains of an EventArgsForwarder callback once
    /// the sender has been applied.
    /// </summary>
    [global::System.Serializable()]
    internal class BucketsInfoStatsInvoker : global::Microsoft.FSharp.Core.FSharpFunc<global::System.EventArgs,global::Microsoft.FSharp.Core.Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::HeapAnalyzer.BucketizerDialog dialog;
      internal BucketsInfoStatsInvoker(global::HeapAnalyzer.BucketizerDialog dialog) {
        this.dialog = dialog;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.EventArgs e) {
        // The EventArgs value is passed through unchanged, and the result of AsyncBucketsInfoStats
        // is not used.
        this.dialog.AsyncBucketsInfoStats(e);
        return null;
      }
    }

    /// <summary>
    /// Calls StopPolling on the dialog reached through a reference cell. The class has no
    /// constructor, so the creator must set the field before Invoke.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable()]
    [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet=global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName()]
    internal sealed class StopPollingAction {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::HeapAnalyzer.BucketizerDialog @this;
      internal void Invoke() {
        // The field points to a BucketizerDialog whose own @this field is a reference cell, and
        // contents is the dialog stored in that cell. CheckThis throws InvalidOperationException
        // when contents is still null, so calling this before the cell has been filled fails with
        // that exception instead of a NullReferenceException.
        global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::HeapAnalyzer.BucketizerDialog>(this.@this.@this.contents).StopPolling();
      }
    }

    /// <summary>
    /// Has the same body as StopPollingAction: it resolves the dialog through the same reference
    /// cell and stops its polling. Its field must also be assigned by whoever creates it.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable()]
    [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet=global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName()]
    internal sealed class StopPollingCommand {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::HeapAnalyzer.BucketizerDialog @this;
      internal void Invoke() {
        // Reads contents when called, not when created, so it acts on whatever dialog the cell
        // holds at that moment. The same null check through CheckThis applies.
        global::Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.CheckThis<global::HeapAnalyzer.BucketizerDialog>(this.@this.@this.contents).StopPolling();
      }
    }

    /// <summary>
    /// Passes each string it receives to the main window's logMessageHandler, in the order the
    /// calls arrive.
    /// </summary>
    [global::System.Serializable()]
    internal class LogLineHandler : global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::HeapAnalyzer.MainWindow @this;
      internal LogLineHandler(global::HeapAnalyzer.MainWindow @this) {
        this.@this = @this;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(string line) {
        // The line is passed through unchanged, including null or empty strings. Any filtering is
        // left to logMessageHandler.
        this.@this.logMessageHandler(line);
        return null;
      }
    }

    /// <summary>
    /// Attaches a Click handler to the captured button. It is paired with HeapDumpClickUnsubscriber,
    /// which can remove it only with the same delegate instance.
    /// </summary>
    internal class HeapDumpClickSubscriber : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.RoutedEventHandler, global::Microsoft.FSharp.Core.Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Windows.Controls.Button eventTarget;
      internal HeapDumpClickSubscriber(global::System.Windows.Controls.Button eventTarget) {
        this.eventTarget = eventTarget;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Windows.RoutedEventHandler eventDelegate) {
        // Button.Click is a routed event, so += registers the handler on this button for that
        // event. A delegate added twice runs twice per click.
        this.eventTarget.Click += eventDelegate;
        return null;
      }
    }

    /// <summary>
    /// Removes a Click handler from the captured button. It is the counterpart of
    /// HeapDumpClickSubscriber and only works when given the delegate instance that was added. A
    /// delegate that is not attached leaves the event unchanged.
    /// </summary>
    internal class HeapDumpClickUnsubscriber : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.RoutedEventHandler, global::Microsoft.FSharp.Core.Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Windows.Controls.Button eventTarget;
      internal HeapDumpClickUnsubscriber(global::System.Windows.Controls.Button eventTarget) {
        this.eventTarget = eventTarget;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Windows.RoutedEventHandler eventDelegate) {
        this.eventTarget.Click -= eventDelegate;
        return null;
      }
    }

    /// <summary>
    /// Adapts a curried sender-then-RoutedEventArgs callback to the RoutedEventHandler signature
    /// that button Click handlers need.
    /// </summary>
    [global::System.Serializable()]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet=global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
    internal sealed class RoutedEventAdapter {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.RoutedEventArgs,global::Microsoft.FSharp.Core.Unit>> callback;
      public RoutedEventAdapter(global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.RoutedEventArgs,global::Microsoft.FSharp.Core.Unit>> callback) {
        this.callback = callback;
      }
      /// <summary>
      /// InvokeFast applies sender and the routed args together. The Unit result is discarded, and
      /// the routed args are passed on without being marked as handled.
      /// </summary>
      internal void Invoke(object sender, global::System.Windows.RoutedEventArgs e) { global::Microsoft.FSharp.Core.FSharpFunc<object,global::System.Windows.RoutedEventArgs>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.callback, sender, (global::System.Windows.RoutedEventArgs)e); }
    }

    /// <summary>
    /// Creates RoutedEventHandler delegates backed by a new RoutedEventAdapter on each call. The
    /// returned instance has to be kept so the matching unsubscriber can remove it later.
    /// </summary>
    [global::System.Serializable()]
    internal class RoutedEventAdapterFactory : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.RoutedEventArgs,global::Microsoft.FSharp.Core.Unit>>,global::System.Windows.RoutedEventHandler> {

      internal RoutedEventAdapterFactory() {}

      public override global::System.Windows.RoutedEventHandler Invoke(global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.RoutedEventArgs,global::Microsoft.FSharp.Core.Unit>> callback) {
        return new global::System.Windows.RoutedEventHandler(new global::EventBindings.EventBindings2.RoutedEventAdapter(callback).Invoke);
      }
    }

    /// <summary>
    /// Passes Click event args to the main window's generic heapDumpHandler, with RoutedEventArgs
    /// as its type argument. It matches what remains of a RoutedEventAdapter callback once the
    /// sender has been applied.
    /// </summary>
    [global::System.Serializable()]
    internal class HeapDumpRoutedHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.RoutedEventArgs,global::Microsoft.FSharp.Core.Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::HeapAnalyzer.MainWindow @this;
      internal HeapDumpRoutedHandler(global::HeapAnalyzer.MainWindow @this) {
        this.@this = @this;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Windows.RoutedEventArgs e) {
        // The sender is not available here, only the event args are passed on, so heapDumpHandler
        // cannot tell which control raised the event from this call.
        this.@this.heapDumpHandler<global::System.Windows.RoutedEventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// Adds a SelectionChanged handler to the captured ListView. SelectionChanged is a routed event
    /// that bubbles, so the handler also receives selection changes raised by selectors nested
    /// inside the list's items.
    /// </summary>
    internal class ListViewSelectionSubscriber : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.SelectionChangedEventHandler, global::Microsoft.FSharp.Core.Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Windows.Controls.ListView eventTarget;
      internal ListViewSelectionSubscriber(global::System.Windows.Controls.ListView eventTarget) {
        this.eventTarget = eventTarget;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Windows.Controls.SelectionChangedEventHandler eventDelegate) {
        // Each += adds another entry, so subscribing twice makes the handler run twice per change.
        this.eventTarget.SelectionChanged += eventDelegate;
        return null;
      }
    }

    /// <summary>
    /// Removes a SelectionChanged handler from the captured ListView. It needs the same delegate
    /// instance that ListViewSelectionSubscriber added. A delegate that is not attached leaves the
    /// event unchanged.
    /// </summary>
    internal class ListViewSelectionUnsubscriber : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.SelectionChangedEventHandler, global::Microsoft.FSharp.Core.Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Windows.Controls.ListView eventTarget;
      internal ListViewSelectionUnsubscriber(global::System.Windows.Controls.ListView eventTarget) {
        this.eventTarget = eventTarget;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Windows.Controls.SelectionChangedEventHandler eventDelegate) {
        this.eventTarget.SelectionChanged -= eventDelegate;
        return null;
      }
    }

    /// <summary>
    /// Adapts a curried sender-then-SelectionChangedEventArgs callback to the
    /// SelectionChangedEventHandler signature used by ListView and ComboBox.
    /// </summary>
    [global::System.Serializable()]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet=global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
    internal sealed class SelectionChangedAdapter {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.SelectionChangedEventArgs,global::Microsoft.FSharp.Core.Unit>> callback;
      public SelectionChangedAdapter(global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.SelectionChangedEventArgs,global::Microsoft.FSharp.Core.Unit>> callback) {
        this.callback = callback;
      }
      /// <summary>
      /// Both arguments are applied together with InvokeFast and the Unit result is dropped. The
      /// args still carry AddedItems and RemovedItems for the callback to read.
      /// </summary>
      internal void Invoke(object sender, global::System.Windows.Controls.SelectionChangedEventArgs e) { global::Microsoft.FSharp.Core.FSharpFunc<object,global::System.Windows.Controls.SelectionChangedEventArgs>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.callback, sender, (global::System.Windows.Controls.SelectionChangedEventArgs)e); }
    }

    /// <summary>
    /// Builds SelectionChangedEventHandler delegates, each targeting a new SelectionChangedAdapter.
    /// Delegates from separate calls never compare equal, so the one used for removal must be the
    /// stored result.
    /// </summary>
    [global::System.Serializable()]
    internal class SelectionChangedAdapterFactory : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.SelectionChangedEventArgs,global::Microsoft.FSharp.Core.Unit>>,global::System.Windows.Controls.SelectionChangedEventHandler> {

      internal SelectionChangedAdapterFactory() {}

      public override global::System.Windows.Controls.SelectionChangedEventHandler Invoke(global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.SelectionChangedEventArgs,global::Microsoft.FSharp.Core.Unit>> callback) {
        return new global::System.Windows.Controls.SelectionChangedEventHandler(new global::EventBindings.EventBindings2.SelectionChangedAdapter(callback).Invoke);
      }
    }

    /// <summary>
    /// Passes list selection args to the main window's generic heapDumpSelectionChangeHandler. The
    /// sender has already been applied by the adapter and is not passed on.
    /// </summary>
    [global::System.Serializable()]
    internal class HeapDumpSelectionHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.SelectionChangedEventArgs,global::Microsoft.FSharp.Core.Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::HeapAnalyzer.MainWindow @this;
      internal HeapDumpSelectionHandler(global::HeapAnalyzer.MainWindow @this) {
        this.@this = @this;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Windows.Controls.SelectionChangedEventArgs e) {
        // The type argument is fixed to SelectionChangedEventArgs, which matches the event this
        // handler is connected to through SelectionChangedAdapter.
        this.@this.heapDumpSelectionChangeHandler<global::System.Windows.Controls.SelectionChangedEventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// Adds a SelectionChanged handler to the captured ComboBox. It has the same pattern as
    /// ListViewSelectionSubscriber but a different target control type.
    /// </summary>
    internal class ComboBoxSelectionSubscriber : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.SelectionChangedEventHandler, global::Microsoft.FSharp.Core.Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Windows.Controls.ComboBox eventTarget;
      internal ComboBoxSelectionSubscriber(global::System.Windows.Controls.ComboBox eventTarget) {
        this.eventTarget = eventTarget;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Windows.Controls.SelectionChangedEventHandler eventDelegate) {
        // A handler added more than once runs once for each addition on every selection change.
        this.eventTarget.SelectionChanged += eventDelegate;
        return null;
      }
    }

    /// <summary>
    /// Removes a SelectionChanged handler from the captured ComboBox. It only has an effect with
    /// the delegate instance that ComboBoxSelectionSubscriber added.
    /// </summary>
    internal class ComboBoxSelectionUnsubscriber : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.SelectionChangedEventHandler, global::Microsoft.FSharp.Core.Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Windows.Controls.ComboBox eventTarget;
      internal ComboBoxSelectionUnsubscriber(global::System.Windows.Controls.ComboBox eventTarget) {
        this.eventTarget = eventTarget;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Windows.Controls.SelectionChangedEventHandler eventDelegate) {
        this.eventTarget.SelectionChanged -= eventDelegate;
        return null;
      }
    }

    /// <summary>
    /// Another adapter with the same behaviour as SelectionChangedAdapter: it holds a curried
    /// sender-then-args callback and exposes it with the SelectionChangedEventHandler shape.
    /// </summary>
    [global::System.Serializable()]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet=global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
    internal sealed class SelectionChangedForwarder {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.SelectionChangedEventArgs,global::Microsoft.FSharp.Core.Unit>> callback;
      public SelectionChangedForwarder(global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.SelectionChangedEventArgs,global::Microsoft.FSharp.Core.Unit>> callback) {
        this.callback = callback;
      }
      /// <summary>
      /// Forwards sender and args through InvokeFast in one call and discards the Unit result.
      /// </summary>
      internal void Invoke(object sender, global::System.Windows.Controls.SelectionChangedEventArgs e) { global::Microsoft.FSharp.Core.FSharpFunc<object,global::System.Windows.Controls.SelectionChangedEventArgs>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.callback, sender, (global::System.Windows.Controls.SelectionChangedEventArgs)e); }
    }

    /// <summary>
    /// Produces SelectionChangedEventHandler delegates backed by SelectionChangedForwarder. Each
    /// call gives a new, unequal delegate, so the caller must keep it in order to remove it later.
    /// </summary>
    [global::System.Serializable()]
    internal class SelectionChangedForwarderFactory : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.SelectionChangedEventArgs,global::Microsoft.FSharp.Core.Unit>>,global::System.Windows.Controls.SelectionChangedEventHandler> {

      internal SelectionChangedForwarderFactory() {}

      public override global::System.Windows.Controls.SelectionChangedEventHandler Invoke(global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.SelectionChangedEventArgs,global::Microsoft.FSharp.Core.Unit>> callback) {
        return new global::System.Windows.Controls.SelectionChangedEventHandler(new global::EventBindings.EventBindings2.SelectionChangedForwarder(callback).Invoke);
      }
    }

    /// <summary>
    /// Passes combo box selection args to the main window's generic targetSelectionChangeHandler,
    /// with SelectionChangedEventArgs as the type argument.
    /// </summary>
    [global::System.Serializable()]
    internal class TargetSelectionHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.Controls.SelectionChangedEventArgs,global::Microsoft.FSharp.Core.Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::HeapAnalyzer.MainWindow @this;
      internal TargetSelectionHandler(global::HeapAnalyzer.MainWindow @this) {
        this.@this = @this;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Windows.Controls.SelectionChangedEventArgs e) {
        // Only the event args are passed on. Which item is now selected has to be read from the
        // args or from the control inside the window's handler.
        this.@this.targetSelectionChangeHandler<global::System.Windows.Controls.SelectionChangedEventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// Adds a Click handler to the captured button. It has the same pattern as
    /// HeapDumpClickSubscriber, applied to whichever button this instance was built with.
    /// </summary>
    internal class RoutedButtonSubscriber : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.RoutedEventHandler, global::Microsoft.FSharp.Core.Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Windows.Controls.Button eventTarget;
      internal RoutedButtonSubscriber(global::System.Windows.Controls.Button eventTarget) {
        this.eventTarget = eventTarget;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Windows.RoutedEventHandler eventDelegate) {
        // Adding the same delegate twice makes it run twice per click.
        this.eventTarget.Click += eventDelegate;
        return null;
      }
    }

    /// <summary>
    /// Removes a Click handler from the captured button. It is the counterpart of
    /// RoutedButtonSubscriber and needs the same delegate instance that was added.
    /// </summary>
    internal class RoutedButtonUnsubscriber : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.RoutedEventHandler, global::Microsoft.FSharp.Core.Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Windows.Controls.Button eventTarget;
      internal RoutedButtonUnsubscriber(global::System.Windows.Controls.Button eventTarget) {
        this.eventTarget = eventTarget;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Windows.RoutedEventHandler eventDelegate) {
        this.eventTarget.Click -= eventDelegate;
        return null;
      }
    }

    /// <summary>
    /// Another RoutedEventHandler adapter with the same behaviour as RoutedEventAdapter: it holds a
    /// curried sender-then-RoutedEventArgs callback.
    /// </summary>
    [global::System.Serializable()]
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet=global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialNameAttribute()]
    internal sealed class RoutedEventForwarder {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.RoutedEventArgs,global::Microsoft.FSharp.Core.Unit>> callback;
      public RoutedEventForwarder(global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.RoutedEventArgs,global::Microsoft.FSharp.Core.Unit>> callback) {
        this.callback = callback;
      }
      /// <summary>
      /// Applies sender and args to the callback with InvokeFast, drops the Unit result, and leaves
      /// the routed args unhandled.
      /// </summary>
      internal void Invoke(object sender, global::System.Windows.RoutedEventArgs e) { global::Microsoft.FSharp.Core.FSharpFunc<object,global::System.Windows.RoutedEventArgs>.InvokeFast<global::Microsoft.FSharp.Core.Unit>(this.callback, sender, (global::System.Windows.RoutedEventArgs)e); }
    }

    /// <summary>
    /// Creates RoutedEventHandler delegates, each targeting a new RoutedEventForwarder. The
    /// returned instance must be kept for RoutedButtonUnsubscriber to detach it.
    /// </summary>
    [global::System.Serializable()]
    internal class RoutedEventForwarderFactory : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.RoutedEventArgs,global::Microsoft.FSharp.Core.Unit>>,global::System.Windows.RoutedEventHandler> {

      internal RoutedEventForwarderFactory() {}

      public override global::System.Windows.RoutedEventHandler Invoke(global::Microsoft.FSharp.Core.FSharpFunc<object,global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.RoutedEventArgs,global::Microsoft.FSharp.Core.Unit>> callback) {
        return new global::System.Windows.RoutedEventHandler(new global::EventBindings.EventBindings2.RoutedEventForwarder(callback).Invoke);
      }
    }

    /// <summary>
    /// Passes Click event args to the main window's generic exploreDumpsHandler, with
    /// RoutedEventArgs as the type argument. It fits the args stage of a RoutedEventForwarder
    /// callback.
    /// </summary>
    [global::System.Serializable()]
    internal class ExploreDumpsRoutedHandler : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Windows.RoutedEventArgs,global::Microsoft.FSharp.Core.Unit> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::HeapAnalyzer.MainWindow @this;
      internal ExploreDumpsRoutedHandler(global::HeapAnalyzer.MainWindow @this) {
        this.@this = @this;
      }
      public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Windows.RoutedEventArgs e) {
        // As with the other window handlers, only the event args reach the window method and the
        // sender is dropped.
        this.@this.exploreDumpsHandler<global::System.Windows.RoutedEventArgs>(e);
        return null;
      }
    }

  }
}
