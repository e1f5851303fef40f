/*
 * Lets the user pick a table (Department or Employee) and a format (XML or JSON), asks for a
 * target file named after the table, then reads the whole table through Dbs and writes it with
 * Dt2Export. The file dialog comes before the query, so cancelling skips the database read.
 * Success and failure each end in a message box, and the dialog stays open for another export.
 */
using System;
using System.Data;
using System.Windows;
using Company.DBS_Klassen;
using Microsoft.Win32;

namespace Company.ViewsDialog
{
    /// <summary>
    /// Export of the table Department or Employee into an XML or JSON file
    /// </summary>
    public partial class WDialogExportXMLJSon : Window
    {
        public WDialogExportXMLJSon(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void bnExport_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a bool?, so comparing with true reads null as false: anything but the
            // Department button means Employee, anything but XML means JSON.
            bool dept = rbDepartment.IsChecked == true;
            bool xml = rbXML.IsChecked == true;
            string tableName = dept ? Dbs_QueriesExecute.TBL_Department : Dbs_QueriesExecute.TBL_Employee;

            SaveFileDialog dlg = new SaveFileDialog();
            if (xml)
            {
                dlg.Title = "Export in eine XML-Datei";
                dlg.Filter = "XML-Dateien (*.xml)|*.xml|Alle Dateien|*.*";
                dlg.DefaultExt = ".xml";
            }
            else
            {
                dlg.Title = "Export in eine JSON-Datei";
                dlg.Filter = "JSON-Dateien (*.json)|*.json|Alle Dateien|*.*";
                dlg.DefaultExt = ".json";
            }
            dlg.FilterIndex = 1;
            // The table name is the suggested file name; DefaultExt adds .xml or .json if the user
            // types none.
            dlg.FileName = tableName;
            dlg.InitialDirectory = Environment.CurrentDirectory;
            // ShowDialog returns a bool?; cancel or closing the dialog ends the export.
            if (dlg.ShowDialog() != true)
            {
                return;
            }

            // selectDBS shows its own error message and returns null then.
            DataTable dt = Dbs.getInstance().selectDBS(dept ? Dbs_QueriesExecute.SQL_getDepartments() : Dbs_QueriesExecute.SQL_getEmployees(false));
            if (dt == null)
            {
                return;
            }

            try
            {
                if (xml)
                {
                    // The XML export gets the fixed name "Company" and the table name along with
                    // the data; the JSON export gets only the data.
                    Dt2Export.Export2XML(dlg.FileName, "Company", tableName, dt);
                }
                else
                {
                    Dt2Export.Export2JSon(dlg.FileName, dt);
                }
                // The record count in the message comes from the rows that were read.
                Basis.Message("Die Tabelle " + tableName + " wurde exportiert (" + dt.Rows.Count + " Datensätze):\r\n" + dlg.FileName, "Export");
            }
            catch (Exception exp)
            {
                // Write errors are caught here and shown with the target path.
                Basis.ErrorMsg("Fehler beim Export\r\n" + dlg.FileName + "\r\n" + exp.Message, "Fehler");
            }
        }

        private void bnEsc_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
