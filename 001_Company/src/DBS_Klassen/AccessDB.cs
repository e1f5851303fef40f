using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using Company.Models;

namespace Company.DBS_Klassen
{
    /// <summary>
    /// Export of the departments and employees into an Access file
    /// </summary>
    public class AccessDB
    {
        private static String getConnectionString(String file)
        {
            return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + file;
        }

        /// <summary>
        /// create a new, empty Access file; an existing file is deleted first
        /// </summary>
        /// <param name="file"></param>
        public static void createAccessDatei(String file)
        {
            try
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
                dynamic catalog = Activator.CreateInstance(Type.GetTypeFromProgID("ADOX.Catalog"));
                catalog.Create(getConnectionString(file));
                catalog.ActiveConnection.Close();
            }
            catch (Exception e)
            {
                Basis.ErrorMsg("Fehler beim Erzeugen der Access-Datei\r\n" + file + "\r\n" + e.Message, "Fehler");
            }
        }

        /// <summary>
        /// run the ';'-separated statements of the text file txt on the Access file
        /// </summary>
        /// <param name="file"></param>
        /// <param name="txt"></param>
        public static void insertAccessTables(String file, String txt)
        {
            try
            {
                List<String> statements = new List<String>();
                foreach (String s in File.ReadAllText(txt).Split(';'))
                {
                    if (s.Trim().Length > 0)
                    {
                        statements.Add(s.Trim());
                    }
                }
                executeAccess(file, statements);
            }
            catch (Exception e)
            {
                Basis.ErrorMsg("Fehler beim Anlegen der Access-Tabellen\r\n" + txt + "\r\n" + e.Message, "Fehler");
            }
        }

        /// <summary>
        /// write all departments into the table Department of the Access file
        /// </summary>
        /// <param name="file"></param>
        public static void exportDepts(String file)
        {
            try
            {
                List<String> statements = new List<String>();
                foreach (ModelDept dept in Dbs_QueriesExecute.getItemsFromDept().Items)
                {
                    statements.Add(Dbs_QueriesExecute.getinsertDept2AccessSQL(dept));
                }
                executeAccess(file, statements);
            }
            catch (Exception e)
            {
                Basis.ErrorMsg("Fehler beim Export der Abteilungen nach Access\r\n" + e.Message, "Fehler");
            }
        }

        /// <summary>
        /// write all employees into the table Employee of the Access file
        /// </summary>
        /// <param name="file"></param>
        public static void exportEmployee(String file)
        {
            try
            {
                List<String> statements = new List<String>();
                foreach (ModelEmployee empl in Dbs_QueriesExecute.getItemsFromEmployees(false).Items)
                {
                    statements.Add(Dbs_QueriesExecute.getinsertEmployee2AccessSQL(empl));
                }
                executeAccess(file, statements);
            }
            catch (Exception e)
            {
                Basis.ErrorMsg("Fehler beim Export der Mitarbeiter nach Access\r\n" + e.Message, "Fehler");
            }
        }

        /// <summary>
        /// run the statements one after the other on the Access file
        /// </summary>
        private static void executeAccess(String file, List<String> statements)
        {
            using (OleDbConnection cnn = new OleDbConnection(getConnectionString(file)))
            {
                cnn.Open();
                foreach (String sql in statements)
                {
                    using (OleDbCommand cmd = new OleDbCommand(sql, cnn))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
