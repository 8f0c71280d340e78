/*
 * Runs split-heap statistics for the control ID in the shared text box and lists them in the
 * shared grid, scrolled to the newest entry. Parsing happens on the UI thread, and
 * updateSplitHeapStats runs on a BackgroundWorker thread. Once the worker completes, the grid
 * binding is posted back through the dispatcher, which reads splitHeapStatsObj at that point.
 */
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


    private void btnHeapStatsClick_RunSplitHeapStats(object sender, RoutedEventArgs e)
    {
        //if the user has not chosen a control ID, then use ID = 1

        uint nCAL_Id;
        if (tbHeapStatsCAL_Id.Text == "")
            nCAL_Id = 1;
        else
        {
            // Text that is negative, too large for uint or not a number returns before any worker
            // starts, so the grid stays as it was.
            if (!uint.TryParse(tbHeapStatsCAL_Id.Text, out nCAL_Id))
                return;
            //limit it to 13 bits
            nCAL_Id = nCAL_Id & 0x1fff;
        }

        BackgroundWorker worker = new BackgroundWorker();
        worker.DoWork += (s, args) => updateSplitHeapStats(nCAL_Id);
        worker.RunWorkerCompleted += (s, args) => this.btnHeapStatStart.Dispatcher.BeginInvoke(new System.Action(() =>
        {
            this.dGridHeapStat.ItemsSource = null;
            var splitStats = this.splitHeapStatsObj.heapStatCollection;
            int count = splitStats.Count;
            // An empty result leaves the grid unbound after the clear above.
            if (count > 0)
            {
                this.dGridHeapStat.ItemsSource = splitStats;
                this.dGridHeapStat.ScrollIntoView(splitStats[count - 1]);
            }
        }), new object[0]);
        worker.RunWorkerAsync();
        return;
    }


}

}//end namespace HeapAnalyzer
