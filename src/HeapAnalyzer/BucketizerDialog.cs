/*
 * Polls heap bucket statistics for one selected id and shows them in a grid, with up to five
 * bucket columns switched on and off by check boxes. Start turns the combo box text into a period
 * in seconds and starts a DispatcherTimer. Each tick launches a BackgroundWorker that fetches the
 * current entry from the shared BucketsInfo store, adds it to the store's list on the window's
 * thread, and then has the grid rebound. Polling ends on Stop, on an empty or failing fetch, or
 * through CloseWindow; closing the window otherwise only hides it, so the instance and its rows
 * survive. Export and Import move the store's entries to and from a file the user picks.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.ComponentModel;
using global::System.Windows.Controls;
using global::System.Windows.Input;
using global::System.Windows;
using global::Microsoft.Win32;
using global::System.Windows.Threading;
namespace HeapAnalyzer
{
  [Serializable]
  public class BucketizerDialog : UiObject<Window>
  {
    internal Microsoft.FSharp.Core.FSharpRef<BucketizerDialog> @this;
    /// <summary>
    /// Period in seconds, used when the combo box text is unusable; maxFrequency is the upper bound
    /// in the same unit.
    /// </summary>
    internal int defaultFrequency;
    internal int maxFrequency;
    internal BucketsInfo.BucketsInfoStore bucketsInfoObj;
    internal DispatcherTimer dtHeapStats;
    /// <summary>
    /// Id being polled; -1 means none, and ticks do nothing while it stays -1.
    /// </summary>
    internal int CALId;
    /// <summary>
    /// The Closing handler cancels the close unless CloseWindow has set this to true.
    /// </summary>
    internal bool _close;
    /// <summary>
    /// Lets StopPolling return early before any Start, so the timer is never touched while it is
    /// still null.
    /// </summary>
    internal bool _isPolling;
    /// <summary>
    /// Index i pairs with grid column i, so the column order must match the check box order.
    /// </summary>
    internal CheckBox[] _displayCheckBoxes;
    [UiElement]
    public Window bucketizerDialog;
    [UiElement]
    public Button btnHeapStatStart;
    [UiElement]
    public Button btnHeapStatStop;
    [UiElement]
    public Button btnExport;
    [UiElement]
    public Button btnImport;
    [UiElement]
    public DataGrid dGridBucketStats;
    [UiElement]
    public ComboBox cboStatFrequency;
    [UiElement]
    public CheckBox displayBucket1;
    [UiElement]
    public CheckBox displayBucket2;
    [UiElement]
    public CheckBox displayBucket3;
    [UiElement]
    public CheckBox displayBucket4;
    [UiElement]
    public CheckBox displayBucket5;
    
    public BucketizerDialog() : base("BucketizerDialog.xaml")
    {
      this.@this = new Microsoft.FSharp.Core.FSharpRef<BucketizerDialog>(this);
      this.defaultFrequency = 10;
      this.maxFrequency = 100000;
      this.bucketsInfoObj = BucketsInfo._instance;
      this.dtHeapStats = null;
      this.CALId = -1;
      this._close = false;
      this._isPolling = false;
      // Reads the UiElement fields, so they must already be set when the base constructor returns,
      // or these entries and the handlers below would be null.
      this._displayCheckBoxes = new CheckBox[5]{
        this.displayBucket1,
        this.displayBucket2,
        this.displayBucket3,
        this.displayBucket4,
        this.displayBucket5
      };
      this.btnHeapStatStart.Click += (sender, e) => this.startHeapStats_ButtonClicked(e);
      this.btnHeapStatStop.Click += (sender, e) => this.stopHeapStats_ButtonClicked(e);
      this.btnExport.Click += (sender, e) => this.Export_ButtonClicked(e);
      this.btnImport.Click += (sender, e) => this.Import_ButtonClicked(e);
      this.bucketizerDialog.Closing += (sender, e) => this.BucketizerWindowCloseEventHandler(e);
      this.bucketizerDialog.Closed += (sender, e) => this.StatsWindowClosedEventHandler(e);
      this.displayBucket1.Click += (sender, e) => this.DisplayBucketsClicked(e);
      this.displayBucket2.Click += (sender, e) => this.DisplayBucketsClicked(e);
      this.displayBucket3.Click += (sender, e) => this.DisplayBucketsClicked(e);
      this.displayBucket4.Click += (sender, e) => this.DisplayBucketsClicked(e);
      this.displayBucket5.Click += (sender, e) => this.DisplayBucketsClicked(e);
      this.btnHeapStatStop.IsEnabled = false;
    }

    public void UpdateBucketizerGrid()
    {
      // Clearing first makes the grid rebind to the same list instance; assigning the same
      // reference again would not raise a change.
      this.dGridBucketStats.ItemsSource = null;
      List<BucketsInfo.BucketsInfoEntry> collection = this.bucketsInfoObj.bucketsInfoCollection;
      this.dGridBucketStats.ItemsSource = collection;
    }

    /// <summary>
    /// Passing false stops polling but lets the Closing handler cancel, so the window is only
    /// hidden.
    /// </summary>
    public void CloseWindow(bool close)
    {
      this._close = close;
      this.StopPolling();
      this.bucketizerDialog.Close();
    }

    /// <summary>
    /// Buttons are set on every call: below 2 buckets only Start is disabled, above 5 none change,
    /// and only 2 to 5 enables Start, Export and Import.
    /// </summary>
    public void SetCALId(int id)
    {
      bool bucketsSupported = false;
      int totalNumberofBuckets = this.bucketsInfoObj.TotalNumberofBuckets((uint) id);
      if (totalNumberofBuckets < 2)
      {
        Log.Debug.Invoke("Bucketizer is not turned on, please set enableMallocProfiling to 1 in the Heap1Wrapper config.ini.");
        this.btnHeapStatStart.IsEnabled = false;
      }
      else if (totalNumberofBuckets > 5)
      {
        Log.Debug.Invoke("Can't handle buckets number more than 5. change the config.ini in Heap1Wrapper.");
      }
      else
      {
        bucketsSupported = true;
        this.btnHeapStatStart.IsEnabled = true;
        this.btnExport.IsEnabled = true;
        this.btnImport.IsEnabled = true;
      }
      int currentId = this.CALId;
      // Same id keeps the collected rows and the column layout.
      if (currentId == id)
        return;
      this.CALId = id;
      BucketsInfo.BucketsInfoStore objectValue = this.bucketsInfoObj;
      List<BucketsInfo.BucketsInfoEntry> collection = objectValue.bucketsInfoCollection;
      // Drops every row of the previous id, imported rows included.
      collection.Clear();
      this.dGridBucketStats.ItemsSource = null;
      // Unsupported counts leave the grid empty and the column visibility as it was.
      if (!bucketsSupported)
        return;
      int index = 0;
      int lastIndex = totalNumberofBuckets - 1;
      // Shows columns and check boxes 0 to N-1; with 3 buckets that is 0, 1 and 2, and the loop
      // below hides 3 and 4.
      if (index <= lastIndex)
      {
        do
        {
          this.dGridBucketStats.Columns[index].Visibility = Visibility.Visible;
          this._displayCheckBoxes[index].Visibility = Visibility.Visible;
          ++index;
        }
        while (index != lastIndex + 1);
      }
      int hiddenIndex = totalNumberofBuckets;
      while (hiddenIndex < 5)
      {
        this.dGridBucketStats.Columns[hiddenIndex].Visibility = Visibility.Hidden;
        this._displayCheckBoxes[hiddenIndex].Visibility = Visibility.Hidden;
        ++hiddenIndex;
      }
    }

    /// <summary>
    /// Puts the buttons back into their idle state; safe to call repeatedly because of the
    /// _isPolling guard.
    /// </summary>
    public void StopPolling()
    {
      if (this._isPolling)
      {
        this.dtHeapStats.Stop();
        this._isPolling = false;
        this.btnHeapStatStart.IsEnabled = true;
        this.btnExport.IsEnabled = true;
        this.btnImport.IsEnabled = true;
        this.btnHeapStatStop.IsEnabled = false;
        Log.Debug.Invoke("Bucketizer stopped polling.");
      }
    }

    /// <summary>
    /// Runs on each timer tick on the window's thread. The fetch runs on the worker, and the
    /// completion handlers then run back on the window's thread to rebind the grid and requery
    /// commands.
    /// </summary>
    public void AsyncBucketsInfoStats(EventArgs args)
    {
      try
      {
        int callId = this.CALId;
        if (callId != -1)
        {
          // The id is captured now, so a later SetCALId does not change a fetch that is already
          // running.
          uint num = Convert.ToUInt32(callId);
          BackgroundWorker worker = new BackgroundWorker();
          worker.DoWork += (sender, e) => this.updateBucketsInfoStats(num);
          worker.RunWorkerCompleted += (sender, e) => this.UpdateBucketizerGrid();
          worker.RunWorkerCompleted += (sender, e) => CommandManager.InvalidateRequerySuggested();
          worker.RunWorkerAsync(num);
        }
      }
      catch (Exception exception)
      {
        // Only covers setting up the worker; errors in the fetch itself are handled in
        // updateBucketsInfoStats.
        Log.Debug.Invoke(exception.Message + " while in asyncHeapStats");
      }
    }

    public void AddBucketsEntry(string[] bucketsData, string timeStamp)
    {
      this.bucketsInfoObj.AddBucketsEntry(bucketsData, timeStamp);
    }

    internal int checkAndReturnValidFreq(string data)
    {
      int num1 = this.defaultFrequency;
      // Any text containing "Frequency" counts as not specified. Examples: "250000" gives 100000,
      // and "abc" gives 10.
      if (data.Contains("Frequency"))
      {
        Log.Debug.Invoke("Frequency not specified. Setting to default: " + this.defaultFrequency.ToString());
        num1 = this.defaultFrequency;
      }
      else
      {
        try
        {
          // Parse failures, overflow and zero fall back to the default. A negative value is made
          // positive, e.g. "-30" becomes 30, and values above maxFrequency are capped.
          num1 = Convert.ToInt32(data);
          if (num1 < 0)
          {
            num1 = -num1;
            Log.Debug.Invoke("Frequency not a positive value. Setting to positive: " + num1.ToString());
          }
          if (num1 == 0)
          {
            num1 = this.defaultFrequency;
            Log.Debug.Invoke("Frequency not a positive value. Setting to default: " + num1.ToString());
          }
          if (num1 > this.maxFrequency)
          {
            num1 = this.maxFrequency;
            Log.Debug.Invoke("Frequency bigger than max Frequency range. Setting to max Frequency: " + this.maxFrequency.ToString());
          }
        }
        catch (Exception)
        {
          num1 = this.defaultFrequency;
          Log.Debug.Invoke("Frequency not an integer. Setting to default: " + num1.ToString());
        }
      }
      return num1;
    }

    internal void BucketizerWindowCloseEventHandler(CancelEventArgs e)
    {
      if (!this._close)
        e.Cancel = true;
      // Hidden even when the close goes ahead, so the window disappears in both cases.
      this.bucketizerDialog.Visibility = Visibility.Hidden;
    }

    internal void StatsWindowClosedEventHandler<TArgs>(TArgs args)
    {
      Log.Debug.Invoke("Window Closed");
    }

    internal void startHeapStats_ButtonClicked<TArgs>(TArgs args)
    {
      // Export and Import stay disabled while polling so the list is not written to a file or
      // replaced while ticks add to it.
      this.btnHeapStatStart.IsEnabled = false;
      this.btnExport.IsEnabled = false;
      this.btnImport.IsEnabled = false;
      this.btnHeapStatStop.IsEnabled = true;
      int frequency = this.checkAndReturnValidFreq(this.cboStatFrequency.Text);
      // Writes the corrected value back so the box shows the period in use.
      this.cboStatFrequency.Text = frequency.ToString();
      Log.Debug.Invoke("Starting Heap Statistics now...");
      // A fresh timer on each start; the old one is stopped by StopPolling, and Start stays
      // disabled until then.
      this.dtHeapStats = new DispatcherTimer();
      DispatcherTimer control = this.dtHeapStats;
      control.Tick += (sender, e) => this.AsyncBucketsInfoStats(e);
      // Period is in seconds: 10 means a tick every 10 s, and the first tick comes after one full
      // period, not at once.
      this.dtHeapStats.Interval = new TimeSpan(0, 0, frequency);
      this._isPolling = true;
      this.dtHeapStats.Start();
    }

    internal void Export_ButtonClicked<TArgs>(TArgs args)
    {
      SaveFileDialog saveFileDialog = new SaveFileDialog();
      saveFileDialog.FileName = "bucketizer_" + DateTime.Now.ToString("MMMdd_HHmmss");
      // Appended when the user types a name with no extension.
      saveFileDialog.DefaultExt = ".csv";
      bool? nullable = saveFileDialog.ShowDialog();
      // ShowDialog returns null or false when cancelled; only true continues.
      if (!nullable.HasValue)
        return;
      if (!nullable.Value)
        return;
      this.bucketsInfoObj.Export(saveFileDialog.FileName);
    }

    internal void Import_ButtonClicked<TArgs>(TArgs args)
    {
      OpenFileDialog openFileDialog = new OpenFileDialog();
      openFileDialog.Filter = "(*.csv)|*.csv|(*.txt)|*.txt|All files (*.*)|*.* ";
      bool? nullable = openFileDialog.ShowDialog();
      if (!nullable.HasValue)
        return;
      if (!nullable.Value)
        return;
      try
      {
        this.bucketsInfoObj.Import(openFileDialog.FileName);
        // Rebound only after a successful import; on failure the error is logged and the grid is
        // left as it was.
        this.UpdateBucketizerGrid();
      }
      catch (Exception exception)
      {
        Log.Debug.Invoke((exception.Message + " while importing bucketizer file ") + openFileDialog.FileName);
      }
    }

    internal void stopHeapStats_ButtonClicked<TArgs>(TArgs args)
    {
      this.StopPolling();
    }

    /// <summary>
    /// Column i is shown only when check box i is visible and checked, so columns beyond the bucket
    /// count stay hidden whatever their boxes hold.
    /// </summary>
    internal void DisplayBucketsClicked<TArgs>(TArgs args)
    {
      for (int index = 0; index < 5; ++index)
      {
        if (this._displayCheckBoxes[index].Visibility == Visibility.Visible)
        {
          if (this._displayCheckBoxes[index].IsChecked == true)
            this.dGridBucketStats.Columns[index].Visibility = Visibility.Visible;
          else
            this.dGridBucketStats.Columns[index].Visibility = Visibility.Hidden;
        }
        else
          this.dGridBucketStats.Columns[index].Visibility = Visibility.Hidden;
      }
      // Redraws the rows after the column changes.
      this.dGridBucketStats.Items.Refresh();
    }

    /// <summary>
    /// Runs on the BackgroundWorker thread, so every UI or list change goes through the window's
    /// dispatcher.
    /// </summary>
    internal void updateBucketsInfoStats(uint nCAL_Id)
    {
      try
      {
        BucketsInfo.BucketsInfoEntry currentBucketsInfo = this.bucketsInfoObj.GetCurrentBucketsInfo(nCAL_Id);
        // An empty bucket collection means no data for this id, and polling is stopped.
        if (currentBucketsInfo.bucketsCollection.Count > 0)
        {
          List<BucketsInfo.BucketsInfoEntry> collection = this.bucketsInfoObj.bucketsInfoCollection;
          BucketsInfo.BucketsInfoEntry objectValue = currentBucketsInfo;
          // Added on the window's thread, which alone binds, clears and reads the list.
          this.btnHeapStatStart.Dispatcher.Invoke(new Action(() => collection.Add(objectValue)));
        }
        else
        {
          Log.Debug.Invoke("Info:updateBucketsInfoStats: no bucket info");
          // BeginInvoke queues StopPolling on the window's thread without blocking the worker,
          // since StopPolling changes controls.
          this.btnHeapStatStart.Dispatcher.BeginInvoke(new Action(this.StopPolling), new object[0]);
        }
      }
      catch (Exception exception)
      {
        Log.Debug.Invoke(exception.Message + " while in updateBucketsInfoStats");
        // Any failed fetch also ends polling, so a failure does not repeat on every tick.
        this.btnHeapStatStart.Dispatcher.BeginInvoke(new Action(this.StopPolling), new object[0]);
      }
    }
  }
}
