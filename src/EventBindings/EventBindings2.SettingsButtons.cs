/*
 * Connects the main window's settings buttons and check boxes to WPF routed events through F#
 * function objects. For each control there is usually a factory that wraps a curried F# callback,
 * taking sender and then event args, into a RoutedEventHandler; an attacher that adds such a
 * delegate to a control's Click, Checked or Unchecked event; and a detacher that removes it again.
 * Handler classes hold the window and pass the event args on to one of its *_ButtonClicked or
 * *_Clicked methods, returning unit. A delegate can be detached only if the caller passes the same
 * instance the attacher received. Each factory call builds a new wrapper, so each call yields a
 * new delegate that is not equal to earlier ones. Two handler classes, one of them named for
 * unchecking, both call DelayFreeCheckBox_Clicked.
 */
using Microsoft.FSharp.Core;
using System;
namespace EventBindings
{
    internal static partial class EventBindings2
    {
        internal partial class BucketizerClickHandler : FSharpFunc<System.Windows.RoutedEventArgs, Unit>
        {
            /// <summary>
            /// Takes only the event args, so the sender is never passed on; the window method can
            /// learn the source only through e.Source or e.OriginalSource.
            /// </summary>
            public override Unit Invoke(System.Windows.RoutedEventArgs e)
            {
                // Calls bucketizer_ButtonClicked on the window held in @this, with the type
                // argument fixed to RoutedEventArgs so it matches the args this function receives.
                this.@this.bucketizer_ButtonClicked<System.Windows.RoutedEventArgs>(e);
                // Null is how the F# unit value is represented, so this is the normal no-result
                // return and not a failure signal.
                return null;
            }
        }
        /// <summary>
        /// Binds one Button's Click event to whatever RoutedEventHandler it is invoked with; the
        /// button is fixed at construction, and the delegate is supplied on each call.
        /// </summary>
        internal class SharedButtonClickAttacher : FSharpFunc<System.Windows.RoutedEventHandler, Unit>
        {
            /// <summary>
            /// Button whose Click handlers are changed; set once by the constructor and read on
            /// every Invoke.
            /// </summary>
            public System.Windows.Controls.Button eventTarget;
            internal SharedButtonClickAttacher(System.Windows.Controls.Button eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(System.Windows.RoutedEventHandler eventDelegate)
            {
                // Click is a routed event, so += registers through the element's handler store;
                // adding the same delegate twice makes it run twice per click.
                eventTarget.Click += eventDelegate;
                return null;
            }
        }
        /// <summary>
        /// The undo of SharedButtonClickAttacher for the same button. It must get the delegate
        /// instance that was attached.
        /// </summary>
        internal class SharedButtonClickDetacher : FSharpFunc<System.Windows.RoutedEventHandler, Unit>
        {
            /// <summary>
            /// Must be the same Button that was given to SharedButtonClickAttacher, otherwise the
            /// removal works on a different control's handler list.
            /// </summary>
            public System.Windows.Controls.Button eventTarget;
            internal SharedButtonClickDetacher(System.Windows.Controls.Button eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(System.Windows.RoutedEventHandler eventDelegate)
            {
                // Removes one matching registration; if this delegate was never added to this
                // button, the call changes nothing and raises no error.
                eventTarget.Click -= eventDelegate;
                return null;
            }
        }
        /// <summary>
        /// Holds a curried F# callback so that its bound Invoke can be the target of a
        /// RoutedEventHandler; each instance is a distinct delegate target, which is what makes
        /// delegates from separate factory calls unequal.
        /// </summary>
        [Serializable, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class RoutedEventCallback
        {
            /// <summary>
            /// Curried function taking the sender and then the args; stored unchanged and applied
            /// on every event raised through the delegate.
            /// </summary>
            public FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback;
            public RoutedEventCallback(FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }
            /// <summary>
            /// Has the exact (object, RoutedEventArgs) shape of RoutedEventHandler, which lets the
            /// factory bind it as a method group.
            /// </summary>
            internal void Invoke(object sender, System.Windows.RoutedEventArgs e)
            {
                // InvokeFast applies both arguments in one call when the callback supports
                // two-argument invocation; otherwise it applies the sender and then the args to
                // the function that returns. The unit result is discarded.
                FSharpFunc<object, System.Windows.RoutedEventArgs>.InvokeFast<Unit>(callback, sender, e);
            }
        }
        /// <summary>
        /// Stateless function from a curried callback to a RoutedEventHandler; each call allocates
        /// a new RoutedEventCallback, so the result is never shared between calls.
        /// </summary>
        [Serializable]
        internal class RoutedEventHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>>, System.Windows.RoutedEventHandler>
        {
            internal RoutedEventHandlerFactory()
            {
            }
            public override System.Windows.RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback)
            {
                // Because the delegate target is a fresh wrapper, two calls with the same callback
                // give unequal delegates. Example: h1 = f(cb) and h2 = f(cb); attach h1, then
                // detach h2, and h1 stays subscribed.
                return new System.Windows.RoutedEventHandler(new EventBindings2.RoutedEventCallback(callback).Invoke);
            }
        }
        /// <summary>
        /// Function over the main window that turns a click's args into a call to
        /// logOnDevice_ButtonClicked.
        /// </summary>
        [Serializable]
        internal class LogOnDeviceClickHandler : FSharpFunc<System.Windows.RoutedEventArgs, Unit>
        {
            /// <summary>
            /// Window the click is passed to; it stays referenced for as long as this handler
            /// object is reachable.
            /// </summary>
            public HeapAnalyzer.MainWindow @this;
            internal LogOnDeviceClickHandler(HeapAnalyzer.MainWindow @this)
            {
                this.@this = @this;
            }
            public override Unit Invoke(System.Windows.RoutedEventArgs e)
            {
                // The sender is not part of this function's input, so only e reaches the window
                // method.
                this.@this.logOnDevice_ButtonClicked<System.Windows.RoutedEventArgs>(e);
                return null;
            }
        }
        /// <summary>
        /// Same shape as SharedButtonClickAttacher but a separate type; which button it affects
        /// depends only on the one passed to the constructor.
        /// </summary>
        internal class ImportLogClickAttacher : FSharpFunc<System.Windows.RoutedEventHandler, Unit>
        {
            /// <summary>
            /// Target button for the Click subscription; assigned once and not changed afterward by
            /// this class.
            /// </summary>
            public System.Windows.Controls.Button eventTarget;
            internal ImportLogClickAttacher(System.Windows.Controls.Button eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(System.Windows.RoutedEventHandler eventDelegate)
            {
                // To undo this, give ImportLogClickDetacher the same button and this same delegate
                // instance.
                eventTarget.Click += eventDelegate;
                return null;
            }
        }
        /// <summary>
        /// Reverses ImportLogClickAttacher for one button and one delegate instance.
        /// </summary>
        internal class ImportLogClickDetacher : FSharpFunc<System.Windows.RoutedEventHandler, Unit>
        {
            public System.Windows.Controls.Button eventTarget;
            internal ImportLogClickDetacher(System.Windows.Controls.Button eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(System.Windows.RoutedEventHandler eventDelegate)
            {
                // Needs the delegate instance that ImportLogHandlerFactory returned earlier; a
                // newly built one from the same callback will not match.
                eventTarget.Click -= eventDelegate;
                return null;
            }
        }
        /// <summary>
        /// Same wrapping role as RoutedEventCallback, kept separate for the import-log button.
        /// </summary>
        [Serializable, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class ImportLogCallback
        {
            /// <summary>
            /// Curried sender-then-args callback that runs when the import-log delegate fires.
            /// </summary>
            public FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback;
            public ImportLogCallback(FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }
            internal void Invoke(object sender, System.Windows.RoutedEventArgs e)
            {
                // Same two-argument application as in RoutedEventCallback; any exception from the
                // callback propagates to the code raising the event.
                FSharpFunc<object, System.Windows.RoutedEventArgs>.InvokeFast<Unit>(callback, sender, e);
            }
        }
        /// <summary>
        /// Stateless factory; every Invoke makes a new ImportLogCallback and a new delegate around
        /// it.
        /// </summary>
        [Serializable]
        internal class ImportLogHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>>, System.Windows.RoutedEventHandler>
        {
            internal ImportLogHandlerFactory()
            {
            }
            public override System.Windows.RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback)
            {
                // The returned delegate is the one that must later be passed to both the attacher
                // and the detacher.
                return new System.Windows.RoutedEventHandler(new EventBindings2.ImportLogCallback(callback).Invoke);
            }
        }
        /// <summary>
        /// Passes the import-log button's args to the window's ImportLog_ButtonClicked.
        /// </summary>
        [Serializable]
        internal class ImportLogClickHandler : FSharpFunc<System.Windows.RoutedEventArgs, Unit>
        {
            /// <summary>
            /// Window that receives the call; set by the constructor.
            /// </summary>
            public HeapAnalyzer.MainWindow @this;
            internal ImportLogClickHandler(HeapAnalyzer.MainWindow @this)
            {
                this.@this = @this;
            }
            public override Unit Invoke(System.Windows.RoutedEventArgs e)
            {
                // The generic argument matches the args type; the return value of the window
                // method is not used.
                this.@this.ImportLog_ButtonClicked<System.Windows.RoutedEventArgs>(e);
                return null;
            }
        }
        /// <summary>
        /// Subscribes a given delegate to one button's Click; used for the set-config button by
        /// name.
        /// </summary>
        internal class SetConfigClickAttacher : FSharpFunc<System.Windows.RoutedEventHandler, Unit>
        {
            /// <summary>
            /// Button fixed at construction; Invoke reads it each time, so one attacher can add
            /// many delegates to the same button.
            /// </summary>
            public System.Windows.Controls.Button eventTarget;
            internal SetConfigClickAttacher(System.Windows.Controls.Button eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(System.Windows.RoutedEventHandler eventDelegate)
            {
                // Each call adds one more registration; nothing here prevents adding the same
                // delegate twice.
                eventTarget.Click += eventDelegate;
                return null;
            }
        }
        /// <summary>
        /// Counterpart to SetConfigClickAttacher; it is effective only with the same button and
        /// delegate instance.
        /// </summary>
        internal class SetConfigClickDetacher : FSharpFunc<System.Windows.RoutedEventHandler, Unit>
        {
            /// <summary>
            /// Must refer to the button the matching attacher subscribed to.
            /// </summary>
            public System.Windows.Controls.Button eventTarget;
            internal SetConfigClickDetacher(System.Windows.Controls.Button eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(System.Windows.RoutedEventHandler eventDelegate)
            {
                // Removing a delegate that is not subscribed leaves the handlers unchanged.
                eventTarget.Click -= eventDelegate;
                return null;
            }
        }
        /// <summary>
        /// Wrapper whose Invoke is the target of set-config delegates; one instance is made per
        /// factory call.
        /// </summary>
        [Serializable, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class SetConfigCallback
        {
            /// <summary>
            /// Callback applied to sender then args on each event.
            /// </summary>
            public FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback;
            public SetConfigCallback(FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }
            internal void Invoke(object sender, System.Windows.RoutedEventArgs e)
            {
                // Applies the callback to both arguments and drops the unit result.
                FSharpFunc<object, System.Windows.RoutedEventArgs>.InvokeFast<Unit>(callback, sender, e);
            }
        }
        /// <summary>
        /// Converts a curried callback into a RoutedEventHandler by wrapping it in a new
        /// SetConfigCallback.
        /// </summary>
        [Serializable]
        internal class SetConfigHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>>, System.Windows.RoutedEventHandler>
        {
            internal SetConfigHandlerFactory()
            {
            }
            public override System.Windows.RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback)
            {
                // The delegate is new on every call, so callers must keep this instance for the
                // later detach.
                return new System.Windows.RoutedEventHandler(new EventBindings2.SetConfigCallback(callback).Invoke);
            }
        }
        /// <summary>
        /// Sends the set-config button's args to SetConfig_ButtonClicked on the held window.
        /// </summary>
        [Serializable]
        internal class SetConfigClickHandler : FSharpFunc<System.Windows.RoutedEventArgs, Unit>
        {
            public HeapAnalyzer.MainWindow @this;
            internal SetConfigClickHandler(HeapAnalyzer.MainWindow @this)
            {
                this.@this = @this;
            }
            public override Unit Invoke(System.Windows.RoutedEventArgs e)
            {
                // Only e is passed; the window method has no direct access to the sender.
                this.@this.SetConfig_ButtonClicked<System.Windows.RoutedEventArgs>(e);
                return null;
            }
        }
        /// <summary>
        /// Adds a delegate to a button's Click; used for the get-config button by name.
        /// </summary>
        internal class GetConfigClickAttacher : FSharpFunc<System.Windows.RoutedEventHandler, Unit>
        {
            public System.Windows.Controls.Button eventTarget;
            internal GetConfigClickAttacher(System.Windows.Controls.Button eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(System.Windows.RoutedEventHandler eventDelegate)
            {
                // Registration lasts until a matching removal with the same delegate instance.
                eventTarget.Click += eventDelegate;
                return null;
            }
        }
        /// <summary>
        /// Removes what GetConfigClickAttacher added, given the same button and delegate.
        /// </summary>
        internal class GetConfigClickDetacher : FSharpFunc<System.Windows.RoutedEventHandler, Unit>
        {
            public System.Windows.Controls.Button eventTarget;
            internal GetConfigClickDetacher(System.Windows.Controls.Button eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(System.Windows.RoutedEventHandler eventDelegate)
            {
                // Delegate equality compares target and method, so only the instance built by the
                // same factory call matches.
                eventTarget.Click -= eventDelegate;
                return null;
            }
        }
        /// <summary>
        /// Same wrapping role, for the get-config button.
        /// </summary>
        [Serializable, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class GetConfigCallback
        {
            /// <summary>
            /// Curried callback applied when the get-config delegate fires.
            /// </summary>
            public FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback;
            public GetConfigCallback(FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }
            internal void Invoke(object sender, System.Windows.RoutedEventArgs e)
            {
                // InvokeFast applies sender and args together, or one after the other when
                // two-argument invocation is not supported.
                FSharpFunc<object, System.Windows.RoutedEventArgs>.InvokeFast<Unit>(callback, sender, e);
            }
        }
        /// <summary>
        /// Each Invoke builds a fresh GetConfigCallback, so each result is a new delegate.
        /// </summary>
        [Serializable]
        internal class GetConfigHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>>, System.Windows.RoutedEventHandler>
        {
            internal GetConfigHandlerFactory()
            {
            }
            public override System.Windows.RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback)
            {
                // Keep this delegate to pass to both GetConfigClickAttacher and
                // GetConfigClickDetacher.
                return new System.Windows.RoutedEventHandler(new EventBindings2.GetConfigCallback(callback).Invoke);
            }
        }
        /// <summary>
        /// Sends the get-config button's args to GetConfig_ButtonClicked on the held window.
        /// </summary>
        [Serializable]
        internal class GetConfigClickHandler : FSharpFunc<System.Windows.RoutedEventArgs, Unit>
        {
            public HeapAnalyzer.MainWindow @this;
            internal GetConfigClickHandler(HeapAnalyzer.MainWindow @this)
            {
                this.@this = @this;
            }
            public override Unit Invoke(System.Windows.RoutedEventArgs e)
            {
                // The generic type argument is fixed to RoutedEventArgs to match this function's
                // input.
                this.@this.GetConfig_ButtonClicked<System.Windows.RoutedEventArgs>(e);
                return null;
            }
        }
        /// <summary>
        /// Subscribes to a CheckBox's Checked event, which is raised when IsChecked becomes true; a
        /// change to false needs a separate Unchecked subscription.
        /// </summary>
        internal class DelayFreeCheckedAttacher : FSharpFunc<System.Windows.RoutedEventHandler, Unit>
        {
            /// <summary>
            /// Check box whose Checked handlers this attacher changes; set once by the constructor.
            /// </summary>
            public System.Windows.Controls.CheckBox eventTarget;
            internal DelayFreeCheckedAttacher(System.Windows.Controls.CheckBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(System.Windows.RoutedEventHandler eventDelegate)
            {
                // Adds one registration per call, so attaching twice makes the handler run twice
                // on each check.
                eventTarget.Checked += eventDelegate;
                return null;
            }
        }
        /// <summary>
        /// Counterpart to DelayFreeCheckedAttacher; it must be given the same check box.
        /// </summary>
        internal class DelayFreeCheckedDetacher : FSharpFunc<System.Windows.RoutedEventHandler, Unit>
        {
            public System.Windows.Controls.CheckBox eventTarget;
            internal DelayFreeCheckedDetacher(System.Windows.Controls.CheckBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(System.Windows.RoutedEventHandler eventDelegate)
            {
                // Needs the same delegate instance that DelayFreeCheckedAttacher added, or nothing
                // is removed.
                eventTarget.Checked -= eventDelegate;
                return null;
            }
        }
        /// <summary>
        /// Same wrapping role, used for the check box whose Checked event DelayFreeCheckedAttacher
        /// subscribes to.
        /// </summary>
        [Serializable, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class DelayFreeCheckedCallback
        {
            /// <summary>
            /// Curried callback run when the wrapped Checked delegate fires.
            /// </summary>
            public FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback;
            public DelayFreeCheckedCallback(FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }
            internal void Invoke(object sender, System.Windows.RoutedEventArgs e)
            {
                // Applies the callback to sender and args; the result is unit and is discarded.
                FSharpFunc<object, System.Windows.RoutedEventArgs>.InvokeFast<Unit>(callback, sender, e);
            }
        }
        /// <summary>
        /// Each Invoke makes a new DelayFreeCheckedCallback, so each call returns a distinct
        /// delegate.
        /// </summary>
        [Serializable]
        internal class DelayFreeCheckedHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>>, System.Windows.RoutedEventHandler>
        {
            internal DelayFreeCheckedHandlerFactory()
            {
            }
            public override System.Windows.RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback)
            {
                // The returned delegate is the instance DelayFreeCheckedDetacher must later
                // receive.
                return new System.Windows.RoutedEventHandler(new EventBindings2.DelayFreeCheckedCallback(callback).Invoke);
            }
        }
        /// <summary>
        /// Holds the window and calls DelayFreeCheckBox_Clicked with the args.
        /// </summary>
        [Serializable]
        internal class DelayFreeCheckBoxClickHandler : FSharpFunc<System.Windows.RoutedEventArgs, Unit>
        {
            public HeapAnalyzer.MainWindow @this;
            internal DelayFreeCheckBoxClickHandler(HeapAnalyzer.MainWindow @this)
            {
                this.@this = @this;
            }
            public override Unit Invoke(System.Windows.RoutedEventArgs e)
            {
                // Hooked to the Checked event through DelayFreeCheckedAttacher. It shares its
                // target method with DelayFreeCheckBoxUncheckedHandler.
                this.@this.DelayFreeCheckBox_Clicked<System.Windows.RoutedEventArgs>(e);
                return null;
            }
        }
        /// <summary>
        /// Subscribes to Unchecked, which is raised when IsChecked becomes false; with a Checked
        /// subscription both directions of a toggle are covered.
        /// </summary>
        internal class CheckBoxUncheckedAttacher : FSharpFunc<System.Windows.RoutedEventHandler, Unit>
        {
            /// <summary>
            /// Check box whose Unchecked handlers are changed; fixed at construction.
            /// </summary>
            public System.Windows.Controls.CheckBox eventTarget;
            internal CheckBoxUncheckedAttacher(System.Windows.Controls.CheckBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(System.Windows.RoutedEventHandler eventDelegate)
            {
                // Each call adds another registration for the same event.
                eventTarget.Unchecked += eventDelegate;
                return null;
            }
        }
        /// <summary>
        /// Undoes CheckBoxUncheckedAttacher for the same check box and delegate instance.
        /// </summary>
        internal class CheckBoxUncheckedDetacher : FSharpFunc<System.Windows.RoutedEventHandler, Unit>
        {
            public System.Windows.Controls.CheckBox eventTarget;
            internal CheckBoxUncheckedDetacher(System.Windows.Controls.CheckBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(System.Windows.RoutedEventHandler eventDelegate)
            {
                // A non-matching delegate is ignored, so passing a newly made one leaves the
                // original subscribed.
                eventTarget.Unchecked -= eventDelegate;
                return null;
            }
        }
        /// <summary>
        /// Same wrapping role; one instance per delegate made by DelayFreeUncheckedHandlerFactory.
        /// </summary>
        [Serializable, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class DelayFreeUncheckedCallback
        {
            /// <summary>
            /// Callback applied to sender then args when an unchecked delegate fires.
            /// </summary>
            public FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback;
            public DelayFreeUncheckedCallback(FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }
            internal void Invoke(object sender, System.Windows.RoutedEventArgs e)
            {
                // InvokeFast passes both arguments; the unit result is dropped.
                FSharpFunc<object, System.Windows.RoutedEventArgs>.InvokeFast<Unit>(callback, sender, e);
            }
        }
        /// <summary>
        /// Stateless factory; a new DelayFreeUncheckedCallback backs every delegate it returns.
        /// </summary>
        [Serializable]
        internal class DelayFreeUncheckedHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>>, System.Windows.RoutedEventHandler>
        {
            internal DelayFreeUncheckedHandlerFactory()
            {
            }
            public override System.Windows.RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback)
            {
                // Callers must keep this delegate to remove it later.
                return new System.Windows.RoutedEventHandler(new EventBindings2.DelayFreeUncheckedCallback(callback).Invoke);
            }
        }
        /// <summary>
        /// A second handler over the window, named for unchecking, whose Invoke calls the same
        /// window method as DelayFreeCheckBoxClickHandler.
        /// </summary>
        [Serializable]
        internal class DelayFreeCheckBoxUncheckedHandler : FSharpFunc<System.Windows.RoutedEventArgs, Unit>
        {
            public HeapAnalyzer.MainWindow @this;
            internal DelayFreeCheckBoxUncheckedHandler(HeapAnalyzer.MainWindow @this)
            {
                this.@this = @this;
            }
            public override Unit Invoke(System.Windows.RoutedEventArgs e)
            {
                // This routes to the same window method as the Checked handler, so checking and
                // unchecking the box both run DelayFreeCheckBox_Clicked. That method must read the
                // box's current state itself rather than assume which way it changed.
                this.@this.DelayFreeCheckBox_Clicked<System.Windows.RoutedEventArgs>(e);
                return null;
            }
        }
        /// <summary>
        /// Does the same Checked subscription as DelayFreeCheckedAttacher; the check box it affects
        /// is the one passed to the constructor.
        /// </summary>
        internal class CheckBoxCheckedAttacher : FSharpFunc<System.Windows.RoutedEventHandler, Unit>
        {
            public System.Windows.Controls.CheckBox eventTarget;
            internal CheckBoxCheckedAttacher(System.Windows.Controls.CheckBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(System.Windows.RoutedEventHandler eventDelegate)
            {
                // Adds the delegate to Checked; removal needs CheckBoxCheckedDetacher with the
                // same instance.
                eventTarget.Checked += eventDelegate;
                return null;
            }
        }
        /// <summary>
        /// Counterpart to CheckBoxCheckedAttacher on the same check box.
        /// </summary>
        internal class CheckBoxCheckedDetacher : FSharpFunc<System.Windows.RoutedEventHandler, Unit>
        {
            public System.Windows.Controls.CheckBox eventTarget;
            internal CheckBoxCheckedDetacher(System.Windows.Controls.CheckBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(System.Windows.RoutedEventHandler eventDelegate)
            {
                // Removes only a registration equal to this delegate; otherwise the handlers stay
                // as they were.
                eventTarget.Checked -= eventDelegate;
                return null;
            }
        }
        /// <summary>
        /// Wrapper whose Invoke is the target of delegates built by DebugBreakHandlerFactory; one
        /// instance is made per delegate.
        /// </summary>
        [Serializable, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class DebugBreakCallback
        {
            public FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback;
            public DebugBreakCallback(FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }
            internal void Invoke(object sender, System.Windows.RoutedEventArgs e)
            {
                // Applies the callback to sender and args; the unit result is discarded.
                FSharpFunc<object, System.Windows.RoutedEventArgs>.InvokeFast<Unit>(callback, sender, e);
            }
        }
        /// <summary>
        /// Builds a new DebugBreakCallback and delegate on each Invoke, so results from separate
        /// calls are never equal.
        /// </summary>
        [Serializable]
        internal class DebugBreakHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>>, System.Windows.RoutedEventHandler>
        {
            internal DebugBreakHandlerFactory()
            {
            }
            public override System.Windows.RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<System.Windows.RoutedEventArgs, Unit>> callback)
            {
                return new System.Windows.RoutedEventHandler(new EventBindings2.DebugBreakCallback(callback).Invoke);
            }
        }
        /// <summary>
        /// Holds the window and passes args to DebugBreakCheckBox_Clicked.
        /// </summary>
        [Serializable]
        internal class DebugBreakCheckBoxClickHandler : FSharpFunc<System.Windows.RoutedEventArgs, Unit>
        {
            public HeapAnalyzer.MainWindow @this;
            internal DebugBreakCheckBoxClickHandler(HeapAnalyzer.MainWindow @this)
            {
                this.@this = @this;
            }
            public override Unit Invoke(System.Windows.RoutedEventArgs e)
            {
                // Nothing here tells whether the box was checked or unchecked; e.RoutedEvent shows
                // which event fired if the window method needs it.
                this.@this.DebugBreakCheckBox_Clicked<System.Windows.RoutedEventArgs>(e);
                return null;
            }
        }
        /// <summary>
        /// Subscribes to one check box's Unchecked event, which is raised when IsChecked becomes
        /// false.
        /// </summary>
        internal class DebugBreakUncheckedAttacher : FSharpFunc<System.Windows.RoutedEventHandler, Unit>
        {
            public System.Windows.Controls.CheckBox eventTarget;
            internal DebugBreakUncheckedAttacher(System.Windows.Controls.CheckBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(System.Windows.RoutedEventHandler eventDelegate)
            {
                // Adds one registration per call; pair it with DebugBreakUncheckedDetacher to
                // remove it.
                eventTarget.Unchecked += eventDelegate;
                return null;
            }
        }
        /// <summary>
        /// Removes what DebugBreakUncheckedAttacher added, given the same check box and delegate
        /// instance.
        /// </summary>
        internal class DebugBreakUncheckedDetacher : FSharpFunc<System.Windows.RoutedEventHandler, Unit>
        {
            public System.Windows.Controls.CheckBox eventTarget;
            internal DebugBreakUncheckedDetacher(System.Windows.Controls.CheckBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(System.Windows.RoutedEventHandler eventDelegate)
            {
                // If the delegate is not subscribed, the handlers stay the same and no error is
                // raised.
                eventTarget.Unchecked -= eventDelegate;
                return null;
            }
        }
    }
}
