using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;

namespace Company_Vorlesung.DBS_Klassen
{
    /// <summary>
    /// Database-Operations on the Access file (OLE DB, Jet 4.0)
    /// </summary>
    public class Dbs
    {
        private static Dbs dbs = new Dbs();
        private OleDbConnection _cnn = null;

        /// <summary>
        /// Database-Instanz
        /// </summary>
        public static Dbs getDbsInstance()
        {
            return dbs;
        }

        /// <summary>
        /// Database Connection establish; a missing file is created at the current version
        /// </summary>
        /// <param name="sDatabaseFile"></param>
        public void setDbs(string sDatabaseFile)
        {
            string s = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + sDatabaseFile;
            bool bNew = !File.Exists(sDatabaseFile);
            try
            {
                if (bNew)
                {
                    dynamic catalog = Activator.CreateInstance(Type.GetTypeFromProgID("ADOX.Catalog"));
                    catalog.Create(s);
                    catalog.ActiveConnection.Close();
                }
                if (_cnn != null) _cnn.Close();
                _cnn = new OleDbConnection(s);
                _cnn.Open();
                if (bNew) createTables();
            }
            catch (Exception E)
            {
                Basis.ErrorMsg("Fehler beim Öffnen der Datenbank\r\n" + sDatabaseFile + "\r\n" + E.Message, "Fehler");
            }
        }

        /// <summary>
        /// runs all update statements on the new file and stores the last version in DBVERSION
        /// </summary>
        private void createTables()
        {
            for (int i = 1; i <= UpdateSQL.AnzSQL; i++)
            {
                foreach (String text in UpdateSQL.getSQL(i).Split(';'))
                {
                    if (text.Trim().Length > 0) changeDBS(text);
                }
            }
            using (OleDbCommand cmd = new OleDbCommand("UPDATE DBVERSION SET dbVersion = ?", _cnn))
            {
                cmd.Parameters.AddWithValue("dbVersion", UpdateSQL.AnzSQL);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Datatable will be filled with requested data
        /// </summary>
        /// <param name="sSQL"></param>
        /// <returns></returns>
        public DataTable selectDBS(string sSQL)
        {
            try
            {
                OleDbDataAdapter da = new OleDbDataAdapter(sSQL, _cnn);
                DataTable tbl = new DataTable("RELATIONS");
                da.Fill(tbl);
                return tbl;
            }
            catch (Exception E)
            {
                Basis.ErrorMsg("Fehlerhafte SQL-Anweisung\r\n" + E.Message + "\r\n" + sSQL, "SQL-Fehler");
                return null;
            }
        }

        /// <summary>
        /// create, modify or delete Table or Data
        /// </summary>
        /// <param name="sSQL"></param>
        public void changeDBS(string sSQL)
        {
            try
            {
                using (OleDbCommand cmd = new OleDbCommand(sSQL, _cnn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception E)
            {
                Basis.ErrorMsg("Fehlerhafte SQL-Anweisung\r\n" + E.Message + "\r\n" + sSQL, "SQL-Fehler");
            }
        }

        /// <summary>
        /// get from schema all user tables
        /// </summary>
        /// <returns></returns>
        public List<String> getTables()
        {
            List<String> tables = new List<String>();
            DataTable dt = _cnn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
            foreach (DataRow dr in dt.Rows)
            {
                tables.Add((String)dr["TABLE_NAME"]);
            }
            return tables;
        }

        /// <summary>
        /// get columns of a table as "NAME (TYPE)"
        /// </summary>
        /// <param name="sTable"></param>
        /// <returns></returns>
        public List<String> GetFields(string sTable)
        {
            List<String> fields = new List<String>();
            DataTable dt = _cnn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, sTable, null });
            foreach (DataRow dr in dt.Select("", "ORDINAL_POSITION"))
            {
                fields.Add(dr["COLUMN_NAME"] + " (" + (OleDbType)Convert.ToInt32(dr["DATA_TYPE"]) + ")");
            }
            return fields;
        }
    }
}
