/*
 * A ribbon window works as a SQL console over the database reached through the Dbs singleton. It
 * lists table names, filtered by typed text, shows the fields of the selected table, and lets
 * double-clicks insert table or field names into the input box. Start splits the input on
 * semicolons, runs each statement through dbs.selectDBS and keeps the grid's result in dtResult.
 * That stored result feeds three exports: tab-separated text to the clipboard, a buffered write
 * into a new workbook over Excel COM automation, and a file written by Export2EXCEL that is then
 * opened with excel.exe. Further handlers load and save the input as text, set the font size and
 * map F5 and Ctrl shortcuts onto the same actions.
 */
using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;

namespace Company_Vorlesung.DBS_Klassen
{
    public partial class WDBConsole : RibbonWindow
    {
        /// <summary>
        /// All table names read from dbs. setTables filters this list, and it is reread whenever
        /// executed text may have changed the schema.
        /// </summary>
        private List<String> dtDataBase;
        /// <summary>
        /// While true, selection changes in the table list do not load fields. setTables raises it
        /// for the whole refill, so filling the list or selecting its first entry does not query
        /// the database.
        /// </summary>
        private bool start = true;
        /// <summary>
        /// Shared database access object obtained through its static accessor; every query in this
        /// window goes through it.
        /// </summary>
        private Dbs dbs = Dbs.getDbsInstance();
        /// <summary>
        /// The result currently bound to the grid. It stays null until a query returns a result
        /// that is shown, and each export handler returns at once while it is null.
        /// </summary>
        private System.Data.DataTable dtResult = null;

        /// <summary>
        /// The window is centred over the given owner window.
        /// </summary>
        public WDBConsole(Window owner) {
            InitializeComponent();
            this.Owner = owner;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// The table list is filled with no filter before the grid is locked. The grid stays
        /// read-only but can be sorted and resized, since it only displays query results.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            dtDataBase = dbs.getTables();

            setTables("");

            datagrid.IsReadOnly = true;
            datagrid.CanUserAddRows = false;
            datagrid.CanUserDeleteRows = false;
            datagrid.CanUserResizeColumns = true;
            datagrid.CanUserSortColumns = true;
        }

        /// <summary>
        /// Expects the filter already lowercased. The table-list handler trims and lowercases it,
        /// and the other callers pass an empty string.
        /// </summary>
        private void setTables(String filter) {
            this.start = true;

            listBox1.Items.Clear();
            for (int i = 0; i < dtDataBase.Count; i++) {
                String str = dtDataBase[i];
                // Table names are lowercased before the substring test, so matching ignores case:
                // the filter "ord" keeps "Orders". An empty filter keeps every name.
                if (String.IsNullOrEmpty(filter) || str.ToLower().Contains(filter))
                    listBox1.Items.Add(dtDataBase[i]);
            }

            // The first match is selected, but because start is still true its fields are not
            // loaded until the user changes the selection.
            if (listBox1.Items.Count > 0)
                listBox1.SelectedIndex = 0;

            // From here on, selection changes again load the field list.
            start = false;
        }

        /// <summary>
        /// Guard against refills and an empty selection (index -1 after Clear). Without it, each
        /// refill would query the fields of the first table.
        /// </summary>
        private void listBox1_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            int index = listBox1.SelectedIndex;
            if (!start && index >= 0) {
                showFields();
            }
        }

        /// <summary>
        /// Asks dbs for the field entries of the selected table and replaces the contents of the
        /// field list with them.
        /// </summary>
        private void showFields() {
            int index = listBox1.SelectedIndex;
            if (!start && index >= 0) {
                String tabelle = (String) listBox1.SelectedItem;

                List<String> dtTabellenSpalten = dbs.GetFields(tabelle);

                listBox2.Items.Clear();
                foreach (string fieldName in dtTabellenSpalten) {
                    listBox2.Items.Add(fieldName);
                }
            }
        }

        /// <summary>
        /// Each keystroke rebuilds the table list from dtDataBase, so deleting filter text brings
        /// back the hidden names.
        /// </summary>
        private void tFilterListeTabelle_TextChanged(object sender, TextChangedEventArgs e) {
            setTables(tFilterListeTabelle.Text.Trim().ToLower());
        }

        /// <summary>
        /// Shift+double-click replaces the whole input with a query on the table; a plain
        /// double-click inserts the name at the caret.
        /// </summary>
        private void listBox1_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            int index = listBox1.SelectedIndex;
            if (!start && index >= 0) {
                String tabelle = (String) listBox1.SelectedItem;
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift)) {
                    tInput.Text = "SELECT * FROM " + tabelle.Trim();
                } else {
                    // The insertion goes through the system clipboard, so whatever the user had
                    // copied there is overwritten. The leading space keeps the name apart from
                    // preceding text.
                    Clipboard.SetText(" " + tabelle.Trim());
                    tInput.Paste();
                    tInput.Focus();
                }
            }
        }

        private void listBox2_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            int index = listBox2.SelectedIndex;
            if (!start && index >= 0) {
                String spaltenname = (String) listBox2.SelectedItem;
                // Field entries may carry a suffix in parentheses. Everything from the character
                // before '(' onwards is dropped, so "Name (TEXT)" has pos 5 and yields "Name".
                int pos = spaltenname.IndexOf('(');

                if (index == -1)
                    Clipboard.SetText(" " + spaltenname.Trim());
                else {
                    if (pos > 0)
                        Clipboard.SetText(" " + spaltenname.Substring(0, pos - 1).Trim());
                    else
                        Clipboard.SetText(" " + spaltenname.Trim());
                }

                tInput.Paste();
                tInput.Focus();
            }
        }

        /// <summary>
        /// The chosen file's whole content replaces the input text; a cancelled dialog leaves the
        /// input unchanged.
        /// </summary>
        private void OpenSQLText() {
            OpenFileDialog dlg = new OpenFileDialog();

            // Set filter for file extension and default file extension 
            dlg.Filter = "Textdateien (*.txt)|*.txt|Alle Dateien (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.DefaultExt = ".txt";
            dlg.InitialDirectory = Environment.CurrentDirectory;
            dlg.Multiselect = false;
            dlg.RestoreDirectory = true;

            // Display OpenFileDialog by calling ShowDialog method 
            Nullable<bool> result = dlg.ShowDialog();

            // Get the selected file name and display its content in the TextBox 
            if (result == true) {
                // Open document 
                tInput.Text = File.ReadAllText(dlg.FileName);
            }
        }

        /// <summary>
        /// The input text is written to the chosen file, replacing an existing file of that name.
        /// </summary>
        private void SaveSQLText() {
            SaveFileDialog dlg = new SaveFileDialog();

            // Set filter for file extension and default file extension 
            dlg.Filter = "Textdateien (*.txt)|*.txt|Alle Dateien (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.DefaultExt = ".txt";
            dlg.InitialDirectory = Environment.CurrentDirectory;
            dlg.RestoreDirectory = true;

            // Display SaveFileDialog by calling ShowDialog method 
            Nullable<bool> result = dlg.ShowDialog();

            if (result == true) {
                // Save document 
                File.WriteAllText(dlg.FileName, tInput.Text);
            }
        }

        private void mnClose_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Runs every non-empty statement in the input in order, times the whole batch and
        /// refreshes the table list when the text looks like a change.
        /// </summary>
        private void Start()
        {
            DateTime start, ende;

            string s1 = tInput.Text.Trim();
            if (s1.Equals(""))
                return;

            // Each ';' ends a statement, including any inside quoted text. Empty pieces, such as
            // the one after a trailing ';', are skipped below.
            string[] arr = s1.Split(new Char[] { ';' });
            start = DateTime.Now;

            foreach (String value in arr) {
                if (!value.Trim().Equals("")) {
                    // Statements run one at a time, and a null result leaves the grid and dtResult
                    // as they were.
                    System.Data.DataTable dt = dbs.selectDBS(value);
                    if (dt != null) {
                        // Only result sets from statements that do not begin with these keywords
                        // are shown in the grid, and only those are exported. With several
                        // queries, the last one shown wins.
                        String statement = value.Trim().ToLower();
                        if (!statement.StartsWith("create") && !statement.StartsWith("alter")
                            && !statement.StartsWith("drop") && !statement.StartsWith("update")
                            && !statement.StartsWith("delete")) {
                            dtResult = dt;
                            tCount1.Text = dtResult.Rows.Count + " ";
                            tCount2.Text = dtResult.Rows.Count + " ";
                            datagrid.ItemsSource = dtResult.DefaultView;
                        }
                    }
                }
            }

            ende = DateTime.Now;
            TimeSpan ts = ende - start;
            // The span covers all statements together, not each one separately, and is shown in
            // both places in TimeSpan's default format.
            tTime1.Text = ts.ToString();
            tTime2.Text = ts.ToString();

            // If the text contains any schema or data change, the tables are read again and the
            // field list is cleared.
            if (s1.ToLower().IndexOf("create") >= 0 || s1.ToLower().IndexOf("alter") >= 0
                || s1.ToLower().IndexOf("drop") >= 0 || s1.ToLower().IndexOf("update") >= 0 ||
                s1.ToLower().IndexOf("delete") >= 0) {
                listBox2.Items.Clear();
                dtDataBase = dbs.getTables();
                setTables("");
            }

            // After a run the ribbon switches to its tab at index 2.
            Ribbon.SelectedIndex = 2;
        }

        // FontSizes
        private void clearFontMenues(Object sender) {
            // All nine size boxes are cleared and only the clicked one is ticked again, so the
            // boxes behave like a single choice.
            bnFont8.IsChecked = false;
            bnFont10.IsChecked = false;
            bnFont12.IsChecked = false;
            bnFont14.IsChecked = false;
            bnFont16.IsChecked = false;
            bnFont18.IsChecked = false;
            bnFont20.IsChecked = false;
            bnFont24.IsChecked = false;
            bnFont28.IsChecked = false;

            RibbonCheckBox n1 = (RibbonCheckBox) sender;
            n1.IsChecked = true;
        }

        private void bnFont_Click(object sender, RoutedEventArgs e) {
            RibbonCheckBox n1 = (RibbonCheckBox) sender;
            clearFontMenues(sender);
            // The point size comes from the clicked box's Tag, which must convert to an integer.
            setFontsize(Convert.ToInt32(n1.Tag));
        }

        /// <summary>
        /// The same size goes to the input, both lists and the grid.
        /// </summary>
        private void setFontsize(int size) {
            tInput.FontSize = size;
            listBox1.FontSize = size;
            listBox2.FontSize = size;
            datagrid.FontSize = size;
        }

        private void bnOpenSQLText_Click(object sender, RoutedEventArgs e) {
            OpenSQLText();
        }

        private void bnSaveSQLText_Click(object sender, RoutedEventArgs e) {
            SaveSQLText();
        }

        private void bnCut_Click(object sender, RoutedEventArgs e) {
            tInput.Cut();
        }

        private void bnSelectAll_Click(object sender, RoutedEventArgs e) {
            tInput.SelectAll();
        }

        private void bnCopy_Click(object sender, RoutedEventArgs e) {
            tInput.Copy();
        }

        private void bnPaste_Click(object sender, RoutedEventArgs e) {
            tInput.Paste();
        }

        private void bnUndo_Click(object sender, RoutedEventArgs e) {
            tInput.Undo();
        }

        private void bnRedo_Click(object sender, RoutedEventArgs e) {
            tInput.Redo();
        }

        private void bnStart_Click(object sender, RoutedEventArgs e) {
            Start();
        }


        /// <summary>
        /// Builds a tab-separated copy of dtResult: a line of column names, then one line per row.
        /// Columns A and B with one row 1,2 give "A\tB" and "1\t2".
        /// </summary>
        private void bnExportClipboard_Click(object sender, RoutedEventArgs e) {
            if (dtResult == null) return;
            StringBuilder sb = new StringBuilder();

            // in Clipoboard schreiben
            System.Data.DataRowCollection rows = dtResult.Rows;
            System.Data.DataColumnCollection cols = dtResult.Columns;

            // The tab is written only between values, so no line ends with a tab.
            for (int i = 0; i < cols.Count; i++) {
                if (i < cols.Count - 1) {
                    sb.Append(cols[i].ColumnName);
                    sb.Append("\t");
                } else
                    sb.Append(cols[i].ColumnName);
            }
            sb.AppendLine();

            // Each value goes through ToString, so a database null becomes an empty cell.
            foreach (System.Data.DataRow dr in dtResult.Rows) {
                var columns = dr.ItemArray;
                for (int i = 0; i < columns.Length; i++) {
                    object o = columns[i];
                    if (i < columns.Length - 1) {
                        sb.Append(o.ToString());
                        sb.Append("\t");
                    } else
                        sb.Append(o.ToString());
                }

                sb.AppendLine();
            }

            Clipboard.SetText(sb.ToString());

            MessageBox.Show("Die Ergebnisse sind in der Zwischenablage gespeichert", "Hinweis",
                MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Starts a new Excel instance and fills the active sheet of a new workbook: captions in
        /// row 1, data from A2 down.
        /// </summary>
        private void bnExportComExcel_Click(object sender, RoutedEventArgs e) {
            if (dtResult == null) return;
            // load excel, and create a new workbook
            Excel.Application excelApp = new Excel.Application();
            Excel.Workbook workbook = excelApp.Workbooks.Add(Type.Missing);

            System.Data.DataColumnCollection cols = dtResult.Columns;
            int count = cols.Count;

            // Columnheader schreiben
            for (int i = 0; i < count; i++) {
                // Header cells are selected one by one so the font of the active cell can be set
                // to 12-point bold.
                excelApp.Cells[1, i + 1] = cols[i].Caption;
                excelApp.Cells[1, i + 1].Select();
                excelApp.ActiveCell.Font.Size = 12;
                excelApp.ActiveCell.Font.Bold = true;
            }

            String title = this.Title;
            Excel.Worksheet sheet = (Excel.Worksheet) workbook.ActiveSheet;

            const int PUFFERGROESSE = 10;
            // Rows are gathered into a 10-row array and sent in one range assignment, so Excel is
            // called once per block instead of once per cell.
            object[,] list = new object[PUFFERGROESSE, count];

            int listenIndex = 0;
            int counter = 0;
            int region = 0;
            int nRows = 0;

            // schreibe Daten aus DataTable in das Array list, wenn es voll ist, dann in die Excelzelle schreiben
            foreach (System.Data.DataRow dr in dtResult.Rows) {
                // The window title shows progress during the export and is put back from the saved
                // title once the export finishes.
                this.Title = ++counter + "  /  " + dtResult.Rows.Count;

                var columns = dr.ItemArray;
                for (int i = 0; i < columns.Length; i++)
                    list[listenIndex, i] = columns[i];

                listenIndex++;
                nRows++;

                // ist die Liste voll?
                if (listenIndex == PUFFERGROESSE) {
                    // A block starts at row 2 plus region. With 23 rows, full blocks fill sheet
                    // rows 2–11 and 12–21, and region ends at 20.
                    sheet.Range["A2"].Offset[region].Resize[PUFFERGROESSE, count].Value = list;
                    listenIndex = 0;
                    nRows = 0;
                    region += PUFFERGROESSE;
                }

            }

            // fehlende Restzeilen 
            if (listenIndex > 0) {
                // The range is cut to nRows, so only the fresh top rows of the buffer are written;
                // older rows further down the array are ignored. In the 23-row case, 3 rows go to
                // sheet rows 22–24.
                sheet.Range["A2"].Offset[region].Resize[nRows, count].Value = list;
            }

            excelApp.Visible = true; // dann sieht man, wie fix das Programm arbeitet 
            // The title saved before the loop replaces the progress counter.
            this.Title = title;
        }

        /// <summary>
        /// Asks for a target file, writes dtResult through Export2EXCEL and then opens the file
        /// with excel.exe.
        /// </summary>
        private void bnExportExcel_Click(object sender, RoutedEventArgs e) {
            if (dtResult == null) return;
            // Export nach Excel mittels BIFF
            SaveFileDialog dlg = new SaveFileDialog();

            // Set filter for file extension and default file extension 
            dlg.Filter = "Excel-Datei (*.xls)|*.xls|All files (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.DefaultExt = ".xls";
            dlg.InitialDirectory = Environment.CurrentDirectory;

            // Display SaveFileDialog by calling ShowDialog method 
            Nullable<bool> result = dlg.ShowDialog();

            if (result == true) {
                string filename = dlg.FileName;

                // openFile must come before any Write and closeFile after the last one, as the
                // calls below keep.
                Export2EXCEL export = new Export2EXCEL(filename);
                export.openFile();

                // Row numbers begin at 1 and column numbers at 0, following Write(column, row,
                // value); no header row is written here.
                int zeilenzaehler = 0;
                foreach (System.Data.DataRow dr in dtResult.Rows) {
                    zeilenzaehler++;
                    var columns = dr.ItemArray;

                    for (int i = 0; i < columns.Length; i++) {
                        // String, int and double values go to Write unchanged. Other types become
                        // text, and dates are formatted as day.month.four-digit year.
                        if (columns[i] is System.String)
                            export.Write(i, zeilenzaehler, (string) columns[i]);
                        else if (columns[i] is System.Int32)
                            export.Write(i, zeilenzaehler, (int) columns[i]);
                        else if (columns[i] is System.Double)
                            export.Write(i, zeilenzaehler, (double) columns[i]);
                        else if (columns[i] is System.DateTime) {
                            export.Write(i, zeilenzaehler, ((System.DateTime) columns[i]).ToString("dd.MM.yyyy"));
                        } else if (columns[i] is System.Decimal) {
                            export.Write(i, zeilenzaehler, ((System.Decimal) columns[i]).ToString());
                        } else if (columns[i] is System.Boolean) {
                            export.Write(i, zeilenzaehler, ((System.Boolean) columns[i]).ToString());
                        } else {
                            // Any other type, a database null included, is written as its ToString
                            // text; a null gives an empty string.
                            export.Write(i, zeilenzaehler, columns[i].ToString());
                        }
                    }
                }

                export.closeFile();

                // Starting excel.exe by name with the quoted path lets paths containing spaces
                // open as one file.
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = "excel.exe";
                p.StartInfo.Arguments = "\"" + filename + "\"";
                p.Start();
            }
        }


        /// <summary>
        /// F5 runs the input like the Start button, and its key event is marked handled.
        /// </summary>
        private void RibbonWindow_KeyDown(object sender, KeyEventArgs e) {

            if (Keyboard.IsKeyDown(Key.F5)) {
                e.Handled = true;
                Start();
            }

            //Zeichen kopieren und einfügen:
            //- Strg + A = mark all
            //- Strg + C = copy
            //- Strg + X = cut
            //- Strg + V = paste
            //
            //Navigieren:
            //- Strg + Y = redo
            //- Strg + Z = undo
            //
            //Speichern:
            //- Strg + O = open
            //- Strg + S = save

            if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl)) {
                // Ctrl shortcuts call the same methods as the ribbon buttons. The handlers ignore
                // their arguments, so passing null is enough.
                switch (e.Key) {
                    case Key.A:
                        bnSelectAll_Click(null, null);
                        break;
                    case Key.C:
                        bnCopy_Click(null, null);
                        break;
                    case Key.O:
                        OpenSQLText();
                        break;
                    case Key.S:
                        SaveSQLText();
                        break;
                    case Key.X:
                        bnCut_Click(null, null);
                        break;
                    case Key.Y:
                        bnRedo_Click(null, null);
                        break;
                    case Key.Z:
                        bnUndo_Click(null, null);
                        break;
                    case Key.V:
                        bnPaste_Click(null, null);
                        break;
                }
            }
        }
    }
}
