/*
 * Runs the main window of a heap analysis tool. It lists connected targets and dump files, walks a
 * target's heap into a CSV dump, and loads one dump into grids with regex search and per-tab
 * summaries. It also merges two dumps into diff tables, converts a device crash log into the dump
 * CSV layout, parses device heap logs into stats dialogs, and reads and writes the target's
 * HeapDbg configuration keys. The constructor first initializes the CAL layer, then subscribes
 * each control event to a handler object, then sets the starting state. The loaded dump is shared
 * through heapDumpInstance, while diff tables and search summaries live in fields that the tab,
 * combo and filter handlers read back later. Heap walks and imports run on BackgroundWorker
 * threads, and the callbacks here that may arrive off the UI thread reach controls through
 * Dispatcher.BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using HeapDbgHelper.interop;
using ConnectAL.Interop;
using EventBindings;

namespace HeapAnalyzer {
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class MainWindow : UiObject<Window> {
        /// <summary>
        /// Reference to this window, created empty and filled in the first constructor steps. Most
        /// control access below reads controls through CheckThis on its contents, so it must be set
        /// before any handler can run.
        /// </summary>
        internal FSharpRef<MainWindow> @this;
        /// <summary>
        /// The shared manager taken from HeapDumpManager._instance. It supplies the target list,
        /// the targetsWithCALId entries that getCalIdFromTargetName and processCmdLine search, tool
        /// paths, module installs and dump exploring.
        /// </summary>
        internal HeapDumpManager.DumpManager heapDumpManager;
        /// <summary>
        /// Controls marked UiElement are read by the constructor right after the base constructor,
        /// given MainWindow.xaml, has run. Code below assumes they are non-null from then on.
        /// </summary>
        [UiElement]
        [DefaultValue]
        public Window mainWindow;
        [UiElement]
        [DefaultValue]
        public Button heapDumpButton;
        [UiElement]
        [DefaultValue]
        public Button exploreButton;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.ProgressBar dumpProgress;
        [UiElement]
        [DefaultValue]
        public ListView heapDumpsList;
        [UiElement]
        [DefaultValue]
        public StackPanel generalStatsPanel;
        [UiElement]
        [DefaultValue]
        public StackPanel srchStatsPanel;
        [UiElement]
        [DefaultValue]
        public StackPanel filterBarPanel;
        [UiElement]
        [DefaultValue]
        public StackPanel compareDumpsPanel;
        [UiElement]
        [DefaultValue]
        public TabControl mainTabs;
        [UiElement]
        [DefaultValue]
        public Image heapDumpImage;
        [UiElement]
        [DefaultValue]
        public ComboBox targets;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.TextBox logWindow;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.TextBox searchBox;
        [UiElement]
        [DefaultValue]
        public Button searchButton;
        /// <summary>
        /// Watches the dump directory for .csv files so the dump list can be rebuilt.
        /// ConfigureHeapDumpWatcher sets it up and turns it on at the end of the constructor.
        /// </summary>
        internal System.IO.FileSystemWatcher heapDumpDirWatcher;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.Button btnPosDiff;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.Button btnZeroDiff;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.Button btnNegDiff;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.Button btnResetDiff;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.Button compareDumpsButton;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.Button importButton;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.ProgressBar importProgress;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.DataGrid dgridAllNodes;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.DataGrid dGridUsageByProperty;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.DataGrid dgridDiff;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.DataGrid dGridSrchStats;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.TabItem AllNodesTab;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.TabItem UsedNodesTab;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.TabItem FreeNodesTab;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.TabItem visualizer;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.TabItem ContextIdTab;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.TabItem DiffTab;
        /// <summary>
        /// Search state for the Context-Id Usage grid. The flag is true while a summary of the last
        /// search is held in the array, so tabCtrlClkEvtHdlr can show it again when the user comes
        /// back to the tab. Loading a dump or searching with an empty pattern clears both.
        /// </summary>
        bool contextidGridFilterFlag = false;
        GeneralStatsNode[] contextidGridFilterStats = null;
        /// <summary>
        /// Same pair for the All Nodes grid, filled by allNodesGridFilterSummary and cleared on a
        /// dump load or an empty search.
        /// </summary>
        bool allNodesGridFilterFlag = false;
        GeneralStatsNode[] allNodesGridFilterStats = null;
        /// <summary>
        /// Name of the CSV written by the last crash-log import. messageHandlerForBckGrndThread
        /// sets it from the worker thread out of a "name = value" line. While it is empty, plain
        /// lines from that worker are not logged.
        /// </summary>
        internal string importDumpFileName = "";

        /// <summary>
        /// Name of the CSV that NewDump is writing. NewDump sets it to empty again when WalkHeap
        /// returns an error.
        /// </summary>
        internal string newDumpFileName = "";
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.ComboBox cboProperty;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.Button pageHeapStatButton;
        /// <summary>
        /// Stats dialogs, one per HeapStatsType given at construction. They are created once and
        /// reused: the Display methods show them, a target change closes them with false, and
        /// window close closes them with true.
        /// </summary>
        HeapStatsUserControl heapDialog;
        HeapStatsUserControl pageHeapDialog;

        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.Button moduleHeapStatButton;
        HeapStatsUserControl moduleHeapDialog;

        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.Button heapStatButton;

        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.Button BucketizerButton;
        /// <summary>
        /// Bucketizer dialog. It follows the same life cycle as the stats dialogs and is filled
        /// from parsed logs by parseLog.
        /// </summary>
        BucketizerDialog bucketInfoDialog;

        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.Button logOnDeviceButton;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.ComboBox loggingFreqComboBox;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.Button importLogButton;

        /// <summary>
        /// Timer used one tick at a time. A logging start or stop request starts it; its tick
        /// handler re-enables logOnDeviceButton and stops it. The constructor sets its interval.
        /// </summary>
        System.Windows.Threading.DispatcherTimer OnDeviceButtonTimer = new System.Windows.Threading.DispatcherTimer();

        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.CheckBox InflateNodeCheckBox;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.CheckBox StackWalkCheckBox;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.CheckBox DelayedFreeCheckBox;

        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.CheckBox LiteOwnerInfoCheckBox;

        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.CheckBox _enableValidationOnWalkCheckBox;

        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.TextBox TotalDelayedFreeCountTextBox;

        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.CheckBox FreeFillCheckBox;

        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.CheckBox MemoryFenceCheckBox;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.TextBox MemoryFenceSizeTextBox;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.TextBox MemoryFencePatternTextBox;

        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.CheckBox DebugBreakCheckBox;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.CheckBox DebuggerOnCheckBox;
        
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.CheckBox EnableMallocProfileCheckBox;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.CheckBox KeepDefaultBucketSizeCheckBox;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.TextBox TotalBucketsTextBox;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.ListView BucketsListView;

        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.CheckBox HeapNodeDebugCheckBox;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.CheckBox MallocOpCheckBox;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.CheckBox ReallocOpCheckBox;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.CheckBox FreeOpCheckBox;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.TextBox TotalNodesTrackedTextBox;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.ListView NodesTrackedListBox;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.CheckBox ClassIDMappingCheckBox;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.TextBox TotalClassIDsTrackedTextBox;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.ListView ClassIDsTrackedListBox;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.Button SetConfigButton;
        [UiElement]
        [DefaultValue]
        public System.Windows.Controls.Button GetConfigButton;
        /// <summary>
        /// The dump loaded by the last single-file selection, or None, which is null, before any
        /// load. Search, the filter summaries and the first side of a comparison all read it.
        /// </summary>
        [DefaultValue]
        public FSharpOption<HeapDump> heapDumpInstance;
        /// <summary>
        /// Set to 1 in the constructor before events are wired. The Display methods and
        /// ProgressUpdate call FailInit when it is still below 1.
        /// </summary>
        internal int windowInitState;

        /// <summary>
        /// The construction order matters. The self-reference, manager and dialogs come first, then
        /// the CAL layer, then the event wiring, then the first data and visibility. A handler may
        /// run as soon as its event is subscribed, so every field it reads is set before the
        /// wiring.
        /// </summary>
        public MainWindow() : base("MainWindow.xaml")
        {
            // The reference starts as null and is pointed at this on the next line. The CheckThis
            // calls below go through it.
            this.@this = new FSharpRef<MainWindow>(null);
            this.@this.contents = this;
            // The manager is shared, so targets and CAL ids seen here match those seen by other
            // users of HeapDumpManager._instance.
            this.heapDumpManager = HeapDumpManager._instance;
            this.heapDumpDirWatcher = new System.IO.FileSystemWatcher();
            // The four dialogs must exist before targetSelectionChangeHandler runs at the end of
            // the constructor, because it calls CloseWindow on each of them.
            heapDialog = new HeapStatsUserControl(HeapStatsType.TOTAL);
            pageHeapDialog = new HeapStatsUserControl(HeapStatsType.PAGE);
            moduleHeapDialog = new HeapStatsUserControl(HeapStatsType.MODULE);
            bucketInfoDialog = new BucketizerDialog();
            // Set before any event is wired, so handlers that reach the Display methods or
            // ProgressUpdate pass their FailInit check.
            this.windowInitState = 1;

            // Registers a log-line handler built on this window with Log.Register, before anything
            // below writes to the log.
            Log.Register.Invoke(new EventBindings2.LogLineHandler(this));
            // Initializes CAL and loads the helper DLLs before any target is listed or queried.
            // Failures are only logged, so the window still opens without a working connection.
            this.CALinitialize<Unit>(null);
            // Each block below subscribes one event on the control passed to the attacher and
            // routes it to the handler in the last argument. The shared and check-box attachers
            // serve several controls, so rely on the control passed in.
            Button button = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).heapDumpButton;
            // AddToObservable adds the handler object as a permanent observer. Nothing keeps a
            // subscription to undo, so each wiring here lasts as long as its control.
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.HeapDumpClickSubscriber(button),
                            new EventBindings2.HeapDumpClickUnsubscriber(button),
                            new EventBindings2.RoutedEventAdapterFactory()),
                    new EventBindings2.HeapDumpRoutedHandler(this));
            // Selection in the dump list drives loading one dump, or preparing a comparison of
            // two.
            ListView listView = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).heapDumpsList;
            CommonExtensions
                .AddToObservable<SelectionChangedEventArgs>(
                    RuntimeHelpers.CreateEvent<SelectionChangedEventHandler, SelectionChangedEventArgs>(
                        new EventBindings2.ListViewSelectionSubscriber(listView),
                        new EventBindings2.ListViewSelectionUnsubscriber(listView),
                        new EventBindings2.SelectionChangedAdapterFactory()),
                    new EventBindings2.HeapDumpSelectionHandler(this));
            // The target combo gets two subscriptions: selection changes here, and DropDownOpened
            // below, so the target list is refreshed each time it is opened.
            ComboBox comboBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).targets;
            CommonExtensions
                .AddToObservable<SelectionChangedEventArgs>(
                    RuntimeHelpers.CreateEvent<SelectionChangedEventHandler, SelectionChangedEventArgs>(
                        new EventBindings2.ComboBoxSelectionSubscriber(comboBox),
                        new EventBindings2.ComboBoxSelectionUnsubscriber(comboBox),
                        new EventBindings2.SelectionChangedForwarderFactory()),
                    new EventBindings2.TargetSelectionHandler(this));
            // The explore button passes the selected dump name to the manager.
            button = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).exploreButton;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.RoutedButtonSubscriber(button),
                            new EventBindings2.RoutedButtonUnsubscriber(button),
                            new EventBindings2.RoutedEventForwarderFactory()),
                    new EventBindings2.ExploreDumpsRoutedHandler(this));
            button = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).searchButton;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.ButtonClickAdder(button),
                            new EventBindings2.ButtonClickRemover(button),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.SearchCall(this));
            button = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).compareDumpsButton;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.SharedButtonClickAttacher(button),
                            new EventBindings2.SharedButtonClickDetacher(button),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.CompareCall(this));
            button = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).importButton;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.SharedButtonClickAttacher(button),
                            new EventBindings2.SharedButtonClickDetacher(button),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.ImportCall(this));
            // DropDownOpened goes to RefreshTargetsCall, so the list is rebuilt from the manager
            // whenever the user opens it.
            comboBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).targets;
            CommonExtensions
                .AddToObservable<EventArgs>(
                    RuntimeHelpers
                        .CreateEvent<EventHandler, EventArgs>(
                            new EventBindings2.ComboBoxDropDownOpenedAttacher(comboBox),
                            new EventBindings2.ComboBoxDropDownOpenedDetacher(comboBox),
                            new EventBindings2.EventArgsForwarderFactory()),
                    new EventBindings2.RefreshTargetsCall(this));
            // Tab changes restore or hide the search bar and summary for the newly selected tab.
            TabControl tabControl = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).mainTabs;
            CommonExtensions
                .AddToObservable<SelectionChangedEventArgs>(
                    RuntimeHelpers.CreateEvent<SelectionChangedEventHandler, SelectionChangedEventArgs>(
                        new EventBindings2.TabSelectionAdder(tabControl),
                        new EventBindings2.TabSelectionRemover(tabControl),
                        new EventBindings2.SelectionChangedForwarderFactory()),
                    new EventBindings2.TabSelectionForwarder(this));
            comboBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).cboProperty;
            CommonExtensions
                .AddToObservable<SelectionChangedEventArgs>(
                    RuntimeHelpers.CreateEvent<SelectionChangedEventHandler, SelectionChangedEventArgs>(
                        new EventBindings2.ComboSelectionAdder(comboBox),
                        new EventBindings2.ComboSelectionRemover(comboBox),
                        new EventBindings2.SelectionChangedForwarderFactory()),
                    new EventBindings2.ComboSelectionForwarder(this));
            // Window close is subscribed in the same way. Its handler object is built on this
            // window, like the other handler objects.
            Window window = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).mainWindow;
            CommonExtensions
                .AddToObservable<EventArgs>(
                    RuntimeHelpers
                        .CreateEvent<EventHandler, EventArgs>(
                            new EventBindings2.WindowClosedAdder(window),
                            new EventBindings2.WindowClosedRemover(window),
                            new EventBindings2.EventArgsForwarderFactory()),
                    new EventBindings2.WindowCloseForwarder(this));

            // The four diff buttons share the attacher and factory types. The last argument alone
            // decides which handler runs.
            button = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnNegDiff;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.SharedButtonClickAttacher(button),
                            new EventBindings2.SharedButtonClickDetacher(button),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.NegDiffForwarder(this));
            button = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnPosDiff;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.SharedButtonClickAttacher(button),
                            new EventBindings2.SharedButtonClickDetacher(button),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.PosDiffForwarder(this));
            button = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnZeroDiff;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.SharedButtonClickAttacher(button),
                            new EventBindings2.SharedButtonClickDetacher(button),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.ZeroDiffForwarder(this));
            button = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnResetDiff;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.SharedButtonClickAttacher(button),
                            new EventBindings2.SharedButtonClickDetacher(button),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.ResetDiffForwarder(this));

            // The three stats buttons and the bucketizer button each pass the selected target's
            // CAL id to their dialog before showing it.
            button = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).heapStatButton;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.SharedButtonClickAttacher(button),
                            new EventBindings2.SharedButtonClickDetacher(button),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.HeapStatClickForwarder(this));

            button = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).pageHeapStatButton;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.SharedButtonClickAttacher(button),
                            new EventBindings2.SharedButtonClickDetacher(button),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.HeapPageStatClickForwarder(this));

            button = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).moduleHeapStatButton;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.SharedButtonClickAttacher(button),
                            new EventBindings2.SharedButtonClickDetacher(button),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.HeapModuleStatClickForwarder(this));

            // This button uses the same shared attacher as the stats buttons, with its own handler
            // object.
            button = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).BucketizerButton;
            CommonExtensions.AddToObservable<RoutedEventArgs>(
                RuntimeHelpers.CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                    new EventBindings2.SharedButtonClickAttacher(button),
                    new EventBindings2.SharedButtonClickDetacher(button),
                    new EventBindings2.RoutedEventHandlerFactory()),
                new EventBindings2.BucketizerClickHandler(this));
            // Logging start and stop share one button. The handler reads the button caption to
            // know which action to take.
            button = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).logOnDeviceButton;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.SharedButtonClickAttacher(button),
                            new EventBindings2.SharedButtonClickDetacher(button),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.LogOnDeviceClickHandler(this));
            // Import-log, set-config and get-config use their own attacher and factory types. The
            // pattern is the same as the other buttons.
            button = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).importLogButton;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.ImportLogClickAttacher(button),
                            new EventBindings2.ImportLogClickDetacher(button),
                            new EventBindings2.ImportLogHandlerFactory()),
                    new EventBindings2.ImportLogClickHandler(this));
            button = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).SetConfigButton;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.SetConfigClickAttacher(button),
                            new EventBindings2.SetConfigClickDetacher(button),
                            new EventBindings2.SetConfigHandlerFactory()),
                    new EventBindings2.SetConfigClickHandler(this));
            button = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).GetConfigButton;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.GetConfigClickAttacher(button),
                            new EventBindings2.GetConfigClickDetacher(button),
                            new EventBindings2.GetConfigHandlerFactory()),
                    new EventBindings2.GetConfigClickHandler(this));

            // DelayedFreeCheckBox gets separate handler objects for Checked and Unchecked. Most of
            // the check boxes below reuse one handler object type for both events.
            System.Windows.Controls.CheckBox checkBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DelayedFreeCheckBox;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.DelayFreeCheckedAttacher(checkBox),
                            new EventBindings2.DelayFreeCheckedDetacher(checkBox),
                            new EventBindings2.DelayFreeCheckedHandlerFactory()),
                    new EventBindings2.DelayFreeCheckBoxClickHandler(this));
            // The Unchecked subscription completes the pair for DelayedFreeCheckBox, so dependent
            // controls follow the box both ways.
            checkBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DelayedFreeCheckBox;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.CheckBoxUncheckedAttacher(checkBox),
                            new EventBindings2.CheckBoxUncheckedDetacher(checkBox),
                            new EventBindings2.DelayFreeUncheckedHandlerFactory()),
                    new EventBindings2.DelayFreeCheckBoxUncheckedHandler(this));

            // DebugBreakCheckBox uses the same handler type for Checked and Unchecked. The handler
            // reads IsChecked itself to decide the state.
            checkBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DebugBreakCheckBox;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.CheckBoxCheckedAttacher(checkBox),
                            new EventBindings2.CheckBoxCheckedDetacher(checkBox),
                            new EventBindings2.DebugBreakHandlerFactory()),
                    new EventBindings2.DebugBreakCheckBoxClickHandler(this));
            checkBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DebugBreakCheckBox;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.DebugBreakUncheckedAttacher(checkBox),
                            new EventBindings2.DebugBreakUncheckedDetacher(checkBox),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.DebugBreakCheckBoxClickHandler(this));

            // The memory fence, malloc profile, node debug, class-id mapping and default-bucket
            // boxes follow the same pattern. Each gets one handler type subscribed to both Checked
            // and Unchecked.
            checkBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MemoryFenceCheckBox;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.CheckBoxCheckedAttacher(checkBox),
                            new EventBindings2.CheckBoxCheckedDetacher(checkBox),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.MemoryFenceForwarder(this));
            checkBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MemoryFenceCheckBox;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.CheckBoxUncheckedAttacher(checkBox),
                            new EventBindings2.CheckBoxUncheckedDetacher(checkBox),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.MemoryFenceForwarder(this));

            checkBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).EnableMallocProfileCheckBox;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.CheckBoxCheckedAttacher(checkBox),
                            new EventBindings2.CheckBoxCheckedDetacher(checkBox),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.MallocProfileForwarder(this));
            checkBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).EnableMallocProfileCheckBox;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.CheckBoxUncheckedAttacher(checkBox),
                            new EventBindings2.CheckBoxUncheckedDetacher(checkBox),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.MallocProfileForwarder(this));

            checkBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).HeapNodeDebugCheckBox;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.CheckBoxCheckedAttacher(checkBox),
                            new EventBindings2.CheckBoxCheckedDetacher(checkBox),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.HeapNodeDebugForwarder(this));
            checkBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).HeapNodeDebugCheckBox;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.CheckBoxUncheckedAttacher(checkBox),
                            new EventBindings2.CheckBoxUncheckedDetacher(checkBox),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.HeapNodeDebugForwarder(this));

            checkBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ClassIDMappingCheckBox;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.CheckBoxCheckedAttacher(checkBox),
                            new EventBindings2.CheckBoxCheckedDetacher(checkBox),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.ClassIdCheckBoxClickHandler(this));
            checkBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ClassIDMappingCheckBox;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.CheckBoxUncheckedAttacher(checkBox),
                            new EventBindings2.CheckBoxUncheckedDetacher(checkBox),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.ClassIdCheckBoxClickHandler(this));

            checkBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).KeepDefaultBucketSizeCheckBox;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.CheckBoxCheckedAttacher(checkBox),
                            new EventBindings2.CheckBoxCheckedDetacher(checkBox),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.KeepDefaultBucketSizeClickHandler(this));
            checkBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).KeepDefaultBucketSizeCheckBox;
            CommonExtensions
                .AddToObservable<RoutedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<RoutedEventHandler, RoutedEventArgs>(
                            new EventBindings2.CheckBoxUncheckedAttacher(checkBox),
                            new EventBindings2.CheckBoxUncheckedDetacher(checkBox),
                            new EventBindings2.RoutedEventHandlerFactory()),
                    new EventBindings2.KeepDefaultBucketSizeClickHandler(this));


            // The bucket count box filters typed characters in PreviewTextInput and checks the
            // whole text in TextChanged. Both are needed because pasted text does not go through
            // PreviewTextInput.
            System.Windows.Controls.TextBox textBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalBucketsTextBox;
            CommonExtensions
                .AddToObservable<TextCompositionEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<TextCompositionEventHandler, TextCompositionEventArgs>(
                            new EventBindings2.PreviewTextInputSubscriber(textBox),
                            new EventBindings2.PreviewTextInputUnsubscriber(textBox),
                            new EventBindings2.TextCompositionHandlerBuilder()),
                    new EventBindings2.TotalBucketsPreviewInputClosure(this));

            // TextChanged resizes the bucket list to the new count when the count is in range.
            textBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalBucketsTextBox;
            CommonExtensions
                .AddToObservable<TextChangedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<TextChangedEventHandler, TextChangedEventArgs>(
                            new EventBindings2.TextChangedSubscriber(textBox),
                            new EventBindings2.TextChangedUnsubscriber(textBox),
                            new EventBindings2.TextChangedHandlerBuilder()),
                    new EventBindings2.TotalBucketsTextChangedHandler(this));

            // The node and class-id count boxes reuse the buckets preview handler type, so the
            // same character rule applies to them.
            textBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalNodesTrackedTextBox;
            CommonExtensions
                .AddToObservable<TextCompositionEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<TextCompositionEventHandler, TextCompositionEventArgs>(
                            new EventBindings2.PreviewTextInputSubscriber(textBox),
                            new EventBindings2.PreviewTextInputUnsubscriber(textBox),
                            new EventBindings2.TextCompositionHandlerBuilder()),
                    new EventBindings2.TotalBucketsPreviewInputClosure(this));

            textBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalNodesTrackedTextBox;
            CommonExtensions
                .AddToObservable<TextChangedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<TextChangedEventHandler, TextChangedEventArgs>(
                            new EventBindings2.TextChangedSubscriber(textBox),
                            new EventBindings2.TextChangedUnsubscriber(textBox),
                            new EventBindings2.TextChangedHandlerBuilder()),
                    new EventBindings2.TotalNodesTrackedTextChangedClosure(this));

            textBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalClassIDsTrackedTextBox;
            CommonExtensions
                .AddToObservable<TextCompositionEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<TextCompositionEventHandler, TextCompositionEventArgs>(
                            new EventBindings2.PreviewTextInputAttacher(textBox),
                            new EventBindings2.PreviewTextInputDetacher(textBox),
                            new EventBindings2.TextCompositionHandlerFactory()),
                    new EventBindings2.TotalBucketsPreviewInputClosure(this));

            textBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalClassIDsTrackedTextBox;
            CommonExtensions
                .AddToObservable<TextChangedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<TextChangedEventHandler, TextChangedEventArgs>(
                            new EventBindings2.TextChangedAttacher(textBox),
                            new EventBindings2.TextChangedDetacher(textBox),
                            new EventBindings2.TextChangedHandlerFactory()),
                    new EventBindings2.TotalClassIDsTextChangedClosure(this));


            // The delayed-free count box has a preview filter but no TextChanged handler.
            // SetConfig_ButtonClicked sends its text as it stands.
            textBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalDelayedFreeCountTextBox;
            CommonExtensions
                .AddToObservable<TextCompositionEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<TextCompositionEventHandler, TextCompositionEventArgs>(
                            new EventBindings2.PreviewTextInputSubscriber(textBox),
                            new EventBindings2.PreviewTextInputUnsubscriber(textBox),
                            new EventBindings2.TextCompositionHandlerBuilder()),
                    new EventBindings2.DelayedFreeCountPreviewInputClosure(this));

            // The fence size box gets a preview filter here and the multiple-of-eight check in
            // TextChanged below.
            textBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MemoryFenceSizeTextBox;
            CommonExtensions
                .AddToObservable<TextCompositionEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<TextCompositionEventHandler, TextCompositionEventArgs>(
                            new EventBindings2.PreviewTextInputBinder(textBox),
                            new EventBindings2.PreviewTextInputUnbinder(textBox),
                            new EventBindings2.TextCompositionHandlerMaker()),
                    new EventBindings2.MemoryFenceSizePreviewInputClosure(this));
            textBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MemoryFenceSizeTextBox;
            CommonExtensions
                .AddToObservable<TextChangedEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<TextChangedEventHandler, TextChangedEventArgs>(
                            new EventBindings2.TextChangedSubscriber(textBox),
                            new EventBindings2.TextChangedUnsubscriber(textBox),
                            new EventBindings2.TextChangedHandlerBuilder()),
                    new EventBindings2.MemoryFenceSizeTextChangedClosure(this));
            
            // The fence pattern box has only a preview filter.
            // MemoryFencePatternTextBox_PreviewInput accepts typed text that parses as hex.
            textBox = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MemoryFencePatternTextBox;
            CommonExtensions
                .AddToObservable<TextCompositionEventArgs>(
                    RuntimeHelpers
                        .CreateEvent<TextCompositionEventHandler, TextCompositionEventArgs>(
                            new EventBindings2.PreviewTextInputRegistrar(textBox),
                            new EventBindings2.PreviewTextInputDeregistrar(textBox),
                            new EventBindings2.TextCompositionHandlerProvider()),
                    new EventBindings2.MemoryFencePatternPreviewInputClosure(this));
            

            // The timer tick is subscribed before the timer can be started by the logging button.
            DispatcherTimer timer = this.OnDeviceButtonTimer;
            CommonExtensions
                .AddToObservable<EventArgs>(
                    RuntimeHelpers
                        .CreateEvent<EventHandler, EventArgs>(
                            new EventBindings2.DeviceLoggingTimerTickSubscriber(timer),
                            new EventBindings2.DeviceLoggingTimerTickUnsubscriber(timer),
                            new EventBindings2.EventArgsHandlerFactory()),
                    new EventBindings2.DeviceLoggingTimeOutClosure(this));

            // Six seconds. Because the tick handler stops the timer, this is how long
            // logOnDeviceButton stays disabled after a start or stop request.
            this.OnDeviceButtonTimer.Interval = new TimeSpan(0, 0, 6);
            // The targets are listed before processCmdLine, which selects one of them by setting
            // targets.SelectedItem.
            this.RefreshTargets<Unit>(null);

            // A target chosen from the command line is selected before the explicit handler calls
            // below, so those calls see it.
            this.processCmdLine<Unit>(null);

            // The watcher is turned on before the first list fill, so a file change from then on
            // also triggers a refresh.
            this.ConfigureHeapDumpWatcher(this.heapDumpDirWatcher);
            this.RefreshDumpFilesList<Unit>(null);
            // Both handlers are called directly so the buttons, tabs and panels get a consistent
            // state even when no selection event fired. With no dump selected,
            // heapDumpSelectionChangeHandler finds a count of 0 and changes nothing.
            this.targetSelectionChangeHandler<Unit>(null);
            this.heapDumpSelectionChangeHandler<Unit>(null);
            // The panels that need a loaded dump or a comparison start hidden.
            // heapDumpSelectionChangeHandler and compareBtnHandler show them later.
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).generalStatsPanel.Visibility = Visibility.Hidden;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).srchStatsPanel.Visibility = Visibility.Hidden;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).filterBarPanel.Visibility = Visibility.Hidden;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).compareDumpsPanel.Visibility = Visibility.Hidden;
            // The diff tab stays hidden until compareBtnHandler has built the tables.
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DiffTab.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// The merged tables from the last comparison, one per property kind. cboProperty index 0,
        /// 1 and 2 select owner, tag and context id, in both cboCtrlClkEvtHdlr and resetDiffHdlr.
        /// </summary>
        ComparedAggTableEntry[] tagCompareTable = null;
        ComparedAggTableEntry[] contextIdCompareTable = null;
        ComparedAggTableEntry[] ownerCompareTable = null;

        /// <summary>
        /// Shows the total-heap dialog only if it is hidden, then focuses it, so a second click
        /// brings the open dialog forward. The generic argument is ignored; callers pass null.
        /// </summary>
        public void DisplayHeapStatsDialog<T>(T unit)
        {
            // windowInitState is set to 1 in the constructor before any event is wired. Reaching
            // this earlier makes FailInit throw.
            if (this.windowInitState < 1)
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            if (heapDialog.heapStatsUserControl.Visibility != Visibility.Visible)
                heapDialog.heapStatsUserControl.Show();
            heapDialog.heapStatsUserControl.Focus();
        }

        /// <summary>
        /// Same show-or-focus pattern. The title is set on every call because the dialog object is
        /// reused.
        /// </summary>
        public void DisplayPageHeapStatsDialog<T>(T unit)
        {
            if (this.windowInitState < 1)
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            pageHeapDialog.heapStatsUserControl.Title = "Page Heap Stats";
            if (pageHeapDialog.heapStatsUserControl.Visibility != Visibility.Visible)
                pageHeapDialog.heapStatsUserControl.Show();
            pageHeapDialog.heapStatsUserControl.Focus();
        }

        /// <summary>
        /// Same pattern for the module dialog, with its title set on each call.
        /// </summary>
        public void DisplayModuleStatsDialog<T>(T unit)
        {
            if (this.windowInitState < 1)
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            moduleHeapDialog.heapStatsUserControl.Title = "Running Module Heap Stats";
            if (moduleHeapDialog.heapStatsUserControl.Visibility != Visibility.Visible)
                moduleHeapDialog.heapStatsUserControl.Show();
            moduleHeapDialog.heapStatsUserControl.Focus();
        }

        /// <summary>
        /// Same pattern for the bucketizer dialog. Its title is set by bucketizer_ButtonClicked,
        /// not here.
        /// </summary>
        public void DisplayBucketizerDialog<T>(T unit)
        {
            if (this.windowInitState < 1)
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            if (bucketInfoDialog.bucketizerDialog.Visibility != Visibility.Visible)
                bucketInfoDialog.bucketizerDialog.Show();
            bucketInfoDialog.bucketizerDialog.Focus();

        }

        /// <summary>
        /// Takes the native progress callback's arguments but uses only progress. The user pointer
        /// and cal_id are not read.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public void ProgressUpdate(nint user, uint cal_id, uint progress)
        {
            if (this.windowInitState < 1)
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            // The bar update is queued on dumpProgress's dispatcher, so a caller on another thread
            // never touches the control directly.
            dumpProgress.Dispatcher.BeginInvoke(new Action(new EventBindings2.DumpProgressUpdater(this, progress).Invoke), new object[0]);
        }

        /// <summary>
        /// Turns a selection into text. Null gives "", so callers can test Length &gt; 0 instead of
        /// checking for null; any other item gives its ToString().
        /// </summary>
        internal string GetSelectedItem<T>(T selectedItem) where T : class
        {
            return selectedItem != null ? selectedItem.ToString() : "";
        }


        /// <summary>
        /// Finds a target's CAL id in heapDumpManager.targetsWithCALId. Returns -1 when the list is
        /// empty or no entry contains the target.
        /// </summary>
        internal int getCalIdFromTargetName(string target)
        {
            List<string> targetsWithCalId = this.heapDumpManager.targetsWithCALId;
            int result = -1;
            int count = targetsWithCalId.Count;
            if (count > 0)
            {
                int foundIndex = -1;
                int lastIndex = count - 1;
                for (int i = 0; i <= lastIndex; i++)
                {
                    // The test is a substring match, and the loop does not stop at a hit. The last
                    // matching entry wins, and an empty target would match every entry.
                    if (targetsWithCalId[i].Contains(target))
                    {
                        foundIndex = i;
                    }
                }

                // Without a match, result stays -1, which callers treat as not connected.
                if (foundIndex != -1)
                {
                    string entry = targetsWithCalId[foundIndex];
                    // The id is the text before '|' without its last character. For an entry such
                    // as "12 |Box_[12]", '|' is at index 3 and Substring(0, 2) gives "12". An
                    // entry with no '|', or with non-numeric text before it, throws.
                    // getCALIdForCurrentSelectedTarget catches that and logs it.
                    int separatorIndex = entry.IndexOf('|');
                    string calIdText = entry.Substring(0, separatorIndex - 1);
                    result = Convert.ToInt32(calIdText);
                }
            }

            return result;
        }


        /// <summary>
        /// Maps the trimmed selected target to its CAL id. It returns -1 with no selection, no
        /// match, or an exception, which is logged. The stats, bucketizer, logging and log-import
        /// buttons use it.
        /// </summary>
        internal int getCALIdForCurrentSelectedTarget<T>(T unit)
        {
            string target = this.GetSelectedItem<object>(LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).targets.SelectedItem);
            int result = -1;
            try
            {
                // An empty selection skips the lookup and leaves -1.
                if (target.Length > 0)
                {
                    string trimmedTarget = target.Trim();
                    result = this.getCalIdFromTargetName(trimmedTarget);
                }
            }
            catch (Exception ex)
            {
                Log.Debug.Invoke(ex.Message + " while getting CAL ID for currently selected target: " + target);
            }

            return result;
        }


        /// <summary>
        /// Reads the selected target's settings through HeapDbgFunctions.GetConfigSettings, one key
        /// per call into the shared outval, and mirrors them into the settings controls. Flags show
        /// as checked only for the value 1. Counts drive loops over keys numbered from 1:
        /// totalBuckets 3 reads mallocProfile/bucketSize1 to bucketSize3.
        /// </summary>
        internal void GetConfigSettings<T>(T unit)
        {
            int status = 0;
            string selectedTarget = this.GetSelectedItem<object>(LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).targets.SelectedItem);
            // With no selection, nothing is read and the controls keep their values.
            if (selectedTarget.Length > 0)
            {
                string target = selectedTarget.Trim();
                int calId = this.getCalIdFromTargetName(target);
                int outval = 0;
                // calId -1 means no targetsWithCALId entry contains the target, and the message
                // reports it as not connected.
                if (calId != -1)
                {
                    // The first read decides for the rest. Everything below runs only when this
                    // read returns status 0 and a value other than 14; otherwise the agent message
                    // is logged and no control changes.
                    status = HeapDbgFunctions.GetConfigSettings((uint)calId, "global/inflateHeapNode", ref outval);
                    if (outval != 14 && status == 0)
                    {
                        if (outval == 1)
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).InflateNodeCheckBox.IsChecked = new bool?(true);
                        else
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).InflateNodeCheckBox.IsChecked = new bool?(false);
                        // Each later read overwrites outval before its control is set, so the
                        // order of reads and control updates must stay paired.
                        status = HeapDbgFunctions.GetConfigSettings((uint)calId, "global/enableLiteOwnerInfo", ref outval);
                        if (outval == 1)
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).LiteOwnerInfoCheckBox.IsChecked = new bool?(true);
                        else
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).LiteOwnerInfoCheckBox.IsChecked = new bool?(false);
                        status = HeapDbgFunctions.GetConfigSettings((uint)calId, "global/enableNodeValidationOnWalk", ref outval);
                        if (outval == 1)
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents)._enableValidationOnWalkCheckBox.IsChecked = new bool?(true);
                        else
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents)._enableValidationOnWalkCheckBox.IsChecked = new bool?(false);
                        status = HeapDbgFunctions.GetConfigSettings((uint)calId, "nodeDebug/enableStackWalk", ref outval);
                        if (outval == 1)
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).StackWalkCheckBox.IsChecked = new bool?(true);
                        else
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).StackWalkCheckBox.IsChecked = new bool?(false);
                        status = HeapDbgFunctions.GetConfigSettings((uint)calId, "global/enableDelayedFreeHeapNodes", ref outval);
                        // Setting IsChecked raises the Checked or Unchecked event subscribed in
                        // the constructor when the value changes. The enable state of the
                        // dependent controls then follows the read value.
                        if (outval == 1)
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DelayedFreeCheckBox.IsChecked = new bool?(true);
                        else
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DelayedFreeCheckBox.IsChecked = new bool?(false);
                        // Counts and sizes are shown as decimal text.
                        status = HeapDbgFunctions.GetConfigSettings((uint)calId, "delayedFree/totalDelayedFreeCount", ref outval);
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalDelayedFreeCountTextBox.Text = outval.ToString();
                        status = HeapDbgFunctions.GetConfigSettings((uint)calId, "global/enableFreeFill", ref outval);
                        if (outval == 1)
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).FreeFillCheckBox.IsChecked = new bool?(true);
                        else
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).FreeFillCheckBox.IsChecked = new bool?(false);
                        status = HeapDbgFunctions.GetConfigSettings((uint)calId, "global/enableMemoryFence", ref outval);
                        if (outval == 1)
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MemoryFenceCheckBox.IsChecked = new bool?(true);
                        else
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MemoryFenceCheckBox.IsChecked = new bool?(false);
                        status = HeapDbgFunctions.GetConfigSettings((uint)calId, "memoryFence/memoryFenceSize", ref outval);
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MemoryFenceSizeTextBox.Text = outval.ToString();
                        // The pattern is shown as uppercase hex without a prefix; 255 becomes
                        // "FF". SetConfig_ButtonClicked adds "0x" back when it sends the pattern.
                        status = HeapDbgFunctions.GetConfigSettings((uint)calId, "memoryFence/memoryFencePattern", ref outval);
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MemoryFencePatternTextBox.Text = Convert.ToString(outval, 16).ToUpper();
                        status = HeapDbgFunctions.GetConfigSettings((uint)calId, "global/debugBreak", ref outval);
                        if (outval == 1)
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DebugBreakCheckBox.IsChecked = new bool?(true);
                        else
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DebugBreakCheckBox.IsChecked = new bool?(false);
                        status = HeapDbgFunctions.GetConfigSettings((uint)calId, "debugBreak/debuggerOn", ref outval);
                        if (outval == 1)
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DebuggerOnCheckBox.IsChecked = new bool?(true);
                        else
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DebuggerOnCheckBox.IsChecked = new bool?(false);
                        status = HeapDbgFunctions.GetConfigSettings((uint)calId, "global/enableMallocProfiling", ref outval);
                        if (outval == 1)
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).EnableMallocProfileCheckBox.IsChecked = new bool?(true);
                        else
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).EnableMallocProfileCheckBox.IsChecked = new bool?(false);
                        status = HeapDbgFunctions.GetConfigSettings((uint)calId, "nodeDebug/nodeDebugType", ref outval);
                        status = HeapDbgFunctions.GetConfigSettings((uint)calId, "mallocProfile/keepDefaultBucketSize", ref outval);
                        if (outval == 1)
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).KeepDefaultBucketSizeCheckBox.IsChecked = new bool?(true);
                        else
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).KeepDefaultBucketSizeCheckBox.IsChecked = new bool?(false);
                        // Setting Text raises the TextChanged event subscribed in the constructor.
                        // The list assigned to BucketsListView after this loop is the one left in
                        // place.
                        status = HeapDbgFunctions.GetConfigSettings((uint)calId, "mallocProfile/totalBuckets", ref outval);
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalBucketsTextBox.Text = outval.ToString();
                        List<ListEntry> bucketEntries = new List<ListEntry>() { };
                        int totalBuckets = outval;
                        // Entries are numbered from 1, like the keys, and hold each size as
                        // decimal text.
                        for (int i = 1; i <= totalBuckets; i++)
                        {
                            int bucketSize = 0;
                            status = HeapDbgFunctions.GetConfigSettings((uint)calId, "mallocProfile/bucketSize" + i.ToString(), ref bucketSize);
                            bucketEntries.Add(new ListEntry(i, bucketSize.ToString(), false));
                        }

                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).BucketsListView.ItemsSource = bucketEntries;
                        // The node debug flag is read before its type bits and lists, and its
                        // Checked handler updates the enable state of those controls.
                        status = HeapDbgFunctions.GetConfigSettings((uint)calId, "global/enableNodeDebug", ref outval);
                        if (outval == 1)
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).HeapNodeDebugCheckBox.IsChecked = new bool?(true);
                        else
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).HeapNodeDebugCheckBox.IsChecked = new bool?(false);
                        // nodeDebugType is a bit set: 1 for malloc, 2 for realloc, 4 for free.
                        // SetConfig_ButtonClicked builds it the same way, so 5 checks Malloc and
                        // Free and clears Realloc.
                        status = HeapDbgFunctions.GetConfigSettings((uint)calId, "nodeDebug/nodeDebugType", ref outval);
                        if ((outval & 1) == 1)
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MallocOpCheckBox.IsChecked = new bool?(true);
                        else
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MallocOpCheckBox.IsChecked = new bool?(false);
                        if ((outval & 2) == 2)
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ReallocOpCheckBox.IsChecked = new bool?(true);
                        else
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ReallocOpCheckBox.IsChecked = new bool?(false);
                        if ((outval & 4) == 4)
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).FreeOpCheckBox.IsChecked = new bool?(true);
                        else
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).FreeOpCheckBox.IsChecked = new bool?(false);
                        // Tracked node sizes follow the same count-then-keys pattern, with keys
                        // nodeDebug/size1 up to the count.
                        status = HeapDbgFunctions.GetConfigSettings((uint)calId, "nodeDebug/totalSizes", ref outval);
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalNodesTrackedTextBox.Text = outval.ToString();
                        List<ListEntry> nodeEntries = new List<ListEntry>() { };
                        int totalSizes = outval;
                        // A count of 0 or less leaves an empty list.
                        for (int i = 1; i <= totalSizes; i++)
                        {
                            int nodeSize = 0;
                            status = HeapDbgFunctions.GetConfigSettings((uint)calId, "nodeDebug/size" + i.ToString(), ref nodeSize);
                            nodeEntries.Add(new ListEntry(i, nodeSize.ToString(), false));
                        }
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).NodesTrackedListBox.ItemsSource = nodeEntries;
                        status = HeapDbgFunctions.GetConfigSettings((uint)calId, "nodeDebug/enableClassIdMapping", ref outval);
                        if (outval == 1)
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ClassIDMappingCheckBox.IsChecked = new bool?(true);
                        else
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ClassIDMappingCheckBox.IsChecked = new bool?(false);
                        // Class ids use the same pattern. Their entries are built with true as the
                        // third argument, where sizes use false.
                        status = HeapDbgFunctions.GetConfigSettings((uint)calId, "nodeDebug/totalClassIds", ref outval);
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalClassIDsTrackedTextBox.Text = outval.ToString();
                        List<ListEntry> classIdEntries = new List<ListEntry>() { };
                        int totalClassIds = outval;
                        for (int i = 1; i <= totalClassIds; i++)
                        {
                            int classId = 0;
                            status = HeapDbgFunctions.GetConfigSettings((uint)calId, "nodeDebug/classId" + i.ToString(), ref classId);
                            // Shown as "0x" plus uppercase hex; 4096 becomes 0x1000.
                            classIdEntries.Add(new ListEntry(i, "0x" + Convert.ToString(classId, 16).ToUpper(), true));
                        }
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ClassIDsTrackedListBox.ItemsSource = classIdEntries;
                        // Logged only on the branch that passed the first check.
                        Log.Debug.Invoke("Getting config items from device is done.");
                    }
                    else
                    {
                        Log.Debug.Invoke("HeapDbgAgent is not up to date. Uninstall then reinstall HeapAnalyzer agents from TargetManager.");
                    }
                }
                else
                {
                    Log.Debug.Invoke("Target is not connected.");
                }
            }
            else
                Log.Debug.Invoke("No valid Target selected.");
        }

        /// <summary>
        /// Runs on every target change, and once from the constructor. The stats dialogs are closed
        /// first, since each was given the previous target's CAL id when it was opened. With a
        /// target selected, its buttons are enabled, the tabs are shown and the settings are read
        /// from the device; with none, the buttons are disabled and the tabs hidden.
        /// </summary>
        internal void targetSelectionChangeHandler<T>(T unit)
        {
            string text = this.GetSelectedItem<object>(LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).targets.SelectedItem);
            // CloseWindow(false) is the target-change close; window close uses true.
            heapDialog.CloseWindow(false);
            pageHeapDialog.CloseWindow(false);
            moduleHeapDialog.CloseWindow(false);
            bucketInfoDialog.CloseWindow(false);
            // An empty string here means no target is selected.
            if (text.Length > 0)
            {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).heapDumpButton.IsEnabled = true;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).pageHeapStatButton.IsEnabled = true;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).heapStatButton.IsEnabled = true;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).moduleHeapStatButton.IsEnabled = true;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).BucketizerButton.IsEnabled = true;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).logOnDeviceButton.IsEnabled = true;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).mainTabs.Visibility = Visibility.Visible;
                this.GetConfigSettings<Unit>(null);
            }
            else
            {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).heapDumpButton.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).pageHeapStatButton.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).heapStatButton.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).moduleHeapStatButton.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).BucketizerButton.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).logOnDeviceButton.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).mainTabs.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Queues the dump-list rebuild on heapDumpsList's dispatcher. The watcher's events arrive
        /// on thread-pool threads, so the list's source is not touched from the calling thread;
        /// calls from the UI thread are simply run later.
        /// </summary>
        internal void RefreshDumpFilesList<T>(T unit)
        {
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).heapDumpsList.Dispatcher.BeginInvoke(
                new Action(new EventBindings2.HeapDumpsSourceBinder(this).Invoke), new object[0]);
        }

        /// <summary>
        /// Walks the target's heap into a new CSV in the dump directory. It touches no controls:
        /// progress goes through the delegate built below, and errors go to the log.
        /// </summary>
        internal void NewDump(string target)
        {
            string trimmedTarget = target.Trim();
            int calIdFromTargetName = this.getCalIdFromTargetName(target);
            if (calIdFromTargetName != -1)
            {
                uint calId = Convert.ToUInt32(calIdFromTargetName);
                try
                {
                    // The name is the trimmed target plus the local month, day, hour, minute and
                    // second. Two walks of one target in the same second get the same name.
                    this.newDumpFileName = trimmedTarget + "_" + DateTime.Now.ToString("MMMdd_HHmmss") + ".csv";
                    string dumpPath = HeapAnalyzerPaths.DumpDirectory + "\\" + this.newDumpFileName;
                    // WalkHeap reports progress through this delegate, which wraps a handler built
                    // on this window.
                    HeapDbgFunctions.HeapDbg_ProgressUpdate heapDbgProgress = new HeapDbgFunctions.HeapDbg_ProgressUpdate(new EventBindings2.ProgressReportHandler(this).Invoke);
                    int walkResult = (int)HeapDbgFunctions.WalkHeap(calId, dumpPath, heapDbgProgress);

                    // Any non-zero result is logged and clears newDumpFileName.
                    if (walkResult != 0)
                    {
                        Log.Debug.Invoke("Error during Walk Heap. Returned: " + walkResult.ToString());
                        this.newDumpFileName = "";
                        // For result 39 only, the manager is also asked to install modules on the
                        // target, by name and CAL id.
                        if (walkResult == 39)
                            this.heapDumpManager.InstallModules(target, calId);
                    }
                }
                catch (Exception ex)
                {
                    Log.Debug.Invoke(ex.Message + " while dumping heap of " + target);
                }
            }
            else
                Log.Debug.Invoke("Error: Could not find CALId for " + target + ". Not proceeding with dump.");
        }

        /// <summary>
        /// Starts a heap walk of the selected target on a BackgroundWorker. With no target
        /// selected, nothing happens.
        /// </summary>
        internal void heapDumpHandler<T>(T unit)
        {
            string target = this.GetSelectedItem<object>(LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).targets.SelectedItem);
            if (target.Length > 0)
            {
                try
                {
                    System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker();
                    // The dump button is disabled and the progress bar shown before the worker
                    // starts. The button is not re-enabled in this method.
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).heapDumpButton.IsEnabled = false;
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dumpProgress.Visibility = Visibility.Visible;
                    // DoWork and RunWorkerCompleted are both wired before RunWorkerAsync, so the
                    // work item and the completion handler are in place when the worker runs.
                    CommonExtensions
                        .AddToObservable<System.ComponentModel.DoWorkEventArgs>(
                            RuntimeHelpers
                                .CreateEvent<System.ComponentModel.DoWorkEventHandler, System.ComponentModel.DoWorkEventArgs>(
                                    new EventBindings2.DoWorkSubscriber(backgroundWorker),
                                    new EventBindings2.DoWorkUnsubscriber(backgroundWorker),
                                    new EventBindings2.DoWorkHandlerFactory()),
                            new EventBindings2.NewDumpWorkItem(this, target));
                    CommonExtensions
                        .AddToObservable<System.ComponentModel.RunWorkerCompletedEventArgs>(
                            RuntimeHelpers.CreateEvent<System.ComponentModel.RunWorkerCompletedEventHandler, System.ComponentModel.RunWorkerCompletedEventArgs>(
                                new EventBindings2.RunWorkerCompletedSubscriber(backgroundWorker),
                                new EventBindings2.RunWorkerCompletedUnsubscriber(backgroundWorker),
                                new EventBindings2.RunWorkerCompletedHandlerFactory()),
                            new EventBindings2.DumpCompletedDispatcher(this));
                    // The target is passed as the worker argument; the work item was also built
                    // with it.
                    backgroundWorker.RunWorkerAsync(target.ToString());
                }
                catch (Exception ex)
                {
                    Log.Debug.Invoke(ex.Message + " while dumping heap of " + target);
                }
            }
        }

        /// <summary>
        /// Acts on the number of selected dump files. One file is loaded and shown in the tabs; two
        /// prepare a comparison; three or more bring a warning and clear the selection. A count of
        /// 0 changes nothing.
        /// </summary>
        internal void heapDumpSelectionChangeHandler<T>(T unit)
        {
            int selectedCount = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).heapDumpsList.SelectedItems.Count;
            // The single-file branch covers both a successful load and a failed one.
            if (selectedCount == 1)
            {
                string selectedDump = this.GetSelectedItem<object>(LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).heapDumpsList.SelectedItem);
                if (selectedDump.Length > 0)
                {
                    try
                    {
                        // The old search summaries belong to the previous dump, so both tabs'
                        // filter state is dropped before the new load.
                        this.contextidGridFilterFlag = false;
                        this.contextidGridFilterStats = (GeneralStatsNode[])null;
                        this.allNodesGridFilterFlag = false;
                        this.allNodesGridFilterStats = (GeneralStatsNode[])null;
                        // The selected file is scrolled into view, the summary panel is hidden and
                        // the search box is emptied.
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).heapDumpsList.ScrollIntoView(LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).heapDumpsList.SelectedItem);
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).srchStatsPanel.Visibility = Visibility.Hidden;
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).searchBox.Text = "";
                        // The selected name is used as a search pattern in the dump directory.
                        // Head throws if no file matches, and the catch logs that.
                        string path = SeqModule.Head<string>(Directory
                            .EnumerateFiles(HeapAnalyzerPaths.DumpDirectory, selectedDump));
                        Log.Debug.Invoke("Selected heapdump " + selectedDump);
                        // The whole file is read. It counts as empty when the line filter keeps no
                        // line; then the panels and tabs are hidden and no HeapDump is built, so
                        // heapDumpInstance keeps the previous dump.
                        string[] lines = SeqModule
                            .ToArray<string>(System.IO.File.ReadAllLines(path));
                        // The filter is applied to every line of the file.
                        if (SeqModule
                            .Length<string>(SeqModule
                                .Filter<string>(new EventBindings2.LineStartsWithZeroXFilter(), lines)) == 0)
                        {
                            Log.Debug.Invoke("The selected heapdump file is empty");
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).generalStatsPanel.Visibility = Visibility.Hidden;
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).srchStatsPanel.Visibility = Visibility.Hidden;
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).mainTabs.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            // One HeapDump feeds the tabs' DataContext, the node and usage grids,
                            // and the stats panel. It is also kept in heapDumpInstance for search,
                            // summaries and comparison.
                            HeapDump heapDump = new HeapDump(path);
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).heapDumpInstance = FSharpOption<HeapDump>.Some(heapDump);
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).mainTabs.DataContext = heapDump;
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dgridAllNodes.ItemsSource = heapDump.heapNodes;
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dGridUsageByProperty.ItemsSource = heapDump.propTable;
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).generalStatsPanel.DataContext = heapDump;
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).mainTabs.Visibility = Visibility.Visible;
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).generalStatsPanel.Visibility = Visibility.Visible;
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).filterBarPanel.Visibility = Visibility.Visible;

                            // The single-dump tabs are enabled again, since a two-file selection
                            // disables them.
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).AllNodesTab.IsEnabled = true;
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).FreeNodesTab.IsEnabled = true;
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).UsedNodesTab.IsEnabled = true;
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).visualizer.IsEnabled = true;
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ContextIdTab.IsEnabled = true;
                            // The diff tab is hidden for a single dump until compareBtnHandler
                            // shows it again.
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DiffTab.Visibility = Visibility.Hidden;


                            // The Context-Id tab is selected after each load.
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ContextIdTab.IsSelected = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Debug.Invoke(ex.Message + " while processing heapdump " + selectedDump);
                    }
                }
                else
                    Log.Debug.Invoke("No heapdump selected.");

                // Runs for any single selection, loaded or not, so a compare panel left from a
                // two-file selection disappears.
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).compareDumpsPanel.Visibility = Visibility.Hidden;
            }

            // With two files, the single-dump tabs are disabled and the compare panel is shown.
            // The grids still hold the last loaded dump; compareBtnHandler does the comparison.
            if (selectedCount == 2)
            {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).AllNodesTab.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).FreeNodesTab.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).UsedNodesTab.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).visualizer.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ContextIdTab.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).compareDumpsPanel.Visibility = Visibility.Visible;
            }

            // More than two files: the compare panel is hidden and a warning is shown.
            if (selectedCount > 2)
            {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).compareDumpsPanel.Visibility = Visibility.Hidden;
                System.Windows.MessageBox.Show(
                    "Select 1 file to view Heap Dump Analysis, 2 files to compare Heap Dumps, No action on 3 or more files",
                    "Warning");
                // Clearing the selection raises SelectionChanged again. With 0 selected, no branch
                // runs.
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).heapDumpsList.UnselectAll();
            }
        }

        /// <summary>
        /// Merges two property tables into one row per property value, with both sides next to each
        /// other. As in a merge step, both inputs must be sorted ascending by propVal in the order
        /// GenericLessThanIntrinsic uses; otherwise one value can end up in several rows. A value
        /// found in only one table gets zeros for the other side.
        /// </summary>
        internal ComparedAggTableEntry[] CompareAggTable(
            AggregateStatsOnProperty[] table1,
            AggregateStatsOnProperty[] table2)
        {
            int length1 = table1.Length;
            int length2 = table2.Length;
            int index1 = 0;
            int index2 = 0;
            int outIndex = 0;
            int totalLength = length1 + length2;
            // length1 + length2 is negative only after an int overflow, and then the method throws
            // an ArgumentException.
            if (totalLength < 0)
                throw new ArgumentException(LanguagePrimitives.ErrorStrings.InputMustBeNonNegativeString,
                    "count");
            // Sized for the case where no value is shared. Each matched pair fills one slot from
            // two inputs, so that many slots at the end keep the empty-property placeholder.
            ComparedAggTableEntry[] entries = new ComparedAggTableEntry[totalLength];
            for (int i = 0; i < totalLength; i++)
                entries[i] = new ComparedAggTableEntry("", 0.0, 0.0, 0.0, 0.0);

            // Inputs [a, c] and [b, c] give a with a left side only, b with a right side only, and
            // c with both. Three of the four slots are filled.
            while (index1 < length1 && index2 < length2)
            {
                // The left row comes first when its key is smaller.
                if (LanguagePrimitives.HashCompare.GenericLessThanIntrinsic<string>(table1[index1].propVal,
                        table2[index2].propVal))
                {
                    entries[outIndex] = new ComparedAggTableEntry(table1[index1].propVal,
                        table1[index1].numNodes, table1[index1].totalSize, 0.0, 0.0);
                    ++outIndex;
                    ++index1;
                }
                else if (string.Equals(table1[index1].propVal, table2[index2].propVal))
                {
                    // On equal keys, both sides go in one row and both indexes advance.
                    entries[outIndex] = new ComparedAggTableEntry(table1[index1].propVal,
                        table1[index1].numNodes, table1[index1].totalSize, table2[index2].numNodes,
                        table2[index2].totalSize);
                    ++outIndex;
                    ++index1;
                    ++index2;
                }
                else
                {
                    // Otherwise the right key is smaller, and its row gets zeros on the left.
                    entries[outIndex] = new ComparedAggTableEntry(table2[index2].propVal, 0.0, 0.0,
                        table2[index2].numNodes, table2[index2].totalSize);
                    ++outIndex;
                    ++index2;
                }
            }

            // Only one table can have rows left here; they are copied with zeros on the other
            // side.
            if (index1 >= length1)
            {
                while (index2 < length2)
                {
                    entries[outIndex] = new ComparedAggTableEntry(table2[index2].propVal, 0.0, 0.0,
                        table2[index2].numNodes, table2[index2].totalSize);
                    ++outIndex;
                    ++index2;
                }
            }
            else
            {
                while (index1 < length1)
                {
                    entries[outIndex] = new ComparedAggTableEntry(table1[index1].propVal,
                        table1[index1].numNodes, table1[index1].totalSize, 0.0, 0.0);
                    ++outIndex;
                    ++index1;
                }
            }

            // The filter runs over every slot, including the unused placeholders left at the end.
            return SeqModule
                .ToArray<ComparedAggTableEntry>(SeqModule
                    .Filter<ComparedAggTableEntry>(new EventBindings2.NonEmptyPropertyFilter(),
                        entries));
        }

        /// <summary>
        /// Builds the three diff tables for a two-file selection. The first side is
        /// heapDumpInstance, the dump loaded by the last single selection, which may differ from
        /// the first selected file. heapdump1 is used only in log text, and the second file is
        /// loaded fresh from heapdump2.
        /// </summary>
        internal void compareBtnHandler<T>(T unit)
        {
            string heapdump1 = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).heapDumpsList.SelectedItems[0]
                .ToString();
            string heapdump2 = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).heapDumpsList.SelectedItems[1]
                .ToString();
            AggregateStatsOnProperty[] firstTagTable = null;
            AggregateStatsOnProperty[] firstContextIdTable = null;
            AggregateStatsOnProperty[] firstOwnerTable = null;
            try
            {
                Log.Debug.Invoke("Info: Heapdumps selected for comparison \n File 1: " + heapdump1 + "\n File 2: " +
                                 heapdump2);
                // An option that is None is null, which the test below relies on.
                FSharpOption<HeapDump> heapDumpInstance = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents)
                    .heapDumpInstance;
                // With no dump loaded, the first tables stay null, CompareAggTable throws when it
                // reads their Length, and the catch logs the error.
                if (heapDumpInstance != null)
                {
                    HeapDump firstDump = heapDumpInstance.Value;
                    // CompareDumpsTables is called on each dump before its tag, context-id and
                    // owner tables are read.
                    firstDump.CompareDumpsTables<Unit>(null);
                    firstTagTable = firstDump.tagAggStatsTable;
                    firstContextIdTable = firstDump.contextIdAggStatsTable;
                    firstOwnerTable = firstDump.ownerAggStatsTable;
                }

                // The second name is used as a search pattern in the dump directory, as in
                // heapDumpSelectionChangeHandler.
                string path = SeqModule.Head<string>(Directory
                    .EnumerateFiles(HeapAnalyzerPaths.DumpDirectory, heapdump2));
                HeapDump secondDump = new HeapDump(path);
                secondDump.CompareDumpsTables<Unit>(null);
                // One merged table per property kind is kept in fields, so the combo and reset
                // handlers can switch between them without comparing again.
                this.tagCompareTable = this.CompareAggTable(firstTagTable, secondDump.tagAggStatsTable);
                this.contextIdCompareTable = this.CompareAggTable(firstContextIdTable, secondDump.contextIdAggStatsTable);
                this.ownerCompareTable = this.CompareAggTable(firstOwnerTable, secondDump.ownerAggStatsTable);
                // The owner table is shown first, matching index 0.
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dgridDiff.ItemsSource =
                    this.ownerCompareTable;
                // When the index changes, SelectionChanged runs cboCtrlClkEvtHdlr, which sets the
                // grid and the diff buttons again.
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).cboProperty.SelectedIndex = 0;

                // The diff tab is shown and selected once its tables exist.
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DiffTab.Visibility = Visibility.Visible;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DiffTab.IsSelected = true;
                Log.Debug.Invoke("Info: Diff Computation done");
            }
            catch (Exception ex)
            {
                Log.Debug.Invoke(ex.Message + " while Comparing Heapdumps: " + heapdump1 + " and " + heapdump2);
            }
        }

        /// <summary>
        /// Puts the table for the chosen property in the diff grid and drops any positive, negative
        /// or zero filter. Indexes other than 0 to 2, such as -1, leave the grid as it is.
        /// </summary>
        internal void cboCtrlClkEvtHdlr<T>(T unit)
        {
            switch (LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).cboProperty.SelectedIndex)
            {
                case 0:
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dgridDiff.ItemsSource =
                        this.ownerCompareTable;
                    break;
                case 1:
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dgridDiff.ItemsSource =
                        this.tagCompareTable;
                    break;
                case 2:
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dgridDiff.ItemsSource =
                        this.contextIdCompareTable;
                    break;
            }

            // The filter buttons are enabled and reset is disabled, since a full table is now
            // shown.
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnNegDiff.IsEnabled = true;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnPosDiff.IsEnabled = true;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnZeroDiff.IsEnabled = true;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnResetDiff.IsEnabled = false;
        }

        /// <summary>
        /// Returns PropVal of the first summary node the predicate accepts. Seq.find throws
        /// KeyNotFoundException if none does. Callers pass the stats arrays built by the summary
        /// methods.
        /// </summary>
        internal string getFilterString(IEnumerable<GeneralStatsNode> summarySeq)
        {
            return SeqModule
                .Find<GeneralStatsNode>(new EventBindings2.FilterStringPredicate(), summarySeq).PropVal;
        }

        /// <summary>
        /// Restores the search state of the newly selected tab, or hides the search bar on tabs
        /// without search. Nothing happens while the tabs are hidden.
        /// </summary>
        internal void tabCtrlClkEvtHdlr<T>(T unit)
        {
            bool flagSet = true;
            // The tab is recognized by substrings of the TabItem's ToString text, which includes
            // the header. The labels "All Nodes" and "Context-Id Usage" must stay in the headers
            // for this to match.
            string selectedTab = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).mainTabs.SelectedItem.ToString();
            // The tabs are hidden when no dump or no target is shown.
            if (LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).mainTabs.Visibility == Visibility.Visible)
            {
                if (selectedTab.Contains("All Nodes"))
                {
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).filterBarPanel.Visibility = Visibility.Visible;
                    // With a saved summary, the stats grid, the panel and the search pattern come
                    // back. Otherwise the panel is hidden and the box cleared, so a pattern typed
                    // on another tab is not shown next to this grid.
                    if (this.allNodesGridFilterFlag == flagSet)
                    {
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dGridSrchStats.ItemsSource =
                            this.allNodesGridFilterStats;
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).srchStatsPanel.Visibility =
                            Visibility.Visible;
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).searchBox.Text =
                            this.getFilterString(
                                SeqModule.Cast<GeneralStatsNode>(this
                                    .allNodesGridFilterStats));
                    }
                    else
                    {
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).srchStatsPanel.Visibility =
                            Visibility.Hidden;
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).searchBox.Text = "";
                    }
                }
                else if (selectedTab.Contains("Context-Id Usage"))
                {
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).filterBarPanel.Visibility = Visibility.Visible;
                    if (this.contextidGridFilterFlag == flagSet)
                    {
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dGridSrchStats.ItemsSource =
                            this.contextidGridFilterStats;
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).srchStatsPanel.Visibility =
                            Visibility.Visible;
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).searchBox.Text =
                            this.getFilterString(
                                SeqModule.Cast<GeneralStatsNode>(this
                                    .contextidGridFilterStats));
                    }
                    else
                    {
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).srchStatsPanel.Visibility =
                            Visibility.Hidden;
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).searchBox.Text = "";
                    }
                }
                else
                {
                    // The other tabs have no search, so both the bar and the summary panel are
                    // hidden.
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).filterBarPanel.Visibility = Visibility.Hidden;
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).srchStatsPanel.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Checks a pattern by running it against an empty string. An invalid pattern makes Regex
        /// throw, which gives false. An empty pattern is valid, and any exception, not only a
        /// syntax error, counts as invalid.
        /// </summary>
        internal bool verifyRegEx(string testPattern)
        {
            bool isValid = true;
            try
            {
                // Only the exception matters here; the match result is not used.
                Regex.Match("", testPattern);
            }
            catch (Exception)
            {
                isValid = false;
            }

            return isValid;
        }


        /// <summary>
        /// Filters the current tab's grid with the search box text as a regular expression. The
        /// search runs on the grid's current ItemsSource, so a second search narrows the result of
        /// the first. An empty pattern restores the full table and clears that tab's summary, and
        /// tabs other than these two ignore the button.
        /// </summary>
        internal void srchBtnHandler<T>(T unit)
        {
            bool validPattern = true;
            string pattern = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).searchBox.Text.ToString();
            string selectedTab = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).mainTabs.SelectedItem.ToString();
            // An invalid pattern skips both branches and goes to the warning below.
            if (this.verifyRegEx(pattern) == validPattern)
            {
                if (selectedTab.Contains("Context-Id Usage"))
                {
                    // The current source may already hold an earlier search's result, not the full
                    // table.
                    System.Collections.IEnumerable itemsSource =
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dGridUsageByProperty.ItemsSource;
                    FSharpOption<HeapDump> heapDumpInstance =
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).heapDumpInstance;
                    if (heapDumpInstance != null)
                    {
                        if (pattern.Length > 0)
                        {
                            HeapDump heapDump = heapDumpInstance.Value;
                            // The matches replace the source first. contextidGridFilterSummary
                            // then reads the new source, so these two steps must stay in this
                            // order.
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dGridUsageByProperty.ItemsSource =
                                SeqModule
                                    .ToArray<PropertyBySize>(SeqModule
                                        .Cast<PropertyBySize>(heapDump
                                            .SearchInCollection(itemsSource, pattern)));
                            // The summary also sets contextidGridFilterFlag, which
                            // tabCtrlClkEvtHdlr reads.
                            this.contextidGridFilterSummary(pattern);
                        }
                    }

                    // The second test handles the empty pattern. It restores the dump's full
                    // propTable and drops the summary.
                    if (heapDumpInstance != null)
                    {
                        if (pattern.Length <= 0)
                        {
                            HeapDump heapDump = heapDumpInstance.Value;
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dGridUsageByProperty.ItemsSource =
                                heapDump.propTable;
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).srchStatsPanel.Visibility =
                                Visibility.Hidden;
                            this.contextidGridFilterFlag = false;
                            this.contextidGridFilterStats = (GeneralStatsNode[])null;
                        }
                    }
                }
                else if (selectedTab.Contains("All Nodes"))
                {
                    // Same steps for the All Nodes grid, with heapNodes as the full table.
                    System.Collections.IEnumerable itemsSource =
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dgridAllNodes.ItemsSource;
                    FSharpOption<HeapDump> heapDumpInstance =
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).heapDumpInstance;
                    if (heapDumpInstance != null)
                    {
                        if (pattern.Length > 0)
                        {
                            HeapDump heapDump = heapDumpInstance.Value;
                            // The matches replace the source before allNodesGridFilterSummary
                            // reads it.
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dgridAllNodes.ItemsSource =
                                SeqModule
                                    .ToArray<HeapNode>(SeqModule
                                        .Cast<HeapNode>(heapDump
                                            .SearchInCollection(itemsSource, pattern)));
                            this.allNodesGridFilterSummary(pattern);
                        }
                    }

                    if (heapDumpInstance != null)
                    {
                        if (pattern.Length <= 0)
                        {
                            HeapDump heapDump = heapDumpInstance.Value;
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dgridAllNodes.ItemsSource =
                                heapDump.heapNodes;
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).srchStatsPanel.Visibility =
                                Visibility.Hidden;
                            this.allNodesGridFilterFlag = false;
                            this.allNodesGridFilterStats = (GeneralStatsNode[])null;
                        }
                    }
                }
            }
            else
            {
                // The box is cleared after the warning, so the bad pattern is gone.
                System.Windows.MessageBox.Show("This is not a valid Regular Expression!", "Warning");
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).searchBox.Text = "";
            }
        }

        /// <summary>
        /// Shows the summary of an All Nodes search (the pattern, the nodes found, their bytes and
        /// context ids) and keeps it for the tab.
        /// </summary>
        internal void allNodesGridFilterSummary(string pattern)
        {
            // Reads the grid's ItemsSource, which srchBtnHandler has just set to the matches. It
            // also uses heapDumpInstance.Value, so it must only run with a dump loaded.
            HeapNode[] nodes = SeqModule.ToArray<HeapNode>(SeqModule.Cast<HeapNode>(
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dgridAllNodes.ItemsSource));
            // The Filter String node comes first. The size comes from the dump's
            // findSizeToPropTable over the matched nodes. Context Ids counts distinct values:
            // nodes with ids A, B and A give 2.
            this.allNodesGridFilterStats = new GeneralStatsNode[] {
                new EventBindings2.StringPairStatsMapper().Invoke(new Tuple<string, string>("Filter String", pattern)),
                new EventBindings2.StringIntStatsMapper().Invoke(new Tuple<string, int>("Nodes Found", nodes.Length)),
                new EventBindings2.StringIntStatsMapper().Invoke(new Tuple<string, int>("Size (bytes)", this.heapDumpInstance.Value.findSizeToPropTable(nodes))),
                new EventBindings2.StringIntStatsMapper().Invoke(new Tuple<string, int>("Context Ids",
                    SeqModule.Length<string>(SeqModule.Distinct<string>(SeqModule.Map<HeapNode, string>(new EventBindings2.ContextIdSelector(), nodes)))))
            };
            // The flag and array saved here let tabCtrlClkEvtHdlr show the summary again.
            this.allNodesGridFilterFlag = true;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dGridSrchStats.ItemsSource = this.allNodesGridFilterStats;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).srchStatsPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows the summary of a Context-Id Usage search (the pattern, the context ids found, their
        /// bytes and modules) and keeps it for the tab.
        /// </summary>
        internal void contextidGridFilterSummary(string pattern)
        {
            // The rows are the matches srchBtnHandler has just put in the grid.
            PropertyBySize[] rows = SeqModule.ToArray<PropertyBySize>(SeqModule.Cast<PropertyBySize>(
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dGridUsageByProperty.ItemsSource));
            int size = 0;
            foreach (PropertyBySize row in rows)
                size += row.totalSize;
            // Size is the int sum of the rows' totalSize. Modules lists each distinct modname
            // once, joined by spaces: rows with m1, m2 and m1 give "m1 m2".
            this.contextidGridFilterStats = new GeneralStatsNode[] {
                new EventBindings2.StringPairStatsNodeMapper().Invoke(new Tuple<string, string>("Filter String", pattern)),
                new EventBindings2.StringIntStatsMapper().Invoke(new Tuple<string, int>("Context Ids Found", rows.Length)),
                new EventBindings2.StringIntStatsMapper().Invoke(new Tuple<string, int>("Size (bytes)", size)),
                new EventBindings2.StringPairStatsNodeMapper().Invoke(new Tuple<string, string>("Modules",
                    string.Join(" ", SeqModule.Distinct<string>(SeqModule.Map<PropertyBySize, string>(FSharpFunc<PropertyBySize, string>.FromConverter(row => row.modname), rows)))))
            };
            // The saved flag and array let tabCtrlClkEvtHdlr show the summary again.
            this.contextidGridFilterFlag = true;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dGridSrchStats.ItemsSource = this.contextidGridFilterStats;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).srchStatsPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Passes the selected dump name, or "" with none selected, to
        /// heapDumpManager.ExploreDumps.
        /// </summary>
        internal void exploreDumpsHandler<T>(T unit)
        {
            bool explored = this.heapDumpManager.ExploreDumps(this.GetSelectedItem<object>(
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).heapDumpsList.SelectedItem));
        }

  

        /// <summary>
        /// Points the watcher at the dump directory for .csv files, subscribes the refresh handler
        /// object, then turns the watcher on.
        /// </summary>
        internal void ConfigureHeapDumpWatcher(System.IO.FileSystemWatcher watcher)
        {
            // Filter and Path are set before EnableRaisingEvents starts the watcher.
            watcher.Filter = "*.csv";
            watcher.Path = HeapAnalyzerPaths.DumpDirectory;
            CommonExtensions
                .AddToObservable<System.IO.FileSystemEventArgs>(
                    RuntimeHelpers.CreateEvent<System.IO.FileSystemEventHandler, System.IO.FileSystemEventArgs>(
                        new EventBindings2.FileDeletedSubscriber(watcher),
                        new EventBindings2.FileDeletedUnsubscriber(watcher),
                        new EventBindings2.FileSystemEventHandlerFactory()),
                    new EventBindings2.RefreshOnFileSystemEvent(this));
            // The field is enabled here, not the parameter; the constructor passes that same
            // field.
            this.heapDumpDirWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Routes one log line to the UI thread. Lines that start with "heapdump_progress:" carry a
        /// number and update the dump progress; other lines are appended to the log box. Both go
        /// through BeginInvoke, so lines written from worker threads are queued in order.
        /// </summary>
        internal void logMessageHandler(string line)
        {
            if (line.StartsWith("heapdump_progress:"))
            {
                // The prefix is 18 characters long, and the rest is parsed with the invariant
                // culture. "heapdump_progress:42.5" gives 42.5 under any locale.
                double progress = double.Parse(
                    line.Substring(18),
                    NumberStyles.Float | NumberStyles.Integer,
                    CultureInfo.InvariantCulture);
                // Queued on logWindow's dispatcher, since the caller may be on any thread.
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).logWindow.Dispatcher.BeginInvoke(new Action(new EventBindings2.DumpProgressBarUpdater(this, progress).Invoke),
                        new object[0]);
            }
            else
            {
                // Plain lines are appended through the same dispatcher, which keeps them in order
                // with the progress updates.
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).logWindow.Dispatcher.BeginInvoke(new Action(new EventBindings2.LogLineAppender(this, line).Invoke),
                        new object[0]);
            }
        }

        /// <summary>
        /// Narrows the diff grid to the rows that the positive-delta predicate keeps, reading the
        /// grid's current source.
        /// </summary>
        internal void posDiffHdlr<T>(T unit)
        {
            // The current source is the full table while the filter buttons are enabled.
            IEnumerable<ComparedAggTableEntry> entries =
                SeqModule
                    .Cast<ComparedAggTableEntry>(
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dgridDiff
                            .ItemsSource);
            ComparedAggTableEntry[] filtered =
                SeqModule
                    .ToArray<ComparedAggTableEntry>(SeqModule
                        .Filter<ComparedAggTableEntry>(new EventBindings2.PositiveSizeDeltaPredicate(),
                            entries));
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dgridDiff.ItemsSource =
                filtered;
            // The other filters are disabled and reset is enabled, so filters do not stack.
            // resetDiffHdlr restores the full table.
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnNegDiff.IsEnabled = false;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnZeroDiff.IsEnabled = false;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnResetDiff.IsEnabled = true;
        }

        /// <summary>
        /// Same steps with the negative-delta predicate.
        /// </summary>
        internal void negDiffHdlr<T>(T unit)
        {
            IEnumerable<ComparedAggTableEntry> entries =
                SeqModule
                    .Cast<ComparedAggTableEntry>(
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dgridDiff
                            .ItemsSource);
            ComparedAggTableEntry[] filtered =
                SeqModule
                    .ToArray<ComparedAggTableEntry>(SeqModule
                        .Filter<ComparedAggTableEntry>(new EventBindings2.NegativeSizeDeltaPredicate(),
                            entries));
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dgridDiff.ItemsSource =
                filtered;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnPosDiff.IsEnabled = false;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnZeroDiff.IsEnabled = false;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnResetDiff.IsEnabled = true;
        }

        /// <summary>
        /// Same steps with the zero-delta predicate.
        /// </summary>
        internal void zeroDiffHdlr<T>(T unit)
        {
            IEnumerable<ComparedAggTableEntry> entries =
                SeqModule
                    .Cast<ComparedAggTableEntry>(
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dgridDiff
                            .ItemsSource);
            ComparedAggTableEntry[] filtered =
                SeqModule
                    .ToArray<ComparedAggTableEntry>(SeqModule
                        .Filter<ComparedAggTableEntry>(new EventBindings2.ZeroSizeDeltaPredicate(),
                            entries));
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dgridDiff.ItemsSource =
                filtered;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnPosDiff.IsEnabled = false;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnNegDiff.IsEnabled = false;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnResetDiff.IsEnabled = true;
        }

        /// <summary>
        /// Puts the full table for the current property back in the grid. Index 0, 1 and 2 pick
        /// owner, tag and context id, as in cboCtrlClkEvtHdlr.
        /// </summary>
        internal void resetDiffHdlr<T>(T unit)
        {
            switch (LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).cboProperty.SelectedIndex)
            {
                case 0:
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dgridDiff.ItemsSource =
                        this.ownerCompareTable;
                    break;
                case 1:
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dgridDiff.ItemsSource =
                        this.tagCompareTable;
                    break;
                case 2:
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).dgridDiff.ItemsSource =
                        this.contextIdCompareTable;
                    break;
            }

            // The filter buttons are enabled again and reset is disabled, since a full table is
            // now shown.
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnNegDiff.IsEnabled = true;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnPosDiff.IsEnabled = true;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnZeroDiff.IsEnabled = true;
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).btnResetDiff.IsEnabled = false;
        }

        /// <summary>
        /// Replaces the target list with the manager's current list. It runs from the constructor
        /// and each time the drop-down opens.
        /// </summary>
        internal void RefreshTargets<T>(T unit)
        {
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).targets.ItemsSource =
                this.heapDumpManager.ListTargets();
        }

        /// <summary>
        /// Passes messages from the import worker to the log box on the UI thread. Lines containing
        /// "Exception" or "Info" are always shown. Other lines may set importDumpFileName and are
        /// shown only while that name is non-empty.
        /// </summary>
        internal void messageHandlerForBckGrndThread(string line)
        {
            // A line that has both words is still shown only once.
            if (line.Contains("Exception") || line.Contains("Info"))
            {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).logWindow.Dispatcher.BeginInvoke(new Action(new EventBindings2.DebugLogLineWriter(line).Invoke),
                        new object[0]);
            }
            else
            {
                // "New Import Filename = X.csv" splits at '=' into two parts, and "X.csv" is
                // stored. "New Import Filename = " stores "", which clears the name. A line with
                // no '=' or with several of them leaves the name unchanged.
                var parts = line.Split('=');
                if (parts.Length == 2)
                    this.importDumpFileName = parts[1].Trim();
                // With an empty name this line is not logged, so the empty-name message from a
                // failed import stays out of the log.
                if (this.importDumpFileName.Length > 0)
                {
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).logWindow.Dispatcher.BeginInvoke(new Action(new EventBindings2.DebugLogLineEmitter(line).Invoke),
                            new object[0]);
                }
            }
        }

        /// <summary>
        /// Queues the import bar update on importProgress's dispatcher, since the import runs on a
        /// worker thread.
        /// </summary>
        internal void importFileProgressHandler(double progress)
        {
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).importProgress.Dispatcher.BeginInvoke(
                new Action(new EventBindings2.ImportProgressBarUpdater(this, progress).Invoke), new object[0]);
        }

        /// <summary>
        /// Turns a crash-dump text log into a dump CSV in the dump directory. It collects field
        /// values line by line into one CSV row per node, ends a row at each trailer line, and
        /// writes rows in batches. Errors go to messageHandlerForBckGrndThread, since this runs on
        /// the import worker.
        /// </summary>
        internal void importCrashDumpToHAFormat(string filename)
        {
            try
            {
                // All lines are read up front, so the file is in memory during the whole
                // conversion.
                string[] lines = SeqModule.ToArray<string>(System.IO.File.ReadLines(filename));
                int lineCount = lines.Length;
                string[] addressLines = SeqModule.ToArray<string>(SeqModule
                    .Filter<string>(new EventBindings2.LineStartsWithAddressFilter(), lines));
                // nodeCount is the number of lines the address filter keeps. It is both the
                // header's NodeCnt and the point where the loop stops.
                int nodeCount = addressLines.Length;
                int lineIndex = 0;
                int nodesImported = 0;
                bool hasTaskInfo = false;
                // The name uses the local month, day, hour, minute and second, like the walk dump
                // names.
                string importFileName = "Imported_Dump_" + DateTime.Now.ToString("MMMdd_HHmmss") + ".csv";
                string importPath = HeapAnalyzerPaths.DumpDirectory + "\\" + importFileName;
                using System.IO.StreamWriter sw = new System.IO.StreamWriter(importPath);
                // The name reaches the UI side through messageHandlerForBckGrndThread, which
                // stores the part after '='.
                this.messageHandlerForBckGrndThread("New Import Filename = " + importFileName);
                // The header gives the source, the version, NodeCnt and the column names.
                string header =
                    "HeapWalk (Import)\nSource: Device\nv1.0\nNodeCnt: " + nodeCount.ToString() +
                    "\nAddress,pLink1,pLink2,pLink3,free,Owner,dwSize,dwFlags,TaskName,AppClsId,ts,NodeTrailer(,Warnings)\n";
                sw.Write(header.ToString());
                // Collects the text of finished rows and of the row being built. It is written out
                // in batches.
                string pending = "";
                // The loop stops at the end of the input or once nodeCount rows are complete.
                while (lineIndex < lineCount && nodesImported < nodeCount)
                {
                    string line = lines[lineIndex];
                    if (line.Length > 0)
                    {
                        // Field lines add their second space-separated token and a comma. Matching
                        // uses case-sensitive substrings, and the branches are tried in order, so
                        // a line that names several fields takes the first branch it matches.
                        if (line.Contains("address") || line.Contains("pLink1") || (line.Contains("pLink2") ||
                                (line.Contains("free") ||
                                    (line.Contains("owner") || line.Contains("dwSize")))) || line.Contains("dwFlags"))
                        {
                            string[] parts = line.Trim().Split(' ');
                            if (parts.Length > 1)
                                pending = pending + parts[1] + ",";
                            // A free value of "1" adds an extra -1 column after it.
                            if (line.Contains("free") && string.Equals(parts[1], "1"))
                                pending += "-1,";
                        }
                        else if (line.Contains("pLink3"))
                        {
                            // The value is the third token without its first and last characters:
                            // "(0x10)" gives 0x10.
                            string[] parts = line.Trim().Split(' ');
                            if (parts.Length > 2)
                            {
                                // A two-character token, or a line with fewer than three tokens,
                                // gives 0.
                                if (parts[2].Length == 2)
                                    pending += "0,";
                                else
                                    pending = pending + parts[2].Substring(1, parts[2].Length - 2) + ",";
                            }
                            else
                                pending += "0,";
                        }
                        else if (line.Contains("TaskName") || line.Contains("TaskId") || line.Contains("AppClsId") ||
                                 line.Contains("TimeStamp"))
                        {
                            // Marks the row as having task columns, so the trailer does not add
                            // placeholders.
                            hasTaskInfo = true;
                            string[] parts = line.Trim().Split(' ');
                            if (parts.Length > 1)
                                pending = pending + parts[1] + ",";
                        }
                        else if (line.Contains("NodeTrailer") || line.Contains("NodeTrailder"))
                        {
                            // Either spelling of the trailer ends a row. Without task lines,
                            // -1,-1,-1 fills the task columns; each row ends with 0x0 and a
                            // newline.
                            if (!hasTaskInfo)
                                pending += "-1,-1,-1,0x0\n";
                            else
                                pending += "0x0\n";
                            // Rows are counted only when a trailer is seen.
                            ++nodesImported;
                            // Rows are written every 1000 rows and at the last one, with progress
                            // as a percentage. With nodeCount 2500, writes happen at 1000, 2000
                            // and 2500, reporting 40, 80 and 100.
                            if (nodesImported % 1000 == 0 || nodesImported == nodeCount)
                            {
                                sw.Write(pending.ToString());
                                pending = "";
                                this.importFileProgressHandler((double)nodesImported / (double)nodeCount * 100.0);
                            }

                            // Reset for the next row.
                            hasTaskInfo = false;
                        }
                    }

                    ++lineIndex;
                }

                // Records completed since the last write, when the input ends first, are written
                // too; a record left without its trailer is not.
                sw.Write(pending.Substring(0, pending.LastIndexOf('\n') + 1));
                // With no row imported, the file is closed, deleted, and an empty name is
                // reported, which clears importDumpFileName.
                if (nodesImported < 1)
                {

                    this.messageHandlerForBckGrndThread("Info: Input file format issue. 0 nodes imported from " + filename);
                    // Close comes before Delete because the writer holds the file open.
                    sw.Close();
                    System.IO.File.Delete(importPath);
                    importFileName = "";
                    this.messageHandlerForBckGrndThread("New Import Filename = " + importFileName);
                }
                else
                    sw.Close();
            }
            catch (Exception ex)
            {
                // The "Exception" text makes messageHandlerForBckGrndThread show this line.
                this.messageHandlerForBckGrndThread("Exception:Import File: " + ex.Message + "while importing: " +
                                                    filename);
            }
        }

        /// <summary>
        /// Lets the user pick a crash-dump log and converts it on a BackgroundWorker.
        /// </summary>
        internal void importButtonHandler<T>(T unit)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.FileName = "DumpLog";
            openFileDialog.DefaultExt = ".txt";
            // ShowDialog returns a nullable bool; false or null means the dialog was cancelled,
            // and nothing happens.
            Nullable<bool> dialogResult = openFileDialog.ShowDialog();
            if (dialogResult == true)
            {
                string filename = openFileDialog.FileName;
                try
                {
                    // The import button is disabled and the bar shown before the worker starts.
                    System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker();
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).importButton.IsEnabled = false;
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).importProgress.Visibility =
                        Visibility.Visible;
                    CommonExtensions
                        .AddToObservable<System.ComponentModel.DoWorkEventArgs>(
                            RuntimeHelpers
                                .CreateEvent<System.ComponentModel.DoWorkEventHandler, System.ComponentModel.DoWorkEventArgs>(
                                    new EventBindings2.ImportDoWorkSubscriber(backgroundWorker),
                                    new EventBindings2.ImportDoWorkUnsubscriber(backgroundWorker),
                                    new EventBindings2.ImportDoWorkHandlerFactory()),
                            new EventBindings2.ImportCrashDumpWorkItem(this, filename));
                    CommonExtensions
                        .AddToObservable<System.ComponentModel.RunWorkerCompletedEventArgs>(
                            RuntimeHelpers.CreateEvent<System.ComponentModel.RunWorkerCompletedEventHandler, System.ComponentModel.RunWorkerCompletedEventArgs
                            >(
                                new EventBindings2.ImportCompletedSubscriber(backgroundWorker),
                                new EventBindings2.ImportCompletedUnsubscriber(backgroundWorker),
                                new EventBindings2.CompletedHandlerFactory()),
                            new EventBindings2.ImportCompletionScheduler(this));
                    // Both worker events are wired above before RunWorkerAsync.
                    backgroundWorker.RunWorkerAsync(filename.ToString());
                }
                catch (Exception ex)
                {
                    Log.Debug.Invoke(ex.Message + " while importing file " + filename);
                }
            }
        }

        /// <summary>
        /// Initializes CAL, then loads HeapDbgHelper.dll and ConnectGW.dll from the tool location.
        /// Each step only logs its outcome, so later steps still run after a failure.
        /// </summary>
        internal void CALinitialize<T>(T unit)
        {
            // A non-zero code is logged, and loading continues.
            int initResult = (int)CalFunctions.Initialize();
            if (initResult != 0)
                Log.Debug.Invoke("Error: during CAL Initialize. Return code: " + initResult.ToString());
            string fileName = this.heapDumpManager.GetToolLocation("\\HeapDbgHelper.dll");
            // LoadLibrary returns a zero handle on failure, so a logged 0 means the DLL did not
            // load.
            IntPtr helperHandle = Kernel32.LoadLibrary(fileName);
            Log.Debug.Invoke("Loading HeapDbgHelper.dll... Returned: " + helperHandle.ToString());
            string lpFileName = this.heapDumpManager.GetToolLocation("\\ConnectGW.dll");
            IntPtr gatewayHandle = Kernel32.LoadLibrary(lpFileName);
            Log.Debug.Invoke("Loading ConnectGW.dll... Returned: " + gatewayHandle.ToString());
        }

        /// <summary>
        /// Gives the dialog the current target's CAL id, which is -1 when no target resolves, then
        /// shows it.
        /// </summary>
        internal void heapStat_ButtonClicked<T>(T unit)
        {
            int calIdForCurrentSelectedTarget = this.getCALIdForCurrentSelectedTarget<Unit>(null);
            heapDialog.SetCALId(calIdForCurrentSelectedTarget);
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DisplayHeapStatsDialog<Unit>(null);
        }

        internal void heapPageStat_ButtonClicked<T>(T unit)
        {
            int calIdForCurrentSelectedTarget = this.getCALIdForCurrentSelectedTarget<Unit>(null);
            pageHeapDialog.SetCALId(calIdForCurrentSelectedTarget);
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DisplayPageHeapStatsDialog<Unit>(null);
        }

        internal void heapModuleStat_ButtonClicked<T>(T unit)
        {
            int calIdForCurrentSelectedTarget = this.getCALIdForCurrentSelectedTarget<Unit>(null);
            moduleHeapDialog.SetCALId(calIdForCurrentSelectedTarget);
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DisplayModuleStatsDialog<Unit>(null);
        }

        /// <summary>
        /// The bucketizer title is set here and not in DisplayBucketizerDialog.
        /// </summary>
        internal void bucketizer_ButtonClicked<T>(T unit)
        {
            bucketInfoDialog.bucketizerDialog.Title = "Bucketized Heap Stats";
            int calIdForCurrentSelectedTarget = this.getCALIdForCurrentSelectedTarget<Unit>(null);
            bucketInfoDialog.SetCALId(calIdForCurrentSelectedTarget);
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DisplayBucketizerDialog<Unit>(null);
        }

        /// <summary>
        /// Turns the logging frequency text into an int between 0 and 100. Examples: "-20" becomes
        /// 20, "250" becomes 100, "abc" becomes 5, and "0" passes as 0.
        /// </summary>
        internal int CheckAndReturnValidFreq(string data)
        {
            int result = 5;
            int maxFreq = 100;
            try
            {
                result = Convert.ToInt32(data);
                // A negative value is made positive before the upper limit is checked.
                if (result < 0)
                {
                    result = result * -1;
                    Log.Debug.Invoke("Frequency not a positive value. Setting to positive: " + result.ToString());
                    
                }

                // Values above 100 are capped at 100.
                if (result > maxFreq)
                {
                    result = maxFreq;
                    Log.Debug.Invoke(
                        "Frequency bigger than max Frequency range. Setting to max Frequency: " + maxFreq.ToString());
                }
            }
            catch (Exception)
            {
                // Text that does not parse as an int gives the default of 5.
                result = 5;
                Log.Debug.Invoke("Frequency not an integer. Setting to default: " + result.ToString());
            }

            return result;
        }

        /// <summary>
        /// Timer tick: re-enables the logging button and stops the timer, so the timer fires once
        /// per start.
        /// </summary>
        internal void OnDeviceLoggingTimeOut<T>(T unit)
        {
            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).logOnDeviceButton.IsEnabled = true;
            this.OnDeviceButtonTimer.Stop();
        }

        /// <summary>
        /// Toggles on-device logging for the selected target through one applet call. Without a CAL
        /// id, nothing happens. After a successful call, the button is disabled until the timer
        /// tick.
        /// </summary>
        internal void logOnDevice_ButtonClicked<T>(T unit)
        {
            int calIdForCurrentSelectedTarget = this.getCALIdForCurrentSelectedTarget<Unit>(null);
            int returnCode = 0;
            // The applet id is passed as given.
            uint appletUuid = Convert.ToUInt32(17613109);
            if (calIdForCurrentSelectedTarget != -1)
            {
                uint calId = Convert.ToUInt32(calIdForCurrentSelectedTarget);
                // The caption holds the logging state; "Start On-device Logging" means logging is
                // off. Only a call that returns 0 flips the caption.
                if (LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).logOnDeviceButton.Content.ToString() ==
                    "Start On-device Logging")
                {
                    // Seconds from the combo box, checked by CheckAndReturnValidFreq, become
                    // milliseconds: 5 gives "5000".
                    int intervalVal = this.CheckAndReturnValidFreq(LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents)
                        .loggingFreqComboBox.Text) * 1000;
                    // Starting passes the interval as the argument string.
                    returnCode = (int)CalFunctions.StartApplet(calId, appletUuid, intervalVal.ToString(), 0U);
                    if (returnCode == 0)
                    {
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).logOnDeviceButton.Content =
                            "Stop On-device Logging";
                        Log.Debug.Invoke("wait for logging to Start.");
                        // The disable here and the timer started next give the six-second pause
                        // set in the constructor.
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).logOnDeviceButton.IsEnabled = false;
                        this.OnDeviceButtonTimer.Start();
                    }
                    else
                        Log.Debug.Invoke("Error start logging on Device error code: " + returnCode.ToString());
                }
                else
                {
                    // Stopping uses the same applet call with an empty argument string.
                    returnCode = (int)CalFunctions.StartApplet(calId, appletUuid, "", 0U);
                    if (returnCode == 0)
                    {
                        Log.Debug.Invoke("Stop logging on Device.");
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).logOnDeviceButton.Content =
                            "Start On-device Logging";
                        LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).logOnDeviceButton.IsEnabled = false;
                        this.OnDeviceButtonTimer.Start();
                    }
                    else
                        Log.Debug.Invoke("Error Stop logging on Device, error code: " + returnCode.ToString());
                }
            }
        }

        /// <summary>
        /// Takes the number after the first '/' up to the next space: "Total Heap: 10/2048 KB"
        /// gives 2048. Text without '/' or with a non-numeric value throws; parseLog's catch logs
        /// that.
        /// </summary>
        internal uint parseHeapBytes(string heapString)
        {
            string[] parts = heapString.Split('/');
            return uint.Parse(parts[1].Split(' ')[0]);
        }

        /// <summary>
        /// Parses a device heap log into the stats dialogs. Each tracker line gives one labelled
        /// record: page heap, split or total heap, applet and bucket entries. The returned list
        /// says which kinds were found.
        /// </summary>
        internal List<HeapStatsType> parseLog(string fileName)
        {
            List<HeapStatsType> heapStatsTypeList = new List<HeapStatsType>();
            bool hasSplitHeap = false;
            bool hasPageHeap = false;
            bool hasBuckets = false;
            try
            {
                // All lines are read up front. Tracker lines and big-heap lines are picked out by
                // filters.
                string[] lines = SeqModule.ToArray<string>(System.IO.File.ReadLines(fileName));
                string[] trackerLines = SeqModule.ToArray<string>(SeqModule
                    .Filter<string>(new EventBindings2.HeapTrackerBeginFilter(), lines));
                string[] bigHeapLines = SeqModule.ToArray<string>(SeqModule
                    .Filter<string>(new EventBindings2.TotalBigHeapFilter(), lines));
                int trackerCount = trackerLines.Length;
                for (int index = 0; index < trackerCount; index++)
                {
                    // The tracker prefix is removed, and the closing part of the header becomes a
                    // comma. The two header parts then build the label.
                    string line = trackerLines[index].Replace("######HEAP TRACKER BEGINS <", "");
                    // The header ends at the first comma after this replacement.
                    string[] entries = line.Replace("> for \"\"######", ",").Split(',');
                    string[] headerParts = SeqModule.ToArray<string>(entries);
                    // The label is the second header part, a space, then the first: parts "x" and
                    // "y" give "y x".
                    string label = headerParts[1] + " " + headerParts[0];
                    // Without "Total Heap:", IndexOf gives -1 and Substring throws; the catch ends
                    // parsing.
                    int heapIndex = line.IndexOf("Total Heap:");
                    string heapSection = line.Substring(heapIndex);
                    // A ';' is inserted before each ")Total" and ")Max" boundary, and the
                    // dbgString and APPLET markers also become breaks. The heap section then
                    // splits into one entry per item.
                    string[] heapParts = heapSection.Replace(")Total", ");Total").Replace(")Max", ");Max")
                        .Replace("dbgString: All,", ";").Replace("APPLET", ";APPLET").Split(';');
                    entries = SeqModule.ToArray<string>(heapParts);
                    // Big-heap lines are matched to tracker lines by position, so they are used
                    // only when there are as many of them as tracker lines.
                    if (bigHeapLines.Length == trackerCount)
                    {
                        string[] bigHeapParts = bigHeapLines[index].Replace("dbgString: All,", ";").Replace("APPLET", ";APPLET")
                            .Split(';');
                        heapParts = SeqModule.ToArray<string>(bigHeapParts);
                        Log.Debug.Invoke("processing big Heap");
                        entries = ArrayModule.Append<string>(entries, heapParts);
                    }

                    // Page heap data is used only when exactly two entries match.
                    string[] pageHeapEntries = SeqModule.ToArray<string>(SeqModule
                        .Filter<string>(new EventBindings2.PageHeapFilter(), entries));
                    // Exactly two entries mean page heap data is present.
                    if (pageHeapEntries.Length == 2)
                    {
                        hasPageHeap = true;
                        this.pageHeapDialog.AddPageHeapStatsEntry(this.parseHeapBytes(pageHeapEntries[0]),
                            this.parseHeapBytes(pageHeapEntries[1]), label);
                    }

                    // Six split entries add a split record. None means falling back to the three
                    // totals, and any other count is logged as corrupt.
                    string[] splitHeapEntries = SeqModule.ToArray<string>(SeqModule
                        .Filter<string>(new EventBindings2.BigOrSmallLineFilter(), entries));
                    // Six entries mean split heap data is present.
                    if (splitHeapEntries.Length == 6)
                    {
                        hasSplitHeap = true;
                        this.heapDialog.AddSplitHeapStatsEntry(this.parseHeapBytes(splitHeapEntries[0]),
                            this.parseHeapBytes(splitHeapEntries[1]), this.parseHeapBytes(splitHeapEntries[2]),
                            this.parseHeapBytes(splitHeapEntries[3]), this.parseHeapBytes(splitHeapEntries[4]),
                            this.parseHeapBytes(splitHeapEntries[5]), label);
                    }
                    else if (splitHeapEntries.Length == 0)
                    {
                        // Without split entries, exactly three totals are needed.
                        string[] totalEntries = SeqModule.ToArray<string>(SeqModule
                            .Filter<string>(new EventBindings2.HeapTotalsFilter(), entries));
                        if (totalEntries.Length == 3)
                            this.heapDialog.AddTotalHeapStatsEntry(this.parseHeapBytes(totalEntries[0]),
                                this.parseHeapBytes(totalEntries[1]), this.parseHeapBytes(totalEntries[2]), label);
                        else
                            Log.Debug.Invoke("Log file total heap data corrupted.");
                    }
                    else
                        Log.Debug.Invoke("log file split heap data corrupted.");

                    // Applet entries go to the module dialog on every record, even when the list
                    // is empty.
                    string[] appletEntries = SeqModule.ToArray<string>(SeqModule
                        .Filter<string>(new EventBindings2.AppletLineFilter(), entries));
                    this.moduleHeapDialog.AddMemClassEntryFromLog(appletEntries, label);
                    // Bucket data needs at least two matching entries.
                    string[] bucketEntries = SeqModule.ToArray<string>(SeqModule
                        .Filter<string>(new EventBindings2.BucketSizeLineFilter(), entries));
                    // Two or more entries mean bucket data is present.
                    if (bucketEntries.Length >= 2)
                    {
                        hasBuckets = true;
                        this.bucketInfoDialog.AddBucketsEntry(bucketEntries, label);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Debug.Invoke(ex.Message + " while parsing device log file.");
            }

            // These lines run after the catch, so kinds found before an exception are still
            // reported. MODULE here stands for bucket data, and ImportLog_ButtonClicked uses it to
            // decide on the bucketizer dialog.
            if (hasSplitHeap)
                heapStatsTypeList.Add(HeapStatsType.SPLIT);
            if (hasPageHeap)
                heapStatsTypeList.Add(HeapStatsType.PAGE);
            if (hasBuckets)
                heapStatsTypeList.Add(HeapStatsType.MODULE);
            return heapStatsTypeList;
        }


        /// <summary>
        /// Opens a heap log and shows its stats. With a connected target, the target's log folder
        /// is first copied next to the app, and the file dialog starts there; otherwise the dialog
        /// starts in the app directory.
        /// </summary>
        internal void ImportLog_ButtonClicked<T>(T unit)
        {
            int calIdForCurrentSelectedTarget = this.getCALIdForCurrentSelectedTarget<Unit>(null);
            // Default start folder of the file dialog, replaced when the copy succeeds.
            string appDirectory = HeapAnalyzerPaths.AppDirectory;
            if (calIdForCurrentSelectedTarget != -1)
            {
                uint calId = Convert.ToUInt32(calIdForCurrentSelectedTarget);
                string selectedTarget =
                    this.GetSelectedItem<object>(LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).targets
                        .SelectedItem);
                // The local folder name is the trimmed target up to its first '_'.
                string targetName = selectedTarget.Trim().Split('_')[0];
                string destPath = HeapAnalyzerPaths.AppDirectory + "\\" + targetName;
                // The copy runs without a progress callback.
                int copyResult = (int)CalFunctions.CopyDirFromTarget(calId, "fs:/sys/mod/heapstatisticsagent", destPath, true,
                    (CalFunctions.ConnectAL_ProgressCallback)null, IntPtr.Zero);
                if (copyResult == 0)
                {
                    // Waits half a second after a successful copy before checking the folder.
                    Thread.Sleep(500);
                    if (System.IO.Directory.Exists(destPath))
                    {
                        appDirectory = destPath;
                        // Each copied file whose full path lacks ".log" is deleted. The test is on
                        // the whole path string, not only the extension.
                        foreach (string file in System.IO.Directory.GetFiles(destPath))
                        {
                            if (!file.Contains(".log"))
                                System.IO.File.Delete(file);
                        }
                    }
                }
                else
                    Log.Debug.Invoke("Error copying log files to pc.");
            }
            else
                Log.Debug.Invoke("no connected target found, import a local heap log.");

            // The dialog opens with or without a successful copy.
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.InitialDirectory = appDirectory;
            openFileDialog.DefaultExt = ".log";
            Nullable<bool> dialogResult = openFileDialog.ShowDialog();
            if (dialogResult == true)
            {
                string fileName = openFileDialog.FileName;
                // The four dialogs get CAL id 0 before the parsed entries are added.
                pageHeapDialog.SetCALId(0);
                heapDialog.SetCALId(0);
                moduleHeapDialog.SetCALId(0);
                bucketInfoDialog.SetCALId(0);
                // parseLog adds the log's entries to the dialogs and returns the kinds it found.
                List<HeapStatsType> statsTypeList = this.parseLog(fileName);
                // The heap and module dialogs always open. The page and bucketizer dialogs open
                // only when the log had their data, and are closed otherwise.
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DisplayHeapStatsDialog<Unit>(null);
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DisplayModuleStatsDialog<Unit>(null);
                // The module grid is updated after the dialog is shown.
                moduleHeapDialog.UpdateHeapGrid(HeapStatsType.MODULE);
                if (statsTypeList.Contains(HeapStatsType.PAGE))
                {
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DisplayPageHeapStatsDialog<Unit>(null);
                    pageHeapDialog.UpdateHeapGrid(HeapStatsType.PAGE);
                }
                else
                    pageHeapDialog.CloseWindow(false);

                // The heap grid is drawn as SPLIT when split entries were found, and as TOTAL
                // otherwise.
                if (statsTypeList.Contains(HeapStatsType.SPLIT))
                {
                    heapDialog.UpdateHeapGrid(HeapStatsType.SPLIT);
                }
                else
                {
                    heapDialog.UpdateHeapGrid(HeapStatsType.TOTAL);
                }

                if (statsTypeList.Contains(HeapStatsType.MODULE))
                {
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DisplayBucketizerDialog<Unit>(null);
                    bucketInfoDialog.UpdateBucketizerGrid();
                }
                else
                {
                    bucketInfoDialog.CloseWindow(false);
                }
            }
        }

        /// <summary>
        /// Checks text as an int within [min, max], as hex or decimal, optionally as a multiple of
        /// 8. An empty string counts as valid. With min 8 and the multiple-of-8 check, "24" passes,
        /// "20" fails the multiple check, and "4" fails the minimum.
        /// </summary>
        internal bool Validate(string stringValue, int min, int max, bool isHex, bool dividedByEight)
        {
            int value = 0;
            bool isValid = true;
            try
            {
                // Empty text skips every check and returns true.
                if (stringValue.Length > 0)
                {
                    // Convert.ToInt32 with base 16 accepts an optional 0x prefix. Values above
                    // 7FFFFFFF come out negative, so they fail a minimum of 0.
                    if (isHex)
                        value = Convert.ToInt32(stringValue, 16);
                    else
                    {
                        value = int.Parse(stringValue);
                        // The multiple-of-8 check applies to decimal text only.
                        if (dividedByEight)
                        {
                            if (value % 8 != 0)
                                isValid = false;
                        }
                    }

                    // The range is inclusive at both ends.
                    if (value < min || value > max)
                        isValid = false;
                }
            }
            catch (Exception)
            {
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Reads the settings from the device again on request.
        /// </summary>
        internal void GetConfig_ButtonClicked<T>(T unit)
        {
            this.GetConfigSettings<Unit>(null);
        }

        /// <summary>
        /// Writes the settings controls to the selected target, one SetConfigSettings call per key,
        /// using the keys GetConfigSettings reads. Flags are sent as "1" only when checked;
        /// unchecked or indeterminate sends "0". Counts and sizes are sent as box text, and item
        /// lists only when their length matches the count.
        /// </summary>
        internal void SetConfig_ButtonClicked<T>(T unit)
        {
            int status = 0;
            string selectedTarget = this.GetSelectedItem<object>(LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).targets.SelectedItem);
            if (selectedTarget.Length > 0)
            {
                string target = selectedTarget.Trim();
                int calId = this.getCalIdFromTargetName(target);
                // calId -1 means the target is not in targetsWithCALId, and nothing is written.
                if (calId != -1)
                {
                    // The debug-break flag is written first, then the debugger-on flag that
                    // depends on it.
                    string data = "0";
                    if (LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DebugBreakCheckBox.IsChecked == true)
                        data = "1";
                    status = HeapDbgFunctions.SetConfigSettings((uint)calId, "global/debugBreak", data);
                    data = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DebuggerOnCheckBox.IsChecked == true ? "1" : "0";
                    status = HeapDbgFunctions.SetConfigSettings((uint)calId, "debugBreak/debuggerOn", data);
                    data = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).InflateNodeCheckBox.IsChecked == true ? "1" : "0";
                    status = HeapDbgFunctions.SetConfigSettings((uint)calId, "global/inflateHeapNode", data);
                    data = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).LiteOwnerInfoCheckBox.IsChecked == true ? "1" : "0";
                    status = HeapDbgFunctions.SetConfigSettings((uint)calId, "global/enableLiteOwnerInfo", data);
                    data = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents)._enableValidationOnWalkCheckBox.IsChecked == true ? "1" : "0";
                    status = HeapDbgFunctions.SetConfigSettings((uint)calId, "global/enableNodeValidationOnWalk", data);
                    data = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).StackWalkCheckBox.IsChecked == true ? "1" : "0";
                    status = HeapDbgFunctions.SetConfigSettings((uint)calId, "nodeDebug/enableStackWalk", data);
                    data = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DelayedFreeCheckBox.IsChecked == true ? "1" : "0";
                    status = HeapDbgFunctions.SetConfigSettings((uint)calId, "global/enableDelayedFreeHeapNodes", data);
                    // The delayed-free count text is sent as it stands.
                    status = HeapDbgFunctions.SetConfigSettings((uint)calId, "delayedFree/totalDelayedFreeCount", LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalDelayedFreeCountTextBox.Text);
                    data = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).FreeFillCheckBox.IsChecked == true ? "1" : "0";
                    status = HeapDbgFunctions.SetConfigSettings((uint)calId, "global/enableFreeFill", data);
                    data = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MemoryFenceCheckBox.IsChecked == true ? "1" : "0";
                    status = HeapDbgFunctions.SetConfigSettings((uint)calId, "global/enableMemoryFence", data);
                    // The pattern box holds hex digits without a prefix; "0x" is added here, the
                    // reverse of the read.
                    status = HeapDbgFunctions.SetConfigSettings((uint)calId, "memoryFence/memoryFencePattern", "0x" + LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MemoryFencePatternTextBox.Text);
                    status = HeapDbgFunctions.SetConfigSettings((uint)calId, "memoryFence/memoryFenceSize", LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MemoryFenceSizeTextBox.Text);
                    
                    data = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).EnableMallocProfileCheckBox.IsChecked == true ? "1" : "0";
                    status = HeapDbgFunctions.SetConfigSettings((uint)calId, "global/enableMallocProfiling", data);
                    // The default-bucket flag is written as "1" when checked and "0" otherwise.
                    status = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).KeepDefaultBucketSizeCheckBox.IsChecked != true ? HeapDbgFunctions.SetConfigSettings((uint)calId, "mallocProfile/keepDefaultBucketSize", "0") : HeapDbgFunctions.SetConfigSettings((uint)calId, "mallocProfile/keepDefaultBucketSize", "1");
                    // Settings go to the device one at a time. A count that is not a number reads
                    // as 0, so its list is not sent and the rest still are.
                    int.TryParse(LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalBucketsTextBox.Text, out int totalBuckets);
                    // The count text is sent as typed, even when it is not a number.
                    status = HeapDbgFunctions.SetConfigSettings((uint)calId, "mallocProfile/totalBuckets", LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalBucketsTextBox.Text);
                    int previousBucketSize = 0;
                    // The list must have exactly totalBuckets rows. With 3 in the box and 4 rows,
                    // no bucket size is sent.
                    if (LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).BucketsListView.Items.Count == totalBuckets)
                    {
                        for (int bucket = 1; bucket <= totalBuckets; bucket++)
                        {
                            ListEntry listEntry = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<ListEntry>(LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).BucketsListView.Items[bucket - 1]);
                            // The minimum is the last accepted size, so sizes must not go down,
                            // and equal passes. With 16, 32, 24, 64, bucket 3 is logged and
                            // skipped, and 64 is then checked against 32. A blank entry, which
                            // Validate accepts, is skipped too.
                            if (listEntry.myEntry.Length == 0 || !this.Validate(listEntry.myEntry, previousBucketSize, int.MaxValue, false, false))
                            {
                                Log.Debug.Invoke("Bucket " + bucket.ToString() +
                                                 "is invalid, it must be valid integer and it must be greater than the previous bucket");
                            }
                            else
                            {
                                status = HeapDbgFunctions.SetConfigSettings((uint)calId,
                                    "mallocProfile/bucketSize" + bucket.ToString(), listEntry.myEntry);
                                // previousBucketSize moves only on accepted entries.
                                previousBucketSize = int.Parse(listEntry.myEntry);
                            }
                        }
                    }
                    else
                        Log.Debug.Invoke("number of buckets in the bucket list does not match the total number of buckets.");

                    data = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).HeapNodeDebugCheckBox.IsChecked == true ? "1" : "0";
                    status = HeapDbgFunctions.SetConfigSettings((uint)calId, "global/enableNodeDebug", data);
                    // Bits as in GetConfigSettings: Malloc and Free checked give 1 + 4 = 5.
                    int nodeDebugType = 0;
                    if (LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MallocOpCheckBox.IsChecked == true)
                        nodeDebugType = 1;
                    if (LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ReallocOpCheckBox.IsChecked == true)
                        nodeDebugType += 2;
                    if (LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).FreeOpCheckBox.IsChecked == true)
                        nodeDebugType += 4;
                    // The type is sent as decimal text.
                    status = HeapDbgFunctions.SetConfigSettings((uint)calId, "nodeDebug/nodeDebugType", nodeDebugType.ToString());
                    status = HeapDbgFunctions.SetConfigSettings((uint)calId, "nodeDebug/totalSizes", LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalNodesTrackedTextBox.Text);
                    int.TryParse(LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalNodesTrackedTextBox.Text, out int totalNodes);
                    // As with buckets, the sizes are sent only when the count matches the list
                    // length.
                    if (totalNodes == LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).NodesTrackedListBox.Items.Count)
                    {
                        for (int node = 1; node <= totalNodes; node++)
                        {
                            ListEntry listEntry = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<ListEntry>(LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).NodesTrackedListBox.Items[node - 1]);
                            // Node sizes only need to be non-negative integers, in any order.
                            if (listEntry.myEntry.Length == 0 || !this.Validate(listEntry.myEntry, 0, int.MaxValue, false, false))
                                Log.Debug.Invoke("Node " + node.ToString() + "is invalid, it must be valid integer");
                            else
                                status = HeapDbgFunctions.SetConfigSettings((uint)calId, "nodeDebug/size" + node.ToString(), listEntry.myEntry);
                        }
                    }
                    else
                        Log.Debug.Invoke("Number of nodes in the nodes tracked list box does not match the toatl number of nodes tracked.");
                    data = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ClassIDMappingCheckBox.IsChecked == true ? "1" : "0";
                    status = HeapDbgFunctions.SetConfigSettings((uint)calId, "nodeDebug/enableClassIdMapping", data);
                    status = HeapDbgFunctions.SetConfigSettings((uint)calId, "nodeDebug/totalClassIds", LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalClassIDsTrackedTextBox.Text);
                    int.TryParse(LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalClassIDsTrackedTextBox.Text, out int totalClassIds);
                    // Class ids go out only when the count matches the list length.
                    if (totalClassIds == LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ClassIDsTrackedListBox.Items.Count)
                    {
                        for (int classIdIndex = 1; classIdIndex <= totalClassIds; classIdIndex++)
                        {
                            ListEntry listEntry = LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<ListEntry>(LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ClassIDsTrackedListBox.Items[classIdIndex - 1]);
                            string myEntry = listEntry.myEntry;
                            // Empty or non-hex entries are logged and skipped. Hex values above
                            // 7FFFFFFF parse as negative and fail the minimum of 0.
                            if (myEntry.Length == 0 || !this.Validate(myEntry, 0, int.MaxValue, true, false))
                            {
                                Log.Debug.Invoke("Node " + classIdIndex.ToString() + "is invalid, it must be valid hex number");
                            }
                            else
                            {
                                myEntry = listEntry.myEntry;
                                // The prefix is added only when missing, so "1A" is sent as "0x1A"
                                // and "0x1A" is sent unchanged.
                                if (!myEntry.Trim().ToUpper().StartsWith("0X"))
                                    myEntry = "0x" + myEntry;
                                status = HeapDbgFunctions.SetConfigSettings((uint)calId, "nodeDebug/classId" + classIdIndex.ToString(), myEntry);
                            }
                        }
                    }
                    else
                        Log.Debug.Invoke("Number of classIDs in the Class IDs Tracked List Box does not match the total number of tracked class IDs.");
                    // Logged once the writes are done, whatever status each call returned.
                    Log.Debug.Invoke("Setting config items to device is done.");
                }
                else
                    Log.Debug.Invoke("The selected target is not connected");
            }
            else
                Log.Debug.Invoke("No Valid Target Selected.");
        }

        /// <summary>
        /// The delayed-free count and the free-fill box can be edited only while delayed free is
        /// checked.
        /// </summary>
        internal void DelayFreeCheckBox_Clicked<T>(T unit)
        {
            if (LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DelayedFreeCheckBox.IsChecked == true)
            {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalDelayedFreeCountTextBox.IsEnabled = true;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).FreeFillCheckBox.IsEnabled = true;
            }
            else
            {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalDelayedFreeCountTextBox.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).FreeFillCheckBox.IsEnabled = false;
            }
        }

        /// <summary>
        /// The debugger-on box can be edited only while debug break is checked.
        /// </summary>
        internal void DebugBreakCheckBox_Clicked<T>(T unit)
        {
            if (LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DebugBreakCheckBox.IsChecked == true)
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DebuggerOnCheckBox.IsEnabled = true;
            else
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).DebuggerOnCheckBox.IsEnabled = false;
        }

        /// <summary>
        /// The fence size and pattern boxes can be edited only while memory fence is checked.
        /// </summary>
        internal void MemoryFenceCheckBox_Clicked<T>(T unit)
        {
            if (LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MemoryFenceCheckBox.IsChecked == true)
            {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MemoryFenceSizeTextBox.IsEnabled = true;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MemoryFencePatternTextBox.IsEnabled = true;
            }
            else
            {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MemoryFenceSizeTextBox.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MemoryFencePatternTextBox.IsEnabled = false;
            }
        }

        /// <summary>
        /// The bucket controls can be edited only when profiling is on and default sizes are off.
        /// With profiling off, the default-size box is disabled too.
        /// </summary>
        internal void MallocProfileCheckBox_Clicked<T>(T unit)
        {
            if (LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).EnableMallocProfileCheckBox.IsChecked == true)
            {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).KeepDefaultBucketSizeCheckBox.IsEnabled = true;
                // IsChecked == false does not match an indeterminate state, so null disables the
                // bucket controls.
                if (LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).KeepDefaultBucketSizeCheckBox.IsChecked == false)
                {
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalBucketsTextBox.IsEnabled = true;
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).BucketsListView.IsEnabled = true;
                }
                else
                {
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalBucketsTextBox.IsEnabled = false;
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).BucketsListView.IsEnabled = false;
                }
            }
            else
            {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).KeepDefaultBucketSizeCheckBox.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalBucketsTextBox.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).BucketsListView.IsEnabled = false;
                
            }
        }

        /// <summary>
        /// Node debug gates the op boxes, the node list and class-id mapping. The class-id controls
        /// also need class-id mapping, as in ClassIDMappingCheckBox_Clicked.
        /// </summary>
        internal void HeapNodeDebugCheckbox_Clicked<T>(T unit)
        {
            if (LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).HeapNodeDebugCheckBox.IsChecked == true)
            {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MallocOpCheckBox.IsEnabled = true;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ReallocOpCheckBox.IsEnabled = true;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).FreeOpCheckBox.IsEnabled = true;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalNodesTrackedTextBox.IsEnabled = true;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).NodesTrackedListBox.IsEnabled = true;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ClassIDMappingCheckBox.IsEnabled = true;
                // Nested rule: the class-id list follows class-id mapping only while node debug is
                // on.
                if (LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ClassIDMappingCheckBox.IsChecked == true)
                {
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ClassIDsTrackedListBox.IsEnabled = true;
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalClassIDsTrackedTextBox.IsEnabled = true;
                }
                else
                {
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ClassIDsTrackedListBox.IsEnabled = false;
                    LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalClassIDsTrackedTextBox.IsEnabled = false;
                }
            }
            else
            {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MallocOpCheckBox.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ReallocOpCheckBox.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).FreeOpCheckBox.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalNodesTrackedTextBox.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).NodesTrackedListBox.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ClassIDMappingCheckBox.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ClassIDsTrackedListBox.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalClassIDsTrackedTextBox.IsEnabled = false;
            }
        }

        /// <summary>
        /// The class-id controls need both class-id mapping and node debug checked, the same rule
        /// HeapNodeDebugCheckbox_Clicked applies.
        /// </summary>
        internal void ClassIDMappingCheckBox_Clicked<T>(T unit)
        {
            bool enableClassIds;
            if (LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ClassIDMappingCheckBox.IsChecked == true)
                enableClassIds = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).HeapNodeDebugCheckBox.IsChecked == true;
            else
                enableClassIds = false;
            if (enableClassIds)
            {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalClassIDsTrackedTextBox.IsEnabled = true;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ClassIDsTrackedListBox.IsEnabled = true;
            }
            else
            {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalClassIDsTrackedTextBox.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ClassIDsTrackedListBox.IsEnabled = false;
            }
        }
        
        /// <summary>
        /// Checking default sizes disables the bucket controls. Unchecking enables them only while
        /// malloc profiling is checked.
        /// </summary>
        internal void keepDefaultBucketSizeCheckBox_Clicked<T>(T unit)
        {
            if (LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).KeepDefaultBucketSizeCheckBox.IsChecked == true)
            {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalBucketsTextBox.IsEnabled = false;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).BucketsListView.IsEnabled = false;
            }
            else
            {
                // With profiling off, the method returns and the bucket controls stay disabled.
                if (LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).EnableMallocProfileCheckBox.IsChecked != true)
                    return;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalBucketsTextBox.IsEnabled = true;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).BucketsListView.IsEnabled = true;
            }
        }


        /// <summary>
        /// Validates the bucket count and resizes the bucket list to it. Non-numbers and values
        /// outside 2 to 5 turn the box salmon and leave the list as it is.
        /// </summary>
        internal void TotalBucketsTextBox_TextChanged<T>(T unit)
        {
            int result = 0;
            // Text is trimmed before parsing, so " 3 " counts as 3.
            if (!int.TryParse(LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalBucketsTextBox.Text.Trim(),
                out result))
            {
                Log.Debug.Invoke("Total number of buckets must be integer number");
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalBucketsTextBox.Background =
                    (Brush)new SolidColorBrush(Colors.Salmon);
            }
            else if (result > 5 || result < 2)
            {
                Log.Debug.Invoke("Total number of buckets is out of range.");
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalBucketsTextBox.Background =
                    (Brush)new SolidColorBrush(Colors.Salmon);
            }
            else
            {
                List<ListEntry> dataSource =
                    (List<ListEntry>)LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).BucketsListView
                        .ItemsSource;
                // Before the first config read, the list has no source, so a new list is started.
                if (dataSource == null)
                    dataSource = new List<ListEntry>() { };
                int count = dataSource.Count;
                // Growing adds blank rows numbered from the current count + 1; shrinking drops
                // rows from the end. From 3 rows, 5 adds rows 4 and 5, and 2 removes row 3.
                if (result - count >= 0)
                {
                    for (int i = count; i < result; i++)
                        dataSource.Add(new ListEntry(i + 1, "", false));
                }
                else
                {
                    // Rows are removed from the end, so the remaining numbers stay in order.
                    for (int i = count; i > result; i--)
                        dataSource.RemoveAt(i - 1);
                }

                // A List does not notify the view of changes, so the source is cleared and set
                // again to make the view show the new rows.
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).BucketsListView.ItemsSource = null;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).BucketsListView.ItemsSource =
                    dataSource;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalBucketsTextBox.Background =
                    (Brush)new SolidColorBrush(Colors.White);
            }
        }

        /// <summary>
        /// Refuses typed text that has a non-digit character. Paste is not covered here, which is
        /// why the TextChanged checks exist.
        /// </summary>
        internal void TotalBucketsTextBox_PreviewInput(TextCompositionEventArgs e)
        {
            foreach (char current in e.Text)
            {
                if (!char.IsDigit(current))
                    e.Handled = true;
            }
        }

        /// <summary>
        /// e.Text is the newly typed text, not the whole box. Each hex digit passes, and characters
        /// such as 'x' or 'G' are refused.
        /// </summary>
        internal void MemoryFencePatternTextBox_PreviewInput(TextCompositionEventArgs e)
        {
            int result = 0;
            if (!int.TryParse(e.Text, NumberStyles.HexNumber, null, out result))
                e.Handled = true;
        }

        /// <summary>
        /// Same resize logic as the bucket count, for the node size list, allowing 0 to 10.
        /// </summary>
        internal void TotalNodesTrackedTextBox_TextChanged<T>(T unit)
        {
            int result = 0;
            if (!int.TryParse(LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalNodesTrackedTextBox.Text.Trim(),
                out result))
            {
                Log.Debug.Invoke("Total number of nodes must be integer number");
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalNodesTrackedTextBox.Background =
                    (Brush)new SolidColorBrush(Colors.Salmon);
            }
            else if (result > 10 || result < 0)
            {
                // Out-of-range counts keep the old list and mark the box salmon.
                Log.Debug.Invoke("Total number of nodes is out of range.");
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalNodesTrackedTextBox.Background =
                    (Brush)new SolidColorBrush(Colors.Salmon);
            }
            else
            {
                List<ListEntry> dataSource =
                    (List<ListEntry>)LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).NodesTrackedListBox
                        .ItemsSource;
                if (dataSource == null)
                    dataSource = new List<ListEntry>() { };
                int count = dataSource.Count;
                if (result - count >= 0)
                {
                    for (int i = count; i < result; i++)
                        dataSource.Add(new ListEntry(i + 1, "", false));
                }
                else
                {
                    for (int i = count; i > result; i--)
                        dataSource.RemoveAt(i - 1);
                }

                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).NodesTrackedListBox.ItemsSource = null;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).NodesTrackedListBox.ItemsSource =
                    dataSource;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalNodesTrackedTextBox.Background =
                    (Brush)new SolidColorBrush(Colors.White);
            }
        }

        /// <summary>
        /// Same resize logic for the class-id list, allowing 0 to 10.
        /// </summary>
        internal void TotalClassIDsTrackedTextBox_TextChanged<T>(T unit)
        {
            int result = 0;
            if (!int.TryParse(
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalClassIDsTrackedTextBox.Text.Trim(), out result))
            {
                Log.Debug.Invoke("Total number of classIds must be integer number");
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalClassIDsTrackedTextBox.Background =
                    (Brush)new SolidColorBrush(Colors.Salmon);
            }
            else if (result > 10 || result < 0)
            {
                Log.Debug.Invoke("Total number of classIds is out of range.");
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalClassIDsTrackedTextBox.Background =
                    (Brush)new SolidColorBrush(Colors.Salmon);
            }
            else
            {
                List<ListEntry> dataSource =
                    (List<ListEntry>)LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ClassIDsTrackedListBox
                        .ItemsSource;
                if (dataSource == null)
                    dataSource = new List<ListEntry>() { };
                int count = dataSource.Count;
                if (result - count >= 0)
                {
                    // New class-id rows are built with true as the third argument, as in
                    // GetConfigSettings.
                    for (int i = count; i < result; i++)
                        dataSource.Add(new ListEntry(i + 1, "", true));
                }
                else
                {
                    for (int i = count; i > result; i--)
                        dataSource.RemoveAt(i - 1);
                }

                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ClassIDsTrackedListBox.ItemsSource = null;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).ClassIDsTrackedListBox.ItemsSource =
                    dataSource;
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).TotalClassIDsTrackedTextBox.Background =
                    (Brush)new SolidColorBrush(Colors.White);
            }
        }

        /// <summary>
        /// Marks the fence size salmon unless it is empty, or a whole multiple of 8 that is at
        /// least 8. "24" is white; "12" and "0" are salmon.
        /// </summary>
        internal void MemoryFenceSizeTextBox_TextChanged<T>(T unit)
        {
            string stringValue = LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MemoryFenceSizeTextBox.Text;
            // An empty box passes Validate and shows white.
            bool isValid = this.Validate(stringValue, 8, int.MaxValue, false, true);
            if (!isValid)
            {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MemoryFenceSizeTextBox.Background =
                    (Brush)new SolidColorBrush(Colors.Salmon);
                Log.Debug.Invoke("Memory Fence Size must be multiples of Eight.");
            }
            else
                LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).MemoryFenceSizeTextBox.Background =
                    (Brush)new SolidColorBrush(Colors.White);
        }

        /// <summary>
        /// Selects a target from the first command-line argument, read as a CAL id. An unknown id
        /// is logged, and the user must pick the target by hand.
        /// </summary>
        internal void processCmdLine<T>(T unit)
        {
            // The full command line is kept only for log messages.
            string commandLine = Environment.CommandLine;
            try
            {
                // The arguments are what follows the program's own path, the first element.
                string[] cmdArgs = Environment.GetCommandLineArgs();
                // With only the program path, the join takes zero elements and gives "", so
                // nothing else runs.
                string args = string.Join(" ", cmdArgs, 1, cmdArgs.Length - 1).Trim();
                if (args.Length > 0)
                {
                    string[] argParts = args.Split(' ');
                    if (argParts.Length > 0)
                    {
                        // Quotes are removed: an argument "7" in quotes becomes 7, and the code
                        // looks for "_[7]".
                        string cmdLnCalId = argParts[0].Replace("\"", "").Trim();
                        List<string> targetsWithCalId = this.heapDumpManager.targetsWithCALId;
                        int count = targetsWithCalId.Count;
                        string target = "";
                        if (count > 0)
                        {
                            int lastIndex = count - 1;
                            // The loop does not stop at a match, so the last matching entry sets
                            // the target.
                            for (int index = 0; index <= lastIndex; ++index)
                            {
                                string entry = targetsWithCalId[index];
                                // The id is matched in its "_[id]" form, so 7 does not match an
                                // entry with _[17].
                                if (entry.Contains("_[" + cmdLnCalId + "]"))
                                {
                                    // The target name is the trimmed text after '|'.
                                    int separatorIndex = entry.IndexOf('|');
                                    target = entry.Substring(separatorIndex + 1).Trim();
                                }
                            }
                        }

                        // Setting SelectedItem raises the targets combo's SelectionChanged when
                        // the selection changes.
                        if (target.Length > 0)
                            LanguagePrimitives.IntrinsicFunctions.CheckThis<MainWindow>(this.@this.contents).targets.SelectedItem =
                                target;
                        else
                            Log.Debug.Invoke(
                                "Target cannot be identified. Please manually select the Target.\nCmd Line Argument: " +
                                commandLine);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Debug.Invoke(ex.Message + " while processing Command Line Arguments" + commandLine);
            }
        }

        /// <summary>
        /// Closes the four dialogs with true, where target changes use false, then shuts down the
        /// CAL layer started by CALinitialize.
        /// </summary>
        internal void windowCloseEvtHdlr<T>(T unit)
        {
            heapDialog.CloseWindow(true);
            pageHeapDialog.CloseWindow(true);
            moduleHeapDialog.CloseWindow(true);
            bucketInfoDialog.CloseWindow(true);

            // The result code of Uninitialize is stored but not checked.
            int uninitResult = (int) CalFunctions.Uninitialize();
        }
    }
}
