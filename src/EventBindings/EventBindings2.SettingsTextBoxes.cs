/*
 * Wraps main-window handlers and event subscription in F# function objects so that settings text
 * boxes and a dispatcher timer can be wired up as values. A handler factory takes a curried F#
 * callback (sender, then event args) and builds a WPF delegate around a small forwarder object
 * whose Invoke has the delegate's signature. Attacher and detacher objects each hold one target
 * control and add or remove a delegate on one event. Closure objects hold the main window and pass
 * the event args to one of its handler methods. The delegate that was attached must be kept and
 * handed to the matching detacher, because a freshly built delegate will not match it.
 */
namespace EventBindings
{
    using Microsoft.FSharp.Core;
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    internal static partial class EventBindings2
    {

        internal partial class TotalNodesTrackedTextChangedClosure : FSharpFunc<TextChangedEventArgs, Unit>
        {
            /// <summary>
            /// Receives only the TextChanged args and drops the sender, so the window handler never
            /// sees which box raised the event.
            /// </summary>
            public override Unit Invoke(TextChangedEventArgs e)
            {
                // The generic argument is given explicitly as TextChangedEventArgs, so the
                // window's handler is instantiated for that exact args type.
                this.@this.TotalNodesTrackedTextBox_TextChanged<TextChangedEventArgs>(e);
                // F# represents the unit value as null in compiled code, so returning null is how
                // this override yields unit.
                return null;
            }
        }

        /// <summary>
        /// A function object that, when applied to a delegate, subscribes it to PreviewTextInput on
        /// the one TextBox captured at construction.
        /// </summary>
        internal class PreviewTextInputAttacher : FSharpFunc<TextCompositionEventHandler, Unit>
        {
            /// <summary>
            /// Hidden from the debugger's variable view but still a public, writable field;
            /// replacing it after construction changes which box later calls touch.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TextBox eventTarget;

            internal PreviewTextInputAttacher(TextBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            /// <summary>
            /// Applying this twice with the same delegate subscribes it twice, and the handler then
            /// runs twice for each text input.
            /// </summary>
            public override Unit Invoke(TextCompositionEventHandler eventDelegate)
            {
                this.eventTarget.PreviewTextInput += eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Pairs with PreviewTextInputAttacher; removal succeeds only for a delegate equal to one
        /// that was added, meaning the same target object and method.
        /// </summary>
        internal class PreviewTextInputDetacher : FSharpFunc<TextCompositionEventHandler, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TextBox eventTarget;

            internal PreviewTextInputDetacher(TextBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Unit Invoke(TextCompositionEventHandler eventDelegate)
            {
                // If the delegate was never added to this box, removing it leaves the box's
                // handlers unchanged and raises no error.
                this.eventTarget.PreviewTextInput -= eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Adapter between WPF's (sender, args) delegate shape and a curried F# function that takes
        /// the sender and then the composition args.
        /// </summary>
        [Serializable, CompilationMapping(SourceConstructFlags.Closure), StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
        internal sealed class TextCompositionForwarder
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<TextCompositionEventArgs, Unit>> callback;

            public TextCompositionForwarder(FSharpFunc<object, FSharpFunc<TextCompositionEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            /// <summary>
            /// Its signature matches TextCompositionEventHandler, which lets a bound method group
            /// of this instance become that delegate.
            /// </summary>
            internal void Invoke(object sender, TextCompositionEventArgs e)
            {
                // InvokeFast applies both arguments in one call when the callback supports
                // two-argument application, and otherwise applies the sender first and then the
                // args to the returned function.
                FSharpFunc<object, TextCompositionEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
            }
        }

        /// <summary>
        /// Turns an F# callback into a TextCompositionEventHandler that can be passed to the
        /// PreviewTextInput attachers and detachers.
        /// </summary>
        [Serializable]
        internal class TextCompositionHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<TextCompositionEventArgs, Unit>>, TextCompositionEventHandler>
        {
            internal TextCompositionHandlerFactory()
            {
            }

            public override TextCompositionEventHandler Invoke(FSharpFunc<object, FSharpFunc<TextCompositionEventArgs, Unit>> callback)
            {
                // Each call creates a new forwarder, so two calls with the same callback give
                // delegates with different targets that do not compare equal; detaching must reuse
                // the first delegate.
                return new TextCompositionEventHandler(new EventBindings2.TextCompositionForwarder(callback).Invoke);
            }
        }

        /// <summary>
        /// Binds the main window so that a preview-input event can be handled by its
        /// TotalBucketsTextBox_PreviewInput method.
        /// </summary>
        [Serializable]
        internal class TotalBucketsPreviewInputClosure : FSharpFunc<TextCompositionEventArgs, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public HeapAnalyzer.MainWindow @this;
            internal TotalBucketsPreviewInputClosure(HeapAnalyzer.MainWindow @this)
            {
                this.@this = @this;
            }

            public override Unit Invoke(TextCompositionEventArgs e)
            {
                // The sender is not available here; only the composition args reach the window's
                // handler.
                this.@this.TotalBucketsTextBox_PreviewInput(e);
                return null;
            }
        }

        /// <summary>
        /// Subscribes a delegate to TextChanged on the captured TextBox; works the same way as the
        /// PreviewTextInput attachers but for text-change notifications.
        /// </summary>
        internal class TextChangedAttacher : FSharpFunc<TextChangedEventHandler, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TextBox eventTarget;

            internal TextChangedAttacher(TextBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Unit Invoke(TextChangedEventHandler eventDelegate)
            {
                this.eventTarget.TextChanged += eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Removes a TextChanged delegate from the captured box; it must be given the same delegate
        /// instance that was attached for the removal to take effect.
        /// </summary>
        internal class TextChangedDetacher : FSharpFunc<TextChangedEventHandler, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TextBox eventTarget;

            internal TextChangedDetacher(TextBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Unit Invoke(TextChangedEventHandler eventDelegate)
            {
                this.eventTarget.TextChanged -= eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Adapts a curried F# TextChanged callback to the (sender, args) shape of
        /// TextChangedEventHandler.
        /// </summary>
        [Serializable, CompilationMapping(SourceConstructFlags.Closure), StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
        internal sealed class TextChangedForwarder
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<TextChangedEventArgs, Unit>> callback;

            public TextChangedForwarder(FSharpFunc<object, FSharpFunc<TextChangedEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, TextChangedEventArgs e)
            {
                // Same two-argument application as the composition forwarder, here with
                // TextChangedEventArgs as the second argument.
                FSharpFunc<object, TextChangedEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
            }
        }

        /// <summary>
        /// Builds TextChangedEventHandler delegates from curried callbacks for use with the
        /// TextChanged attachers and detachers.
        /// </summary>
        [Serializable]
        internal class TextChangedHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<TextChangedEventArgs, Unit>>, TextChangedEventHandler>
        {
            internal TextChangedHandlerFactory()
            {
            }

            public override TextChangedEventHandler Invoke(FSharpFunc<object, FSharpFunc<TextChangedEventArgs, Unit>> callback)
            {
                // A new relay object is made on each call, so delegates from separate calls are
                // not interchangeable when unsubscribing.
                return new TextChangedEventHandler(new EventBindings2.TextChangedForwarder(callback).Invoke);
            }
        }

        /// <summary>
        /// Binds the main window so a text change can be routed to its
        /// TotalClassIDsTrackedTextBox_TextChanged handler.
        /// </summary>
        [Serializable]
        internal class TotalClassIDsTextChangedClosure : FSharpFunc<TextChangedEventArgs, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public HeapAnalyzer.MainWindow @this;
            internal TotalClassIDsTextChangedClosure(HeapAnalyzer.MainWindow @this)
            {
                this.@this = @this;
            }

            public override Unit Invoke(TextChangedEventArgs e)
            {
                // As with the other TextChanged closures, only the args are forwarded and the type
                // argument is fixed to TextChangedEventArgs.
                this.@this.TotalClassIDsTrackedTextBox_TextChanged<TextChangedEventArgs>(e);
                return null;
            }
        }

        /// <summary>
        /// Another PreviewTextInput subscriber with the same behaviour as PreviewTextInputAttacher,
        /// holding its own target box.
        /// </summary>
        internal class PreviewTextInputSubscriber : FSharpFunc<TextCompositionEventHandler, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TextBox eventTarget;

            internal PreviewTextInputSubscriber(TextBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Unit Invoke(TextCompositionEventHandler eventDelegate)
            {
                this.eventTarget.PreviewTextInput += eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Removes a PreviewTextInput delegate from the box it was built with; the box must be the
        /// one the delegate was added to.
        /// </summary>
        internal class PreviewTextInputUnsubscriber : FSharpFunc<TextCompositionEventHandler, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TextBox eventTarget;

            internal PreviewTextInputUnsubscriber(TextBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Unit Invoke(TextCompositionEventHandler eventDelegate)
            {
                this.eventTarget.PreviewTextInput -= eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Forwards a PreviewTextInput event to a curried F# callback, passing the sender first and
        /// the args second.
        /// </summary>
        [Serializable, CompilationMapping(SourceConstructFlags.Closure), StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
        internal sealed class TextCompositionRelay
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<TextCompositionEventArgs, Unit>> callback;

            public TextCompositionRelay(FSharpFunc<object, FSharpFunc<TextCompositionEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, TextCompositionEventArgs e)
            {
                FSharpFunc<object, TextCompositionEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
            }
        }

        /// <summary>
        /// Produces TextCompositionEventHandler delegates backed by TextCompositionRelay instances.
        /// </summary>
        [Serializable]
        internal class TextCompositionHandlerBuilder : FSharpFunc<FSharpFunc<object, FSharpFunc<TextCompositionEventArgs, Unit>>, TextCompositionEventHandler>
        {
            internal TextCompositionHandlerBuilder()
            {
            }

            public override TextCompositionEventHandler Invoke(FSharpFunc<object, FSharpFunc<TextCompositionEventArgs, Unit>> callback)
            {
                // The delegate's target is the new relay, which holds the only reference to the
                // callback.
                return new TextCompositionEventHandler(new EventBindings2.TextCompositionRelay(callback).Invoke);
            }
        }

        /// <summary>
        /// Binds the main window for a preview-input handler on another settings box.
        /// </summary>
        [Serializable]
        internal class DelayedFreeCountPreviewInputClosure : FSharpFunc<TextCompositionEventArgs, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public HeapAnalyzer.MainWindow @this;
            internal DelayedFreeCountPreviewInputClosure(HeapAnalyzer.MainWindow @this)
            {
                this.@this = @this;
            }

            /// <summary>
            /// This uses the same target as TotalBucketsPreviewInputClosure. The two differ only in
            /// which box they are attached to.
            /// </summary>
            public override Unit Invoke(TextCompositionEventArgs e)
            {
                this.@this.TotalBucketsTextBox_PreviewInput(e);
                return null;
            }
        }

        /// <summary>
        /// PreviewTextInput subscriber for a further box; applying it adds the given delegate to
        /// that box's event.
        /// </summary>
        internal class PreviewTextInputBinder : FSharpFunc<TextCompositionEventHandler, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TextBox eventTarget;

            internal PreviewTextInputBinder(TextBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Unit Invoke(TextCompositionEventHandler eventDelegate)
            {
                this.eventTarget.PreviewTextInput += eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Counterpart of PreviewTextInputBinder; unsubscribing an equal delegate removes one
        /// occurrence if it was added more than once.
        /// </summary>
        internal class PreviewTextInputUnbinder : FSharpFunc<TextCompositionEventHandler, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TextBox eventTarget;

            internal PreviewTextInputUnbinder(TextBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Unit Invoke(TextCompositionEventHandler eventDelegate)
            {
                this.eventTarget.PreviewTextInput -= eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Forwards PreviewTextInput events to a curried F# callback by way of InvokeFast.
        /// </summary>
        [Serializable, CompilationMapping(SourceConstructFlags.Closure), StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
        internal sealed class TextCompositionDispatcher
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<TextCompositionEventArgs, Unit>> callback;

            public TextCompositionDispatcher(FSharpFunc<object, FSharpFunc<TextCompositionEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, TextCompositionEventArgs e)
            {
                FSharpFunc<object, TextCompositionEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
            }
        }

        /// <summary>
        /// Produces TextCompositionEventHandler delegates backed by TextCompositionDispatcher
        /// instances.
        /// </summary>
        [Serializable]
        internal class TextCompositionHandlerMaker : FSharpFunc<FSharpFunc<object, FSharpFunc<TextCompositionEventArgs, Unit>>, TextCompositionEventHandler>
        {
            internal TextCompositionHandlerMaker()
            {
            }

            public override TextCompositionEventHandler Invoke(FSharpFunc<object, FSharpFunc<TextCompositionEventArgs, Unit>> callback)
            {
                return new TextCompositionEventHandler(new EventBindings2.TextCompositionDispatcher(callback).Invoke);
            }
        }

        /// <summary>
        /// Binds the main window so preview input can be handled; the handler it calls is named in
        /// Invoke below.
        /// </summary>
        [Serializable]
        internal class MemoryFenceSizePreviewInputClosure : FSharpFunc<TextCompositionEventArgs, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public HeapAnalyzer.MainWindow @this;
            internal MemoryFenceSizePreviewInputClosure(HeapAnalyzer.MainWindow @this)
            {
                this.@this = @this;
            }

            public override Unit Invoke(TextCompositionEventArgs e)
            {
                this.@this.TotalBucketsTextBox_PreviewInput(e);
                return null;
            }
        }

        /// <summary>
        /// TextChanged subscriber for a further box, behaving like TextChangedAttacher.
        /// </summary>
        internal class TextChangedSubscriber : FSharpFunc<TextChangedEventHandler, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TextBox eventTarget;

            internal TextChangedSubscriber(TextBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Unit Invoke(TextChangedEventHandler eventDelegate)
            {
                this.eventTarget.TextChanged += eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// TextChanged unsubscriber; it must be given the delegate instance that was subscribed,
        /// not a newly built one.
        /// </summary>
        internal class TextChangedUnsubscriber : FSharpFunc<TextChangedEventHandler, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TextBox eventTarget;

            internal TextChangedUnsubscriber(TextBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Unit Invoke(TextChangedEventHandler eventDelegate)
            {
                this.eventTarget.TextChanged -= eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Adapts a curried F# TextChanged callback to the (sender, args) delegate shape.
        /// </summary>
        [Serializable, CompilationMapping(SourceConstructFlags.Closure), StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
        internal sealed class TextChangedRelay
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<TextChangedEventArgs, Unit>> callback;

            public TextChangedRelay(FSharpFunc<object, FSharpFunc<TextChangedEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, TextChangedEventArgs e)
            {
                FSharpFunc<object, TextChangedEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
            }
        }

        /// <summary>
        /// Builds TextChangedEventHandler delegates backed by TextChangedRelay instances.
        /// </summary>
        [Serializable]
        internal class TextChangedHandlerBuilder : FSharpFunc<FSharpFunc<object, FSharpFunc<TextChangedEventArgs, Unit>>, TextChangedEventHandler>
        {
            internal TextChangedHandlerBuilder()
            {
            }

            public override TextChangedEventHandler Invoke(FSharpFunc<object, FSharpFunc<TextChangedEventArgs, Unit>> callback)
            {
                return new TextChangedEventHandler(new EventBindings2.TextChangedRelay(callback).Invoke);
            }
        }

        /// <summary>
        /// Binds the main window so a text change is passed to its
        /// MemoryFenceSizeTextBox_TextChanged handler.
        /// </summary>
        [Serializable]
        internal class MemoryFenceSizeTextChangedClosure : FSharpFunc<TextChangedEventArgs, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public HeapAnalyzer.MainWindow @this;
            internal MemoryFenceSizeTextChangedClosure(HeapAnalyzer.MainWindow @this)
            {
                this.@this = @this;
            }

            public override Unit Invoke(TextChangedEventArgs e)
            {
                // The sender is dropped; the window handler gets only the TextChanged args, with
                // the type argument fixed explicitly.
                this.@this.MemoryFenceSizeTextBox_TextChanged<TextChangedEventArgs>(e);
                return null;
            }
        }

        /// <summary>
        /// PreviewTextInput subscriber for one more box, adding the delegate it is given.
        /// </summary>
        internal class PreviewTextInputRegistrar : FSharpFunc<TextCompositionEventHandler, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TextBox eventTarget;

            internal PreviewTextInputRegistrar(TextBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Unit Invoke(TextCompositionEventHandler eventDelegate)
            {
                this.eventTarget.PreviewTextInput += eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Removes a PreviewTextInput delegate from the box captured at construction.
        /// </summary>
        internal class PreviewTextInputDeregistrar : FSharpFunc<TextCompositionEventHandler, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public TextBox eventTarget;

            internal PreviewTextInputDeregistrar(TextBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Unit Invoke(TextCompositionEventHandler eventDelegate)
            {
                this.eventTarget.PreviewTextInput -= eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Forwards a PreviewTextInput event to a curried F# callback with the sender and the args.
        /// </summary>
        [Serializable, CompilationMapping(SourceConstructFlags.Closure), StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
        internal sealed class TextCompositionProxy
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<TextCompositionEventArgs, Unit>> callback;

            public TextCompositionProxy(FSharpFunc<object, FSharpFunc<TextCompositionEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, TextCompositionEventArgs e)
            {
                FSharpFunc<object, TextCompositionEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
            }
        }

        /// <summary>
        /// Produces TextCompositionEventHandler delegates backed by TextCompositionProxy instances.
        /// </summary>
        [Serializable]
        internal class TextCompositionHandlerProvider : FSharpFunc<FSharpFunc<object, FSharpFunc<TextCompositionEventArgs, Unit>>, TextCompositionEventHandler>
        {
            internal TextCompositionHandlerProvider()
            {
            }

            public override TextCompositionEventHandler Invoke(FSharpFunc<object, FSharpFunc<TextCompositionEventArgs, Unit>> callback)
            {
                return new TextCompositionEventHandler(new EventBindings2.TextCompositionProxy(callback).Invoke);
            }
        }

        /// <summary>
        /// Binds the main window for preview input handled by its
        /// MemoryFencePatternTextBox_PreviewInput method.
        /// </summary>
        [Serializable]
        internal class MemoryFencePatternPreviewInputClosure : FSharpFunc<TextCompositionEventArgs, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public HeapAnalyzer.MainWindow @this;
            internal MemoryFencePatternPreviewInputClosure(HeapAnalyzer.MainWindow @this)
            {
                this.@this = @this;
            }

            public override Unit Invoke(TextCompositionEventArgs e)
            {
                // Only the composition args are passed on; the window's handler receives no
                // sender.
                this.@this.MemoryFencePatternTextBox_PreviewInput(e);
                return null;
            }
        }

        /// <summary>
        /// This pairs with DeviceLoggingTimerTickUnsubscriber on the same timer instance. Attaching through one
        /// timer and detaching through another leaves the handler running.
        /// </summary>
        internal class DeviceLoggingTimerTickSubscriber : FSharpFunc<EventHandler, Unit>
        {
            /// <summary>
            /// The DispatcherTimer whose Tick event this subscriber adds handlers to; Tick handlers
            /// run on that timer's dispatcher thread.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public System.Windows.Threading.DispatcherTimer eventTarget;

            internal DeviceLoggingTimerTickSubscriber(System.Windows.Threading.DispatcherTimer eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Unit Invoke(EventHandler eventDelegate)
            {
                this.eventTarget.Tick += eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Removes a Tick handler from the captured timer; it must be the same timer and the same
        /// delegate instance that was subscribed.
        /// </summary>
        internal class DeviceLoggingTimerTickUnsubscriber : FSharpFunc<EventHandler, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public System.Windows.Threading.DispatcherTimer eventTarget;

            internal DeviceLoggingTimerTickUnsubscriber(System.Windows.Threading.DispatcherTimer eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Unit Invoke(EventHandler eventDelegate)
            {
                // Removing a handler that is not subscribed leaves the timer's Tick list
                // unchanged.
                this.eventTarget.Tick -= eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Adapts a curried F# callback taking a sender and plain EventArgs to the EventHandler
        /// shape used by the timer's Tick event.
        /// </summary>
        [Serializable, CompilationMapping(SourceConstructFlags.Closure), StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
        internal sealed class TimerTickForwarder
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback;

            public TimerTickForwarder(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, EventArgs e)
            {
                // Applies the sender and then the args through InvokeFast, as the text-box
                // forwarders do.
                FSharpFunc<object, EventArgs>.InvokeFast<Unit>(this.callback, sender, e);
            }
        }

        /// <summary>
        /// Builds EventHandler delegates, for use with the timer Tick subscriber and unsubscriber,
        /// from curried callbacks.
        /// </summary>
        [Serializable]
        internal class EventArgsHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler>
        {
            internal EventArgsHandlerFactory()
            {
            }

            public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
            {
                // Each call wraps the callback in a new forwarder, so keep the returned delegate
                // in order to unsubscribe it later.
                return new EventHandler(new EventBindings2.TimerTickForwarder(callback).Invoke);
            }
        }

        /// <summary>
        /// Binds the main window so a Tick event, with its plain EventArgs, reaches the window's
        /// OnDeviceLoggingTimeOut handler.
        /// </summary>
        [Serializable]
        internal class DeviceLoggingTimeOutClosure : FSharpFunc<EventArgs, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public HeapAnalyzer.MainWindow @this;
            internal DeviceLoggingTimeOutClosure(HeapAnalyzer.MainWindow @this)
            {
                this.@this = @this;
            }

            public override Unit Invoke(EventArgs e)
            {
                // The generic argument is fixed to EventArgs, matching what the Tick event passes.
                this.@this.OnDeviceLoggingTimeOut<EventArgs>(e);
                return null;
            }
        }

        /// <summary>
        /// Captures a window and a progress value so that the update can be run later as a
        /// parameterless action.
        /// </summary>
        [Serializable, CompilationMapping(SourceConstructFlags.Closure), StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
        internal sealed class DumpProgressUpdater
        {
            public HeapAnalyzer.MainWindow @this;
            /// <summary>
            /// The value captured at construction; it is read when Invoke runs, so changing the
            /// field before that changes what gets written.
            /// </summary>
            public uint progress;
            internal DumpProgressUpdater(HeapAnalyzer.MainWindow @this, uint progress)
            {
                this.@this = @this;
                this.progress = progress;
            }

            /// <summary>
            /// Matches a parameterless void signature, so it can be wrapped in a delegate taking no
            /// arguments.
            /// </summary>
            internal void Invoke()
            {
                // Writes the captured value into the window's dumpProgress.Value; nothing is
                // written when the object is built, only when this method runs.
                this.@this.dumpProgress.Value = this.progress;
            }
        }
    }
}
