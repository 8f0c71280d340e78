/*
 * Wires WPF control events (tab and combo selection changes, window closing, and five button
 * clicks) to handler methods on MainWindow through small F# function objects. Each event has an
 * adder and a remover, which take a ready .NET delegate and subscribe or unsubscribe it. A handler
 * factory turns a curried callback of sender then args into that delegate by wrapping it in a
 * closure object whose Invoke has the event's (sender, args) signature. A forwarder holding the
 * MainWindow is the args-only step, passing the args to one MainWindow method. The caller must
 * keep the delegate a factory returns and hand that same instance to the remover.
 */
namespace EventBindings
{
    using HeapAnalyzer;
    using Microsoft.FSharp.Core;
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;

    internal static partial class EventBindings2
    {
        internal partial class TabSelectionAdder : FSharpFunc<SelectionChangedEventHandler, Unit>
        {
            /// <summary>
            /// Subscribes the delegate to the tab control's SelectionChanged and returns null,
            /// which is how the F# unit value is carried, so the caller gets unit back.
            /// </summary>
            public override Unit Invoke(SelectionChangedEventHandler eventDelegate)
            {
                // Events are multicast, so adding the same delegate twice makes it run twice per
                // selection change, and one later removal takes off only one of those copies.
                this.eventTarget.SelectionChanged += eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Counterpart of TabSelectionAdder: unsubscribes a delegate from a tab control's
        /// SelectionChanged, holding that control from construction.
        /// </summary>
        internal class TabSelectionRemover : FSharpFunc<SelectionChangedEventHandler, Unit>
        {
            /// <summary>
            /// Tab control whose event is unsubscribed; set only by the constructor and never
            /// changed afterwards in this class.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public System.Windows.Controls.TabControl eventTarget;

            internal TabSelectionRemover(System.Windows.Controls.TabControl eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Unit Invoke(SelectionChangedEventHandler eventDelegate)
            {
                // Removal matches by delegate equality, meaning the same target object and method.
                // A delegate from a second factory call wraps a different closure, so it never
                // matches, and the removal silently does nothing.
                this.eventTarget.SelectionChanged -= eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Adapts a curried callback to the two-argument shape of SelectionChangedEventHandler, so
        /// the factory can build a delegate from Invoke as a method group.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Closure), Serializable, SpecialName, StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
        internal sealed class SelectionChangedClosure
        {
            /// <summary>
            /// Curried callback: applied to the sender it gives a function that takes the selection
            /// args and returns unit.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>> callback;

            public SelectionChangedClosure(FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, SelectionChangedEventArgs e)
            {
                // InvokeFast passes both arguments in one call when the callback supports a direct
                // two-argument call, and otherwise applies the sender first and then the args; the
                // unit result is dropped.
                FSharpFunc<object, SelectionChangedEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
            }
        }

        /// <summary>
        /// Turns a curried selection callback into a SelectionChangedEventHandler that can be
        /// passed to TabSelectionAdder or TabSelectionRemover.
        /// </summary>
        [Serializable]
        internal class SelectionChangedHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>>, SelectionChangedEventHandler>
        {
            internal SelectionChangedHandlerFactory()
            {
            }

            public override SelectionChangedEventHandler Invoke(FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>> callback)
            {
                // Every call builds a new closure and a new delegate, so two calls with the same
                // callback give delegates that are not equal for removal.
                return new SelectionChangedEventHandler(new EventBindings2.SelectionChangedClosure(callback).Invoke);
            }
        }

        /// <summary>
        /// The args-only step for tab selection changes; the sender is not passed to it, so the
        /// MainWindow handler sees only the event args.
        /// </summary>
        [Serializable]
        internal class TabSelectionForwarder : FSharpFunc<SelectionChangedEventArgs, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public MainWindow @this;
            /// <summary>
            /// Keeps the window whose handler receives every selection change this forwarder sees.
            /// </summary>
            internal TabSelectionForwarder(MainWindow @this)
            {
                this.@this = @this;
            }

            public override Unit Invoke(SelectionChangedEventArgs e)
            {
                // Calls the window's generic handler with SelectionChangedEventArgs as the type
                // argument; any exception it throws goes back out through the event raise.
                this.@this.tabCtrlClkEvtHdlr<SelectionChangedEventArgs>(e);
                return null;
            }
        }

        /// <summary>
        /// Same as TabSelectionAdder but for a ComboBox's SelectionChanged; both controls use the
        /// same SelectionChangedEventHandler type.
        /// </summary>
        internal class ComboSelectionAdder : FSharpFunc<SelectionChangedEventHandler, Unit>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public System.Windows.Controls.ComboBox eventTarget;

            internal ComboSelectionAdder(System.Windows.Controls.ComboBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Unit Invoke(SelectionChangedEventHandler eventDelegate)
            {
                this.eventTarget.SelectionChanged += eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Unsubscribes from a ComboBox's SelectionChanged; like the tab remover, it removes only a
        /// delegate equal to one that was added.
        /// </summary>
        internal class ComboSelectionRemover : FSharpFunc<SelectionChangedEventHandler, Unit>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public System.Windows.Controls.ComboBox eventTarget;

            internal ComboSelectionRemover(System.Windows.Controls.ComboBox eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Unit Invoke(SelectionChangedEventHandler eventDelegate)
            {
                this.eventTarget.SelectionChanged -= eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Same adapter as SelectionChangedClosure, paired with the combo box factory; it turns the
        /// curried callback into the (sender, args) method a delegate needs.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Closure), Serializable, SpecialName, StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
        internal sealed class ComboSelectionClosure
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>> callback;

            public ComboSelectionClosure(FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, SelectionChangedEventArgs e)
            {
                // Applies sender and args to the curried callback, in one call when possible, and
                // drops the unit result.
                FSharpFunc<object, SelectionChangedEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
            }
        }

        /// <summary>
        /// Builds a new SelectionChangedEventHandler around a new ComboSelectionClosure on every
        /// call; keep the result for the matching ComboSelectionRemover.
        /// </summary>
        [Serializable]
        internal class ComboSelectionHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>>, SelectionChangedEventHandler>
        {
            internal ComboSelectionHandlerFactory()
            {
            }

            public override SelectionChangedEventHandler Invoke(FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>> callback)
            {
                return new SelectionChangedEventHandler(new EventBindings2.ComboSelectionClosure(callback).Invoke);
            }
        }

        /// <summary>
        /// The args-only step for combo selection changes; drops the sender and calls the window's
        /// combo handler.
        /// </summary>
        [Serializable]
        internal class ComboSelectionForwarder : FSharpFunc<SelectionChangedEventArgs, Unit>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public MainWindow @this;
            internal ComboSelectionForwarder(MainWindow @this)
            {
                this.@this = @this;
            }

            public override Unit Invoke(SelectionChangedEventArgs e)
            {
                // Type argument SelectionChangedEventArgs fixes which instantiation of the generic
                // handler runs.
                this.@this.cboCtrlClkEvtHdlr<SelectionChangedEventArgs>(e);
                return null;
            }
        }

        /// <summary>
        /// Subscribes to Window.Closed, a plain EventHandler event with EventArgs rather than a
        /// routed event.
        /// </summary>
        internal class WindowClosedAdder : FSharpFunc<System.EventHandler, Unit>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public System.Windows.Window eventTarget;
            internal WindowClosedAdder(System.Windows.Window eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(EventHandler eventDelegate)
            {
                this.eventTarget.Closed += eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Unsubscribes from Window.Closed; needs the exact delegate instance that was added.
        /// </summary>
        internal class WindowClosedRemover : FSharpFunc<System.EventHandler, Unit>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public System.Windows.Window eventTarget;
            internal WindowClosedRemover(System.Windows.Window eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(EventHandler eventDelegate)
            {
                this.eventTarget.Closed -= eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Adapts a curried callback of sender then EventArgs to the EventHandler signature used by
        /// Window.Closed.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Closure), Serializable, SpecialName, StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
        internal sealed class WindowClosedClosure
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback;

            public WindowClosedClosure(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, EventArgs e)
            {
                // Applies both arguments to the curried callback and drops its unit result.
                FSharpFunc<object, EventArgs>.InvokeFast<Unit>(this.callback, sender, e);
            }
        }

        /// <summary>
        /// Wraps a curried close callback in a new closure and returns an EventHandler bound to its
        /// Invoke; each call gives a distinct delegate.
        /// </summary>
        [Serializable]
        internal class WindowClosedHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler>
        {
            internal WindowClosedHandlerFactory()
            {
            }

            public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
            {
                return new EventHandler(new EventBindings2.WindowClosedClosure(callback).Invoke);
            }
        }

        /// <summary>
        /// The args-only step for the window's Closed event; calls the window's close handler with
        /// the EventArgs and ignores the sender.
        /// </summary>
        [Serializable]
        internal class WindowCloseForwarder : FSharpFunc<EventArgs, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public MainWindow @this;
            internal WindowCloseForwarder(MainWindow @this)
            {
                this.@this = @this;
            }

            public override Unit Invoke(EventArgs e)
            {
                this.@this.windowCloseEvtHdlr<EventArgs>(e);
                return null;
            }
        }

        /// <summary>
        /// Subscribes a RoutedEventHandler to a Button's Click. The NegDiff, PosDiff, ZeroDiff and
        /// ResetDiff adders have identical code, so which button is wired depends only on the
        /// Button passed to the constructor.
        /// </summary>
        internal class ButtonClickAdder : FSharpFunc<RoutedEventHandler, Unit>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public System.Windows.Controls.Button eventTarget;
            internal ButtonClickAdder(System.Windows.Controls.Button eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(RoutedEventHandler eventDelegate)
            {
                this.eventTarget.Click += eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Unsubscribes from a Button's Click; removes a handler only when it is given the same
        /// delegate that was added.
        /// </summary>
        internal class ButtonClickRemover : FSharpFunc<RoutedEventHandler, Unit>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public System.Windows.Controls.Button eventTarget;
            internal ButtonClickRemover(System.Windows.Controls.Button eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(RoutedEventHandler eventDelegate)
            {
                this.eventTarget.Click -= eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Adapts a curried callback of sender then RoutedEventArgs to RoutedEventHandler; the
        /// PosDiff, ZeroDiff and ResetDiff closures have the same code.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Closure), Serializable, SpecialName, StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
        internal sealed class NegDiffClickClosure
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback;

            public NegDiffClickClosure(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, RoutedEventArgs e)
            {
                // For a routed Click, the sender is the element the handler was attached to; it
                // and the args go to the callback, in one call when possible.
                FSharpFunc<object, RoutedEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
            }
        }

        /// <summary>
        /// Builds a RoutedEventHandler around a new NegDiffClickClosure on each call, for use with
        /// the NegDiff adder and remover.
        /// </summary>
        [Serializable]
        internal class NegDiffClickHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>
        {
            internal NegDiffClickHandlerFactory()
            {
            }

            public override RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
            {
                return new RoutedEventHandler(new EventBindings2.NegDiffClickClosure(callback).Invoke);
            }
        }

        /// <summary>
        /// Click forwarder that drops the sender and passes the RoutedEventArgs to the window's
        /// negDiffHdlr.
        /// </summary>
        [Serializable]
        internal class NegDiffForwarder : FSharpFunc<RoutedEventArgs, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public MainWindow @this;
            internal NegDiffForwarder(MainWindow @this)
            {
                this.@this = @this;
            }

            public override Unit Invoke(RoutedEventArgs e)
            {
                // Runs the window's negDiffHdlr with RoutedEventArgs as the type argument; returns
                // unit as null.
                this.@this.negDiffHdlr<RoutedEventArgs>(e);
                return null;
            }
        }

        /// <summary>
        /// Adds a delegate to the given button's Click; its code is the same as ButtonClickAdder's.
        /// </summary>
        internal class NegDiffClickAdder : FSharpFunc<RoutedEventHandler, Unit>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public System.Windows.Controls.Button eventTarget;
            internal NegDiffClickAdder(System.Windows.Controls.Button eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(RoutedEventHandler eventDelegate)
            {
                this.eventTarget.Click += eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Removes a delegate from the given button's Click; it must be the same instance that was
        /// added.
        /// </summary>
        internal class NegDiffClickRemover : FSharpFunc<RoutedEventHandler, Unit>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public System.Windows.Controls.Button eventTarget;
            internal NegDiffClickRemover(System.Windows.Controls.Button eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(RoutedEventHandler eventDelegate)
            {
                this.eventTarget.Click -= eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Same curried-to-delegate adapter as NegDiffClickClosure, used by
        /// PosDiffClickHandlerFactory.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Closure), Serializable, SpecialName, StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
        internal sealed class PosDiffClickClosure
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback;

            public PosDiffClickClosure(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, RoutedEventArgs e)
            {
                FSharpFunc<object, RoutedEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
            }
        }

        /// <summary>
        /// Each call gives a new RoutedEventHandler over a new PosDiffClickClosure.
        /// </summary>
        [Serializable]
        internal class PosDiffClickHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>
        {
            internal PosDiffClickHandlerFactory()
            {
            }

            public override RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
            {
                return new RoutedEventHandler(new EventBindings2.PosDiffClickClosure(callback).Invoke);
            }
        }

        /// <summary>
        /// Click forwarder that ignores the sender and calls the window's posDiffHdlr with the
        /// args.
        /// </summary>
        [Serializable]
        internal class PosDiffForwarder : FSharpFunc<RoutedEventArgs, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public MainWindow @this;
            internal PosDiffForwarder(MainWindow @this)
            {
                this.@this = @this;
            }

            public override Unit Invoke(RoutedEventArgs e)
            {
                this.@this.posDiffHdlr<RoutedEventArgs>(e);
                return null;
            }
        }

        /// <summary>
        /// Adds a delegate to the Click of the button it was built with.
        /// </summary>
        internal class PosDiffClickAdder : FSharpFunc<RoutedEventHandler, Unit>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public System.Windows.Controls.Button eventTarget;
            internal PosDiffClickAdder(System.Windows.Controls.Button eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(RoutedEventHandler eventDelegate)
            {
                this.eventTarget.Click += eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Removes a delegate from the Click of the button it was built with.
        /// </summary>
        internal class PosDiffClickRemover : FSharpFunc<RoutedEventHandler, Unit>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public System.Windows.Controls.Button eventTarget;
            internal PosDiffClickRemover(System.Windows.Controls.Button eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(RoutedEventHandler eventDelegate)
            {
                this.eventTarget.Click -= eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Curried-to-delegate adapter used by ZeroDiffClickHandlerFactory.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Closure), Serializable, SpecialName, StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
        internal sealed class ZeroDiffClickClosure
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback;

            public ZeroDiffClickClosure(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, RoutedEventArgs e)
            {
                FSharpFunc<object, RoutedEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
            }
        }

        /// <summary>
        /// Each call gives a new RoutedEventHandler over a new ZeroDiffClickClosure.
        /// </summary>
        [Serializable]
        internal class ZeroDiffClickHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>
        {
            internal ZeroDiffClickHandlerFactory()
            {
            }

            public override RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
            {
                return new RoutedEventHandler(new EventBindings2.ZeroDiffClickClosure(callback).Invoke);
            }
        }

        /// <summary>
        /// Click forwarder that ignores the sender and calls the window's zeroDiffHdlr with the
        /// args.
        /// </summary>
        [Serializable]
        internal class ZeroDiffForwarder : FSharpFunc<RoutedEventArgs, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public MainWindow @this;
            internal ZeroDiffForwarder(MainWindow @this)
            {
                this.@this = @this;
            }

            public override Unit Invoke(RoutedEventArgs e)
            {
                this.@this.zeroDiffHdlr<RoutedEventArgs>(e);
                return null;
            }
        }

        /// <summary>
        /// Adds a delegate to the Click of the button it was built with.
        /// </summary>
        internal class ZeroDiffClickAdder : FSharpFunc<RoutedEventHandler, Unit>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public System.Windows.Controls.Button eventTarget;
            internal ZeroDiffClickAdder(System.Windows.Controls.Button eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(RoutedEventHandler eventDelegate)
            {
                this.eventTarget.Click += eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Removes a delegate from the Click of the button it was built with.
        /// </summary>
        internal class ZeroDiffClickRemover : FSharpFunc<RoutedEventHandler, Unit>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public System.Windows.Controls.Button eventTarget;
            internal ZeroDiffClickRemover(System.Windows.Controls.Button eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(RoutedEventHandler eventDelegate)
            {
                this.eventTarget.Click -= eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Curried-to-delegate adapter used by ResetDiffClickHandlerFactory.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Closure), Serializable, SpecialName, StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
        internal sealed class ResetDiffClickClosure
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback;

            public ResetDiffClickClosure(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, RoutedEventArgs e)
            {
                FSharpFunc<object, RoutedEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
            }
        }

        /// <summary>
        /// Each call gives a new RoutedEventHandler over a new ResetDiffClickClosure.
        /// </summary>
        [Serializable]
        internal class ResetDiffClickHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>
        {
            internal ResetDiffClickHandlerFactory()
            {
            }

            public override RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
            {
                return new RoutedEventHandler(new EventBindings2.ResetDiffClickClosure(callback).Invoke);
            }
        }

        /// <summary>
        /// Click forwarder that ignores the sender and calls the window's resetDiffHdlr with the
        /// args.
        /// </summary>
        [Serializable]
        internal class ResetDiffForwarder : FSharpFunc<RoutedEventArgs, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public MainWindow @this;
            internal ResetDiffForwarder(MainWindow @this)
            {
                this.@this = @this;
            }

            public override Unit Invoke(RoutedEventArgs e)
            {
                this.@this.resetDiffHdlr<RoutedEventArgs>(e);
                return null;
            }
        }

        /// <summary>
        /// Adds a delegate to the Click of the button it was built with.
        /// </summary>
        internal class ResetDiffClickAdder : FSharpFunc<RoutedEventHandler, Unit>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public System.Windows.Controls.Button eventTarget;
            internal ResetDiffClickAdder(System.Windows.Controls.Button eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(RoutedEventHandler eventDelegate)
            {
                this.eventTarget.Click += eventDelegate;
                return null;
            }
        }

        /// <summary>
        /// Removes a delegate from the Click of the button it was built with.
        /// </summary>
        internal class ResetDiffClickRemover : FSharpFunc<RoutedEventHandler, Unit>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public System.Windows.Controls.Button eventTarget;
            internal ResetDiffClickRemover(System.Windows.Controls.Button eventTarget)
            {
                this.eventTarget = eventTarget;
            }
            public override Unit Invoke(RoutedEventHandler eventDelegate)
            {
                this.eventTarget.Click -= eventDelegate;
                return null;
            }
        }

        [CompilationMapping(SourceConstructFlags.Closure), Serializable, SpecialName, StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
        internal sealed partial class ClickClosureExtra
        {
            /// <summary>
            /// Curried click callback of the same shape as the other click closures: sender first,
            /// then RoutedEventArgs.
            /// </summary>
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback;
        }
    }
}
