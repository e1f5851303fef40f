/*
 * Provides an interactive SQL console window over the database reached through the shared Dbs
 * instance. On load it caches the table metadata, lists the tables (optionally narrowed by a name
 * prefix) and shows the columns of the chosen table, whose names can be double-clicked into the
 * statement box. Start splits the statement text on semicolons, sends each part through
 * dbs.selectDBS, puts row results into the grid and times the run. The last kept result in
 * dtResult feeds three exports: clipboard text, a live Excel instance over COM, and an .xls file
 * written by Export2EXCEL. The start flag stops selection events while the table list is rebuilt,
 * and the window position is read from the registry on load and written back on closing.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

using Microsoft.Win32;
using System.IO;

using System.Data;


namespace Company.DBS_Klassen
{
    public partial class WDBConsole : RibbonWindow
    {
        /// <summary>
        /// Used only to build the registry value name "tableWDBConsole" under which this window's
        /// position is stored and restored.
        /// </summary>
        string dbtable = "WDBConsole";
        /// <summary>
        /// Stays true while setTables clears and refills listBox1, so the selection and
        /// double-click handlers ignore the events this rebuild raises.
        /// </summary>
        bool start = true;

        Dbs dbs = Dbs.getInstance();

        /// <summary>
        /// Cached table metadata; column 2 is read as the table name and column 3 as its type. It
        /// is reloaded only on load and after a command that may change the schema.
        /// </summary>
        DataTable dtDataBase;

        /// <summary>
        /// Stays null until a statement returns rows, and every export handler returns early while
        /// it is null.
        /// </summary>
        DataTable dtResult = null;

        public WDBConsole(Window owner)
        {
            // Owner is set before the window is shown so that CenterOwner can place it over the
            // calling window.
            InitializeComponent();
            this.Owner = owner;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The metadata is fetched once here; typing in the filter box only re-reads this
            // cached table.
            dtDataBase = dbs.getTables();
            setTables("");

            datagrid.IsReadOnly = true;
            datagrid.CanUserAddRows = false;
            datagrid.CanUserDeleteRows = false;
            datagrid.CanUserResizeColumns = true;
            datagrid.CanUserSortColumns = true;

            // Restores the position that Window_Closing saved under the same key and value name.
            Basis.setWindowPositionFromRegistry(this, Companyregistry.C_REG_ADR + "\\position", "table" + dbtable);
        }

        // erstellt die Liste der Tabellen aus der DB-Metadata
        private void setTables(string filter)
        {
            // Because SelectedIndex is set to 0 below while this flag is still true, the first
            // table is selected but its columns are not loaded into listBox2 until the user picks
            // a table.
            start = true;
            listBox1.Items.Clear();

            // DataTable mit den Metadaten der Tabellen
            for (int i = 0; i < dtDataBase.Rows.Count; i++)
            {
                // Rows whose type is not exactly "TABLE" (for example views) are skipped; the
                // comparison is case-sensitive.
                string typ = (string)dtDataBase.Rows[i][3]; // Feld auslesen
                if (typ.Equals("TABLE")) // nur Tabellen, keine Views
                {
                    // ggf. auswerten, ob Tabelle dem Filter entspricht
                    if (filter.Length > 0)
                    {
                        // The filter arrives already trimmed and lower-cased, so lower-casing the
                        // name makes this a case-insensitive prefix match; e.g. filter "ord" keeps
                        // "Orders" but not "SalesOrders".
                        if (dtDataBase.Rows[i][2].ToString().ToLower().StartsWith(filter))
                        {
                            listBox1.Items.Add(dtDataBase.Rows[i][2].ToString());// Name der Tabelle in die ListBox
                        }
                    }
                    else
                    {
                        listBox1.Items.Add(dtDataBase.Rows[i][2].ToString());// Name der Tabelle in die ListBox
                    }
                }
            }

            if (listBox1.Items.Count > 0) listBox1.SelectedIndex = 0; // ggf. erste Tabelle auswählen
            start = false;
        }

        // Auswahl einer Tabelle aus der Liste; Feldnamen für die gewählte Tabelle in die listBox2.
        private void listBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A deselection gives index -1 and leaves listBox2 unchanged.
            int index = listBox1.SelectedIndex;
            if (!start && index >= 0)
            {
                string tableName = (string)listBox1.SelectedItem;
                // The column metadata is fetched from the database on every selection; column 3 is
                // read as the column name and column 4 as its data type.
                DataTable dtDataBaseTable = dbs.getDataTyps(tableName);
                listBox2.Items.Clear();
                for (int i = 0; i < dtDataBaseTable.Rows.Count; i++)
                {
                    string feld = (string)dtDataBaseTable.Rows[i][3];

                    // Felder zur Anzeige in die ListBox bereitstellen
                    string typ = (string)dtDataBaseTable.Rows[i][4];
                    // The "Name (type)" form shown here is split apart again in
                    // listBox2_MouseDoubleClick.
                    listBox2.Items.Add(feld + " (" + typ + ")"); // Name aus der DataTable in die ListBox
                }
            }
        }

        // Einstellung eines Filters für die Anzeige der Tabellen
        private void tFilterListeTabelle_TextChanged(object sender, TextChangedEventArgs e)
        {
            // ListBox neu aufbauen mit den gefilterten Tabellennamen
            setTables(tFilterListeTabelle.Text.Trim().ToLower());
        }

        /// <summary>
        /// Shift plus double-click replaces the whole statement with a query over all rows of the
        /// table; a plain double-click inserts the table name at the caret.
        /// </summary>
        private void listBox1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            int index = listBox1.SelectedIndex;
            if (!start && index >= 0)
            {
                string tableName = (string)listBox1.SelectedItem;
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
                {
                    tInput.Text = "SELECT * FROM " + tableName.Trim();
                }
                else
                {
                    // Text is inserted through the clipboard so that it lands at the caret and
                    // replaces any selection; the name is left on the clipboard afterwards. The
                    // leading space keeps it apart from the word before the caret.
                    Clipboard.SetText(" " + tableName.Trim());
                    tInput.Paste();
                    tInput.Focus();
                }
            }
        }

        /// <summary>
        /// Inserts the clicked column name, without its type suffix, at the caret in the statement
        /// box, by the same clipboard route as the table names.
        /// </summary>
        private void listBox2_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            int index = listBox2.SelectedIndex;
            if (!start && index >= 0)
            {
                string columnName = (string)listBox2.SelectedItem;
                // The type suffix is cut at the '(' and pos - 1 also drops the space before it;
                // e.g. "Id (INTEGER)" gives pos 3 and Substring(0, 2) gives "Id".
                int pos = columnName.IndexOf('(');
                if (index == -1)
                {
                    Clipboard.SetText(" " + columnName.Trim());
                }
                else
                {
                    if (index >= 0) Clipboard.SetText(" " + columnName.Substring(0, pos - 1).Trim());
                    else Clipboard.SetText(" " + columnName.Trim());
                }
                tInput.Paste();
                tInput.Focus();
            }
        }

        /// <summary>
        /// Loads a statement file and replaces the whole content of the statement box; cancelling
        /// the dialog leaves the box untouched.
        /// </summary>
        private void OpenSQLText()
        {
            // OpenFileDialog öffnen
            OpenFileDialog openFileDialog = new OpenFileDialog();

            // Set filter for file extension and default file extension 
            openFileDialog.Filter = "Textdateien (*.txt)|*.txt|Alle Dateien (*.*)|*.*";
            openFileDialog.FilterIndex = 1;
            openFileDialog.DefaultExt = ".txt";

            openFileDialog.InitialDirectory = Environment.CurrentDirectory;
            openFileDialog.Multiselect = false;
            // RestoreDirectory puts the process's current directory back after the dialog, so the
            // next dialog starts from the same InitialDirectory.
            openFileDialog.RestoreDirectory = true;

            // Call the ShowDialog
            Nullable<bool> result = openFileDialog.ShowDialog();
            // Test result.
            if (result == true)
            {
                // read selection to statement text field 
                tInput.Text = File.ReadAllText(openFileDialog.FileName);
            }
        }

        /// <summary>
        /// Writes the whole statement box to the chosen file, replacing any earlier content of that
        /// file.
        /// </summary>
        private void SaveSQLText()
        {
            // SaveFileDialog öffnen
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            // Set filter for file extension and default file extension 
            saveFileDialog.Filter = "Textdateien (*.txt)|*.txt|Alle Dateien (*.*)|*.*";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.DefaultExt = ".txt";
            saveFileDialog.InitialDirectory = Environment.CurrentDirectory;
            saveFileDialog.RestoreDirectory = true;

            // Call the ShowDialog
            Nullable<bool> result = saveFileDialog.ShowDialog();
            // Test result.
            if (result == true)
            {
                // save statement text field to file
                File.WriteAllText(saveFileDialog.FileName, tInput.Text);
            }

        }

        private void mnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Runs the statement text, reached through the Start button and through F5 in
        /// RibbonWindow_KeyDown.
        /// </summary>
        private void Start()
        {
            string command = tInput.Text.Trim();
            // An empty or blank input returns before the timers or the grid are touched.
            if (command.Equals("")) return;
            // Splitting on ';' yields empty parts after a trailing semicolon or between doubled
            // ones; the blank check below skips them.
            string[] statements = command.Split(';');

            DateTime start, end;
            // The measured time covers all statements of the run together, including the grid
            // updates.
            start = System.DateTime.Now;

            foreach (string stmt in statements)
            {
                if (!stmt.Trim().Equals(""))
                {
                    // Each statement is sent on its own. When several return rows, the grid,
                    // counters and exports end up with the last one shown.
                    DataTable dt = dbs.selectDBS(stmt);
                    if (dt != null)
                    {
                        // A statement that begins with one of these words leaves the grid and
                        // counters unchanged.
                        string statement = stmt.Trim().ToLower();
                        // The check looks only at the start of each trimmed, lower-cased
                        // statement; e.g. "  UPDATE t SET ..." becomes "update t set ..." and is
                        // excluded.
                        if (!statement.StartsWith("create") &&
                            !statement.StartsWith("alter") &&
                            !statement.StartsWith("drop") &&
                            !statement.StartsWith("update") &&
                            !statement.StartsWith("delete"))
                        {
                            dtResult = dt;
                            // Both counters (and both time fields below) carry the same value, one
                            // per place they are shown.
                            tCount1.Text = dtResult.Rows.Count.ToString() + " ";
                            tCount2.Text = dtResult.Rows.Count.ToString() + " ";
                            // The grid binds to the DataTable's default view, so its column
                            // sorting works on that view.
                            datagrid.ItemsSource = dtResult.DefaultView;
                        }
                    }
                }
            }

            end = System.DateTime.Now;
            TimeSpan diff = end - start;
            tTime1.Text = diff.ToString();
            tTime2.Text = diff.ToString();

            // Reads the tables again after a possible schema change. setTables("") shows all
            // tables even while text remains in the filter box.
            if (command.ToLower().IndexOf("create") >= 0 ||
                command.ToLower().IndexOf("alter") >= 0 ||
                command.ToLower().IndexOf("drop") >= 0 ||
                command.ToLower().IndexOf("update") >= 0 ||
                command.ToLower().IndexOf("delete") >= 0)
            {
                listBox2.Items.Clear(); // entfernen zusätzlicher Tabellen in listBox2
                dtDataBase = dbs.getTables();
                setTables("");
            }

            // Umschalten auf Ergebnisseite
            Ribbon.SelectedIndex = 2;
        }

        /// <summary>
        /// Makes the nine font-size checkboxes behave like a radio group: all are cleared and then
        /// only the clicked one is checked again.
        /// </summary>
        private void clearFontMenues(object sender)
        {
            bnFont8.IsChecked = false;
            bnFont10.IsChecked = false;
            bnFont12.IsChecked = false;
            bnFont14.IsChecked = false;
            bnFont16.IsChecked = false;
            bnFont18.IsChecked = false;
            bnFont20.IsChecked = false;
            bnFont24.IsChecked = false;
            bnFont28.IsChecked = false;

            RibbonCheckBox rb = (RibbonCheckBox)sender;
            rb.IsChecked = true;
        }

        private void bnFont_Click(object sender, RoutedEventArgs e)
        {
            RibbonCheckBox rb = (RibbonCheckBox)sender;
            clearFontMenues(sender);
            // Each font checkbox carries its point size in Tag; e.g. a Tag of "14" sets 14 on the
            // statement box, both lists and the grid.
            setFontsize(Convert.ToInt32(rb.Tag));
        }

        private void setFontsize(int size)
        {
            tInput.FontSize = size;
            listBox1.FontSize=size;
            listBox2.FontSize = size;
            datagrid.FontSize = size;
        }

        private void bnOpenSQLText_Click(object sender, RoutedEventArgs e)
        {
            OpenSQLText();
        }

        private void bnSaveSQLText_Click(object sender, RoutedEventArgs e)
        {
            SaveSQLText();
        }

        private void bnCut_Click(object sender, RoutedEventArgs e)
        {
            tInput.Cut();
        }

        private void bnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            tInput.SelectAll();
        }

        private void bnCopy_Click(object sender, RoutedEventArgs e)
        {
            tInput.Copy();
        }

        private void bnPaste_Click(object sender, RoutedEventArgs e)
        {
            tInput.Paste();
        }

        private void bnUndo_Click(object sender, RoutedEventArgs e)
        {
            tInput.Undo();
        }

        private void bnRedo_Click(object sender, RoutedEventArgs e)
        {
            tInput.Redo();
        }

        private void bnStart_Click(object sender, RoutedEventArgs e)
        {
            Start();
        }

        /// <summary>
        /// Builds tab-separated text, with a header line of column names and then one line per row,
        /// so it can be pasted into a spreadsheet as cells.
        /// </summary>
        private void bnExportClipboard_Click(object sender, RoutedEventArgs e)
        {
            if (dtResult == null) return;
            StringBuilder sBuilder = new StringBuilder();
            DataRowCollection dtR = dtResult.Rows;
            DataColumnCollection dtC = dtResult.Columns;
            for (int i = 0; i < dtC.Count; i++)
            {
                // The tab is appended only between columns, so no line ends with a tab.
                if (i < dtC.Count - 1)
                {
                    sBuilder.Append(dtC[i].ColumnName);
                    sBuilder.Append("\t");
                }
                else sBuilder.Append(dtC[i].ColumnName);
            }
            sBuilder.AppendLine();

            foreach (DataRow row in dtResult.Rows)
            {
                object[] fields = row.ItemArray;
                for (int i = 0; i < fields.Length; i++)
                {
                    object field = fields[i];
                    if (i < fields.Length - 1)
                    {
                        // A database null is a DBNull, whose ToString gives an empty string, so it
                        // leaves an empty cell.
                        sBuilder.Append(field.ToString());
                        sBuilder.Append("\t");
                    }
                    else sBuilder.Append(field.ToString());
                }
                sBuilder.AppendLine();
            }
            Clipboard.SetText(sBuilder.ToString());
            MessageBox.Show("Die Ergebnisse sind in der Zwischenablage gespeichert", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void bnExportComExcel_Click(object sender, RoutedEventArgs e)
        {
            if (dtResult == null) return;
            // Creates the COM object registered under this class id and casts it to the Excel
            // application interface; the started application stays hidden until Visible is set at
            // the end.
            Microsoft.Office.Interop.Excel.Application excel  = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));

            Microsoft.Office.Interop.Excel.Workbook oWB;
            Microsoft.Office.Interop.Excel.Worksheet thisSheet;
            oWB = excel.Workbooks.Add(Type.Missing);

            DataColumnCollection dtC = dtResult.Columns;
            int anzCols=dtC.Count;


            for (int i = 0; i < anzCols; i++)
            {
                // Excel cells are 1-based, so column i of the DataTable goes to column i + 1 of
                // header row 1 of the new workbook's active sheet.
                excel.Cells[1, i + 1] = dtC[i].Caption;
                excel.Cells[1, i + 1].Select();
                excel.ActiveCell.Font.Size = 12;
                excel.ActiveCell.Font.Bold = true;
            }

            // The window title is used as a progress display during the export and is put back
            // afterwards.
            String save_custom_title = Title;

            thisSheet = (Microsoft.Office.Interop.Excel.Worksheet)oWB.ActiveSheet;

            // Rows are gathered in a block of 10 and each full block is sent to the sheet in one
            // Range assignment instead of one COM call per cell.
            int chunkRows = 10;
            var chunk = new object[chunkRows, anzCols];
            int row = 1;
            int currRow = 0;
            int currItem = 0;
            int firstRow = 0;
            int anz = 0;


            foreach (DataRow drow in dtResult.Rows)
            {
                row++;
                currItem++;
                Title = "Exportiere Daten  " + currItem + "  von  " + dtResult.Rows.Count;
                object[] fields = drow.ItemArray;
                for (int col = 0; col < fields.Length; col++)
                {
                    chunk[currRow, col] = fields[col];
                }
                currRow += 1;
                anz++;
                if (currRow == chunkRows)
                {
                    // Data starts at A2 below the header; e.g. with 25 rows the full blocks go to
                    // rows 2-11 and 12-21, while firstRow grows by 10 each time.
                    thisSheet.Range["A2"].Offset[firstRow].Resize[chunkRows, anzCols].Value = chunk;
                    currRow = 0;
                    anz = 0;
                    firstRow += chunkRows;
                }
            }
            if (currRow > 0)
            {
                // Writes the partly filled last block; Resize uses anz rows, so older rows still
                // held in the array are not written. With 25 rows, anz is 5 and rows 22-26 are
                // filled.
                thisSheet.Range["A2"].Offset[firstRow].Resize[anz, anzCols].Value = chunk;
            }
            excel.Visible = true;
            Title = save_custom_title;
        }

        /// <summary>
        /// Writes the result into an .xls file through Export2EXCEL and opens it afterwards; no
        /// header row is written, and the data starts at row index 1 with 0-based column indexes.
        /// </summary>
        private void bnExportExcel_Click(object sender, RoutedEventArgs e)
        {
            if (dtResult == null) return;
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            // Set filter for file extension and default file extension 
            saveFileDialog.Filter = "Excel-Datei (*.xls)|*.xls|All files (*.*)|*.*";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.DefaultExt = ".xls";

            saveFileDialog.InitialDirectory = Environment.CurrentDirectory;

            // Call the ShowDialog
            Nullable<bool> result = saveFileDialog.ShowDialog();
            // Test result.
            if (result == true)
            {
                string fileName = saveFileDialog.FileName;

                Export2EXCEL excel = new Export2EXCEL(fileName);
                excel.openFile();

                int rows = 0;
                foreach (DataRow drow in dtResult.Rows)
                {
                    rows++;
                    object[] fields = drow.ItemArray;
                    for (int col = 0; col < fields.Length; col++)
                    {
                        // Strings, Int32 and Double use their own Write overloads; every other
                        // type is written as text.
                        if (fields[col] is System.String) excel.Write(col, rows, (System.String)fields[col]);
                        else
                            if (fields[col] is System.Int32) excel.Write(col, rows, (System.Int32)fields[col]);
                            else
                                if (fields[col] is System.Double) excel.Write(col, rows, (System.Double)fields[col]);
                                else
                                    if (fields[col] is System.DateTime)
                                    {
                                        DateTime dtVal = (DateTime)fields[col];
                                        // Dates are written as text in day.month.year form, so the
                                        // time of day is dropped.
                                        excel.Write(col, rows, dtVal.ToString("dd.MM.yyyy"));
                                    }
                                    else
                                        if (fields[col] is System.Decimal)
                                    {
                                        Decimal dcVal = (Decimal)fields[col];
                                        excel.Write(col, rows, dcVal.ToString());
                                    }
                                    else
                                        if (fields[col] is System.Boolean)
                                    {
                                        Boolean bVal = (Boolean)fields[col];
                                        excel.Write(col, rows, bVal.ToString());
                                    }
                                    else
                                    {
                                        // Other types, including database nulls, are turned into
                                        // text by Convert.ToString; DBNull gives an empty string.
                                        excel.Write(col, rows, Convert.ToString(fields[col]));
                                    }
                    }
                }

                // The file is closed before Excel is started on it.
                excel.closeFile();

                System.Diagnostics.Process process = new System.Diagnostics.Process();
                // Starting the program by bare name only works if excel.exe can be found through
                // the system's lookup. The quotes keep a path with spaces as one argument.
                process.StartInfo.FileName = "excel.exe";
                process.StartInfo.Arguments = "\"" + fileName + "\"";
                process.Start();
            }
        }

        // Methode für Tastatur
        private void RibbonWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Executed, wenn ein F-Tast gedrückt wird
            if (Keyboard.IsKeyDown(Key.F5))
            {
                // Marking the key as handled keeps F5 from also reaching the focused control after
                // the statements have run.
                e.Handled = true;
                Start();
            }

            // Ctrl shortcuts call the same handlers as the ribbon buttons; passing null is
            // possible because those handlers do not use their arguments.
            if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl))
            {
                switch (e.Key)
                {
                    case Key.A:
                        // select all
                        bnSelectAll_Click(null, null);
                        break;

                    case Key.C:
                        // copy
                        bnCopy_Click(null, null);
                        break;

                    case Key.O:
                        // open
                        OpenSQLText();
                        break;

                    case Key.S:
                        // save
                        SaveSQLText();
                        break;

                    case Key.X:
                        // cut
                        bnCut_Click(null, null);
                        break;

                    case Key.Y:
                        // redo
                        bnRedo_Click(null, null);
                        break;

                    case Key.Z:
                        // undo
                        bnUndo_Click(null, null);
                        break;

                    case Key.V:
                        // paste
                        bnPaste_Click(null, null);
                        break;
                }
            }
        }


        /// <summary>
        /// Stores the position under the same key and value name that Window_Loaded reads, so the
        /// window reopens where it was closed.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Basis.writeWindowPosition2Registry(this, Companyregistry.C_REG_ADR + "\\position", "table" + dbtable);
        }

    }
}
