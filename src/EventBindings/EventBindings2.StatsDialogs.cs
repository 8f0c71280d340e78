/*
 * Function objects that bind the main window's statistics options and the heap statistics dialog
 * to their handlers. Most of them hold the owning window or control and hand the event args to one
 * method on it. Polling works in stages. A tick object starts a fetch. A DoWork task carries a
 * uint id captured at construction and runs the matching update method for that id. A completion
 * object then queues UpdateHeapGrid for one HeapStatsType on the grid's dispatcher.
 * PollingStopThunk wraps StopPolling as a parameterless method that fits an Action.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using HeapAnalyzer;
using Microsoft.FSharp.Core;

namespace EventBindings
{
  internal static partial class EventBindings2
  {
    internal partial class BucketizerClickHandler
    {
      /// <summary>
      /// The window this click handler works on, set once by the constructor.
      /// </summary>
      public MainWindow @this;

      internal BucketizerClickHandler(MainWindow @this)
      {
        this.@this = @this;
      }
    }

    internal partial class TotalNodesTrackedTextChangedClosure
    {
      /// <summary>
      /// The window whose state the text-changed handling reads and updates. It is fixed at
      /// construction.
      /// </summary>
      public MainWindow @this;

      internal TotalNodesTrackedTextChangedClosure(MainWindow @this)
      {
        this.@this = @this;
      }
    }

    /// <summary>
    /// Binds the heap statistics button's Click args to the window's handler for it.
    /// </summary>
    [Serializable]
    internal class HeapStatClickForwarder : FSharpFunc<RoutedEventArgs, Unit>
    {
      public MainWindow @this;

      internal HeapStatClickForwarder(MainWindow @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(RoutedEventArgs e)
      {
        // Like the other forwarders here, it passes only the args and returns null as F# unit.
        this.@this.heapStat_ButtonClicked<RoutedEventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// The same pattern for the page heap statistics button.
    /// </summary>
    [Serializable]
    internal class HeapPageStatClickForwarder : FSharpFunc<RoutedEventArgs, Unit>
    {
      public MainWindow @this;

      internal HeapPageStatClickForwarder(MainWindow @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(RoutedEventArgs e)
      {
        this.@this.heapPageStat_ButtonClicked<RoutedEventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// The same pattern for the module statistics button.
    /// </summary>
    [Serializable]
    internal class HeapModuleStatClickForwarder : FSharpFunc<RoutedEventArgs, Unit>
    {
      public MainWindow @this;

      internal HeapModuleStatClickForwarder(MainWindow @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(RoutedEventArgs e)
      {
        this.@this.heapModuleStat_ButtonClicked<RoutedEventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// Holds the window and relays routed args to the memory fence checkbox handler.
    /// </summary>
    [Serializable]
    internal class MemoryFenceForwarder : FSharpFunc<RoutedEventArgs, Unit>
    {
      public MainWindow @this;

      internal MemoryFenceForwarder(MainWindow @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(RoutedEventArgs e)
      {
      // Bound to both Checked and Unchecked; the handler reads IsChecked itself.
        this.@this.MemoryFenceCheckBox_Clicked<RoutedEventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// Relays routed args to the malloc profile checkbox handler on the window.
    /// </summary>
    [Serializable]
    internal class MallocProfileForwarder : FSharpFunc<RoutedEventArgs, Unit>
    {
      public MainWindow @this;

      internal MallocProfileForwarder(MainWindow @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(RoutedEventArgs e)
      {
      // Bound to both Checked and Unchecked; the handler reads IsChecked itself.
        this.@this.MallocProfileCheckBox_Clicked<RoutedEventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// Relays routed args to the heap node debug checkbox handler.
    /// </summary>
    [Serializable]
    internal class HeapNodeDebugForwarder : FSharpFunc<RoutedEventArgs, Unit>
    {
      public MainWindow @this;

      internal HeapNodeDebugForwarder(MainWindow @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(RoutedEventArgs e)
      {
      // Bound to both Checked and Unchecked; the handler reads IsChecked itself.
        this.@this.HeapNodeDebugCheckbox_Clicked<RoutedEventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// Relays routed args to the class ID mapping checkbox handler.
    /// </summary>
    [Serializable]
    internal class ClassIdCheckBoxClickHandler : FSharpFunc<RoutedEventArgs, Unit>
    {
      public MainWindow @this;

      internal ClassIdCheckBoxClickHandler(MainWindow @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(RoutedEventArgs e)
      {
      // Bound to both Checked and Unchecked; the handler reads IsChecked itself.
        this.@this.ClassIDMappingCheckBox_Clicked<RoutedEventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// Relays routed args to the handler for keeping the default bucket size.
    /// </summary>
    [Serializable]
    internal class KeepDefaultBucketSizeClickHandler : FSharpFunc<RoutedEventArgs, Unit>
    {
      public MainWindow @this;

      internal KeepDefaultBucketSizeClickHandler(MainWindow @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(RoutedEventArgs e)
      {
      // Bound to both Checked and Unchecked; the handler reads IsChecked itself.
        this.@this.keepDefaultBucketSizeCheckBox_Clicked<RoutedEventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// TextChanged fires on every edit, so the handler runs once per keystroke or paste. It can
    /// meet in-between values, such as an empty box while a number is being retyped.
    /// </summary>
    [Serializable]
    internal class TotalBucketsTextChangedHandler : FSharpFunc<TextChangedEventArgs, Unit>
    {
      public MainWindow @this;

      internal TotalBucketsTextChangedHandler(MainWindow @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(TextChangedEventArgs e)
      {
        this.@this.TotalBucketsTextBox_TextChanged<TextChangedEventArgs>(e);
        return null;
      }
    }

    [Serializable]
    internal class StartHeapStatsClickClosure : FSharpFunc<RoutedEventArgs, Unit>
    {
      /// <summary>
      /// The heap statistics control that owns the start button and the polling state.
      /// </summary>
      public HeapStatsUserControl @this;

      internal StartHeapStatsClickClosure(HeapStatsUserControl @this)
      {
        this.@this = @this;
      }

      /// <summary>
      /// Starting is left wholly to startHeapStats_ButtonClicked. This object adds no state of its
      /// own.
      /// </summary>
      public override Unit Invoke(RoutedEventArgs e)
      {
        this.@this.startHeapStats_ButtonClicked<RoutedEventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// Binds the stop button to the control's stop handler.
    /// </summary>
    [Serializable]
    internal class StopHeapStatsClickClosure : FSharpFunc<RoutedEventArgs, Unit>
    {
      public HeapStatsUserControl @this;

      internal StopHeapStatsClickClosure(HeapStatsUserControl @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(RoutedEventArgs e)
      {
        this.@this.stopHeapStats_ButtonClicked<RoutedEventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// Binds the export button to the control's export handler.
    /// </summary>
    [Serializable]
    internal class ExportHeapStatsClickClosure : FSharpFunc<RoutedEventArgs, Unit>
    {
      public HeapStatsUserControl @this;

      internal ExportHeapStatsClickClosure(HeapStatsUserControl @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(RoutedEventArgs e)
      {
        this.@this.ExportHeapStats_ButtonClicked<RoutedEventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// Binds the import button to the control's import handler.
    /// </summary>
    [Serializable]
    internal class ImportHeapStatsClickClosure : FSharpFunc<RoutedEventArgs, Unit>
    {
      public HeapStatsUserControl @this;

      internal ImportHeapStatsClickClosure(HeapStatsUserControl @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(RoutedEventArgs e)
      {
        this.@this.ImportHeapStats_ButtonClicked<RoutedEventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// Takes CancelEventArgs, the type Window.Closing supplies. Setting Cancel to true there keeps
    /// the window open.
    /// </summary>
    [Serializable]
    internal class HeapStatsWindowCloseClosure : FSharpFunc<CancelEventArgs, Unit>
    {
      public HeapStatsUserControl @this;

      internal HeapStatsWindowCloseClosure(HeapStatsUserControl @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(CancelEventArgs e)
      {
        // Unlike the other targets in this file, this handler is not generic, so it is called with
        // no type argument.
        this.@this.HeapStatsWindowCloseEventHandler(e);
        return null;
      }
    }

    /// <summary>
    /// Takes plain EventArgs, the type Window.Closed supplies. Closed comes after Closing and
    /// cannot be cancelled.
    /// </summary>
    [Serializable]
    internal class StatsWindowClosedClosure : FSharpFunc<EventArgs, Unit>
    {
      public HeapStatsUserControl @this;

      internal StatsWindowClosedClosure(HeapStatsUserControl @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(EventArgs e)
      {
        this.@this.StatsWindowClosedEventHandler<EventArgs>(e);
        return null;
      }
    }

    /// <summary>
    /// Takes EventArgs, matching an EventHandler tick event.
    /// </summary>
    [Serializable]
    internal class AsyncHeapStatsInvoker : FSharpFunc<EventArgs, Unit>
    {
      public HeapStatsUserControl @this;

      internal AsyncHeapStatsInvoker(HeapStatsUserControl @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(EventArgs e)
      {
      // Each timer tick starts one fetch on a new worker.
        this.@this.AsyncHeapStats(e);
        return null;
      }
    }

    [Serializable]
    internal class UpdatePageHeapStatsClosure : FSharpFunc<DoWorkEventArgs, Unit>
    {
      public HeapStatsUserControl @this;
      /// <summary>
      /// The id is a value type copied in at construction, so each task keeps the id it was built
      /// with, even if the caller later moves on to another id.
      /// </summary>
      public uint id;

      internal UpdatePageHeapStatsClosure(HeapStatsUserControl @this, uint id)
      {
        this.@this = @this;
        this.id = id;
      }

      /// <summary>
      /// The DoWork args are not used. No Result is set and no cancellation is checked, so the
      /// completion args carry no data from this task.
      /// </summary>
      public override Unit Invoke(DoWorkEventArgs e)
      {
        // Runs inside DoWork, so the fetch is on the worker thread.
        this.@this.updatePageHeapStats(this.id);
        return null;
      }
    }

    /// <summary>
    /// Fetches running module statistics for the stored id.
    /// </summary>
    [Serializable]
    internal class RunningModuleStatsTask : FSharpFunc<DoWorkEventArgs, Unit>
    {
      public HeapStatsUserControl @this;
      public uint id;

      internal RunningModuleStatsTask(HeapStatsUserControl @this, uint id)
      {
        this.@this = @this;
        this.id = id;
      }

      public override Unit Invoke(DoWorkEventArgs e)
      {
        // Runs inside DoWork, so the fetch is on the worker thread.
        this.@this.updateRunningModuleStats(this.id);
        return null;
      }
    }

    /// <summary>
    /// Fetches split heap statistics for the stored id.
    /// </summary>
    [Serializable]
    internal class SplitHeapStatsTask : FSharpFunc<DoWorkEventArgs, Unit>
    {
      public HeapStatsUserControl @this;
      public uint id;

      internal SplitHeapStatsTask(HeapStatsUserControl @this, uint id)
      {
        this.@this = @this;
        this.id = id;
      }

      public override Unit Invoke(DoWorkEventArgs e)
      {
        // Runs inside DoWork, so the fetch is on the worker thread.
        this.@this.updateSplitHeapStats(this.id);
        return null;
      }
    }

    /// <summary>
    /// Fetches total heap statistics for the stored id.
    /// </summary>
    [Serializable]
    internal class HeapStatsTask : FSharpFunc<DoWorkEventArgs, Unit>
    {
      public HeapStatsUserControl @this;
      public uint id;

      internal HeapStatsTask(HeapStatsUserControl @this, uint id)
      {
        this.@this = @this;
        this.id = id;
      }

      public override Unit Invoke(DoWorkEventArgs e)
      {
        // Runs inside DoWork, so the fetch is on the worker thread.
        this.@this.updateHeapStats(this.id);
        return null;
      }
    }

    /// <summary>
    /// Pairs with UpdatePageHeapStatsClosure. The completion args are not read, so the grid is
    /// refreshed even after a failed fetch.
    /// </summary>
    [Serializable]
    internal class PageHeapStatsDispatch : FSharpFunc<RunWorkerCompletedEventArgs, Unit>
    {
      public HeapStatsUserControl @this;

      internal PageHeapStatsDispatch(HeapStatsUserControl @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(RunWorkerCompletedEventArgs e)
      {
        // The grid is rebound on the UI thread, through the grid's dispatcher.
        this.@this.dGridHeapStat.Dispatcher.BeginInvoke(new Action(() => this.@this.UpdateHeapGrid(HeapStatsType.PAGE)), new object[0]);
        return null;
      }
    }

    /// <summary>
    /// Pairs with RunningModuleStatsTask and refreshes the grid with the MODULE statistics type.
    /// </summary>
    [Serializable]
    internal class ModuleMemStatsDispatch : FSharpFunc<RunWorkerCompletedEventArgs, Unit>
    {
      public HeapStatsUserControl @this;

      internal ModuleMemStatsDispatch(HeapStatsUserControl @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(RunWorkerCompletedEventArgs e)
      {
        // The grid is rebound on the UI thread, through the grid's dispatcher.
        this.@this.dGridHeapStat.Dispatcher.BeginInvoke(new Action(() => this.@this.UpdateHeapGrid(HeapStatsType.MODULE)), new object[0]);
        return null;
      }
    }

    /// <summary>
    /// Pairs with SplitHeapStatsTask and refreshes the grid with the SPLIT statistics type.
    /// </summary>
    [Serializable]
    internal class SplitHeapStatsDispatch : FSharpFunc<RunWorkerCompletedEventArgs, Unit>
    {
      public HeapStatsUserControl @this;

      internal SplitHeapStatsDispatch(HeapStatsUserControl @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(RunWorkerCompletedEventArgs e)
      {
        // The grid is rebound on the UI thread, through the grid's dispatcher.
        this.@this.dGridHeapStat.Dispatcher.BeginInvoke(new Action(() => this.@this.UpdateHeapGrid(HeapStatsType.SPLIT)), new object[0]);
        return null;
      }
    }

    /// <summary>
    /// Pairs with HeapStatsTask and refreshes the grid with the TOTAL statistics type.
    /// </summary>
    [Serializable]
    internal class HeapStatsDispatch : FSharpFunc<RunWorkerCompletedEventArgs, Unit>
    {
      public HeapStatsUserControl @this;

      internal HeapStatsDispatch(HeapStatsUserControl @this)
      {
        this.@this = @this;
      }

      public override Unit Invoke(RunWorkerCompletedEventArgs e)
      {
        // The grid is rebound on the UI thread, through the grid's dispatcher.
        this.@this.dGridHeapStat.Dispatcher.BeginInvoke(new Action(() => this.@this.UpdateHeapGrid(HeapStatsType.TOTAL)), new object[0]);
        return null;
      }
    }

    /// <summary>
    /// Queued on the dialog's dispatcher by a worker whose fetch failed or came back empty.
    /// </summary>
    internal sealed class PollingStopThunk
    {
      /// <summary>
      /// The control whose polling is stopped, set by the constructor.
      /// </summary>
      public HeapStatsUserControl @this;

      internal PollingStopThunk(HeapStatsUserControl @this)
      {
        this.@this = @this;
      }

      /// <summary>
      /// Takes no arguments and returns void, so it can be wrapped directly in an Action for
      /// Dispatcher.BeginInvoke.
      /// </summary>
      internal void Invoke()
      {
        this.@this.StopPolling();
      }
    }
  }
}
