/*
 * Reads a table from an XML file with Dt2Export.ImportXML and, depending on the table name stored
 * in the file, inserts its rows as departments or employees. A row whose Pindex already exists in
 * the database, or appeared earlier in the same file, is skipped and counted instead of being
 * inserted. After the rows, the table's sequence is moved up to the highest Pindex found in the
 * file, and the numbers of taken and skipped rows are shown. Any exception while reading,
 * converting or inserting ends the import with an error message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using Company.DBS_Klassen;
using Company.Models;
using Company.ViewModels;
using Microsoft.Win32;

namespace Company.ViewsDialog
{
    /// <summary>
    /// Import of an XML file written by the export (table Department or Employee)
    /// </summary>
    public partial class WDialogImportXML : Window
    {
        public WDialogImportXML(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// The picker only fills tFile; the import reads the path from the text box, so a typed
        /// path works as well.
        /// </summary>
        private void bnFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = "Import einer XML-Datei";
            dlg.Filter = "XML-Dateien (*.xml)|*.xml|Alle Dateien|*.*";
            dlg.DefaultExt = ".xml";
            dlg.FilterIndex = 1;
            dlg.InitialDirectory = Environment.CurrentDirectory;
            dlg.Multiselect = false;
            if (dlg.ShowDialog() == true)
            {
                tFile.Text = dlg.FileName;
            }
        }

        private void bnImport_Click(object sender, RoutedEventArgs e)
        {
            string file = tFile.Text.Trim();
            // A blank or whitespace-only path is rejected before any file access.
            if (file.Length == 0)
            {
                Basis.Message("Bitte wählen Sie eine XML-Datei aus", "Hinweis");
                return;
            }

            try
            {
                DataTable dt = Dt2Export.ImportXML(file);
                if (dt == null)
                {
                    Basis.ErrorMsg("Die Datei enthält keine Tabelle\r\n" + file, "Fehler");
                    return;
                }

                int taken = 0;
                int skipped = 0;
                // Starts at 0, so with no rows in the file the sequence is not moved up unless its
                // value is below 0.
                int maxPindex = 0;
                string sequence;
                HashSet<int> keys;

                // The table name is compared case-insensitively and decides which of the two
                // branches runs.
                if (dt.TableName.Equals(Dbs_QueriesExecute.TBL_Department, StringComparison.OrdinalIgnoreCase))
                {
                    sequence = ObservableCollection_Dept.SEQUENCE;
                    // Existing keys are read once; HashSet.Add returns false for a key already
                    // there, which covers rows in the database and repeats in the file alike. E.g.
                    // database keys {1, 2} and file keys 2, 3, 3: key 3 is inserted once, taken 1,
                    // skipped 2.
                    keys = new HashSet<int>(Dbs_QueriesExecute.getItemsFromDept().Items.Select(d => d.Pindex));
                    foreach (DataRow dr in dt.Rows)
                    {
                        ModelDept dept = new ModelDept();
                        dept.Pindex = getInt(dr, "Pindex");
                        dept.City = getText(dr, "City");
                        dept.Country = getText(dr, "Country");
                        // Skipped rows count towards maxPindex too, since their keys are taken as
                        // well.
                        maxPindex = Math.Max(maxPindex, dept.Pindex);
                        if (keys.Add(dept.Pindex))
                        {
                            Dbs_QueriesExecute.insertModelDept(dept);
                            taken++;
                        }
                        else
                        {
                            skipped++;
                        }
                    }
                }
                else if (dt.TableName.Equals(Dbs_QueriesExecute.TBL_Employee, StringComparison.OrdinalIgnoreCase))
                {
                    sequence = ObservableCollection_Employee.SEQUENCE;
                    keys = new HashSet<int>(Dbs_QueriesExecute.getItemsFromEmployees(false).Items.Select(m => m.Pindex));
                    foreach (DataRow dr in dt.Rows)
                    {
                        ModelEmployee empl = new ModelEmployee();
                        empl.Pindex = getInt(dr, "Pindex");
                        empl.Firstname = getText(dr, "Firstname");
                        empl.Lastname = getText(dr, "Lastname");
                        // Parsed with the invariant culture, so "1234.50" reads as 1234.5 whatever
                        // the user's culture; unlike the text columns, a DBNull here throws and
                        // ends the import in the catch below.
                        empl.Monthlysalary = Convert.ToDecimal(dr["Monthlysalary"], CultureInfo.InvariantCulture);
                        empl.Street = getText(dr, "Street");
                        empl.Zipcode = getText(dr, "Zipcode");
                        empl.City = getText(dr, "City");
                        empl.Country = getText(dr, "Country");
                        empl.Mobile = getText(dr, "Mobile");
                        empl.Rem = getText(dr, "Rem");
                        empl.Deptindex = getInt(dr, "Deptindex");
                        maxPindex = Math.Max(maxPindex, empl.Pindex);
                        if (keys.Add(empl.Pindex))
                        {
                            Dbs_QueriesExecute.insertModelEmployee(empl);
                            taken++;
                        }
                        else
                        {
                            skipped++;
                        }
                    }
                }
                else
                {
                    // An unknown table name inserts nothing and leaves the sequence untouched.
                    Basis.ErrorMsg("Unbekannte Tabelle in der XML-Datei: " + dt.TableName + "\r\n(erwartet: " +
                                   Dbs_QueriesExecute.TBL_Department + " oder " + Dbs_QueriesExecute.TBL_Employee + ")", "Fehler");
                    return;
                }

                // The sequence is moved up to the highest key, so that new records get free keys.
                int actual = Dbs.getSequenzActualValue(sequence);
                // Calls getSequenz until the value reaches maxPindex; e.g. from 10 to 13 that is
                // three calls if each call steps by one.
                while (actual < maxPindex)
                {
                    actual = Dbs.getSequenz(sequence);
                }

                Basis.Message("Import der Tabelle " + dt.TableName + "\r\n" +
                              "Übernommen: " + taken + "\r\n" +
                              "Übersprungen (Nr schon vorhanden): " + skipped, "Import");
            }
            catch (Exception exp)
            {
                // Rows inserted before an exception were already passed to the insert methods; the
                // message shows only the error and the file.
                Basis.ErrorMsg("Fehler beim Import\r\n" + file + "\r\n" + exp.Message, "Fehler");
            }
        }

        /// <summary>
        /// a column as text, DBNull as empty text; the column name is found case-insensitively
        /// </summary>
        private static string getText(DataRow dr, string column)
        {
            return dr.IsNull(column) ? "" : dr[column].ToString();
        }

        /// <summary>
        /// No DBNull handling: an empty key column throws, which the caller's catch reports.
        /// </summary>
        private static int getInt(DataRow dr, string column)
        {
            return Convert.ToInt32(dr[column], CultureInfo.InvariantCulture);
        }

        private void bnEsc_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
