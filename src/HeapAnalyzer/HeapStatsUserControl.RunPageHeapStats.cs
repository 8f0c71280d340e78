/*
 * Runs page-heap statistics for the control ID typed into the shared text box and shows them in
 * the shared grid. The ID is parsed and masked on the UI thread, and updatePageHeapStats runs on a
 * BackgroundWorker thread. Once the worker completes, the grid binding is posted back through the
 * button's dispatcher, which reads pageHeapStatsObj at that point.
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


    private void btnHeapStatsClick_RunPageHeapStats(object sender, RoutedEventArgs e)
    {

        //if the user has not chosen a control ID, then use ID = 1

        uint nCAL_Id;
        if (tbHeapStatsCAL_Id.Text == "")
            nCAL_Id = 1;
        else
        {
            // Masking with 0x1fff keeps the ID in 0..8191, so 8193 becomes 1.
            if (!uint.TryParse(tbHeapStatsCAL_Id.Text, out nCAL_Id))
                return;
            //limit it to 13 bits
            nCAL_Id = nCAL_Id & 0x1fff;
        }

        BackgroundWorker worker = new BackgroundWorker();
        worker.DoWork += (s, args) => updatePageHeapStats(nCAL_Id);
        worker.RunWorkerCompleted += (s, args) => this.btnHeapStatStart.Dispatcher.BeginInvoke(new System.Action(() =>
        {
            this.dGridHeapStat.ItemsSource = null;
            var pageStats = this.pageHeapStatsObj.PageHeapStatCollection;
            // Unlike the other runs, the collection is bound even when it is empty.
            this.dGridHeapStat.ItemsSource = pageStats;
            int count = pageStats.Count;
            if (count > 0)
                this.dGridHeapStat.ScrollIntoView(pageStats[count - 1]);
        }), new object[0]);
        worker.RunWorkerAsync();
        return;
    }


}

}//end namespace HeapAnalyzer
