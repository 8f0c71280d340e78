/*
 * Connects F# event wiring to WPF events on the main window's buttons, list view, combo boxes and
 * tab control. For each event there is an attacher and a detacher that add or remove a given
 * delegate on a stored control. A factory wraps a curried (sender, then args) F# function into the
 * matching WPF delegate through a forwarder object. A call object drops the sender and hands the
 * args to one MainWindow handler. An event thus flows from the control to the forwarder, through
 * InvokeFast to the curried callback, and on to a MainWindow method. A detacher only removes a
 * delegate equal to one that was attached, so the wiring code must keep each delegate the factory
 * returns.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using HeapAnalyzer;
using Microsoft.FSharp.Core;

namespace EventBindings
{
  internal static partial class EventBindings2
  {
    /// <summary>
    /// Builds a RoutedEventHandler around the callback. It uses the same HeapDumpRoutedForwarder as
    /// HeapDumpRoutedHandlerFactory, so both factories give equivalent handlers for one callback.
    /// </summary>
    [Serializable]
    internal class HeapDumpClickHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>
    {
      internal HeapDumpClickHandlerFactory()
      {
      }

      /// <summary>
      /// A new forwarder is made per call, so two calls with one callback give delegates that
      /// compare unequal.
      /// </summary>
      public override RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
      {
        return new RoutedEventHandler(new HeapDumpRoutedForwarder(callback).Invoke);
      }
    }

    /// <summary>
    /// Has no constructor. The window field must be assigned before Invoke runs, or the call throws
    /// NullReferenceException.
    /// </summary>
    [Serializable]
    internal class HeapDumpClickCall : FSharpFunc<RoutedEventArgs, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public MainWindow @this;

      /// <summary>
      /// Only the routed args reach this point; the sender has already been used up by the curried
      /// application. The null return is how F# represents unit.
      /// </summary>
      public override Unit Invoke(RoutedEventArgs e)
      {
        this.@this.heapDumpHandler<RoutedEventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// Holds one ListView and adds whatever SelectionChangedEventHandler it is applied to.
    /// </summary>
    internal class ListViewSelectionAttacher : FSharpFunc<SelectionChangedEventHandler, Unit>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ListView eventTarget;

      internal ListViewSelectionAttacher(ListView eventTarget)
      {
        this.eventTarget = eventTarget;
      }

      /// <summary>
      /// Each call adds one more subscription. Attaching the same delegate twice makes it run twice
      /// per selection change, and one removal takes away only one of them.
      /// </summary>
      public override Unit Invoke(SelectionChangedEventHandler eventDelegate)
      {
        this.eventTarget.SelectionChanged += eventDelegate;
        return null;
      }
    }

    /// <summary>
    /// The counterpart of ListViewSelectionAttacher. Removing a delegate that was never added
    /// leaves the event unchanged.
    /// </summary>
    internal class ListViewSelectionDetacher : FSharpFunc<SelectionChangedEventHandler, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public ListView eventTarget;

      internal ListViewSelectionDetacher(ListView eventTarget)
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
    /// Holds the curried selection callback so that Invoke, with the SelectionChangedEventHandler
    /// signature, can serve as the delegate method.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    internal sealed class HeapDumpSelectionForwarder
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>> callback;

      public HeapDumpSelectionForwarder(FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>> callback)
      {
        this.callback = callback;
      }

      internal void Invoke(object sender, SelectionChangedEventArgs e)
      {
        // When the callback is an F# function built to take two arguments, both go in one call.
        // Otherwise it is applied to the sender and then the result is applied to the args.
        FSharpFunc<object, SelectionChangedEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
      }
    }

    [Serializable]
    internal class HeapDumpSelectionHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>>, SelectionChangedEventHandler>
    {
      internal HeapDumpSelectionHandlerFactory()
      {
      }

      /// <summary>
      /// Each call gives a new delegate whose target is a fresh forwarder.
      /// </summary>
      public override SelectionChangedEventHandler Invoke(FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>> callback)
      {
        return new SelectionChangedEventHandler(new HeapDumpSelectionForwarder(callback).Invoke);
      }
    }

    /// <summary>
    /// Feeds list selection changes into the window's heap dump selection handler. The field must
    /// be set before use, since there is no constructor.
    /// </summary>
    [Serializable]
    internal class HeapDumpSelectionCall : FSharpFunc<SelectionChangedEventArgs, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public MainWindow @this;

      public override Unit Invoke(SelectionChangedEventArgs e)
      {
        // The generic argument fixes the handler's event-args type to SelectionChangedEventArgs.
        this.@this.heapDumpSelectionChangeHandler<SelectionChangedEventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// The same add pattern as the ListView attacher, but for a ComboBox. ComboBox and ListView
    /// share the SelectionChanged event through Selector.
    /// </summary>
    internal class ComboBoxSelectionAttacher : FSharpFunc<SelectionChangedEventHandler, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public ComboBox eventTarget;

      internal ComboBoxSelectionAttacher(ComboBox eventTarget)
      {
        this.eventTarget = eventTarget;
      }

      public override Unit Invoke(SelectionChangedEventHandler eventDelegate)
      {
        this.eventTarget.SelectionChanged += eventDelegate;
        return null;
      }
    }

    internal class ComboBoxSelectionDetacher : FSharpFunc<SelectionChangedEventHandler, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public ComboBox eventTarget;

      internal ComboBoxSelectionDetacher(ComboBox eventTarget)
      {
        this.eventTarget = eventTarget;
      }

      /// <summary>
      /// Detaching affects only this one ComboBox, even if the same delegate was attached to other
      /// controls.
      /// </summary>
      public override Unit Invoke(SelectionChangedEventHandler eventDelegate)
      {
        this.eventTarget.SelectionChanged -= eventDelegate;
        return null;
      }
    }

    /// <summary>
    /// Has the same shape as HeapDumpSelectionForwarder. Delegates built from the two are still
    /// unequal, because their targets differ.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    internal sealed class TargetSelectionForwarder
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>> callback;

      public TargetSelectionForwarder(FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>> callback)
      {
        this.callback = callback;
      }

      internal void Invoke(object sender, SelectionChangedEventArgs e)
      {
        FSharpFunc<object, SelectionChangedEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
      }
    }

    [Serializable]
    internal class TargetSelectionHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>>, SelectionChangedEventHandler>
    {
      internal TargetSelectionHandlerFactory()
      {
      }

      /// <summary>
      /// The result is a SelectionChangedEventHandler, ready for ComboBoxSelectionAttacher or
      /// ListViewSelectionAttacher.
      /// </summary>
      public override SelectionChangedEventHandler Invoke(FSharpFunc<object, FSharpFunc<SelectionChangedEventArgs, Unit>> callback)
      {
        return new SelectionChangedEventHandler(new TargetSelectionForwarder(callback).Invoke);
      }
    }

    /// <summary>
    /// Sends selection changes to the window's target selection handler. The window field is
    /// assigned from outside, as with the other call objects that have no constructor.
    /// </summary>
    [Serializable]
    internal class TargetSelectionCall : FSharpFunc<SelectionChangedEventArgs, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public MainWindow @this;

      public override Unit Invoke(SelectionChangedEventArgs e)
      {
        this.@this.targetSelectionChangeHandler<SelectionChangedEventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// Works on any Button. Which handler it adds depends only on the delegate passed to Invoke.
    /// </summary>
    internal class ButtonClickAttacher : FSharpFunc<RoutedEventHandler, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public Button eventTarget;

      internal ButtonClickAttacher(Button eventTarget)
      {
        this.eventTarget = eventTarget;
      }

      public override Unit Invoke(RoutedEventHandler eventDelegate)
      {
        // Click is a routed event, so the handler is registered on this button alone and runs when
        // the Click event raised on this button reaches it.
        this.eventTarget.Click += eventDelegate;
        return null;
      }
    }

    internal class ButtonClickDetacher : FSharpFunc<RoutedEventHandler, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public Button eventTarget;

      internal ButtonClickDetacher(Button eventTarget)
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
    /// Shared by HeapDumpClickHandlerFactory and HeapDumpRoutedHandlerFactory. Its Invoke matches
    /// RoutedEventHandler.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    internal sealed class HeapDumpRoutedForwarder
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback;

      public HeapDumpRoutedForwarder(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
      {
        this.callback = callback;
      }

      internal void Invoke(object sender, RoutedEventArgs e)
      {
        FSharpFunc<object, RoutedEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
      }
    }

    [Serializable]
    internal class HeapDumpRoutedHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>
    {
      internal HeapDumpRoutedHandlerFactory()
      {
      }

      public override RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
      {
        return new RoutedEventHandler(new HeapDumpRoutedForwarder(callback).Invoke);
      }
    }

    /// <summary>
    /// Sends the routed args to the window's explore-dumps handler. The window field must be set
    /// before Invoke.
    /// </summary>
    [Serializable]
    internal class ExploreDumpsCall : FSharpFunc<RoutedEventArgs, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public MainWindow @this;

      public override Unit Invoke(RoutedEventArgs e)
      {
        this.@this.exploreDumpsHandler<RoutedEventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// Has the same effect as ButtonClickAttacher. It is a separate type with its own stored
    /// button.
    /// </summary>
    internal class ExploreDumpsClickAttacher : FSharpFunc<RoutedEventHandler, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public Button eventTarget;

      internal ExploreDumpsClickAttacher(Button eventTarget)
      {
        this.eventTarget = eventTarget;
      }

      public override Unit Invoke(RoutedEventHandler eventDelegate)
      {
        this.eventTarget.Click += eventDelegate;
        return null;
      }
    }

    internal class ExploreDumpsClickDetacher : FSharpFunc<RoutedEventHandler, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public Button eventTarget;

      internal ExploreDumpsClickDetacher(Button eventTarget)
      {
        this.eventTarget = eventTarget;
      }

      /// <summary>
      /// Removes only a delegate equal to the one attached, meaning the same target object and
      /// method.
      /// </summary>
      public override Unit Invoke(RoutedEventHandler eventDelegate)
      {
        this.eventTarget.Click -= eventDelegate;
        return null;
      }
    }

    /// <summary>
    /// Wraps the curried search callback for use as a RoutedEventHandler.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    internal sealed class SearchForwarder
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback;

      public SearchForwarder(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
      {
        this.callback = callback;
      }

      internal void Invoke(object sender, RoutedEventArgs e)
      {
        FSharpFunc<object, RoutedEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
      }
    }

    [Serializable]
    internal class SearchHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>
    {
      internal SearchHandlerFactory()
      {
      }

      public override RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
      {
        return new RoutedEventHandler(new SearchForwarder(callback).Invoke);
      }
    }

    /// <summary>
    /// Unlike the call objects that have no constructor, this one receives its window at
    /// construction, so it is ready to use at once.
    /// </summary>
    [Serializable]
    internal class SearchCall : FSharpFunc<RoutedEventArgs, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public MainWindow @this;
      internal SearchCall(MainWindow @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(RoutedEventArgs e)
      {
        // Only the routed args are passed; the handler gets no sender.
        this.@this.srchBtnHandler<RoutedEventArgs>(e);
        return null;
      }
    }

    internal class SearchClickAttacher : FSharpFunc<RoutedEventHandler, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public Button eventTarget;

      internal SearchClickAttacher(Button eventTarget)
      {
        this.eventTarget = eventTarget;
      }

      public override Unit Invoke(RoutedEventHandler eventDelegate)
      {
        this.eventTarget.Click += eventDelegate;
        return null;
      }
    }

    internal class SearchClickDetacher : FSharpFunc<RoutedEventHandler, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public Button eventTarget;

      internal SearchClickDetacher(Button eventTarget)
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
    /// Has the same forwarding shape for the compare button's callback.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    internal sealed class CompareForwarder
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback;

      public CompareForwarder(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
      {
        this.callback = callback;
      }

      internal void Invoke(object sender, RoutedEventArgs e)
      {
        FSharpFunc<object, RoutedEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
      }
    }

    [Serializable]
    internal class CompareHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>
    {
      internal CompareHandlerFactory()
      {
      }

      public override RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
      {
        return new RoutedEventHandler(new CompareForwarder(callback).Invoke);
      }
    }

    /// <summary>
    /// Binds the compare button's args to the window's compare handler. The window is fixed at
    /// construction.
    /// </summary>
    [Serializable]
    internal class CompareCall : FSharpFunc<RoutedEventArgs, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public MainWindow @this;
      internal CompareCall(MainWindow @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(RoutedEventArgs e)
      {
        this.@this.compareBtnHandler<RoutedEventArgs>(e);
        return null;
      }
    }

    internal class CompareClickAttacher : FSharpFunc<RoutedEventHandler, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public Button eventTarget;

      internal CompareClickAttacher(Button eventTarget)
      {
        this.eventTarget = eventTarget;
      }

      public override Unit Invoke(RoutedEventHandler eventDelegate)
      {
        this.eventTarget.Click += eventDelegate;
        return null;
      }
    }

    internal class CompareClickDetacher : FSharpFunc<RoutedEventHandler, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public Button eventTarget;

      internal CompareClickDetacher(Button eventTarget)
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
    /// Wraps the curried import callback so it can be attached as a Click handler.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    internal sealed class ImportForwarder
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback;

      public ImportForwarder(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
      {
        this.callback = callback;
      }

      internal void Invoke(object sender, RoutedEventArgs e)
      {
        FSharpFunc<object, RoutedEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
      }
    }

    [Serializable]
    internal class ImportHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>
    {
      internal ImportHandlerFactory()
      {
      }

      public override RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
      {
        return new RoutedEventHandler(new ImportForwarder(callback).Invoke);
      }
    }

    /// <summary>
    /// Relays the import button's Click args to the window's import handler.
    /// </summary>
    [Serializable]
    internal class ImportCall : FSharpFunc<RoutedEventArgs, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public MainWindow @this;
      internal ImportCall(MainWindow @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(RoutedEventArgs e)
      {
        this.@this.importButtonHandler<RoutedEventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// DropDownOpened is a plain EventHandler event, so this attacher takes EventHandler rather
    /// than a routed-event delegate.
    /// </summary>
    internal class ComboBoxDropDownOpenedAttacher : FSharpFunc<EventHandler, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public ComboBox eventTarget;

      internal ComboBoxDropDownOpenedAttacher(ComboBox eventTarget)
      {
        this.eventTarget = eventTarget;
      }

      public override Unit Invoke(EventHandler eventDelegate)
      {
        // The handler runs each time the drop-down opens, not once. Each attach adds one more call
        // per opening.
        this.eventTarget.DropDownOpened += eventDelegate;
        return null;
      }
    }

    internal class ComboBoxDropDownOpenedDetacher : FSharpFunc<EventHandler, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public ComboBox eventTarget;

      internal ComboBoxDropDownOpenedDetacher(ComboBox eventTarget)
      {
        this.eventTarget = eventTarget;
      }

      public override Unit Invoke(EventHandler eventDelegate)
      {
        this.eventTarget.DropDownOpened -= eventDelegate;
        return null;
      }
    }

    /// <summary>
    /// Wraps a curried callback whose second argument is plain EventArgs, matching the EventHandler
    /// signature.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Closure)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    internal sealed class RefreshTargetsForwarder
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback;

      public RefreshTargetsForwarder(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
      {
        this.callback = callback;
      }

      internal void Invoke(object sender, EventArgs e)
      {
        FSharpFunc<object, EventArgs>.InvokeFast<Unit>(this.callback, sender, e);
      }
    }

    [Serializable]
    internal class RefreshTargetsHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler>
    {
      internal RefreshTargetsHandlerFactory()
      {
      }

      public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
      {
        // Gives an EventHandler that fits ComboBoxDropDownOpenedAttacher.
        return new EventHandler(new RefreshTargetsForwarder(callback).Invoke);
      }
    }

    /// <summary>
    /// Passes plain EventArgs to the window's RefreshTargets method. The window is fixed at
    /// construction.
    /// </summary>
    [Serializable]
    internal class RefreshTargetsCall : FSharpFunc<EventArgs, Unit>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public MainWindow @this;
      internal RefreshTargetsCall(MainWindow @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(EventArgs e)
      {
        this.@this.RefreshTargets<EventArgs>(e);
        return null;
      }
    }

    internal partial class TabSelectionAdder : FSharpFunc<SelectionChangedEventHandler, Unit>
    {
      /// <summary>
      /// The tab control this adder was built for. It is stored once by the constructor.
      /// </summary>
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public TabControl eventTarget;

      internal TabSelectionAdder(TabControl eventTarget)
      {
        this.eventTarget = eventTarget;
      }
    }
  }
}
