/*
 * Shows an update window that compares the installed version in the registry with a small version
 * file downloaded on load. That file's first three bytes hold the version and its fourth holds
 * module bits. The module bits enable the matching module buttons, and OK stays enabled only when
 * the web version is newer. OK starts a BackgroundWorker that downloads a 7z archive, unpacks it
 * with a 7z.exe beside the program, and copies each flagged module folder into the installed
 * program's directory. Progress reports from the worker thread drive the label and bar on the UI
 * thread. The seventh report, or a failure flagged in `abbruch`, ends the run: success stores the
 * new version, starts the main program and closes the window.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using System.Diagnostics;
using System.Net;
using System.ComponentModel;
using System.Windows.Controls;

namespace Company_Vorlesung
{
    public partial class WWebInstaller : Window
    {
        /// <summary>
        /// Used only to build the per-window registry value names, "table" + dbtable, for the saved
        /// position.
        /// </summary>
        string dbtable = "Company_Vorlesung";
		const string updateFile7z = "2018-Company-Update.7z";
        /// <summary>
        /// Created anew on each OK click. It stays null until then, which bnOk_Click checks before
        /// testing IsBusy.
        /// </summary>
        BackgroundWorker worker = null;
        /// <summary>
        /// Bit masks tested against the fourth byte of the version file. For example, a byte of 5
        /// enables modules 1 and 3.
        /// </summary>
        const int WEB_BINARY_MODUL1 = 1;
        const int WEB_BINARY_MODUL2 = 2;
        const int WEB_BINARY_MODUL3 = 4;

        string _sourcepath = "";
        string companystartProgramm = "";
        string companystartProgrammdirectory = "";
        /// <summary>
        /// Cleared while the worker runs so Window_Closing cancels any close. It is set again in
        /// the success or failure branch of worker_ProgressChanged.
        /// </summary>
        bool canClose = true;
        /// <summary>
        /// Counts progress steps on the worker thread. Each ReportProgress pre-increments it, and
        /// the completion handler reuses its last value for the failure report.
        /// </summary>
        int indexProgressbar = 0;
        bool modul1 = false;
        bool modul2 = false;
        bool modul3 = false;
        /// <summary>
        /// Set on the worker thread when a step fails. It is read and reset on the UI thread in
        /// worker_ProgressChanged.
        /// </summary>
        bool abbruch = false;
        /// <summary>
        /// Holds the downloaded version file from checkUpdate. Its first three bytes are written to
        /// the registry after a successful install.
        /// </summary>
        byte[] webbytes;

        public WWebInstaller()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The title shows the folder the installer runs from, which is also the download and
            // extraction folder.
            Title = Basis.getProgPath();
            // The update check runs before the install directory is read, so it depends only on
            // the version values in the registry.
            checkUpdate();
            Basis.setWindowPositionFromRegistry(this, InstallRegistry.C_REG_ADR + "\\position", "table" + dbtable);
            companystartProgrammdirectory = Basis.ReadRegString(InstallRegistry.C_REG_ADR, "Programmdirectory");
            // copyFiles and the main program path both append file names to this directory, so it
            // must end with a backslash.
            if (!companystartProgrammdirectory.EndsWith("\\"))
            {
                companystartProgrammdirectory = companystartProgrammdirectory + "\\";
            }
            companystartProgramm = companystartProgrammdirectory + InstallRegistry.C_MAINPROG;
            // Without the main program there is nothing to update, so OK is disabled even if
            // checkUpdate enabled it.
            if (!File.Exists(companystartProgramm))
            {
                Basis.Message("Das Programm " + InstallRegistry.C_MAINPROG + " ist nicht installiert", "Hinweis");
                bnOk.IsEnabled = false;
            }
            _sourcepath = Basis.getProgPath();
        }

        /// <summary>
        /// Downloads the version file and compares it with the installed version from the registry,
        /// then sets the module flags and buttons and the OK button. A WebException is reported as
        /// no internet. Any other error, such as a file shorter than four bytes, reaches the outer
        /// catch and skips clearing the label.
        /// </summary>
        private void checkUpdate()
        {
            try
            {
                modul1 = false;
                modul2 = false;
                modul3 = false;
                string url = "https://www.updates.example/version-mw-2018.bin";
                // Missing registry values read as 0. The casts keep only the low 8 bits of each
                // stored number.
                byte v0 = (byte)Basis.ReadRegInt(InstallRegistry.C_REG_ADR, "Version1");
                byte v1 = (byte)Basis.ReadRegInt(InstallRegistry.C_REG_ADR, "Version2");
                byte v2 = (byte)Basis.ReadRegInt(InstallRegistry.C_REG_ADR, "Version3");
                labelProgressbar.Content = "Laden der Updateversion";
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        webbytes = client.DownloadData(url);

                        // A copy of the version file is written next to the program, replacing any
                        // earlier one.
                        FileStream fstream = new FileStream(Basis.getProgPath() + "webbytes.bin", FileMode.Create);
                        BinaryWriter bw = new BinaryWriter(fstream);
                        bw.Write(webbytes); bw.Close();
                        fstream.Close();

                        // Both versions are packed into one comparable integer, (2000 + a) * 100 +
                        // b, then * 100 + c. For example, bytes 1,2,3 give 20010203 and bytes
                        // 1,3,0 give 20010300. The packed order is correct as long as the second
                        // and third bytes stay below 100.
                        int version1 = ((2000 + v0) * 100 + v1) * 100 + v2;
                        int version2 = ((2000 + webbytes[0]) * 100 + webbytes[1]) * 100 + webbytes[2];
                        int modulBits = webbytes[3];
                        if ((modulBits & WEB_BINARY_MODUL1) > 0)
                        {
                            bnModul1.IsEnabled = true;
                            modul1 = true;
                        }
                        if ((modulBits & WEB_BINARY_MODUL2) > 0)
                        {
                            bnModul2.IsEnabled = true;
                            modul2 = true;
                        }
                        if ((modulBits & WEB_BINARY_MODUL3) > 0)
                        {
                            bnModul3.IsEnabled = true;
                            modul3 = true;
                        }
                        labelAktuelleVersion.Content = "Aktuelle Version: "+(2000 + v0)+"."+v1.ToString("00")+"."+v2.ToString("00");
                        labelNeueVersion.Content = "Neue Version: "+(2000+webbytes[0]) + "." + webbytes[1].ToString("00") + "." + webbytes[2].ToString("00");
                        // An equal or older web version disables OK, so only a strictly newer
                        // version can be installed.
                        if (version1 >= version2)
                        {
                            bnOk.IsEnabled = false;
                        }
                    }
                }
                catch (WebException)
                {
                    // Without the version data there is nothing to compare, so installing is
                    // blocked.
                    bnOk.IsEnabled = false;
                    Basis.Message("Es ist momentan kein Internet verfügbar!","Hinweis");
                }
                labelProgressbar.Content = "";
             }
             catch (Exception ex)
             {
                bnOk.IsEnabled = false;
                Basis.Message("Fehler beim Update-Check aus dem Internet\r\n" + ex.ToString(), "Hinweis");
             }	
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter acts as OK only while OK is enabled. Escape asks the window to close, which
            // Window_Closing refuses while an update runs.
            if (Keyboard.IsKeyDown(Key.Return))
            {
                e.Handled = true;
                if (bnOk.IsEnabled) bnOk_Click(sender, e);
            }
            if (Keyboard.IsKeyDown(Key.Escape))
            {
                e.Handled = true;
                bnEsc_Click(sender, e);
            }
        }

        private void bnOk_Click(object sender, RoutedEventArgs e)
        {
            // A second click while the worker runs is ignored, so only one update runs at a time.
            if (worker != null && worker.IsBusy) return;
            if (!Directory.Exists(_sourcepath))
            {
                Basis.ErrorMsg("Das Quell-Verzeichnis existiert nicht\r\n" + _sourcepath, "Fehler");
                return;
            }

            Process[] Prozess = null;
            try
            {
                // Process.Close only releases this Process object and does not end the process.
                // The first scan therefore only warns the user once per matching process.
                Prozess = Process.GetProcesses();
                foreach (Process curProcess in Prozess)
                {
                    if (curProcess.ProcessName.Equals("Install_Main"))
                    {
                        curProcess.Close();
                        Basis.Message("Das " + InstallRegistry.C_MAINPROG + " ist noch im Speicher. Bitte erst das Programm " + InstallRegistry.C_MAINPROG + " schließen", "Hinweis");
                    }
                }
            }
            catch (Exception)
            {
                Basis.ErrorMsg("Das Company-Main-Programm konnte nicht gelöscht werden", "Hinweis");
            }

            // The second scan gives the user time to close the program after the warnings, and
            // aborts if a matching process is still found.
            Prozess = Process.GetProcesses();
            foreach (Process curProcess in Prozess)
            {
                if (curProcess.ProcessName.Equals("Install_Main"))
                {
                    curProcess.Close();
                    Basis.Message("Das Company-Main-Programm ist immer noch im Speicher. Bitte erst das Company-Main schließen", "Hinweis");
                    return;
                }
            }
            if (!_sourcepath.EndsWith("\\")) _sourcepath += "\\";

            progressbar.Visibility = Visibility.Visible;
            // Seven steps are expected. When a report equals this maximum, worker_ProgressChanged
            // takes its success branch.
            progressbar.Maximum = 7;
            progressbar.Value = 0;
            indexProgressbar = 0;
            abbruch = false;
            labelProgressbar.Content = "Verbinden mit dem Web";

            // The handlers are attached before RunWorkerAsync, so progress and completion events
            // run on the UI thread that created the worker.
            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += new DoWorkEventHandler(updateAction);
            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            canClose = false;
            worker.RunWorkerAsync();
        }

        void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The step number doubles as the bar value and as the selector for the label text.
            progressbar.Value = e.ProgressPercentage;
            switch (e.ProgressPercentage)
            {
                case 1:
                    labelProgressbar.Content = "Verbinden mit dem Web";
                    break;
                case 2:
                    labelProgressbar.Content = "Dowload des Updates";
                    break;
                case 3:
                    labelProgressbar.Content = "Temporäres Speichern des Updates";
                    break;
                case 4:
                    labelProgressbar.Content = "Entzippen des Updates";
                    break;
                case 5:
                    labelProgressbar.Content = "Installieren des Plugins 'Modul1'";
                    break;
                case 6:
                    labelProgressbar.Content = "Installieren des Plugins 'Modul2'";
                    break;
                case 7:
                    labelProgressbar.Content = "Installieren des Plugins 'Modul3'";
                    break;
            }
            // The end of a run is reached either by the report that equals the maximum or by any
            // report seen while a failure is flagged.
            if (e.ProgressPercentage == progressbar.Maximum || abbruch)
            {
                progressbar.Value = 0;
                progressbar.Visibility = Visibility.Hidden;
                progressbar.Value = 0;
                if (abbruch)
                {
                    // reported once: a later report or the completion finds abbruch reset
                    abbruch = false;
                    canClose = true;
                    Basis.ErrorMsg("Das Update wurde NICHT erfolgreich installiert","Fehler");
                }
                else
                {
                    Basis.Message("Das Update wurde erfolgreich installiert","Hinweis");
                    // The installed version becomes the downloaded one, so the next checkUpdate
                    // finds the versions equal and disables OK.
                    Basis.WriteRegInt(InstallRegistry.C_REG_ADR, "Version1", webbytes[0]);
                    Basis.WriteRegInt(InstallRegistry.C_REG_ADR, "Version2", webbytes[1]);
                    Basis.WriteRegInt(InstallRegistry.C_REG_ADR, "Version3", webbytes[2]);
                    Basis.WriteRegBool(InstallRegistry.C_REG_ADR, "setVersion2018", true);
                    Basis.WriteRegInt(InstallRegistry.C_REG_ADR, "Day", DateTime.Now.Day);
                    Basis.WriteRegInt(InstallRegistry.C_REG_ADR, "Month", DateTime.Now.Month);
                    Basis.WriteRegInt(InstallRegistry.C_REG_ADR, "Year", DateTime.Now.Year);
                    // The main program is started again only if it still exists at the path
                    // resolved on load. Process.Close here releases the handle without stopping
                    // the started program.
                    if (File.Exists(companystartProgramm))
                    {
                        System.Diagnostics.Process startproc = new System.Diagnostics.Process();
                        startproc.StartInfo.Arguments = "";
                        startproc.StartInfo.FileName = companystartProgramm;
                        startproc.Start();
                        startproc.Close();
                    }
                    canClose = true;
                    Close();
                }
            }
        }

        // a failed run ends here too, after its last progress report
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (abbruch) worker_ProgressChanged(sender, new ProgressChangedEventArgs(indexProgressbar, null));
        }

        /// <summary>
        /// Runs on the worker thread in a fixed order: download, unpack, then copy the flagged
        /// modules. The first failing step sets `abbruch` and stops. The three closing reports push
        /// the step count up to the bar maximum, which triggers the success branch.
        /// </summary>
        private void updateAction(object sender, DoWorkEventArgs e)
        {
            if (!loadUpdate()) { abbruch=true; return; }
            if (!entzippen()) { abbruch = true; return; }
            if (modul1)
            {
                if (!copyFiles(Basis.getProgPath() + "Modul1\\", companystartProgrammdirectory)) { abbruch = true; return; }
            }
            if (modul2)
            {
                if (!copyFiles(Basis.getProgPath() + "Modul2\\", companystartProgrammdirectory)) { abbruch = true; return; }
            }
            if (modul3)
            {
                if (!copyFiles(Basis.getProgPath() + "Modul3\\", companystartProgrammdirectory)) { abbruch = true; return; }
            }
            worker.ReportProgress(++indexProgressbar);
            Thread.Sleep(10);
            worker.ReportProgress(++indexProgressbar);
            Thread.Sleep(10);
            worker.ReportProgress(++indexProgressbar);
            Thread.Sleep(10);
        }
    
        /// <summary>
        /// Reports the first four steps around the download and file save. Any exception is shown
        /// to the user, and false makes updateAction stop the run.
        /// </summary>
        private bool loadUpdate()
        {
            worker.ReportProgress(++indexProgressbar);
            Thread.Sleep(10);
            string url = "https://www.updates.example/2018-Company-Update.7z";
            try
            {
                using (WebClient client = new WebClient())
                {
                    worker.ReportProgress(++indexProgressbar);
                    Thread.Sleep(10);
                    byte[] b = client.DownloadData(url);
                    worker.ReportProgress(++indexProgressbar);
                    Thread.Sleep(10);
                    // The archive is saved next to the program under the fixed name that entzippen
                    // extracts.
                    FileStream fstream = new FileStream(Basis.getProgPath() + updateFile7z, FileMode.Create);
                    BinaryWriter bw = new BinaryWriter(fstream);
                    bw.Write(b); bw.Close();
                    fstream.Close();
                    worker.ReportProgress(++indexProgressbar);
                    Thread.Sleep(10);
                }
            }
            catch (Exception ex)
            {
                Basis.Message("Fehler beim Laden des Updates aus dem Internet\r\n" + ex.ToString(), "Hinweis");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Deletes the old Modul1 to Modul3 folders first, so files from an earlier update cannot
        /// be copied again. It then runs the bundled 7z.exe, waits for it to finish, and reports
        /// step five on success.
        /// </summary>
        private bool entzippen()
        {
            string[] directorylist = new string[] { "Modul1", "Modul2", "Modul3" };
            try
            {
                // Lösche Unterverzeichnis
                foreach (string d in directorylist)
                {
                    string pathdirectory = Basis.getProgPath() + d;
                    if (Directory.Exists(pathdirectory)) Directory.Delete(pathdirectory, true);
                }
                Process p = new Process();
                p.StartInfo.FileName = Basis.getProgPath() + "7z\\7z.exe";
                // The arguments are "x", the quoted archive, "-y" to overwrite without asking, and
                // "-o" with the program folder. The trailing backslash is trimmed so it cannot
                // escape the closing quote.
                p.StartInfo.Arguments = "x \"" + Basis.getProgPath() + updateFile7z + "\"" + " -y \"-o" + Basis.getProgPath().TrimEnd('\\') + "\"";
                p.Start();
                p.WaitForExit();
                int exitCode = p.ExitCode;
                p.Close();
                // A nonzero exit code is turned into an exception, so the catch below reports it
                // like any other extraction error.
                if (exitCode != 0) throw new Exception("7z.exe Exitcode " + exitCode);
                worker.ReportProgress(++indexProgressbar);
                Thread.Sleep(10);
            }
            catch (Exception ex)
            {
                Basis.Message("Fehler beim Entzippen des Updates aus dem Internet\r\n" + ex.ToString(), "Hinweis");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Copies only the files directly inside sourceDir, overwriting existing ones, into
        /// destDir, which must end with a backslash. A missing source folder counts as success, so
        /// a module missing from the archive does not stop the run.
        /// </summary>
        private bool copyFiles(string sourceDir, string destDir)
        {
            try
           {
                if (Directory.Exists(sourceDir))
                {
                    string[] files = Directory.GetFiles(sourceDir);
                    foreach (string file in files)
                    {
                        string name = Basis.getFilename(file);
                        File.Copy(file, destDir + name, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Basis.ErrorMsg("Fehlerhafte Dateioperation\r\n" + ex, "Fehler");
                return false;
            }
            return true;
        }
        private void bnEsc_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The close is cancelled while canClose is false. The window position is still written on
        /// every close attempt, including cancelled ones.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (canClose)
                e.Cancel = false;
            else
                e.Cancel = true;
            Basis.writeWindowPosition2Registry(this, InstallRegistry.C_REG_ADR + "\\position", "table" + dbtable);

        }
    }
}
