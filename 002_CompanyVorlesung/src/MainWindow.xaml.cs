/*
 * Main WPF window that, on load, records the program directory, runs an update check at most once
 * per day and restores its saved position. A positive update answer starts an external installer
 * and sets a flag that the 500 ms dispatcher timer uses to close the window. Opening the database
 * points the shared Dbs instance at the .mdb file in the program directory and shows the employee
 * table read-only. It then compares the stored schema version with the number of update scripts
 * and opens an update dialog if the database is behind. Other buttons open tool dialogs, change
 * the background colour and run a twelve-step background job that drives the progress bar.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Company_Vorlesung
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// File name only; callers prepend Basis.getProgPath() with no separator, so that path must
        /// already end with one.
        /// </summary>
        private const string databaseFile = "company.mdb";

        /// <summary>
        /// Used only as the suffix of the registry value name for the window position, so load and
        /// close read and write the same entry.
        /// </summary>
        private string dbtable = "MainWindow";
        /// <summary>
        /// Current background colour parts, white at start; the colour dialog is seeded from them
        /// and writes them back.
        /// </summary>
        private byte bg_red = 255;
        private byte bg_green = 255;
        private byte bg_blue = 255;
        private System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Set by the update check on load; the timer closes the window while it is true.
        /// </summary>
        private bool mustCloseUpdate = false;
        /// <summary>
        /// Kept in a field so a second click can see whether a run is still busy and so runWorker
        /// can report progress through it.
        /// </summary>
        private BackgroundWorker worker = null;


        public MainWindow()
        {
            InitializeComponent();
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Written on every start, so the stored directory follows the program if it moves.
            Basis.WriteRegString(InstallRegistry.C_REG_ADR, "Programmdirectory", Basis.getProgPath());

            if (checkUpdate())
            {
                mustCloseUpdate = true;
            }
            else {
                mustCloseUpdate = false;
            }

            // Each tick refreshes command availability and performs the deferred close requested
            // by the update check.
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = TimeSpan.FromMilliseconds(500);
            dispatcherTimer.Start();

            // Reads the position under the same key and name that Window_Closing writes.
            Basis.setWindowPositionFromRegistry(this, InstallRegistry.C_REG_ADR + @"\position", "table" + dbtable);
            this.datagrid.IsReadOnly = true;
            this.datagrid.CanUserAddRows = false;
            this.datagrid.CanUserDeleteRows = false;
            this.datagrid.CanUserResizeColumns = true;
            this.datagrid.CanUserSortColumns = true;
            // Applies the default white until the colour dialog changes it.
            this.Background = new SolidColorBrush(Color.FromRgb(this.bg_red, this.bg_green, this.bg_blue));
        }


        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Makes WPF re-evaluate CanExecute of bound commands every half second.
            CommandManager.InvalidateRequerySuggested();
            if (mustCloseUpdate)
                Close();
        }

        /// <summary>
        /// Returns true only when a newer web version exists, the user agrees and the installer
        /// process has been started; every failure path shows a message and returns false.
        /// </summary>
        private bool checkUpdate()
        {
            try
            {
                string adresse = "http://updates.example/version-2018.bin";

                // Installed version, stored in the registry as three parts that each fit in a
                // byte.
                byte vers1WebShouldBe = (byte)Basis.ReadRegInt(InstallRegistry.C_REG_ADR, "Version1");
                byte vers2WebShouldBe = (byte)Basis.ReadRegInt(InstallRegistry.C_REG_ADR, "Version2");
                byte vers3WebShouldBe = (byte)Basis.ReadRegInt(InstallRegistry.C_REG_ADR, "Version3");

                bool canCheckUpdate = Basis.ReadRegBool(InstallRegistry.C_REG_ADR, "canCheckUpdate");

                // Einträge bei FIRST RUN
                if (!canCheckUpdate)
                {
                    Basis.WriteRegInt(InstallRegistry.C_REG_ADR, "Day", 1);
                    Basis.WriteRegInt(InstallRegistry.C_REG_ADR, "Month", 1);
                    Basis.WriteRegInt(InstallRegistry.C_REG_ADR, "Year", 2018);
                    Basis.WriteRegInt(InstallRegistry.C_REG_ADR, "Version1", 18);
                    Basis.WriteRegInt(InstallRegistry.C_REG_ADR, "Version2", 4);
                    Basis.WriteRegInt(InstallRegistry.C_REG_ADR, "Version3", 26);
                    Basis.WriteRegBool(InstallRegistry.C_REG_ADR, "canCheckUpdate", true);
                    canCheckUpdate = true;
                }

                // Wenn update prüfung erlaubt ist, dann prüfen ob das Datum des letzten Prüfung
                // von heute abweicht
                if (canCheckUpdate)
                {
                    // heutiges Datum
                    int dayHeute = DateTime.Now.Day;
                    int monthHeute = DateTime.Now.Month;
                    int yearHeute = DateTime.Now.Year;

                    //Datum des letzten Prüfung 
                    int day = Basis.ReadRegInt(InstallRegistry.C_REG_ADR, "Day");
                    int month = Basis.ReadRegInt(InstallRegistry.C_REG_ADR, "Month");
                    int year = Basis.ReadRegInt(InstallRegistry.C_REG_ADR, "Year");


                    // Any difference in day, month or year counts as a new day, so at most one
                    // successful check is done per calendar day.
                    if (day != dayHeute || month != monthHeute || year != yearHeute)
                    {
                        // abweichend ==> prüfen, ob im Internet neue Version für den WebInstaller zur Verfügung steht
                        try
                        {
                            using (WebClient wc = new WebClient())
                            {
                                // The first three bytes of the downloaded file are read as the web
                                // version parts; a shorter file throws and lands in the catch
                                // below.
                                byte[] data = wc.DownloadData(adresse);
                                // heute geprüft: die nächste Prüfung erst an einem anderen Tag
                                Basis.WriteRegInt(InstallRegistry.C_REG_ADR, "Day", dayHeute);
                                Basis.WriteRegInt(InstallRegistry.C_REG_ADR, "Month", monthHeute);
                                Basis.WriteRegInt(InstallRegistry.C_REG_ADR, "Year", yearHeute);

                                // Packs the parts into one comparable number, e.g. parts 1, 2, 3
                                // give ((2001*10000+2)*100+3) = 2001000203.
                                int versionReg = ((2000 + vers1WebShouldBe) * 10000 + vers2WebShouldBe) * 100 + vers3WebShouldBe;
                                int versionWeb = ((2000 + data[0]) * 10000 + data[1]) * 100 + data[2];

                                if (versionReg < versionWeb)
                                {
                                    // The dialog shows both versions in year.part.part form, e.g.
                                    // 2001.2.3.
                                    WUpdateReadYesNo msg = new WUpdateReadYesNo
                                        (this,
                                         (2000 + vers1WebShouldBe).ToString() + "." + vers2WebShouldBe + "." + vers3WebShouldBe,
                                         (2000 + data[0]).ToString() + "." + data[1] + "." + data[2]
                                         );
                                    msg.ShowDialog();

                                    if (msg.retcode)
                                    {                                        // WebInstaller ausführen
                                        string progPath = Basis.getProgPath();
                                        // The installer is expected in the update subfolder of the
                                        // program directory.
                                        string binpath = progPath + "update" + "\\" + "Install_WebInstaller.exe";
                                        System.Diagnostics.Process q = new System.Diagnostics.Process();
                                        q.StartInfo.Arguments = "";
                                        q.StartInfo.FileName = binpath;
                                        q.Start();
                                        // Close releases only the Process object; the installer
                                        // keeps running on its own.
                                        q.Close();
                                        return true;
                                    }
                                }
                            }
                        }
                        catch (Exception ex2)
                        {
                            // Download or installer start failed; the user is told and false is
                            // returned below.
                            Basis.Message("Kein Internet verfügbar" + "\r\n" + ex2.ToString(), "Hinweis");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Basis.Message("Fehler beim Update-Check aus dem Internet" + "\r\n" + ex.ToString(), "Hinweis");
            }
            return false;
        }



        private void bnOpenDatabase_Click(object sender, RoutedEventArgs e)
        {
            openDataBase();
        }

        private void openDataBase()
        {
            // The shared instance is pointed at the database file before any query, which
            // readDbVersion relies on later.
            Company_Vorlesung.DBS_Klassen.Dbs xconn = Company_Vorlesung.DBS_Klassen.Dbs.getDbsInstance();
            xconn.setDbs(Basis.getProgPath() + databaseFile);
            string sql = @"SELECT * FROM employee";
            DataTable dt = xconn.selectDBS(sql);
            // A null result leaves the grid's previous contents in place.
            if (dt != null)
            {
                this.datagrid.ItemsSource = dt.DefaultView;
            }

            // Runs after the grid is filled, so schema updates are checked against the database
            // just opened.
            loadUpdates();
        }

        /// <summary>
        /// Returns the first column of the first row; no rows gives 1 silently, while a null table
        /// or a non-int value throws and gives 1 after an error message.
        /// </summary>
        public int readDbVersion()
        {
            try
            {
                Company_Vorlesung.DBS_Klassen.Dbs xconn = Company_Vorlesung.DBS_Klassen.Dbs.getDbsInstance();
                string sql = "select dbVersion FROM DBVERSION ;";
                DataTable dt = xconn.selectDBS(sql);
                foreach (DataRow zeile in dt.Rows)
                {
                    // Unboxing cast, so the column must hold an Int32 exactly or an
                    // InvalidCastException is caught below.
                    return (int)(zeile.ItemArray[0]);
                }
            }
            catch (Exception)
            {
                Basis.ErrorMsg("Fehlerhafte dbVersion", "Fehler");
            }
            return 1;   // sonst
        }


        private void loadUpdates()
        {
            try
            {
                // Stored in shared InstallRegistry state before the comparison and the dialog.
                InstallRegistry.DbVersion = readDbVersion();
                // The version counts applied update scripts; fewer than AnzSQL means scripts
                // remain to run.
                if (InstallRegistry.DbVersion < Company_Vorlesung.DBS_Klassen.UpdateSQL.AnzSQL)
                {
                    // DB Updates durchführen 
                    WLoadUpdate db = new WLoadUpdate(this);
                    db.ShowDialog();
                }
            }
            catch (Exception)
            {
            }

        }


        private void bnSetWebVersion_Click(object sender, RoutedEventArgs e)
        {
            WSetWebVersion vers = new WSetWebVersion();
            vers.ShowDialog();
        }

        private void bnWebInstaller_Click(object sender, RoutedEventArgs e)
        {
            WWebInstaller installer = new WWebInstaller();
            installer.ShowDialog();
        }

        private void bnDBConsole_Click(object sender, RoutedEventArgs e)
        {
            // The console gets the same shared Dbs instance, freshly pointed at the database file.
            Company_Vorlesung.DBS_Klassen.Dbs xconn = Company_Vorlesung.DBS_Klassen.Dbs.getDbsInstance();
            xconn.setDbs(Basis.getProgPath() + databaseFile);
            Company_Vorlesung.DBS_Klassen.WDBConsole console = new Company_Vorlesung.DBS_Klassen.WDBConsole(this);
            console.ShowDialog();
        }

        private void bnColorDialog_Click(object sender, RoutedEventArgs e)
        {
            MyMessageBox.WColorDialog dlg = new MyMessageBox.WColorDialog(this);
            // Seeds the dialog with the current colour so cancelling keeps it unchanged.
            dlg.setColor(this.bg_red, this.bg_green, this.bg_blue);
            dlg.ShowDialog();
            // Only a confirmed dialog changes the stored colour and the background.
            if (dlg.Retcode)
            {
                this.bg_red = dlg.Red;
                this.bg_green = dlg.Green;
                this.bg_blue = dlg.Blue;
                this.Background = new SolidColorBrush(Color.FromRgb(this.bg_red, this.bg_green, this.bg_blue));
            }
        }

        private void bnMessageBox_Click(object sender, RoutedEventArgs e)
        {

            // Fixed sample lines to show the message box with a multi-line detail text.
            StringBuilder errorMsg = new StringBuilder();
            errorMsg.AppendLine("Meier, Susanne");
            errorMsg.AppendLine("Schulz, Ingo");
            errorMsg.AppendLine("Toralf, Hugo");

            MyMessageBox.WMessageBoxEditor msg = new MyMessageBox.WMessageBoxEditor(
                this,
                "Import der Noten aus der Zwischenablage",
                "Folgende Noten waren schon vorhanden",
                errorMsg.ToString()

                );
            msg.ShowDialog();
        }

        private void bnYesNoDialog_Click(object sender, RoutedEventArgs e)
        {

            StringBuilder names = new StringBuilder();
            names.AppendLine("Meier, Chantal");
            names.AppendLine("Neumann, Anton");
            names.AppendLine("Neufeld, Hans");

            MyMessageBox.WMessageYesNoBoxEditor msg = new MyMessageBox.WMessageYesNoBoxEditor(
                this,
                "Löschen der Noten",
                "Sollen die Noten folgender Studierender gelöscht werden?",
                names.ToString()
                );
            // The Yes/No result is not read here.
            msg.ShowDialog();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing is never blocked; the position is saved for the next start.
            e.Cancel = false;
            Basis.writeWindowPosition2Registry(this, InstallRegistry.C_REG_ADR + @"\position", "table" + dbtable);
        }

        private void bnBackgroundWorker_Click(object sender, RoutedEventArgs e)
        {
            // Ignores clicks while a run is in progress, so only one worker runs at a time.
            if (this.worker != null && this.worker.IsBusy) return;

            this.progressbar.Visibility = System.Windows.Visibility.Visible;
            // Matches the twelve ReportProgress calls in runWorker, which send the step count
            // rather than a percentage.
            this.progressbar.Maximum = 12;
            this.progressbar.Value = 0;
            this.progressbar.Visibility = System.Windows.Visibility.Visible;
            // A new worker per run; created on the UI thread, so ProgressChanged runs on the UI
            // thread and may touch the progress bar.
            this.worker = new BackgroundWorker();
            this.worker.WorkerReportsProgress = true;
            worker.DoWork += new DoWorkEventHandler(this.runWorker);
            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            worker.RunWorkerAsync();
        }


        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.progressbar.Value = e.ProgressPercentage;
            // The last step (12) resets and hides the bar and shows the completion message.
            if (e.ProgressPercentage == this.progressbar.Maximum)
            {
                this.progressbar.Value = 0;
                this.progressbar.Visibility = System.Windows.Visibility.Hidden;
                Basis.Message("Die Daten des Bauhofs wurden erfolgreich eingelesen", "Hinweis");
            }
        }


        private void runWorker(object sender, DoWorkEventArgs e)
        {
            int n = 0;
            // Seeded with the current second, so runs started within the same second get the same
            // wait times.
            Random rnd = new Random(DateTime.Now.Second);
            // Each step waits a random 0 to 3000 ms, then reports the next step number 1 to 12; a
            // whole run takes up to about 36 seconds.
            Thread.Sleep((int)(rnd.NextDouble() * 3000));
            worker.ReportProgress(++n);
            Thread.Sleep(10);

            Thread.Sleep((int)(rnd.NextDouble() * 3000));
            worker.ReportProgress(++n);
            Thread.Sleep(10);

            Thread.Sleep((int)(rnd.NextDouble() * 3000));
            worker.ReportProgress(++n);
            Thread.Sleep(10);

            Thread.Sleep((int)(rnd.NextDouble() * 3000));
            worker.ReportProgress(++n);
            Thread.Sleep(10);

            Thread.Sleep((int)(rnd.NextDouble() * 3000));
            worker.ReportProgress(++n);
            Thread.Sleep(10);

            Thread.Sleep((int)(rnd.NextDouble() * 3000));
            worker.ReportProgress(++n);
            Thread.Sleep(10);

            Thread.Sleep((int)(rnd.NextDouble() * 3000));
            worker.ReportProgress(++n);
            Thread.Sleep(10);

            Thread.Sleep((int)(rnd.NextDouble() * 3000));
            worker.ReportProgress(++n);
            Thread.Sleep(10);

            Thread.Sleep((int)(rnd.NextDouble() * 3000));
            worker.ReportProgress(++n);
            Thread.Sleep(10);

            Thread.Sleep((int)(rnd.NextDouble() * 3000));
            worker.ReportProgress(++n);
            Thread.Sleep(10);

            Thread.Sleep((int)(rnd.NextDouble() * 3000));
            worker.ReportProgress(++n);
            Thread.Sleep(10);

            Thread.Sleep((int)(rnd.NextDouble() * 3000));
            worker.ReportProgress(++n);
            // Twelfth and last step; reporting 12 reaches the bar maximum, which ends the run on
            // the UI side.
            Thread.Sleep(10);
        }
    }
}
