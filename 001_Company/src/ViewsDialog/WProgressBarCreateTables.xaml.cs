using Company.DBS_Klassen;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;

namespace Company.ViewsDialog
{
    /// <summary>
    /// Runs the SQL statements of a file, separated by ';', one by one on the open database and
    /// shows the progress; closes by itself when all have run.
    /// </summary>
    public partial class WProgressBarCreateTables : Window
    {
        private String file;
        private List<String> statements = new List<String>();
        private BackgroundWorker worker = null;

        public WProgressBarCreateTables(Window owner, String file)
        {
            InitializeComponent();
            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.file = file;
        }

        /// <summary>
        /// Starts the work once the window is visible.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (!File.Exists(file))
            {
                Basis.ErrorMsg("Die Datei " + file + " wurde nicht gefunden.", "Fehler");
                Close();
                return;
            }
            // A ';' inside a string literal would also split the text.
            foreach (String text in File.ReadAllText(file).Split(';'))
            {
                if (text.Trim().Length > 0)
                    statements.Add(text);
            }
            progressbar.Maximum = statements.Count;

            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += worker_DoWork;
            worker.ProgressChanged += worker_ProgressChanged;
            worker.RunWorkerCompleted += (s, a) => Close();
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread; modifyDBS shows its own message on an error and the next
        /// statement follows.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            Dbs dbs = Dbs.getInstance();
            for (int i = 0; i < statements.Count; i++)
            {
                worker.ReportProgress(i + 1);
                dbs.modifyDBS(statements[i]);
            }
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressbar.Value = e.ProgressPercentage;
            labelProgressbar.Content = "Anweisung " + e.ProgressPercentage + " von " + statements.Count;
        }
    }
}
