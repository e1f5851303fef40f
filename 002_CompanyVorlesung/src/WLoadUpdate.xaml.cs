/*
 * Runs the pending database update scripts on a background thread while showing progress, then
 * records the new version. Window_Loaded starts a timer whose single tick sets up the progress
 * bars and starts a BackgroundWorker running loadUpdateAction, which executes scripts dbversion +
 * 1 through maxversion and reports a running count after each. worker_ProgressChanged advances the
 * label until the count reaches the bar's maximum, then hides the bars and writes maxversion to
 * the registry and the DBVERSION table. If dbversion already equals maxversion, no progress is
 * reported, so that finishing step does not run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;
using Company_Vorlesung.DBS_Klassen;

namespace Company_Vorlesung
{
    /// <summary>
    /// Interaktionslogik für WLoadUpdate.xaml
    /// </summary>
    public partial class WLoadUpdate : Window
    {
        private String dbtable = "LoadUpdate";
        private BackgroundWorker worker = null;
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();

        private int dbversion = 0;
        private int version = 0;
        private int maxversion = 0;
        private bool abbruch = false;
        /// <summary>
        /// Count of finished updates, reset on the UI thread before the worker starts and
        /// incremented by the worker.
        /// </summary>
        private int indexProgressbar = 0;

        /// <summary>
        /// initialize window for parameter of caller
        /// </summary>
        /// <param name="owner"></param>
        public WLoadUpdate(Window owner)
        {
            InitializeComponent();
            this.Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Basis.setWindowPositionFromRegistryWidthHeight(this, InstallRegistry.C_REG_ADR + "\\position", "dialog" + dbtable);
            Topmost = true;
            this.dbversion = InstallRegistry.DbVersion;
            this.maxversion = UpdateSQL.AnzSQL;
        }

        /// <summary>
        /// load data on loading window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.dbversion = InstallRegistry.DbVersion;
            this.version = InstallRegistry.DbVersion;
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = TimeSpan.FromMilliseconds(100);
            dispatcherTimer.Start();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();
            // Stopping at once makes the tick run only once, so the update starts a single time
            // after Window_Loaded has returned.
            dispatcherTimer.Stop();

            // The label shows the pending update number, first dbversion + 1; each report advances it.
            version++;

            progressbar2.Visibility = Visibility.Visible;
            progressbar2.IsIndeterminate = true;

            progressbar.Visibility = Visibility.Visible;
            // One step per update: dbversion 3 and maxversion 6 give a maximum of 3, and the
            // reports 1 and 2 move the label from update 4 to 5 to 6 before report 3 ends the run.
            progressbar.Maximum = maxversion - dbversion;
            progressbar.Value = 0;

            this.indexProgressbar = 0;
            abbruch = false;

            labelProgressbar.Content = "Installieren des " + version + ".Updates";

            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;

            worker.DoWork += new DoWorkEventHandler(loadUpdateAction);

            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            worker.RunWorkerAsync();
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressbar.Value = e.ProgressPercentage;
            if ((e.ProgressPercentage == progressbar.Maximum) || abbruch)
            {
                progressbar.Value = 0;
                labelProgressbar.Visibility = Visibility.Hidden;
                progressbar.Visibility = Visibility.Hidden;
                progressbar2.IsIndeterminate = false;
                progressbar2.Visibility = Visibility.Hidden;
                
                // The registry and the table are both set to maxversion, the last script run.
                InstallRegistry.DbVersion = maxversion;
                Dbs dbs = Dbs.getDbsInstance();
                String vsql = "UPDATE DBVERSION  SET dbVersion=" + InstallRegistry.DbVersion + ";";
                dbs.changeDBS(vsql);

                labelTitel.Content = "Die SQL-Updates wurden erfolgreich eingespielt.";
                labelMessage.Content = "Aktuelle Version: " + InstallRegistry.DbVersion;
                wrappanel.Visibility = Visibility.Visible;
                labelMessage.Visibility = Visibility.Visible;
            }
            else
            {
                labelProgressbar.Content = "Installieren des " + (++version) + ".Updates";
            }
        }

        private void loadUpdateAction(Object sender, DoWorkEventArgs e)
        {
            String vsql = "";

            Dbs dbs = Dbs.getDbsInstance();
            for (int i = dbversion + 1; !(i > maxversion); i++)
            {
                vsql = UpdateSQL.getSQL(i);
                if (vsql.Trim().Length > 0)
                {
                    // A script may hold several statements; it is split at every semicolon, and
                    // blank pieces, such as the one after a trailing semicolon, are skipped.
                    String[] vsqls = vsql.Split(';');
                    foreach (String text in vsqls)
                    {
                        if (text.Trim().Length > 0)
                            dbs.changeDBS(text);
                    }
                }
                // Called for every version number, even when its SQL text is blank.
                UpdateSQL.actionSQL(i);
                // BackgroundWorker raises ProgressChanged on the UI thread that started it, so the
                // handler can update controls.
                worker.ReportProgress(++indexProgressbar);
                System.Threading.Thread.Sleep(100);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = false;
            Basis.writeWindowPosition2Registry(this, InstallRegistry.C_REG_ADR + "\\position", "dialog" + dbtable);
        }

        /// <summary>
        /// close
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
