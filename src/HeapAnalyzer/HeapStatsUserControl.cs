/*
 * Polls heap statistics for one selected id on a timer and shows them in a WPF data grid, with CSV
 * export and import. The constructor wires the buttons and window events to handler objects built
 * around this control. Start reads an interval from the combo box and starts a DispatcherTimer.
 * AsyncHeapStats is the per-tick step: it chooses a DoWork task and a completion handler from the
 * fixed _heapType and starts them on a BackgroundWorker. The update methods read one sample from a
 * shared store, append it on the UI thread, and UpdateHeapGrid rebinds the grid to that list.
 * Ticks do nothing until SetCALId stores an id other than -1, and the window really closes only
 * after CloseWindow(true).
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Threading;
using Microsoft.Win32;
using System.ComponentModel;
using Microsoft.FSharp.Core;

namespace HeapAnalyzer
{
    /// <summary>
    /// Derives from UiObject&lt;Window&gt;, whose constructor receives the XAML file name. The
    /// fields marked [UiElement] are read in this constructor right after base(...), so they have
    /// to be filled by then.
    /// </summary>
    public class HeapStatsUserControl : UiObject<Window>
    {
        /// <summary>
        /// Polling interval in seconds. It is used when the combo box text is not a number, is
        /// zero, or contains "Frequency".
        /// </summary>
        internal int defaultFrequency;

        /// <summary>
        /// Upper bound for the interval in seconds; 100000 s is about 27.8 hours once TimeSpan
        /// normalises it.
        /// </summary>
        internal int maxFrequency;

        /// <summary>
        /// The four stores come from the static _instance members of their types rather than being
        /// created here. SetCALId clears them and the update methods append to them.
        /// </summary>
        internal HeapStats.HeapStatsStore heapStatsObj;

        internal SplitHeapStats.SplitHeapStatsStore splitHeapStatsObj;

        internal PageHeapStats.PageHeapStatCollector pageHeapStatsObj;

        internal ModuleMemStats.ModuleStatsStore moduleMemStatsObj;

        /// <summary>
        /// Null until the first Start click. StopPolling only touches it when _isPolling is set,
        /// and that happens after the timer is created.
        /// </summary>
        internal DispatcherTimer dtHeapStats;

        /// <summary>
        /// -1 means no id has been chosen. AsyncHeapStats does nothing while it holds -1, and
        /// SetCALId only acts when given a different value.
        /// </summary>
        internal int CALId;

        /// <summary>
        /// Read by the Closing handler: false turns a close into a hide, true lets the window
        /// close. Only CloseWindow sets it.
        /// </summary>
        internal bool _close;

        /// <summary>
        /// Fixed at construction; selects which store is polled, shown, exported and imported.
        /// </summary>
        internal HeapStatsType _heapType;

        /// <summary>
        /// True between a Start click and the next StopPolling, so further StopPolling calls do
        /// nothing.
        /// </summary>
        internal bool _isPolling;

        /// <summary>
        /// The root window. Its Closing and Closed events are hooked in the constructor, and
        /// CloseWindow closes it.
        /// </summary>
        [UiElement]
        [global::Microsoft.FSharp.Core.DefaultValue]

        #region Input
        public Window heapStatsUserControl;

        [UiElement]
        [global::Microsoft.FSharp.Core.DefaultValue]

        public Button btnHeapStatStart;

        [UiElement]
        [global::Microsoft.FSharp.Core.DefaultValue]

        public Button btnHeapStatStop;

        [UiElement]
        [global::Microsoft.FSharp.Core.DefaultValue]

        public Button btnExport;

        [UiElement]
        [global::Microsoft.FSharp.Core.DefaultValue]

        public Button btnImport;

        /// <summary>
        /// Bound in turn to whichever list matches the heap type. Export under TOTAL also reads its
        /// column count.
        /// </summary>
        [UiElement]
        [global::Microsoft.FSharp.Core.DefaultValue]

        public DataGrid dGridHeapStat;

        /// <summary>
        /// Its free text is parsed as the interval in seconds by checkAndReturnValidFreq and
        /// written back in normalised form.
        /// </summary>
        [UiElement]
        [global::Microsoft.FSharp.Core.DefaultValue]

        public ComboBox cboStatFrequency;

        /// <summary>
        /// Only set for MODULE, to the time of the newest snapshot.
        /// </summary>
        [UiElement]
        [global::Microsoft.FSharp.Core.DefaultValue]

        public Label lblTimeStamp;
        #endregion

        /// <summary>
        /// The heap type passed here stays for the life of the window.
        /// </summary>
        public HeapStatsUserControl(HeapStatsType heapType)
            : base("HeapStatsUserControl.xaml")
        {
            this.defaultFrequency = 10;

            this.maxFrequency = 100000;

            this.heapStatsObj = HeapStats._instance;

            this.splitHeapStatsObj = SplitHeapStats._instance;

            this.pageHeapStatsObj = PageHeapStats._instance;

            this.moduleMemStatsObj = ModuleMemStats._instance;

            this.dtHeapStats = null;

            this.CALId = -1;

            this._close = false;

            this._heapType = heapType;

            this._isPolling = false;

            // Each button and window event is forwarded to a handler object built around this
            // control. The sender is dropped and only the event args are passed on.
            Button startButton = this.btnHeapStatStart;

            EventBindings.EventBindings2.StartHeapStatsClickClosure startHandler = new EventBindings.EventBindings2.StartHeapStatsClickClosure(this);

            startButton.Click += (sender, args) => startHandler.Invoke(args);

            Button stopButton = this.btnHeapStatStop;

            EventBindings.EventBindings2.StopHeapStatsClickClosure stopHandler = new EventBindings.EventBindings2.StopHeapStatsClickClosure(this);

            stopButton.Click += (sender, args) => stopHandler.Invoke(args);

            Button exportButton = this.btnExport;

            EventBindings.EventBindings2.ExportHeapStatsClickClosure exportHandler = new EventBindings.EventBindings2.ExportHeapStatsClickClosure(this);

            exportButton.Click += (sender, args) => exportHandler.Invoke(args);

            Button importButton = this.btnImport;

            EventBindings.EventBindings2.ImportHeapStatsClickClosure importHandler = new EventBindings.EventBindings2.ImportHeapStatsClickClosure(this);

            importButton.Click += (sender, args) => importHandler.Invoke(args);

            // Closing and Closed are hooked separately: Closing can cancel the close, while Closed
            // only fires once it has gone through.
            Window closingWindow = this.heapStatsUserControl;

            EventBindings.EventBindings2.HeapStatsWindowCloseClosure closingHandler = new EventBindings.EventBindings2.HeapStatsWindowCloseClosure(this);

            closingWindow.Closing += (sender, args) => closingHandler.Invoke(args);

            Window closedWindow = this.heapStatsUserControl;

            EventBindings.EventBindings2.StatsWindowClosedClosure closedHandler = new EventBindings.EventBindings2.StatsWindowClosedClosure(this);

            closedWindow.Closed += (sender, args) => closedHandler.Invoke(args);

            // Stop starts disabled because nothing is polling yet. StopPolling and the Start
            // handler switch all four buttons together.
            UIElement stopElement = this.btnHeapStatStop;

            bool isEnabled = false;
            stopElement.IsEnabled = isEnabled;
        }

        /// <summary>
        /// The four Add methods forward one sample to the matching store unchanged. They do not
        /// touch the grid, so new rows show only after UpdateHeapGrid rebinds it.
        /// </summary>
        public void AddTotalHeapStatsEntry(uint total, uint max, uint free, string timeStamp)
        {
            this.heapStatsObj.AddHeapStatsEntry(total, max, free, timeStamp);
        }

        public void AddSplitHeapStatsEntry(uint totalSmall, uint maxSmall, uint freeSmall, uint totalBig, uint maxBig, uint freeBig, string timeStamp)
        {
            this.splitHeapStatsObj.AddSplitHeapStatsEntry(totalSmall, maxSmall, freeSmall, totalBig, maxBig, freeBig, timeStamp);
        }

        public void AddPageHeapStatsEntry(uint maxFree, uint totalFree, string timeStamp)
        {
            this.pageHeapStatsObj.AddPageHeapEntry(maxFree, totalFree, timeStamp);
        }

        /// <summary>
        /// The log line array and time stamp go to the module store as they are; any parsing
        /// happens there.
        /// </summary>
        public void AddMemClassEntryFromLog(string[] lineArray, string timeStamp)
        {
            this.moduleMemStatsObj.AddMemClassEntryFromLog(lineArray, timeStamp);
        }

        /// <summary>
        /// Rebinds the grid to the list for the given type. For the three list-backed types it also
        /// scrolls to the last row so the newest sample is visible, while an empty list leaves the
        /// grid bound but unscrolled. The type compared is the argument, not _heapType, so a caller
        /// can show a different store than the one being polled.
        /// </summary>
        public void UpdateHeapGrid(HeapStatsType heapType)
        {
            if (heapType.Equals(HeapStatsType.PAGE, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
            {
                System.Collections.Generic.List<PageHeapStats.PageHeapStatEntry> heapStatCollection = this.pageHeapStatsObj.PageHeapStatCollection;

                // Cleared first: assigning the same list again would leave the grid unchanged.
                this.dGridHeapStat.ItemsSource = null;
                this.dGridHeapStat.ItemsSource = heapStatCollection;

                // ScrollIntoView needs an item, so the last one is picked by Count - 1. With Count
                // 0 that would be index -1, hence the check.
                int count = heapStatCollection.Count;

                if (count > 0)
                {
                    this.dGridHeapStat.ScrollIntoView(heapStatCollection[count - 1]);

                    return;
                }
            }
            else
            {
                if (heapType.Equals(HeapStatsType.SPLIT, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                {
                    System.Collections.Generic.List<SplitHeapStats.SplitHeapStatsEntry> heapStatCollection = this.splitHeapStatsObj.heapStatCollection;

                    this.dGridHeapStat.ItemsSource = null;
                    this.dGridHeapStat.ItemsSource = heapStatCollection;

                    int count = heapStatCollection.Count;

                    if (count > 0)
                    {
                        this.dGridHeapStat.ScrollIntoView(heapStatCollection[count - 1]);

                        return;
                    }
                }
                else
                {
                    if (heapType.Equals(HeapStatsType.TOTAL, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                    {
                        System.Collections.Generic.List<HeapStats.HeapStatEntry> heapStatCollection = this.heapStatsObj.heapStatCollection;

                        this.dGridHeapStat.ItemsSource = null;
                        this.dGridHeapStat.ItemsSource = heapStatCollection;

                        int count = heapStatCollection.Count;

                        if (count > 0)
                        {
                            this.dGridHeapStat.ScrollIntoView(heapStatCollection[count - 1]);

                            return;
                        }
                    }
                    else
                    {
                        // MODULE keeps a list of snapshots and shows only the newest snapshot's
                        // CollMUPCE rows. With no snapshots the grid stays empty and the label
                        // keeps its old text.
                        if (heapType.Equals(HeapStatsType.MODULE, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                        {
                            this.dGridHeapStat.ItemsSource = null;

                            System.Collections.Generic.List<ModuleMemStats.CollectionMemUsagePerClassEntry> collRunningModuleMemStats = this.moduleMemStatsObj.CollRunningModuleMemStats;

                            int count = collRunningModuleMemStats.Count;

                            if (count > 0)
                            {
                                // Example: with three snapshots, index 2 supplies both the label
                                // time and the rows.
                                this.lblTimeStamp.Content = "Last run @ " + collRunningModuleMemStats[count - 1].currentTime.ToString();

                                this.dGridHeapStat.ItemsSource = collRunningModuleMemStats[count - 1].CollMUPCE;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops polling before closing, so no further ticks fire for a closing window. With close
        /// false the Closing handler cancels and the window is only hidden, with polling still
        /// stopped.
        /// </summary>
        public void CloseWindow(bool close)
        {
            this._close = close;

            this.StopPolling();

            this.heapStatsUserControl.Close();
        }

        /// <summary>
        /// A change of id empties all four stores, whatever _heapType is, and unbinds the grid, so
        /// samples from different ids are never mixed in one list. Passing the current id does
        /// nothing, so selecting the same id again keeps the history.
        /// </summary>
        public void SetCALId(int id)
        {
            int currentId = this.CALId;

            if (currentId != id)
            {
                this.CALId = id;

                this.splitHeapStatsObj.heapStatCollection.Clear();

                this.heapStatsObj.heapStatCollection.Clear();

                this.pageHeapStatsObj.PageHeapStatCollection.Clear();

                this.moduleMemStatsObj.CollRunningModuleMemStats.Clear();

                // The label set for MODULE is not reset here.
                this.dGridHeapStat.ItemsSource = null;
            }
        }

        /// <summary>
        /// Reverses the button states set by startHeapStats_ButtonClicked: Start, Export and Import
        /// are enabled again and Stop is disabled.
        /// </summary>
        public void StopPolling()
        {
            if (this._isPolling)
            {
                // Stopping the timer prevents further ticks. A worker already started by an
                // earlier tick is not cancelled and still runs to completion.
                this.dtHeapStats.Stop();

                this._isPolling = false;

                this.btnHeapStatStart.IsEnabled = true;

                this.btnExport.IsEnabled = true;

                this.btnImport.IsEnabled = true;

                this.btnHeapStatStop.IsEnabled = false;
            }
        }

        /// <summary>
        /// Builds a fresh BackgroundWorker for one sample and picks its DoWork task and completion
        /// handler from _heapType. PAGE and MODULE map directly. Any other type, TOTAL or SPLIT
        /// alike, uses the split task when the split store reports the id as supported, and the
        /// plain heap task otherwise.
        /// </summary>
        public void AsyncHeapStats(global::System.EventArgs e)
        {
            try
            {
                int calId = this.CALId;

                // Nothing happens until SetCALId has stored an id other than -1.
                if (calId != -1)
                {
                    // Convert.ToUInt32 throws OverflowException for a negative id such as -5. That
                    // lands in the catch below and is only logged.
                    uint id = Convert.ToUInt32(calId);

                    BackgroundWorker worker = new BackgroundWorker();

                    HeapStatsType heapStatsType = this._heapType;

                    HeapStatsType expected = HeapStatsType.PAGE;

                    if (heapStatsType.Equals(expected, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                    {
                        EventBindings.EventBindings2.UpdatePageHeapStatsClosure doWork = new EventBindings.EventBindings2.UpdatePageHeapStatsClosure(this, id);

                        worker.DoWork += (sender, args) => doWork.Invoke(args);

                        EventBindings.EventBindings2.PageHeapStatsDispatch completed = new EventBindings.EventBindings2.PageHeapStatsDispatch(this);

                        worker.RunWorkerCompleted += (sender, args) => completed.Invoke(args);
                    }
                    else
                    {
                        heapStatsType = this._heapType;

                        expected = HeapStatsType.MODULE;

                        if (heapStatsType.Equals(expected, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                        {
                            EventBindings.EventBindings2.RunningModuleStatsTask doWork2 = new EventBindings.EventBindings2.RunningModuleStatsTask(this, id);

                            worker.DoWork += (sender, args) => doWork2.Invoke(args);

                            EventBindings.EventBindings2.ModuleMemStatsDispatch completed2 = new EventBindings.EventBindings2.ModuleMemStatsDispatch(this);

                            worker.RunWorkerCompleted += (sender, args) => completed2.Invoke(args);
                        }
                        else
                        {
                            // IsSupported is asked on every tick, so the choice between split and
                            // plain stats is made again for each sample.
                            bool splitSupported = this.splitHeapStatsObj.IsSupported(id);

                            if (splitSupported)
                            {
                                EventBindings.EventBindings2.SplitHeapStatsTask doWork3 = new EventBindings.EventBindings2.SplitHeapStatsTask(this, id);

                                worker.DoWork += (sender, args) => doWork3.Invoke(args);

                                EventBindings.EventBindings2.SplitHeapStatsDispatch completed3 = new EventBindings.EventBindings2.SplitHeapStatsDispatch(this);

                                worker.RunWorkerCompleted += (sender, args) => completed3.Invoke(args);
                            }
                            else
                            {
                                EventBindings.EventBindings2.HeapStatsTask doWork4 = new EventBindings.EventBindings2.HeapStatsTask(this, id);

                                worker.DoWork += (sender, args) => doWork4.Invoke(args);

                                EventBindings.EventBindings2.HeapStatsDispatch completed4 = new EventBindings.EventBindings2.HeapStatsDispatch(this);

                                worker.RunWorkerCompleted += (sender, args) => completed4.Invoke(args);
                            }
                        }
                    }

                    // Subscribed after the type-specific completion handler, and event handlers
                    // run in subscription order, so this one runs second.
                    EventBindings.EventBindings2.RequerySuggestedInvoker requery = new EventBindings.EventBindings2.RequerySuggestedInvoker();

                    worker.RunWorkerCompleted += (sender, args) => requery.Invoke(args);

                    // The id is passed to RunWorkerAsync and is also held by the task objects
                    // built above.
                    worker.RunWorkerAsync(id);
                }
            }
            catch (global::System.Exception ex)
            {
                // Any failure while choosing or starting the worker is logged and that tick is
                // dropped; the timer keeps running.
                Log.Debug.Invoke(ex.Message + " while in asyncHeapStats");
            }
        }

        /// <summary>
        /// Turns the combo box text into a polling interval in seconds within 1..maxFrequency. It
        /// never throws for a non-null string.
        /// </summary>
        internal int checkAndReturnValidFreq(string data)
        {
            int frequency = this.defaultFrequency;

            // Any text containing "Frequency" is treated as no value entered, and the default is
            // used. Otherwise a negative number is negated ("-30" becomes 30), anything above
            // maxFrequency is clamped ("250000" becomes 100000), and text that is not an integer
            // falls back to the default, as does zero.
            bool notSpecified = data.Contains("Frequency");

            int result;

            if (notSpecified)
            {
                Log.Debug.Invoke("Frequency not specified. Setting to default: " + this.defaultFrequency.ToString());

                frequency = this.defaultFrequency;

                result = frequency;
            }
            else
            {
                try
                {
                    // Convert.ToInt32 throws FormatException for "1.5" or "abc" and
                    // OverflowException for "3000000000". Both reach the catch, so a number too
                    // large for int gives the default of 10, not the 100000 clamp.
                    frequency = Convert.ToInt32(data);

                    bool isNegative = frequency < 0;

                    if (isNegative)
                    {
                        frequency *= -1;

                        Log.Debug.Invoke("Frequency not a positive value. Setting to positive: " + frequency.ToString());
                    }

                    // Zero is checked after negation, so "-0" and "0" both end at the default.
                    bool isZero = frequency == 0;

                    if (isZero)
                    {
                        frequency = this.defaultFrequency;

                        Log.Debug.Invoke("Frequency not a positive value. Setting to default: " + frequency.ToString());
                    }

                    // The clamp runs last, so a negated value such as "-250000" is also clamped to
                    // 100000.
                    bool isTooBig = frequency > this.maxFrequency;

                    if (isTooBig)
                    {
                        frequency = this.maxFrequency;

                        Log.Debug.Invoke("Frequency bigger than max Frequency range. Setting to max Frequency: " + this.maxFrequency.ToString());
                    }

                    result = frequency;
                }
                catch (global::System.Exception)
                {
                    frequency = this.defaultFrequency;

                    Log.Debug.Invoke("Frequency not an integer. Setting to default: " + frequency.ToString());

                    result = frequency;
                }
            }

            return result;
        }

        /// <summary>
        /// The window is hidden whether or not the close goes ahead. Without _close the close is
        /// cancelled, and because this handler does not call StopPolling, a window the user closes
        /// keeps polling while hidden.
        /// </summary>
        internal void HeapStatsWindowCloseEventHandler(global::System.ComponentModel.CancelEventArgs e)
        {
            bool close = this._close;

            if (!close)
            {
                e.Cancel = true;
            }

            Window window = this.heapStatsUserControl;

            window.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Only logs; the type parameter lets it accept any args object.
        /// </summary>
        internal void StatsWindowClosedEventHandler<T>(T e)
        {
            Log.Debug.Invoke("Window Closed");
        }

        /// <summary>
        /// The buttons are switched before the timer starts, so Start cannot be pressed again while
        /// polling and create a second timer.
        /// </summary>
        internal void startHeapStats_ButtonClicked<T>(T e)
        {
            this.btnHeapStatStart.IsEnabled = false;

            this.btnExport.IsEnabled = false;

            this.btnImport.IsEnabled = false;

            this.btnHeapStatStop.IsEnabled = true;

            // The normalised value is written back so the box shows what is actually used; for
            // example "-30" becomes "30".
            int frequency = this.checkAndReturnValidFreq(this.cboStatFrequency.Text);
            this.cboStatFrequency.Text = frequency.ToString();

            Log.Debug.Invoke("Starting Heap Statistics now...");

            // A new timer is made on each Start, and any earlier one was stopped by StopPolling.
            // The first Tick comes after one full interval, not immediately.
            this.dtHeapStats = new DispatcherTimer();

            DispatcherTimer dtHeapStats = this.dtHeapStats;

            EventBindings.EventBindings2.AsyncHeapStatsInvoker tickHandler = new EventBindings.EventBindings2.AsyncHeapStatsInvoker(this);

            dtHeapStats.Tick += (sender, args) => tickHandler.Invoke(args);

            // TimeSpan(hours, minutes, seconds) normalises large second counts: 90 gives 1 minute
            // 30 seconds, and 100000 gives 1 day 3:46:40.
            TimeSpan interval = new global::System.TimeSpan(0, 0, frequency);

            this.dtHeapStats.Interval = interval;

            this._isPolling = true;

            this.dtHeapStats.Start();
        }

        /// <summary>
        /// Builds a default file name from a per-type prefix and the current local time, then
        /// writes the chosen store to the picked file. The format MMMdd_HHmmss gives the
        /// abbreviated month, the day and the 24-hour time, so repeated exports get distinct names
        /// unless they fall within the same second.
        /// </summary>
        internal void ExportHeapStats_ButtonClicked<T>(T e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            HeapStatsType heapStatsType = this._heapType;

            HeapStatsType expected = HeapStatsType.MODULE;

            if (heapStatsType.Equals(expected, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
            {
                saveFileDialog.FileName = "RMS_";
            }
            else
            {
                heapStatsType = this._heapType;

                expected = HeapStatsType.TOTAL;

                if (heapStatsType.Equals(expected, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                {
                    saveFileDialog.FileName = "heapStats_";
                }
                else
                {
                    heapStatsType = this._heapType;

                    expected = HeapStatsType.PAGE;

                    if (heapStatsType.Equals(expected, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                    {
                        saveFileDialog.FileName = "pageHeapStats_";
                    }
                    else
                    {
                        heapStatsType = this._heapType;

                        expected = HeapStatsType.SPLIT;

                        if (heapStatsType.Equals(expected, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                        {
                            saveFileDialog.FileName = "splitHeapStats_";
                        }
                    }
                }
            }

            string prefix = saveFileDialog.FileName;

            DateTime now = DateTime.Now;

            saveFileDialog.FileName = prefix + now.ToString("MMMdd_HHmmss");

            // DefaultExt adds .csv when the user types a name without an extension.
            saveFileDialog.DefaultExt = ".csv";

            bool? dialogResult = saveFileDialog.ShowDialog();

            // ShowDialog returns null or false when nothing was chosen; only true leads to a
            // write.
            if (dialogResult != null)
            {
                if (dialogResult.Value)
                {
                    string fileName = saveFileDialog.FileName;

                    heapStatsType = this._heapType;

                    expected = HeapStatsType.MODULE;

                    if (heapStatsType.Equals(expected, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                    {
                        this.moduleMemStatsObj.Export(fileName);
                    }
                    else
                    {
                        heapStatsType = this._heapType;

                        expected = HeapStatsType.TOTAL;

                        if (heapStatsType.Equals(expected, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                        {
                            // Under TOTAL the grid may show either the plain list or the split
                            // list, since both AsyncHeapStats and import choose between them. The
                            // grid's column count therefore decides which store is written: 5
                            // columns selects the plain store, and any other count selects the
                            // split store.
                            DataGrid grid = this.dGridHeapStat;

                            if (grid.Columns.Count == 5)
                            {
                                this.heapStatsObj.Export(fileName);
                            }
                            else
                            {
                                this.splitHeapStatsObj.Export(fileName);
                            }
                        }
                        else
                        {
                            heapStatsType = this._heapType;

                            expected = HeapStatsType.PAGE;

                            if (heapStatsType.Equals(expected, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                            {
                                this.pageHeapStatsObj.Export(fileName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads a user-picked file into the store for _heapType and rebinds the grid. Unlike
        /// UpdateHeapGrid, it does not scroll to the last row.
        /// </summary>
        internal void ImportHeapStats_ButtonClicked<T>(T e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            // Filter entries come in label|pattern pairs. The three pairs offer csv, txt and all
            // files, and the first pair is preselected.
            openFileDialog.Filter = "(*.csv)|*.csv|(*.txt)|*.txt|All files (*.*)|*.* ";

            bool? dialogResult = openFileDialog.ShowDialog();

            if (dialogResult != null)
            {
                if (dialogResult.Value)
                {
                    HeapStatsType heapStatsType = this._heapType;

                    HeapStatsType expected = HeapStatsType.MODULE;

                    if (heapStatsType.Equals(expected, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                    {
                        this.moduleMemStatsObj.Import(openFileDialog.FileName);

                        this.UpdateHeapGrid(HeapStatsType.MODULE);
                    }
                    else
                    {
                        heapStatsType = this._heapType;

                        expected = HeapStatsType.TOTAL;

                        if (heapStatsType.Equals(expected, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                        {
                            // Under TOTAL the file itself decides where it goes: IsHeapLog true
                            // loads the plain store, anything else loads the split store.
                            bool isHeapLog = this.heapStatsObj.IsHeapLog(openFileDialog.FileName);

                            if (isHeapLog)
                            {
                                this.heapStatsObj.Import(openFileDialog.FileName);

                                this.dGridHeapStat.ItemsSource = null;

                                System.Collections.Generic.List<HeapStats.HeapStatEntry> heapStatCollection = this.heapStatsObj.heapStatCollection;

                                this.dGridHeapStat.ItemsSource = heapStatCollection;
                            }
                            else
                            {
                                this.splitHeapStatsObj.Import(openFileDialog.FileName);

                                this.dGridHeapStat.ItemsSource = null;

                                System.Collections.Generic.List<SplitHeapStats.SplitHeapStatsEntry> heapStatCollection2 = this.splitHeapStatsObj.heapStatCollection;

                                this.dGridHeapStat.ItemsSource = heapStatCollection2;
                            }
                        }
                        else
                        {
                            heapStatsType = this._heapType;

                            expected = HeapStatsType.PAGE;

                            if (heapStatsType.Equals(expected, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
                            {
                                this.pageHeapStatsObj.Import(openFileDialog.FileName);

                                this.dGridHeapStat.ItemsSource = null;

                                System.Collections.Generic.List<PageHeapStats.PageHeapStatEntry> pageHeapStatCollection = this.pageHeapStatsObj.PageHeapStatCollection;

                                this.dGridHeapStat.ItemsSource = pageHeapStatCollection;
                            }
                        }
                    }
                }
            }
        }

        internal void stopHeapStats_ButtonClicked<T>(T e)
        {
            this.StopPolling();
        }

        /// <summary>
        /// Takes one plain heap sample and appends it to the shared list on the UI thread. A sample
        /// whose total, free and max free node are all zero counts as no data: it is logged, and
        /// the PollingStopThunk built for this control is queued on the UI dispatcher. Example:
        /// total 0, free 0 and max free node 512 still counts as data and is added.
        /// </summary>
        internal void updateHeapStats(uint nCAL_Id)
        {
            try
            {
                HeapStats.HeapStatEntry currentHeapStats = this.heapStatsObj.GetCurrentHeapStats(nCAL_Id);

                // The checks short-circuit, so a nonzero total settles the question without
                // reading the other two fields.
                uint value = currentHeapStats.nTotalHeap;

                bool hasTotalOrFree;

                if (value != 0u)
                {
                    hasTotalOrFree = true;
                }
                else
                {
                    value = currentHeapStats.nFreeHeap;

                    hasTotalOrFree = (value != 0u);
                }

                bool hasData;

                if (hasTotalOrFree)
                {
                    hasData = true;
                }
                else
                {
                    value = currentHeapStats.nMaxFreeNode;

                    hasData = (value != 0u);
                }

                if (hasData)
                {
                    HeapStats.HeapStatsStore store = this.heapStatsObj;

                    HeapStats.HeapStatEntry item = currentHeapStats;

                    // The grid binds and clears the list on the UI thread, so the reading is added
                    // there too.
                    this.btnHeapStatStart.Dispatcher.Invoke(new System.Action(() => store.heapStatCollection.Add(item)));
                }
                else
                {
                    Log.Debug.Invoke("Info:updateHeapStats: HeapStats returned null");

                    // BeginInvoke only queues the thunk and returns at once, unlike the Invoke
                    // used for adding, so this method does not wait for it.
                    this.btnHeapStatStart.Dispatcher.BeginInvoke(new System.Action(new EventBindings.EventBindings2.PollingStopThunk(this).Invoke), new object[0]);
                }
            }
            catch (global::System.Exception ex)
            {
                // Any exception from reading or adding is logged and takes the same queued path as
                // an empty sample.
                Log.Debug.Invoke(ex.Message + " while in updateHeapStats");

                this.btnHeapStatStart.Dispatcher.BeginInvoke(new System.Action(new EventBindings.EventBindings2.PollingStopThunk(this).Invoke), new object[0]);
            }
        }

        /// <summary>
        /// Follows the same pattern as updateHeapStats for split samples, but checks only the
        /// small-heap fields. A sample whose three small-heap values are zero is treated as empty
        /// even if its big-heap values are not.
        /// </summary>
        internal void updateSplitHeapStats(uint nCAL_Id)
        {
            try
            {
                SplitHeapStats.SplitHeapStatsEntry currentHeapStats = this.splitHeapStatsObj.GetCurrentHeapStats(nCAL_Id);

                uint value = currentHeapStats.nTotalSmallHeap;

                bool hasTotalOrFree;

                if (value != 0u)
                {
                    hasTotalOrFree = true;
                }
                else
                {
                    value = currentHeapStats.nFreeSmallHeap;

                    hasTotalOrFree = (value != 0u);
                }

                bool hasData;

                if (hasTotalOrFree)
                {
                    hasData = true;
                }
                else
                {
                    value = currentHeapStats.nMaxFreeSmallNode;

                    hasData = (value != 0u);
                }

                if (hasData)
                {
                    SplitHeapStats.SplitHeapStatsStore store = this.splitHeapStatsObj;

                    SplitHeapStats.SplitHeapStatsEntry item = currentHeapStats;

                    this.btnHeapStatStart.Dispatcher.Invoke(new System.Action(() => store.heapStatCollection.Add(item)));
                }
                else
                {
                    Log.Debug.Invoke("Info:updateSplitHeapStats: SplitHeapStats returned null");

                    this.btnHeapStatStart.Dispatcher.BeginInvoke(new System.Action(new EventBindings.EventBindings2.PollingStopThunk(this).Invoke), new object[0]);
                }
            }
            catch (global::System.Exception ex)
            {
                Log.Debug.Invoke(ex.Message + " while in updateSplitHeapStats");

                this.btnHeapStatStart.Dispatcher.BeginInvoke(new System.Action(new EventBindings.EventBindings2.PollingStopThunk(this).Invoke), new object[0]);
            }
        }

        /// <summary>
        /// A page sample counts as data when either nContFree or nTotalFree is nonzero. For
        /// example, 0 and 4096 is added, while 0 and 0 is treated as empty.
        /// </summary>
        internal void updatePageHeapStats(uint nCAL_Id)
        {
            try
            {
                PageHeapStats.PageHeapStatEntry currentPageHeapStats = this.pageHeapStatsObj.GetCurrentPageHeapStats(nCAL_Id);

                uint value = currentPageHeapStats.nContFree;

                bool hasData;

                if (value != 0u)
                {
                    hasData = true;
                }
                else
                {
                    value = currentPageHeapStats.nTotalFree;

                    hasData = (value != 0u);
                }

                if (hasData)
                {
                    PageHeapStats.PageHeapStatCollector store = this.pageHeapStatsObj;

                    PageHeapStats.PageHeapStatEntry item = currentPageHeapStats;

                    // Invoke blocks this thread until the UI thread has added the entry, so the
                    // list is changed on the thread that binds and clears it.
                    this.btnHeapStatStart.Dispatcher.Invoke(new System.Action(() => store.PageHeapStatCollection.Add(item)));
                }
                else
                {
                    Log.Debug.Invoke("Info:updatePageHeapStats: pageHeapStats returned null");

                    this.btnHeapStatStart.Dispatcher.BeginInvoke(new System.Action(new EventBindings.EventBindings2.PollingStopThunk(this).Invoke), new object[0]);
                }
            }
            catch (global::System.Exception ex)
            {
                Log.Debug.Invoke(ex.Message + " while in updatePageHeapStats");

                this.btnHeapStatStart.Dispatcher.BeginInvoke(new System.Action(new EventBindings.EventBindings2.PollingStopThunk(this).Invoke), new object[0]);
            }
        }

        /// <summary>
        /// The module store fetches and appends the snapshot itself, so there is no empty check
        /// here, and only an exception leads to the queued thunk. The log text says
        /// updateHeapStats, so failures here appear under that name.
        /// </summary>
        internal void updateRunningModuleStats(uint nCAL_Id)
        {
            try
            {
                this.moduleMemStatsObj.GetAndAddCurrentModuleMemStats(nCAL_Id);
            }
            catch (global::System.Exception ex)
            {
                Log.Debug.Invoke(ex.Message + " while in updateHeapStats");

                this.btnHeapStatStart.Dispatcher.BeginInvoke(new System.Action(new EventBindings.EventBindings2.PollingStopThunk(this).Invoke), new object[0]);
            }
        }
    }
}
