/*
 * Shows the departments (city and country) in a read-only grid, lets the user add, edit, delete
 * and filter them, and can export them to Excel or Access or chart salary totals per department.
 * The constructor loads the department collection once. Filtering, duplicate checks and exports
 * all work on dept_Items, and each item's isChecked flag, set by setFilter, marks which rows are
 * shown and exported. Changes stay in memory until getModify finds new, modified or deleted items;
 * then OK saves them directly and closing asks first. Exports run on a BackgroundWorker picked by
 * number in progressing and report steps to the progress bar.
 */
using Company.DBS_Klassen;
using Company.Models;
using Company.UserControls;
using Company.ViewModels;
using Company.ViewsDialog;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Company.Views {
    /// <summary>
    /// Interaktionslogik für WDepartment1.xaml
    /// </summary>
    public partial class WDepartment1 : System.Windows.Window, INavigatorbar {
        /// <summary>
        /// Collection loaded from the database: holds the items, records deletions (counted by
        /// getDeleteItemsCount) and writes everything back with save2Database.
        /// </summary>
        private ObservableCollection_Dept dept_class;
        /// <summary>
        /// Taken from dept_class.Items once in the constructor; inserts, filtering, duplicate
        /// checks and exports use this list.
        /// </summary>
        private List<ModelDept> dept_Items;
        /// <summary>
        /// Only used to build the registry value name for the window position, "table" + dbtable,
        /// so both Window_Loaded and Window_Closing use the same key.
        /// </summary>
        private string dbtable = "WDepartment1";
        /// <summary>
        /// Last filter text, passed to setFilter again after insert, delete and edit so that
        /// changed rows follow the current filter.
        /// </summary>
        private string filter = "";
        /// <summary>
        /// Parts of filter split at ';', rebuilt on each setFilter call.
        /// </summary>
        private string[] filteritems = null;

        // Member-Variable
        private BackgroundWorker worker = null;

        /// <summary>
        /// Loads the departments before the window is shown, so Window_Loaded and the public
        /// methods can rely on dept_class and dept_Items being set.
        /// </summary>
        public WDepartment1(System.Windows.Window owner) {
            InitializeComponent();
            Owner = owner;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dept_class = Dbs_QueriesExecute.getItemsFromDept();
            dept_Items = dept_class.Items;
        }

        /// <summary>
        /// Registers the window with the navigation bar, sets up the grid and restores the saved
        /// position; the grid is read-only, so values are changed only through the double-click
        /// dialog.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            navibar.setDatabaseParent(this, 1);
            Title = "Anzahl: " + dept_Items.Count;
            datagrid.Columns[0].Width = 100;
            datagrid.Columns[2].Width = 50;
            datagrid.Columns[1].Width = 300;
            datagrid.ToolTip = "Bearbeiten mit einem Doppelklick";
            datagrid.IsReadOnly = true;
            datagrid.CanUserAddRows = false;
            datagrid.CanUserDeleteRows = false;
            datagrid.CanUserResizeColumns = true;
            datagrid.CanUserSortColumns = true;

            // At first every item is shown, so the navigation bar gets the same number for shown
            // and total rows.
            datagrid.ItemsSource = dept_class.Items;
            navibar.setCount(dept_class.Items.Count, dept_class.Items.Count);
            // Reads the position that Window_Closing stores under the same key.
            Basis.setWindowPositionFromRegistry(this, Companyregistry.C_REG_ADR + "\\position", "table" + dbtable);
        }

        /// <summary>
        /// Adds a department through WInputDept; nr is not used. On a duplicate the loop reopens
        /// the dialog with the same neuItem object, and cancelling the dialog at any point returns
        /// without adding anything.
        /// </summary>
        public void setInsert(int nr) {
            ModelDept neuItem = new ModelDept();
            String cityOld;

            bool repeat = true;
            while (repeat) {
                repeat = false;
                WInputDept dlg = new WInputDept(this, true, neuItem);
                dlg.ShowDialog();
                if (!dlg.Retcode) return;
                cityOld = neuItem.City;
                String countryOld = neuItem.Country;
                for (int i = 0; i < dept_Items.Count; i++) {
                    // A duplicate has the same city and country, ignoring case under the current
                    // culture, e.g. "berlin"/"de" is rejected when "Berlin"/"DE" exists.
                    if (String.Equals(dept_Items[i].City, cityOld, StringComparison.CurrentCultureIgnoreCase) && String.Equals(dept_Items[i].Country, countryOld, StringComparison.CurrentCultureIgnoreCase)) {
                        System.Windows.MessageBox.Show("Die Niederlassung ist schon vorhanden.", "Neuer Eintrag", MessageBoxButton.OK, MessageBoxImage.Hand);
                        repeat = true;
                        break;
                    }
                }
                if (repeat) {
                    continue;
                }
                repeat = false;
                // After appending, setFilter reapplies the current filter, so a new city that does
                // not start with the filter text is added but hidden.
                dept_Items.Add(neuItem);
                setFilter(1, filter);
            }
        }

        /// <summary>
        /// Deletes the selected department after confirmation; nr is not used and nothing happens
        /// without a selection.
        /// </summary>
        public void setDelete(int nr) {
            ModelDept dept = (ModelDept) datagrid.SelectedItem;
            if (dept != null) {
                // A department still referenced by employees is refused before the
                // user is asked; removal only marks it in dept_class and reaches the database on
                // save.
                bool ret = Dbs_QueriesExecute.deptIsFKInEmployee(dept.Pindex);
                if (ret) {
                    Basis.Message("Diese Abteilung darf nicht gelöscht werden, da sie noch verwendet wird","Hinweis");
                } else {
                    if (Basis.readYesNo("Wollen Sie wirklich diese Abteilung löschen ?\r\nAbteilung: " + dept.City + " (" + dept.Country + ")", "Abteilung löschen")) {
                        dept_class.Delete(dept);
                        setFilter(1, filter);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the selected department as "City, Country" in the label; the double-click handler
        /// also calls it with null arguments, which it does not read.
        /// </summary>
        private void datagrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if (datagrid.SelectedIndex >= 0) {
                ModelDept dept = (ModelDept) datagrid.SelectedItem;
                LDepartment.Content = dept.City + ", " + dept.Country;
            }
        }

        /// <summary>
        /// Edits the selected department in WInputDept using deptNeu as a working copy. deptNeu is
        /// re-initialised from dept at the start of each round, so after a rejected duplicate the
        /// dialog reopens with the stored values rather than the rejected input.
        /// </summary>
        private void datagrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            int actind;

            actind = datagrid.SelectedIndex;

            if (actind >= 0) {
                bool repeat = true;
                ModelDept dept = (ModelDept) datagrid.SelectedItem;
                ModelDept deptNeu = new ModelDept();

                while (repeat) {
                    deptNeu.init(dept, false);
                    WInputDept dlg = new WInputDept(this, false, deptNeu);
                    dlg.ShowDialog();
                    if (!dlg.Retcode) return;
                    repeat = false;
                    for (int i = 0; i < dept_Items.Count; i++)
                    {
                        // The record itself is skipped by Pindex. Here city and country are
                        // compared with ==, which is case-sensitive, unlike the check in
                        // setInsert.
                        if (dept_Items[i].Pindex != deptNeu.Pindex)
                            if (deptNeu.City == dept_Items[i].City && deptNeu.Country == dept_Items[i].Country)
                            {
                                System.Windows.MessageBox.Show("Die Niederlassung ist schon vorhanden.", "Eintrag bearbeiten", MessageBoxButton.OK, MessageBoxImage.Hand);
                                repeat = true;
                                break;
                            }
                    }
                    if (repeat)
                    {
                        continue;
                    }
                    else
                    {
                        // Changes are copied back into the stored object only after the duplicate
                        // check passes; deptNeu is a working copy until then.
                        dept.init(deptNeu, true);
                        // Refresh makes the grid show the values copied into dept, and the label
                        // is updated for the still-selected row.
                        datagrid.Items.Refresh();
                        datagrid.Focus();
                        datagrid_SelectionChanged(null, null);
                        setFilter(1, filter);
                    }
                }
            }
        }

        /// <summary>
        /// Prefix filter on City; nr is not used. Every ';'-separated part must be a prefix of the
        /// city, e.g. "Ber;B" keeps "Berlin" while "Ber;Mü" keeps nothing. An empty filter checks
        /// every item. StartsWith here is case-sensitive and culture-sensitive.
        /// </summary>
        public void setFilter(int nr, String filter) {
            this.filter = filter;
            filteritems = filter.Split(';');
            int cnt = 0;

            foreach (ModelDept dept in dept_Items) {
                dept.isChecked = true;
                if (filter.Length > 0) {
                    foreach (String filteritem in filteritems) {
                        if (!dept.City.StartsWith(filteritem)) dept.isChecked = false;
                    }
                }
                if (dept.isChecked) {
                    cnt++;
                }
            }

            // ItemsSource becomes a deferred Where query over dept_Items, evaluated when the grid
            // enumerates it; the bar shows cnt checked rows out of the total.
            datagrid.ItemsSource = dept_Items.Where(dept => dept.isChecked);
            navibar.setCount(cnt, dept_class.Items.Count);
        }
        /// <summary>
        /// Single-prefix variant without splitting at ';'. It sets isChecked and the grid source
        /// but leaves the navigation bar count unchanged.
        /// </summary>
        public void setFilter2(String filter) {
            this.filter = filter;

            foreach (ModelDept dept in dept_Items) {
                dept.isChecked = true;
                if (filter.Length > 0) {
                    if (!dept.City.StartsWith(filter)) dept.isChecked = false;
                }
            }
            datagrid.ItemsSource = dept_Items.Where(dept => dept.isChecked);
        }

        /// <summary>
        /// Filters through the default collection view of the current ItemsSource instead of
        /// isChecked, so exports, which read isChecked, are not affected. An empty filter removes
        /// the view filter.
        /// </summary>
        public void setFilter3(String filter) {
            this.filter = filter;
            if (filter.Length == 0) {
                System.ComponentModel.ICollectionView view = System.Windows.Data.CollectionViewSource.GetDefaultView(datagrid.ItemsSource);
                view.Filter = null;
            } else {
                System.ComponentModel.ICollectionView view = System.Windows.Data.CollectionViewSource.GetDefaultView(datagrid.ItemsSource);
                view.Filter = abt => (abt as ModelDept).City.StartsWith(filter);
            }
        }

        /// <summary>
        /// True when any item is flagged new or modified, or dept_class holds deletions; this
        /// decides whether OK saves and whether closing asks.
        /// </summary>
        private bool getModify() {
            bool anyChanged = false;
            foreach (ModelDept dept in dept_Items) {
                if (dept.modifyAttrib) anyChanged = true;
                if (dept.newAttrib) anyChanged = true;
            }
            if (dept_class.getDeleteItemsCount() > 0) anyChanged = true;
            return anyChanged;
        }

        // Member-Methods
        private void bnOk_Click(object sender, RoutedEventArgs e) {
            // Saves only when something changed. Close then raises Window_Closing, which stores
            // the window position.
            if (getModify()) {
                dept_class.save2Database();
            }
            this.Close();
        }
        private void bnEsc_Click(object sender, RoutedEventArgs e) {
            // Closing runs Window_Closing, which asks about unsaved changes.
            this.Close();
        }

        /// <summary>
        /// Charts the sum of monthly salaries per selected department. Each entry gets City as x
        /// value and, as y value, the total from that department's employees, loaded with one query
        /// per department, e.g. salaries 3000 and 2500 give 5500.
        /// </summary>
        private void bnChart_Click(object sender, RoutedEventArgs e) {
            if (datagrid.SelectedItems.Count > 0) {
                List<ModelChart> charts = new List<ModelChart>();
                foreach (ModelDept dept in datagrid.SelectedItems) {
                    ModelChart chart = new ModelChart();
                    chart.pindex = dept.Pindex;
                    chart.xValue = dept.City;
                    charts.Add(chart);
                }
                // The wait cursor covers the employee queries and is reset before the modal chart
                // dialog opens.
                Mouse.OverrideCursor = Cursors.Wait;
                foreach (ModelChart chart in charts) {
                    decimal summe=0.0M;
                    List<ModelEmployee> items = Dbs_QueriesExecute.getItemsFromEmployees(false, chart.pindex).Items;
                    foreach (ModelEmployee item in items) {
                        summe += item.Monthlysalary;
                    }
                    chart.yValue = summe;
                }
                Mouse.OverrideCursor = null;
                WChartDeptEmployee chartdlg = new WChartDeptEmployee(this, "Summe der Gehälter", charts);
                chartdlg.ShowDialog();
            } else {
                // Without any selected rows no chart is built.
                Basis.Message("Bitte wählen Sie mindestens eine Abteilung aus", "Hinweis");
            }
        }

        // Excel-Export

        // Startet die gewählte Routine im BackgroundWorker
        private void progressing(int runMethodNumber, int anz) {
            // Statusanzeige vorbereiten
            progressbar.Maximum = anz + 1;

            // Worker definieren
            worker = new BackgroundWorker();
            // A new worker is created on every call, so handlers attached for an earlier export
            // are not on it; progress reporting must be on because every routine calls
            // ReportProgress.
            worker.WorkerReportsProgress = true;
            worker.ProgressChanged += worker_ProgressChanged;

            // Maps the button's number to the routine: 0 BIFF file, 1 to 3 Excel interop variants,
            // 4 Access database. For any other number the error is shown and the worker still
            // starts, with no DoWork handler.
            switch (runMethodNumber) {
            case 0:
                worker.DoWork += export2ExcelBiff;
                break;
            case 1:
                worker.DoWork += Export2Excel1;
                break;
            case 2:
                worker.DoWork += Export2Excel2;
                break;
            case 3:
                worker.DoWork += Export2Excel3;
                break;
            case 4:
                worker.DoWork += save2Access;
                break;
            default:
                Basis.ErrorMsg("Wrong case\r\nNumber: " + runMethodNumber, "progressing");
                break;
            }
            worker.RunWorkerAsync();
        }

        // Handler, der aufgerufen wird, wenn die Statusanzeige angepasst wird
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // The bar's Maximum is the row count plus one. When a report reaches it the bar goes
            // back to 0, e.g. 5 checked rows give Maximum 6, and the BIFF export's last report of
            // 6 clears the bar.
            progressbar.Value = e.ProgressPercentage;
            if (e.ProgressPercentage == progressbar.Maximum) {
                progressbar.Value = 0;
            }
        }


        /// <summary>
        /// Counts the isChecked rows, i.e. those left by the last setFilter or setFilter2 call;
        /// this sizes the progress bar for the export.
        /// </summary>
        private int getNumbers2Export() {
            int ret = 0;
            foreach (ModelDept dept in dept_Items) {
                if (dept.isChecked) {
                    ret++;
                }
            }
            return ret;
        }

        private void bnExport2Biff_Click(object sender, RoutedEventArgs e) {
            progressing(0, getNumbers2Export());
        }

        private void bnExport2Excel1_Click(object sender, RoutedEventArgs e) {
            progressing(1, getNumbers2Export());
        }

        private void bnExport2Excel2_Click(object sender, RoutedEventArgs e) {
            progressing(2, getNumbers2Export());
        }

        private void bnExport2Excel3_Click(object sender, RoutedEventArgs e) {
            progressing(3, getNumbers2Export());
        }

        private void bnAccess_Click(object sender, RoutedEventArgs e) {
            // The Access export reports three fixed steps, so the count is passed as 3 instead of
            // a row count.
            progressing(4, 3);
        }

        /// <summary>
        /// Writes the checked rows through Export2EXCEL to a file chosen by the user. The first
        /// Write argument picks the field and the second the row: row 0 holds the headers and data
        /// rows start at 1 with a running number in field 0. Nothing happens if the dialog is
        /// cancelled.
        /// </summary>
        private void export2ExcelBiff(object sender, DoWorkEventArgs e) {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Excel-Datei (*.xls)|*.xls|All files (*.*)|*.*";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.DefaultExt = ".xls";
            saveFileDialog.InitialDirectory = Environment.CurrentDirectory;
            // shown on the window's thread: this runs on the BackgroundWorker thread
            bool? ret = Dispatcher.Invoke(() => saveFileDialog.ShowDialog());
            if (ret == true) {
                string name = saveFileDialog.FileName;
                Export2EXCEL export = new Export2EXCEL(name);
                export.openFile();
                export.Write(0, 0, "Nr");
                export.Write(1, 0, "Stadt");
                export.Write(2, 0, "Land");
                worker.ReportProgress(1);
                Thread.Sleep(5);
                int nr = 0;
                foreach (ModelDept dept in dept_Items) {
                    if (dept.isChecked) {
                        nr++;
                        export.Write(0, nr, nr);
                        export.Write(1, nr, dept.City);
                        export.Write(2, nr, dept.Country);
                        worker.ReportProgress(nr + 1);
                    }
                }
                export.closeFile();
                // 'Öffnen Excel-Datei
                Process p = new Process();
                // The path is quoted so that a file name with spaces reaches Excel as one
                // argument.
                p.StartInfo.FileName = "excel.exe";
                p.StartInfo.Arguments = "\"" + name + "\"";
                p.Start();
            }
        }
        /// <summary>
        /// Writes cell by cell through Excel interop into a new workbook in an Excel instance that
        /// is only made visible at the end. Each header cell is selected to set bold 12 pt. The
        /// elapsed time is shown as hh:mm:ss plus hundredths, e.g. 83.456 s gives "00:01:23.45".
        /// </summary>
        private void Export2Excel1(object sender, DoWorkEventArgs e) {
            Stopwatch w = new Stopwatch(); w.Start();
            //Objekte für Excel anlegen
            Microsoft.Office.Interop.Excel.Application ExcelObj = new Microsoft.Office.Interop.Excel.Application();
            Workbook theWorkbook = ExcelObj.Workbooks.Add();

            ExcelObj.Cells[1, 1] = "Nr";
            ExcelObj.Cells[1, 1].Select();
            ExcelObj.ActiveCell.Font.Size = 12.0;
            ExcelObj.ActiveCell.Font.Bold = true;
            ExcelObj.Cells[1, 2] = "Stadt";
            ExcelObj.Cells[1, 2].Select();
            ExcelObj.ActiveCell.Font.Size = 12.0;
            ExcelObj.ActiveCell.Font.Bold = true;
            ExcelObj.Cells[1, 3] = "Land";
            ExcelObj.Cells[1, 3].Select();
            ExcelObj.ActiveCell.Font.Size = 12.0;
            ExcelObj.ActiveCell.Font.Bold = true;

            worker.ReportProgress(1);
            Thread.Sleep(5);

            Worksheet theWorksheet = (Worksheet) theWorkbook.ActiveSheet;

            int r = 0;
            // Columns A and B from row 2 get text format "@" before writing, sized by all items,
            // e.g. 40 items give "A2:B41".
            theWorksheet.Range["A2:B" + (dept_Items.Count + 1)].Select();
            ExcelObj.Selection.NumberFormat = "@"; // Textformat setzen

            foreach (ModelDept dept in dept_Items) {
                if (dept.isChecked) {
                    r++;
                    // r counts only exported rows; data starts at sheet row 2 under the header.
                    ExcelObj.Cells[r + 1, 1] = r.ToString();
                    ExcelObj.Cells[r + 1, 2] = dept.City;
                    ExcelObj.Cells[r + 1, 3] = dept.Country;
                    worker.ReportProgress(r);
                }
            }

            w.Stop(); var elapsed = w.Elapsed;
            Basis.Message(String.Format("{0:00}:{1:00}:{2:00}.{3:00}", elapsed.Hours, elapsed.Minutes, elapsed.Seconds, elapsed.Milliseconds / 10), "Länge der Zeit");
            ExcelObj.Visible = true;

        }

        /// <summary>
        /// Headers come from ModelDept.CaptionItemArray, one column each. Each checked item is
        /// filled into a one-row object array by insertinItemArray and written with a single range
        /// assignment instead of one call per cell.
        /// </summary>
        private void Export2Excel2(object sender, DoWorkEventArgs e) {
            // Objekte für Excel anlegen
            Stopwatch w = new Stopwatch(); w.Start();
            Microsoft.Office.Interop.Excel.Application ExcelObj = new Microsoft.Office.Interop.Excel.Application();
            Workbook theWorkbook = ExcelObj.Workbooks.Add();

            int anz = ModelDept.CaptionItemArray.Length;
            for (int i = 0; i < anz; i++) {
                ExcelObj.Cells[1, i + 1] = ModelDept.CaptionItemArray[i];
                ExcelObj.Cells[1, i + 1].Select();
                ExcelObj.ActiveCell.Font.Size = 12.0;
                ExcelObj.ActiveCell.Font.Bold = true;
            }

            worker.ReportProgress(1);
            Thread.Sleep(5);

            Worksheet theWorksheet = (Worksheet) theWorkbook.ActiveSheet;
            int cd = 0;

            theWorksheet.Range["A2:B" + (dept_Items.Count + 1)].Select();
            ExcelObj.Selection.NumberFormat = "@"; // Textformat

            object[] items = new object[anz];
            foreach (ModelDept dept in dept_Items) {
                if (dept.isChecked) {
                    dept.insertinItemArray(items);
                    // cd rows below A2, resized to one row of anz columns, e.g. the third exported
                    // row goes to A4 across all caption columns.
                    theWorksheet.Range["A2"].Offset[cd, 0].Resize[1, anz].Value = items;
                    cd = cd + 1;
                    worker.ReportProgress(cd);
                }
            }
            w.Stop(); var elapsed = w.Elapsed;
            Basis.Message(String.Format("{0:00}:{1:00}:{2:00}.{3:00}", elapsed.Hours, elapsed.Minutes, elapsed.Seconds, elapsed.Milliseconds / 10), "Länge der Zeit");
            ExcelObj.Visible = true;
        }

        /// <summary>
        /// Like Export2Excel2, but buffers up to n = 10 rows in a two-dimensional array and writes
        /// each full block with one range assignment.
        /// </summary>
        private void Export2Excel3(object sender, DoWorkEventArgs e) {
            // Objekte für Excel anlegen
            Stopwatch w = new Stopwatch(); w.Start();
            Microsoft.Office.Interop.Excel.Application ExcelObj = new Microsoft.Office.Interop.Excel.Application();
            Workbook theWorkbook = ExcelObj.Workbooks.Add();

            int anz = ModelDept.CaptionItemArray.Length;
            for (int i = 0; i < anz; i++) {
                ExcelObj.Cells[1, i + 1] = ModelDept.CaptionItemArray[i];
                ExcelObj.Cells[1, i + 1].Select();
                ExcelObj.ActiveCell.Font.Size = 12.0;
                ExcelObj.ActiveCell.Font.Bold = true;
            }

            worker.ReportProgress(1);
            Thread.Sleep(5);

            Worksheet theWorksheet = (Worksheet) theWorkbook.ActiveSheet;
            int ptr = 0;
            int cd = 0;
            int offset = 0;
            int n = 10;

            theWorksheet.Range["A2:B" + (dept_Items.Count + 1)].Select();
            ExcelObj.Selection.NumberFormat = "@"; // Textformat

            // The array is reused for every block; rows are overwritten from index 0 after each
            // flush.
            object[,] items = new object[n, anz];
            foreach (ModelDept dept in dept_Items) {
                if (dept.isChecked) {
                    ptr = ptr + 1;
                    dept.insertinItemArray(cd, items);
                    cd = cd + 1;
                    // ptr and cd advance together and both reset to 0 when a block is flushed; offset
                    // is the sheet offset of the next block, e.g. after 25 rows blocks start at
                    // offsets 0, 10, 20.
                    if (ptr == n) {
                        theWorksheet.Range["A2"].Offset[offset, 0].Resize[n, anz].Value = items;
                        ptr = 0;
                        cd = 0;
                        offset += n;
                    }
                    // The value reported is the position inside the current block, not the total
                    // number of rows written.
                    worker.ReportProgress(ptr + 1);
                }
            }
            // Writes the last partial block; Resize[cd, anz] takes only the first cd rows of the
            // array, e.g. 25 rows leave cd = 5 at offset 20, so stale rows from the previous block
            // are not written.
            if (ptr > 0) {
                theWorksheet.Range["A2"].Offset[offset, 0].Resize[cd, anz].Value = items;
            }
            w.Stop(); var elapsed = w.Elapsed;
            Basis.Message(String.Format("{0:00}:{1:00}:{2:00}.{3:00}", elapsed.Hours, elapsed.Minutes, elapsed.Seconds, elapsed.Milliseconds / 10), "Länge der Zeit");
            ExcelObj.Visible = true;
        }

        /// <summary>
        /// Creates an "access" folder under the program path, creates monatsbericht.mdb there,
        /// builds its tables from access.txt, exports departments and then employees, and reports
        /// steps 1 to 3 in between. Finally the .mdb file itself is started as the process.
        /// </summary>
        private void save2Access(object sender, DoWorkEventArgs e) {
            Basis.createPath(Basis.getProgPath() + "access\\");
            string fname = Basis.getProgPath() + "access\\monatsbericht.mdb";
            AccessDB.createAccessDatei(fname);
            worker.ReportProgress(1);
            Thread.Sleep(30);
            AccessDB.insertAccessTables(fname, Basis.getProgPath() + "access.txt");
            worker.ReportProgress(2);
            Thread.Sleep(30);
            AccessDB.exportDepts(fname);
            worker.ReportProgress(3);
            Thread.Sleep(30);
            AccessDB.exportEmployee(fname);
            // 'Öffnen Access-Datei
            Process process = new Process();
            process.StartInfo.FileName = fname;
            process.StartInfo.Arguments = "";
            process.Start();
        }
        /// <summary>
        /// Asks only when getModify finds changes. Yes saves and No discards; in both cases the
        /// position is stored. Cancel keeps the window open and returns before the position is
        /// written.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            e.Cancel = false;
            if (getModify()) {
                MessageBoxResult ret = Basis.readYesNoCancel("Sollen die Änderungen gespeichert werden?", "Dialog beenden");
                switch (ret) {
                case MessageBoxResult.Yes:
                    dept_class.save2Database();
                    break;
                case MessageBoxResult.No:
                    break;
                case MessageBoxResult.Cancel:
                    e.Cancel = true;
                    return;
                default:
                    break;
                }
            }
            Basis.writeWindowPosition2Registry(this, Companyregistry.C_REG_ADR + "\\position", "table" + dbtable);
        }

    }
}
