/*
 * Provides a ribbon window for typing SQL, running it through the shared Dbs instance and showing
 * the last query result in a read-only grid. On load the table list from getTables is cached in
 * dtDataBase, and setTables filters it into the left list; selecting a table loads its columns
 * into the second list, and double-clicks insert names into the input box. Start splits the input
 * on semicolons and runs each part, keeping the last displayed result in dtResult, which both
 * export handlers read. If the text holds a schema or data changing keyword, Start reloads the
 * table cache. The window position is read from the registry on load and written back on closing,
 * under the same key.
 */
using System;
using System.Text;
using System.Data;
using System.Linq;
            using System.Windows;
            using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using System.Diagnostics;

namespace Company.ViewsDialog
{
    /// <summary>
    /// Interaktionslogik für WDBConsole.xaml
    /// </summary>
    public partial class WDBConsole : System.Windows.Controls.Ribbon.RibbonWindow
    {

        /// <summary>
        /// Cached table list as returned by getTables; column 2 is read as the table name and
        /// column 3 as the type, and only rows whose type equals "TABLE" are listed.
        /// </summary>
        private System.Data.DataTable dtDataBase;
        /// <summary>
        /// Result of the last statement shown in the grid; null until one has been shown, and both
        /// export handlers return early in that case.
        /// </summary>
        private System.Data.DataTable dtResult;

        /// <summary>
        /// Suffix of the registry value name, so the load and close handlers read and write the
        /// same position entry.
        /// </summary>
        private String dbtable = "WDBConsole"; // für registry und Options
        /// <summary>
        /// True while setTables rebuilds listBox1, so the selection and double-click handlers
        /// ignore the events the rebuild raises.
        /// </summary>
        private Boolean start = true;
        /// <summary>
        /// Shared Dbs object from getInstance; every query, table and column lookup in this window
        /// goes through it.
        /// </summary>
        private Company.DBS_Klassen.Dbs dbs = DBS_Klassen.Dbs.getInstance();


        /**************************************
         *  conctructor and events
         ***************************************/

        /**
         * constructor
         */
        public WDBConsole(System.Windows.Window owner)
        {
            InitializeComponent();

            // The owner has to be set for CenterOwner to place the window over it.
            this.Owner = owner;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
        }

        /**
         * Fenster laden
         */
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The table list is read here and again after a schema change; filtering works on this copy.
            this.dtDataBase = this.dbs.getTables();
            // An empty filter lists every row of type TABLE.
            this.setTables("");
            // The grid only shows results; edits could not reach the database because results are
            // plain DataTables from selectDBS.
            this.datagrid.IsReadOnly = true;
            this.datagrid.CanUserAddRows = false;
            this.datagrid.CanUserDeleteRows = false;
            this.datagrid.CanUserResizeColumns = true;
            this.datagrid.CanUserSortColumns = true;

            // Position einlesen
            Basis.setWindowPositionFromRegistry(this, Company.Companyregistry.C_REG_ADR + "\\position", "table" + dbtable);
        }

       

        /**
         * Tabellenliste aufbauen abhängig von dem Filter
         * @param filter 
         */
        private void setTables(String filter)
        {
            // Raised before the list is cleared, because clearing and setting SelectedIndex fire
            // SelectionChanged; with the flag set, the first entry selected below does not load
            // its columns.
            this.start = true;
            this.listBox1.Items.Clear();
            for (Int32 i = 0; i < this.dtDataBase.Rows.Count; i++)
            {
                if (((String)this.dtDataBase.Rows[i][3]).Equals("TABLE"))
                {
                    if (filter.Length > 0)
                    {
                        // Prefix match on the lowercased name; the caller lowercases the filter,
                        // so "ord" matches "Orders" but not "NewOrders".
                        if (this.dtDataBase.Rows[i][2].ToString().ToLower().StartsWith(filter))
                        {
                            this.listBox1.Items.Add(this.dtDataBase.Rows[i][2].ToString());
                        }
                    }
                    else
                    {
                        this.listBox1.Items.Add(this.dtDataBase.Rows[i][2].ToString());
                    }
                }
            }

            // 1.Eintrag selektieren
            if(this.listBox1.Items.Count > 0)
            {
                // Selects the first entry so the list always has a current item after a rebuild.
                this.listBox1.SelectedIndex = 0;
            }
            this.start = false;
        }

        /**
         * Tabelle wurde selektiert
         */
        private void listBox1_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            Int32 idx = this.listBox1.SelectedIndex;
            if (!this.start && idx >= 0)
            {
                String name = (String)this.listBox1.SelectedItem;
                // Columns 3 and 4 of this table are read as the column name and its type.
                System.Data.DataTable dtTT = this.dbs.getDataTyps(name);

                this.listBox2.Items.Clear();
                for (Int32 i = 0; i < dtTT.Rows.Count; i++)
                {
                    // Builds entries like "ID (int)"; listBox2_MouseDoubleClick later cuts the
                    // type part off again.
                    String res = (String)dtTT.Rows[i][3] + " (" + ((String)dtTT.Rows[i][4]) + ")";
                    this.listBox2.Items.Add(res);
                }
            }
        }

        /**
         * Suche im Textfeld
         */
        private void tFilterListeTabelle_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            this.setTables(this.tFilterListeTabelle.Text.Trim().ToLower());
        }

        /**
         * doppelclick Tabellenname -> Copy into Clipboard
         */
        private void listBox1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Int32 idx = this.listBox1.SelectedIndex;
            if (!this.start && idx >= 0)
            {
                String name = (String)this.listBox1.SelectedItem;

                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
                {
                    // With Shift held the whole input is replaced by a query over the table; name
                    // is trimmed so padded names give a clean statement.
                    this.tInput.Text = "SELECT * FROM " + name.Trim();
                }
                else
                {
                    // The name goes through the clipboard so Paste inserts it at the caret or over
                    // the selection; the leading space separates it from the text before. Whatever
                    // was on the clipboard is replaced.
                    Clipboard.SetText(" " + name.Trim());
                    this.tInput.Paste();
                    this.tInput.Focus();
                }
            }
        }

        /**
         * doppelclick Spalten ->
         */
        private void listBox2_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Int32 idx = this.listBox2.SelectedIndex;
            if (!this.start && idx >= 0)
            {
                String name = (String)this.listBox2.SelectedItem;
                // Position of the bracket that starts the type text added in
                // listBox1_SelectionChanged.
                Int32 idx2 = name.IndexOf('(');
                if (idx == -1)
                {
                    // ohne Typ
                    Clipboard.SetText(" " + name.Trim());
                } else if (idx >= 0) {
                    // Typ in Klammern abschneiden
                    Clipboard.SetText(" " + name.Substring(0, idx2 -1).Trim());
                }
                else
                {
                    Clipboard.SetText(" " + name.Trim());
                }
                // Inserts the clipboard text at the caret, as in listBox1_MouseDoubleClick, and
                // returns focus to the input for further typing.
                this.tInput.Paste();
                this.tInput.Focus();
            }
        }

        private void OpenSQLText()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            // Set filter for file extension and default file extension
            dlg.Filter = "Textdateien (*.txt)|*.txt|Alle Dateien (*.*)|*.*";
            dlg.FilterIndex = 1;

            dlg.DefaultExt = ".txt";
            dlg.InitialDirectory = Environment.CurrentDirectory;
            dlg.Multiselect = false;
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == true)
            {
                // The whole file replaces the input text; nothing is appended.
                this.tInput.Text = System.IO.File.ReadAllText(dlg.FileName);
            }
        }

        private void SaveSQLText()
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "Textdateien (*.txt)|*.txt|Alle Dateien (*.*)|*.*";
            dlg.FilterIndex = 1;

            dlg.DefaultExt = ".txt";
            dlg.InitialDirectory = Environment.CurrentDirectory;
            dlg.RestoreDirectory = true;

            if (dlg.ShowDialog() == true)
            {
                // Writes the complete input text, overwriting an existing file of that name.
                System.IO.File.WriteAllText(dlg.FileName, this.tInput.Text);
            }
        }
        
        /**
         * beenden
         */
        private void mnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /**
         * Select Statemnet starten
         */
        private void Start()
        {

            DateTime dt;
            String statement = this.tInput.Text.Trim();
            if (!statement.Equals(""))
            {
                // Every semicolon starts a new statement, so "SELECT 1; SELECT 2;" gives two
                // statements and a trailing empty part.
                string[] statements = statement.Split(';');

                // Start
                dt = DateTime.Now;
                foreach (string stmt in statements)
                {
                    // Empty or whitespace-only parts, such as the one after a final semicolon, are
                    // skipped.
                    if (!stmt.Trim().Equals(""))
                    {
                        // dtResult is replaced only by a result shown in the grid, so after the loop
                        // both export buttons work on the last one shown.
                        System.Data.DataTable result = this.dbs.selectDBS(stmt);
                        if (result != null)
                        {
                            // A statement is only shown in the grid when its lowercased text does
                            // not begin with one of these words.
                            String lower = stmt.Trim().ToLower();
                            if (!lower.StartsWith("create") && !lower.StartsWith("alter") && !lower.StartsWith("drop") && !lower.StartsWith("update") && !lower.StartsWith("delete"))
                            {
                                dtResult = result;
                                // Both count fields get the row count followed by a space.
                                this.tCount1.Text = dtResult.Rows.Count.ToString() + " ";
                                this.tCount2.Text = dtResult.Rows.Count.ToString() + " ";
                                this.datagrid.ItemsSource = dtResult.DefaultView;
                            }
                        }


                    }
                }
                TimeSpan ts = DateTime.Now - dt;
                // TimeSpan.ToString gives the form hours:minutes:seconds with fractions, e.g.
                // 00:00:01.2500000.
                this.tTime1.Text = ts.ToString();
                this.tTime2.Text = ts.ToString();

                // check ob Änderungen in Tabellen stattgefunden haben, dann Tabellenliste aktualisieren
                if (statement.ToLower().IndexOf("create") >= 0 || statement.ToLower().IndexOf("alter") >= 0 || statement.ToLower().IndexOf("drop") >= 0 || statement.ToLower().IndexOf("update") >= 0 || statement.ToLower().IndexOf("delete") >= 0)
                {
                    // Cleared first because setTables does not reload the column list for the
                    // entry it selects.
                    this.listBox2.Items.Clear();
                    this.dtDataBase = this.dbs.getTables();
                    // Refilters with an empty filter, even if text is still in
                    // tFilterListeTabelle.
                    this.setTables("");
                }


                this.Ribbon.SelectedIndex = 2; // schalte auf Ergiebnis / Ausgabe um
            }
        }


        /**
         * radiobuttons loeschen
         */
        private void clearFontMenues(Object sender)
        {
            // Unchecking all nine boxes and then checking the sender makes them behave as a single
            // choice group; sender must be one of these RibbonCheckBox items or the cast throws.
            this.bnFont8.IsChecked = false;
            this.bnFont10.IsChecked = false;
            this.bnFont12.IsChecked = false;
            this.bnFont14.IsChecked = false;
            this.bnFont16.IsChecked = false;
            this.bnFont18.IsChecked = false;
            this.bnFont20.IsChecked = false;
            this.bnFont24.IsChecked = false;
            this.bnFont28.IsChecked = false;
            ((RibbonCheckBox)sender).IsChecked = true;
        }


        /**
         * Font setzen
         */
        private void bnFont_Click(object sender, RoutedEventArgs e)
        {
            RibbonCheckBox f = (RibbonCheckBox)sender;

            clearFontMenues(sender);
            // The box's Tag carries the size; Convert.ToInt32 accepts a numeric string such as
            // "12".
            this.setFontsize(Convert.ToInt32(f.Tag));
        }

        /**
         * Fontsize setzen
         */
        private void setFontsize(Int32 size)
        {
            // The same size goes to the input, both lists and the grid, so all text areas stay
            // alike.
            this.tInput.FontSize = size;
            this.listBox1.FontSize = size;
            this.listBox2.FontSize = size;
            this.datagrid.FontSize = size;
        }


        /**
         * Datei oeffnen
         */
        private void bnOpenSQLText_Click(object sender, RoutedEventArgs e)
        {
            this.OpenSQLText();
        }

        /**
         * Datei zu SQL Ausdruck speichern
         */
        private void bnSaveSQLText_Click(object sender, RoutedEventArgs e)
        {
            this.SaveSQLText();
        }

        /**
         * in die Zwischenablage kopieren
         */
        private void bnCut_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.tInput.Cut();
        }

        private void bnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            this.tInput.SelectAll();
        }

        private void bnCopy_Click(object sender, RoutedEventArgs e)
        {
            this.tInput.Copy();
        }


        private void bnPaste_Click(object sender, RoutedEventArgs e)
        {
            this.tInput.Paste();
        }

        private void bnUndo_Click(object sender, RoutedEventArgs e)
        {
            this.tInput.Undo();
        }

        private void bnRedo_Click(object sender, RoutedEventArgs e)
        {
            this.tInput.Redo();
        }

        private void bnStart_Click(object sender, RoutedEventArgs e)
        {
            this.Start();
        }

        private void bnExportClipboard_Click(object sender, RoutedEventArgs e)
        {
            // Nothing to export before a result has been shown.
            if (this.dtResult == null)
            {
                return;
            }

            DataRowCollection dtrows = dtResult.Rows;
            DataColumnCollection dtcols = dtResult.Columns;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Header line: column names separated by tabs, with no tab after the last one.
            for (int k = 0; k < dtcols.Count; k++)
            {
                if (k < (dtcols.Count - 1))
                {
                    sb.Append(dtcols[k].ColumnName);
                    sb.Append("\t");
                }
                else
                {
                    sb.Append(dtcols[k].ColumnName);
                }
            }
            sb.AppendLine();
            foreach (System.Data.DataRow dr in dtrows)
            {
                // ItemArray gives the cells in column order, matching the header; DBNull cells
                // become empty text through ToString.
                object[] rowvalues = dr.ItemArray;
                for (int i = 0; i < rowvalues.Length; i++)
                {
                    Object o1 = rowvalues[i];
                    if (i < (rowvalues.Length - 1))
                    {
                        sb.Append(o1.ToString());
                        sb.Append("\t");
                    }
                    else
                    {
                        sb.Append(o1.ToString());
                    }
                }
                sb.AppendLine();
            }
            // The text is tab separated with one line per row, which spreadsheet programs split
            // into cells when pasted.
            Clipboard.SetText(sb.ToString());
            MessageBox.Show("Die Ergebnisse sind in der Zwischenablage gespeichert", "Hinweis", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void bnExportComExcel_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bnExportExcel_Click(object sender, RoutedEventArgs e)
        {
            if (this.dtResult == null)
            {
                return;
            }

            // Export2EXCEL writes to the chosen path; only data rows are written, no header line.
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "Excel-Datei (*.xls)|*.xls|All files (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.DefaultExt = ".xls";
            dlg.InitialDirectory = Environment.CurrentDirectory;

            if (dlg.ShowDialog() == true)
            {
                String outFile = dlg.FileName;

                Export2EXCEL fh = new Export2EXCEL(outFile);
                fh.openFile();
                // Row counter: incremented before writing, so the first data row is written with
                // row 1, while column indexes start at 0.
                Int32 z = 0;

                foreach (DataRow d in this.dtResult.Rows)
                {
                    z++;
                    object[] values = d.ItemArray;
                    for (int i = 0; i < values.Length; i++)
                    {
                        // Strings, Int32 and Double values go to their own Write overloads; dates,
                        // decimals, booleans and any other type are passed as text.
                        if (values[i] is System.String)
                        {
                            fh.Write(i, z, (String)values[i]);
                        }
                        else if (values[i] is System.Int32)
                        {
                            fh.Write(i, z, (Int32)values[i]);
                        }
                        else if (values[i] is System.Double)
                        {
                            fh.Write(i, z, (Double)values[i]);
                        }
                        else if (values[i] is System.DateTime)
                        {
                            // Dates are written as text like "31.12.2024" in day.month.year order.
                            fh.Write(i, z, ((System.DateTime)values[i]).ToString("dd.MM.yyyy")); // werden nicht als Datum eingetragen
                        }
                        else if (values[i] is System.Decimal)
                        {
                            fh.Write(i, z, ((Decimal)values[i]).ToString());
                        }
                        else if (values[i] is System.Boolean)
                        {
                            fh.Write(i, z, ((System.Boolean)values[i]).ToString());
                        }
                        else
                        {
                            // Convert.ToString turns DBNull into an empty string and handles other
                            // types such as Int64.
                            fh.Write(i, z, Convert.ToString(values[i]));
                        }
                    }
                }
                // The file is closed before Excel is started on it.
                fh.closeFile();

                // open File
                Process p = new Process();
                p.StartInfo.FileName = "excel.exe";
                // Quotes keep paths with spaces as one argument.
                p.StartInfo.Arguments = "\"" + outFile + "\"";
                p.Start();
            }
        }

        /**
         * tastatur
         */
        private void RibbonWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // F5 is checked by current key state and marked handled, so it runs the statements
            // wherever the focus is.
            if (Keyboard.IsKeyDown(Key.F5))
            {
                e.Handled = true;
                this.Start();
            }
            // Either Ctrl key enables the shortcuts below; they work on tInput, and the handlers
            // are called with null arguments since they use neither.
            if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl))
            {
                switch (e.Key)
                {
                    case Key.A:
                        this.bnSelectAll_Click(null, null);
                        break;
                    case Key.C:
                        this.bnCopy_Click(null, null);
                        break;
                    // Ctrl+O and Ctrl+S open the file dialogs directly.
                    case Key.O:
                        this.OpenSQLText();
                        break;
                    case Key.S:
                        this.SaveSQLText();
                        break;
                    case Key.X:
                        this.bnCut_Click(null, null);
                        break;
                    case Key.Y:
                        this.bnRedo_Click(null, null);
                        break;
                    case Key.Z:
                        this.bnUndo_Click(null, null);
                        break;
                    case Key.V:
                        this.bnPaste_Click(null, null);
                        break;
                }
            }
        }


        /**
         * sicherung der position
         */
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Position sichern
            Basis.writeWindowPosition2Registry(this, Company.Companyregistry.C_REG_ADR + "\\position", "table" + this.dbtable);
        }

    }
}
