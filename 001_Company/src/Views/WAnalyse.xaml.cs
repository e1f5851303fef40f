/*
 * Runs an analysis window with two result tabs: a report tab whose three preset queries over the
 * employee and department tables are built from last-name and salary filters, and a free-SQL tab
 * that runs whatever text is in the SQL box. Choosing a report or pressing start calls startSQL,
 * which stores the filters under Companyregistry.C_REG_ADR, builds the statement, copies it into
 * the SQL box, fills the first grid and totals a salary column. The free-SQL path reads that same
 * box, refuses text containing certain keywords, and fills the second grid. Export buttons write
 * the stored result tables to Excel, JSON or XML, and the window position is restored on load and
 * saved on closing.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Globalization;
using Microsoft.Win32;
using System.Data;
using Company.DBS_Klassen;

namespace Company.Views
{
    public partial class WAnalyse : Window
    {
        /// <summary>
        /// Used only as the suffix of the position key, so "table" + dbtable gives "tableWAnalyse"
        /// both when loading and when closing.
        /// </summary>
        private string dbtable = "WAnalyse";
        private Dbs dbs = Dbs.getInstance();
        /// <summary>
        /// Result of the last preset report; the Excel export on the first tab and the JSON and XML
        /// exports read it.
        /// </summary>
        private DataTable dtResult= null;
        /// <summary>
        /// Result of the last free SQL statement; only the Excel export on the second tab reads it.
        /// </summary>
        private DataTable dtResultSQL= null;
        /// <summary>
        /// Set by startSQL to match the chosen report and passed to the XML export, so it always
        /// describes the table now in dtResult.
        /// </summary>
        private string lastTableCaption = "";

        /**
         * Constructor
         **/
        public WAnalyse(Window owner)
        {
            InitializeComponent();

            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /** 
        * Window loading event
        **/
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Clearing first keeps a repeated load from duplicating entries, and the order must
            // stay as is because startSQL maps SelectedIndex 0, 1, 2 to report cases 1, 2, 3.
            cbAnalyse.Items.Clear();
            cbAnalyse.Items.Add("1): Anzeige der Mitarbeiter mit den Filtern");
            cbAnalyse.Items.Add("2): Anzeige der Mitarbeiter, Längen gruppiert nach den Abteilungen");
            cbAnalyse.Items.Add("3): Summe der Gehälter, Längen gruppiert nach den Abteilungen");
            datagrid.IsReadOnly = true;
            datagrid.CanUserAddRows = false;
            datagrid.CanUserDeleteRows = false;
            datagrid.CanUserResizeColumns = true;
            datagrid.CanUserSortColumns = true;

            datagridSQL.IsReadOnly = true;
            datagridSQL.CanUserAddRows = false;
            datagridSQL.CanUserDeleteRows = false;
            datagridSQL.CanUserResizeColumns = true;
            datagridSQL.CanUserSortColumns = true;

            // The stored filters must be in the text boxes before SelectedIndex is set, because
            // that assignment runs the first query with them.
            tLastname.Text = Basis.ReadRegString(Companyregistry.C_REG_ADR, "lastnamefilter");
            tMinSalary.Text = Basis.ReadRegString(Companyregistry.C_REG_ADR, "minsalary");
            tMaxSalary.Text = Basis.ReadRegString(Companyregistry.C_REG_ADR, "maxsalary");
            // Setting the index raises SelectionChanged, so the chosen report runs as soon as the
            // window loads, with the filters read above.
            cbAnalyse.SelectedIndex = 0;

            setFontsize();

            // Reads the same key that Window_Closing writes.
            Basis.setWindowPositionFromRegistry(this, Companyregistry.C_REG_ADR + "\\position", "table" + dbtable);
        }

        private void setFontsize()
        {
            FontSize = Companyregistry.NormalFont;
        }

        /**
       * Enabled all component from value enabled
       */
        private void setEnabled(bool enabled)
        {
            cbAnalyse.IsEnabled = enabled;
            tLastname.IsEnabled = enabled;
            tMinSalary.IsEnabled = enabled;
            tMaxSalary.IsEnabled = enabled;

            datagrid.IsEnabled = enabled;
            bnRunSQL.IsEnabled = enabled;
        }

        private void cbAnalyse_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the items leaves the index at -1, which must not start a query.
            if (cbAnalyse.SelectedIndex >= 0)
            {
                startSQL();
            }
        }

        // Open a SQL-File
        private void bnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Textdateien (*.txt)|*.txt|Alle Dateien (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.DefaultExt = ".txt";
            // RestoreDirectory resets the process's current directory after the dialog, so the
            // next dialog opens in the same starting folder again.
            dlg.InitialDirectory = Environment.CurrentDirectory;
            dlg.Multiselect = false;
            dlg.RestoreDirectory = true;

            if (dlg.ShowDialog() == true)
            {
                // The whole SQL box is replaced; nothing runs until the Run SQL button is pressed.
                tSQLInput.Text = System.IO.File.ReadAllText(dlg.FileName);
            }
        }

        // Save the SQL-Files
        private void bnSaveFile_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Textdateien (*.txt)|*.txt|Alle Dateien (*.*)|*.*";
            dlg.FilterIndex = 1;
            dlg.DefaultExt = ".txt";
            dlg.InitialDirectory = Environment.CurrentDirectory;
            dlg.RestoreDirectory = true;

            if (dlg.ShowDialog() == true)
            {
                System.IO.File.WriteAllText(dlg.FileName, tSQLInput.Text);
            }
        }

        /**
        * Start the choosen statement
        */
        private void bnStart_Click(object sender, RoutedEventArgs e)
        {
            startSQL();
        }

        /**
         * Start a SQL-Code with the fields
         */
        private void startSQL()
        {
            // SelectedIndex -1 gives 0 here, which the first switch sends to its default return.
            int choise = cbAnalyse.SelectedIndex+1;
            if (choise < 0)
            {
                return;
            }

            // The raw text is saved before it is parsed, so even an invalid salary entry comes
            // back on the next load.
            Basis.WriteRegString(Companyregistry.C_REG_ADR, "lastnamefilter", tLastname.Text.Trim());
            Basis.WriteRegString(Companyregistry.C_REG_ADR, "minsalary", tMinSalary.Text.Trim());
            Basis.WriteRegString(Companyregistry.C_REG_ADR, "maxsalary", tMaxSalary.Text.Trim());

            string[] _filters = null;
            string lastfilters = tLastname.Text.Trim();
            if (lastfilters.Length > 0)
            {
                // Split on semicolons, so "Ab*;Cd" gives two alternatives; a trailing semicolon
                // adds an empty entry that becomes Lastname= ''.
                _filters = lastfilters.Split(';');
            }

            // -1 means no bound, and only a successfully parsed value greater than zero replaces
            // it, so 0, a negative value or unparsable text all leave that side open.
            decimal minsalary = -1.0M;
            decimal maxsalary = -1.0M;

            decimal testvalue;
            if (Check.tryDecimal(tMinSalary, out testvalue))
            {
                if (testvalue > 0)
                {
                    minsalary = testvalue;
                }
            }

            if (Check.tryDecimal(tMaxSalary, out testvalue))
            {
                if (testvalue > 0)
                {
                    maxsalary = testvalue;
                }
            }

            StringBuilder builder = new StringBuilder();

            /**
             * Workout the different selects
             */
            switch (choise)
            {
                case 1:
                    break;

                case 2:
                case 3:
                    // Reports 2 and 3 list both tables in FROM, and this condition pairs each
                    // employee with its department; because it is added first, every later filter
                    // is joined with " and".
                    builder.AppendLine(" WHERE (" + Dbs_QueriesExecute.TBL_Employee + ".deptindex=" + Dbs_QueriesExecute.TBL_Department + ".Pindex)");
                    break;

                default:
                    return;
            }

            if (minsalary >= 0.0M)
            {
                // The invariant culture always writes a dot as decimal separator, e.g. 1500.5,
                // whatever the UI culture is.
                if (builder.Length == 0) builder.AppendLine(" WHERE (MONTHLYSALARY>=" + minsalary.ToString(CultureInfo.InvariantCulture) + ") ");
                else builder.AppendLine(" and (MONTHLYSALARY>=" + minsalary.ToString(CultureInfo.InvariantCulture) + ") "); 
            }

            if (maxsalary >= 0.0M)
            {
                if (builder.Length == 0) builder.AppendLine(" WHERE (MONTHLYSALARY<=" + maxsalary.ToString(CultureInfo.InvariantCulture) + ") ");
                else builder.AppendLine(" and (MONTHLYSALARY<=" + maxsalary.ToString(CultureInfo.InvariantCulture) + ") ");
            }

            /**
             * Lastname filter
             */
            if (_filters != null)
            {
                // The name alternatives sit inside one parenthesised group so their ORs combine
                // with the salary conditions as a single term.
                if (builder.Length == 0) builder.AppendLine(" WHERE ( ");
                else builder.AppendLine(" and ( ");

                string s;
                for (int si = 0; si < _filters.Length; si++)
                {
                    // Doubling single quotes keeps a name such as O'Neil inside the string literal
                    // as O''Neil.
                    s = _filters[si].Replace("'", "''");
                    if(si>0)
                    {
                        builder.Append(" OR ");
                    }

                    // Only a trailing asterisk is a wildcard: "Ab*" becomes LIKE 'Ab%'. With
                    // minimum 2000 and filter "Ab*;Cd", report 1 gets WHERE (MONTHLYSALARY>=2000)
                    // and ( (Lastname LIKE 'Ab%') OR (Lastname= 'Cd') ).
                    if (s.EndsWith("*"))
                    {
                        builder.AppendLine(" (Lastname LIKE '" + s.Substring(0, s.Length - 1) + "%' ) ");
                    }
                    else
                    {
                        builder.AppendLine(" (Lastname= '" + s + "' ) ");
                    }
                }

                builder.AppendLine(" ) ");
            }

            // cindex is the position of the value totalled after the query: MONTHLYSALARY is
            // column 3 in report 1 and column 4 in report 2, where the department city comes
            // first; in report 3 it is the summed column 1.
            int cindex = -1;
            string s1 = "";
            switch (choise)
            {
                case 1:
                    lastTableCaption = "Employee";
                    cindex= 3; // F_EMPLOYEE_MONTHLYSALARY
                    s1 = "SELECT Pindex, firstname, lastname, MONTHLYSALARY, street, ZIPCODE, city, country, mobile, rem, deptindex \r\n FROM " + Dbs_QueriesExecute.TBL_Employee + " \r\n" + builder.ToString() + "\r\norder by lastname, firstname";
                    break;

                case 2:
                    cindex = 4;
                    lastTableCaption = "Employee";
                    s1 = "SELECT " + Dbs_QueriesExecute.TBL_Department + ".city, \r\n" + Dbs_QueriesExecute.TBL_Employee + ".Pindex, firstname, lastname, MONTHLYSALARY, street, ZIPCODE, \r\n" + Dbs_QueriesExecute.TBL_Employee + ".city, " + Dbs_QueriesExecute.TBL_Employee + ".country, mobile, deptindex \r\n FROM " + Dbs_QueriesExecute.TBL_Employee + ", " + Dbs_QueriesExecute.TBL_Department + " \r\n" + builder.ToString() + "\r\n" +
                        " order by " + Dbs_QueriesExecute.TBL_Department + ".city, lastname, firstname";
                    break;

                case 3:
                    cindex = 1;
                    lastTableCaption = "Department";
                    // Grouping by department city returns one row per city with its salary sum, so
                    // the total below adds those per-city sums.
                    s1 = "SELECT " + Dbs_QueriesExecute.TBL_Department + ".city, Sum(MONTHLYSALARY) \r\n FROM " + Dbs_QueriesExecute.TBL_Employee + ", " + Dbs_QueriesExecute.TBL_Department + " " + builder.ToString() +
                        "\r\n GROUP BY " + Dbs_QueriesExecute.TBL_Department + ".city  order by " + Dbs_QueriesExecute.TBL_Department + ".city ";
                    break;

                default:
                    return;
            }

            // The generated statement is shown in the SQL box so it can be edited and rerun on the
            // free-SQL tab.
            tSQLInput.Text = s1;
            dtResult = dbs.selectDBS(s1);

            if (dtResult == null)
            {
                datagrid.ItemsSource = null;
                labelCount.Content = "Anzahl der Daten: 0";
            }
            else
            {
                // Clearing ItemsSource first detaches the previous view before the new result is
                // bound.
                datagrid.ItemsSource = null;
                datagrid.ItemsSource = dtResult.DefaultView;
                labelCount.Content = "Anzahl der Daten: " + dtResult.Rows.Count.ToString();

                decimal summ = 0.0M;
                foreach (DataRow dr in dtResult.Rows)
                {
                    // The cast expects the totalled column to arrive as a decimal.
                    summ += (decimal)dr.ItemArray[cindex];
                }

                // Formatted to one decimal place, e.g. 12345.678 shows as 12345.7.
                labelSummSalary.Content = summ.ToString("0.0");
            }
        }

        /**
         * Run the sql-Statement
         */
        private void bnRunSQL_Click(object sender, RoutedEventArgs e)
        {
            Start_SQL();
        }

        /**
         * Run a SQL-Free Statement
         */
        private void Start_SQL()
        {
            string stm = tSQLInput.Text.Trim();

            if (stm.Equals(""))
            {
                return;
            }

            // Each keyword is matched as a lowercase substring anywhere in the text, so a
            // statement is refused even when the word is only part of a name, such as a column
            // called last_update; only these five words are checked.
            if (stm.ToLower().IndexOf("create") >= 0 || stm.ToLower().IndexOf("alter") >= 0 || stm.ToLower().IndexOf("drop") >= 0 ||
                stm.ToLower().IndexOf("update") >= 0  || stm.ToLower().IndexOf("delete") >= 0)
            {
                Basis.Message("Die SQL-Anweisungen sind nicht gültig.\r\n(create, alter, drop, update, delete)", "Hinweis");
                return;
            }

            // Any exception raised while querying or binding is shown with its full text instead
            // of leaving the handler.
            try
            { 
                dtResultSQL = dbs.selectDBS(stm);
                if(dtResultSQL==null)
                {
                    datagridSQL.ItemsSource = null;
                    // The count and total labels are shared with the report tab; the total is
                    // cleared because a free statement has no known salary column.
                    labelSummSalary.Content = "";
                    labelCount.Content = "Anzahl der Daten: 0";
                }
                else
                {
                    datagridSQL.ItemsSource = null;
                    datagridSQL.ItemsSource = dtResultSQL.DefaultView;
                    labelSummSalary.Content = "";
                    labelCount.Content = "Anzahl der Daten: " + dtResultSQL.Rows.Count.ToString();
                }
            }
            catch (Exception exp)
            {
                Basis.ErrorMsg("Fehlerhafte SQL-Anweisung\r\n" + exp.ToString(), "Fehler");
            }
        }

        /**
         * Export result to Excel
         */
        private void bnExcel_Click(object sender, RoutedEventArgs e)
        {
            // The table to export follows the active tab, 0 for the report and 1 for free SQL;
            // other tabs and empty results export nothing and show no message.
            switch (tabcontrol.SelectedIndex)
            {
                case 0:
                    if (dtResult != null)
                    {
                        Dt2Export.Export2Excel(dtResult);
                    }
                    break;

                case 1:
                    if (dtResultSQL != null)
                    {
                        Dt2Export.Export2Excel(dtResultSQL);
                    }
                    break;
            }
        }

        private void bnJSon_Click(object sender, RoutedEventArgs e)
        {
            // The JSON export, like the XML export, uses only the report result from the first tab.
            if (dtResult == null)
            {
                Basis.Message("Bitte führen Sie eine gültige Abfrage aus", "Hinweis");
                return;
            }

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = "Export in eine JSON-Datei";
            dlg.Filter = "JSON-Dateien (*.json)|*.json|Alle Dateien|*.*";
            dlg.DefaultExt = ".json";
            dlg.FilterIndex = 1;
            dlg.InitialDirectory = Environment.CurrentDirectory;
            if (dlg.ShowDialog() == true)
            {
                Dt2Export.Export2JSon(dlg.FileName, dtResult);
            }
        }

        private void bnXML_Click(object sender, RoutedEventArgs e)
        {
            // Without a report result there is nothing to write, so the user is told to run a
            // query first.
            if (dtResult == null)
            {
                Basis.Message("Bitte führen Sie eine gültige Abfrage aus", "Hinweis");
                return;
            }

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = "Export in eine XML-Datei";
            dlg.Filter = "XML-Dateien (*.xml)|*.xml|Alle Dateien|*.*";
            dlg.DefaultExt = ".xml";
            dlg.FilterIndex = 1;
            dlg.InitialDirectory = Environment.CurrentDirectory;
            if (dlg.ShowDialog() == true)
            {
                // Passes "Company" and the caption of the last report together with its table.
                Dt2Export.Export2XML(dlg.FileName, "Company", lastTableCaption, dtResult);
            }
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void bnEsc_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /**
        * Call when the windows is closed
        */
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Stores the position under the key Window_Loaded reads, so the next opening restores
            // it.
            Basis.writeWindowPosition2Registry(this, Companyregistry.C_REG_ADR + "\\position", "table" + dbtable);
        }

    }
}
