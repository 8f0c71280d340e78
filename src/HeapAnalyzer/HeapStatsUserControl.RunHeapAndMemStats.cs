using System;
using System.ComponentModel;


using System.Windows;
using System.Windows.Controls;

namespace HeapAnalyzer
{
using AlConnectWrap_Lib;
using MyExceptionLib;
using MyLib;
using HeapAnalyzer.DefineDS;
using HeapAnalyzer.HeapStats;
using HeapAnalyzer.ModuleMemStats;
using HeapAnalyzer.PageHeapStats;
using HeapAnalyzer.SplitHeapStats;


public partial class HeapStatsUserControl : UserControl
{
    private AlFileController oAlFileCtrl;

    private HeapStatsObj heapStatsObj;
    private ModuleMemStatsObj moduleMemStatsObj;
    private PageHeapStatsObj pageHeapStatsObj;
    private SplitHeapStatsObj splitHeapStatsObj;


    /// <summary>
    /// Takes a copy of the caller's controller through the AlFileController constructor rather than
    /// keeping the caller's reference.
    /// </summary>
    public HeapStatsUserControl(AlFileController oFileCtrl)
    {
        oAlFileCtrl = new AlFileController(oFileCtrl);


        // All four stats objects start null; each run reads its object when it completes, so the
        // object must exist by then.
        this.heapStatsObj = null;
        this.moduleMemStatsObj = null;
        this.pageHeapStatsObj = null;
        this.splitHeapStatsObj = null;


        InitializeComponent();
    }



    private void btnHeapStatsClick_Run(object sender, RoutedEventArgs e)
    {
        //if the user has not chosen a control ID, then use ID = 1

        uint nCAL_Id;
        if (tbHeapStatsCAL_Id.Text == "")
            nCAL_Id = 1;
        else
        {
            // Text that is not a non-negative number within uint range runs nothing; empty text
            // never reaches here.
            if (!uint.TryParse(tbHeapStatsCAL_Id.Text, out nCAL_Id))
                return;
            //limit it to 13 bits
            nCAL_Id = nCAL_Id & 0x1fff;
        }

        BackgroundWorker worker = new BackgroundWorker();
        // The id is captured by value, so editing the text box after the click does not change
        // this run.
        worker.DoWork += (s, args) => updateHeapStats(nCAL_Id);
        // RunWorkerCompleted already fires on the UI thread when the worker starts there;
        // BeginInvoke queues the grid update behind pending UI work.
        worker.RunWorkerCompleted += (s, args) => this.btnHeapStatStart.Dispatcher.BeginInvoke(new System.Action(() =>
        {
            // Clearing ItemsSource first makes the grid rebind even when the same collection
            // instance is assigned again, and leaves it empty when this run found nothing.
            this.dGridHeapStat.ItemsSource = null;
            var heapStats = this.heapStatsObj.heapStatCollection;
            int count = heapStats.Count;
            if (count > 0)
            {
                this.dGridHeapStat.ItemsSource = heapStats;
                // Scrolls to the last item, the newest entry; the count check keeps an empty
                // collection from indexing at -1.
                this.dGridHeapStat.ScrollIntoView(heapStats[count - 1]);
            }
        }), new object[0]);
        worker.RunWorkerAsync();

        return;
    }


    private void btnHeapStatsClick_GetRef(object sender, RoutedEventArgs e)
    {
    }



    private void btnHeapStartBuildDataStructs_Click(object sender, RoutedEventArgs e)
    {
        // Replaces any earlier heap stats object, so a later run reads from this new one.
        heapStatsObj = new HeapStatsObj(oAlFileCtrl);
    }


    private void btnHeapStatsClick_RunMemStats(object sender, RoutedEventArgs e)
    {
        //if the user has not chosen a control ID, then use ID = 1

        uint nCAL_Id;
        if (tbHeapStatsCAL_Id.Text == "")
            nCAL_Id = 1;
        else
        {
            if (!uint.TryParse(tbHeapStatsCAL_Id.Text, out nCAL_Id))
                return;
            //limit it to 13 bits
            nCAL_Id = nCAL_Id & 0x1fff;
        }

        BackgroundWorker worker = new BackgroundWorker();
        worker.DoWork += (s, args) => updateRunningModuleStats(nCAL_Id);
        worker.RunWorkerCompleted += (s, args) => this.btnHeapStatStart.Dispatcher.BeginInvoke(new System.Action(() =>
        {
            // The grid is cleared before the count check, so an empty result leaves the grid and
            // timestamp showing nothing new.
            this.dGridHeapStat.ItemsSource = null;
            var runningStats = this.moduleMemStatsObj.CollRunningModuleMemStats;
            int count = runningStats.Count;
            if (count > 0)
            {
                // Only the newest run is shown; its timestamp goes into the label.
                this.lblTimeStamp.Content = "Last run @ " + runningStats[count - 1].currentTime.ToString();
                this.dGridHeapStat.ItemsSource = runningStats[count - 1].CollMUPCE;
            }
        }), new object[0]);
        worker.RunWorkerAsync();
    }


    void btnHeapStatsClick_UpdateHeapStats(object sender, RoutedEventArgs e)
    {
    }




}

}//end namespace HeapAnalyzer
