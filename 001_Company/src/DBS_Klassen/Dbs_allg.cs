/*
 * Keeps one Firebird connection in a shared Dbs instance and builds and runs the SQL for the
 * Department and Employee tables. setDbs opens the connection and Close drops it. selectDBS,
 * modifyDBS, the schema helpers and the sequence readers all use that same connection, so setDbs
 * must run first. Dbs_QueriesExecute builds statements by string concatenation, sends them through
 * Dbs.getInstance(), and copies result rows into model objects by column position. selectDBS and
 * modifyDBS show SQL errors in a message box instead of throwing; selectDBS then returns null,
 * which every caller here turns into an empty result, 0 or true.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Data;
using System.IO;
using System.Windows;

namespace Company.DBS_Klassen
{
    /// <summary>
    /// Database-Operations
    /// </summary>
    public class Dbs
    {
        /// <summary>
        /// The one shared instance. The static sequence methods and every Dbs_QueriesExecute method
        /// reach the connection through it, so setDbs has to be called on the object from
        /// getInstance; a separately constructed Dbs has its own, unopened connection.
        /// </summary>
        private static Dbs dbs = new Dbs();

        /// <summary>
        /// Database-Instanz
        /// </summary>
        public static Dbs getInstance()
        {
            return dbs;
        }

        /// <summary>
        /// check that a sequence name is a plain identifier
        /// </summary>
        /// <param name="seqname"></param>
        /// <returns></returns>
        private static bool isSequenceName(string seqname)
        {
            // Accepts a letter followed by letters, digits, '_' or '$'. "GEN_EMPL" passes, while
            // null, "", "1X" or "A B" fail. The name goes into the SQL text unquoted, so anything
            // else is refused before a query is built.
            return seqname != null && System.Text.RegularExpressions.Regex.IsMatch(seqname, @"^[A-Za-z][A-Za-z0-9_$]*$");
        }

        /// <summary>
        /// get actual value of a sequence without incrementing it
        /// </summary>
        /// <param name="seqname"></param>
        /// <returns></returns>
        public static int getSequenzActualValue(string seqname)
        {
            // An invalid name, a failed query and an empty result all give 0, so a caller cannot
            // tell them apart from a sequence that really stands at 0.
            if (!isSequenceName(seqname)) return 0;
            // gen_id with step 0 returns the current value and leaves the sequence unchanged.
            string sql = "select gen_id( " + seqname + ",0)  FROM RDB$DATABASE;";
            using (DataTable dt = dbs.selectDBS(sql))
            {
                if (dt == null) return 0;
                foreach (DataRow dr in dt.Rows)
                {
                    object[] items = dr.ItemArray;
                    // Only the first row is read. The value arrives as a 64-bit long, and the
                    // explicit int cast in the default unchecked context keeps only the low 32
                    // bits, so values above int.MaxValue come back wrapped.
                    long value = (long)items[0];
                    return (int)value;
                }
                return 0;
            }
        }

        /// <summary>
        /// get next value of a sequence
        /// </summary>
        /// <param name="seqname"></param>
        /// <returns></returns>
        public static int getSequenz(string seqname)
        {
            if (!isSequenceName(seqname)) return 0;
            // NEXT VALUE FOR advances the sequence on every call, so each call uses up one value
            // even if the caller discards it. Result handling matches getSequenzActualValue.
            string sql = "SELECT NEXT VALUE FOR " + seqname + " FROM RDB$DATABASE;";
            using (DataTable dt = dbs.selectDBS(sql))
            {
                if (dt == null) return 0;
                foreach (DataRow dr in dt.Rows)
                {
                    object[] items = dr.ItemArray;
                    long value = (long)items[0];
                    return (int)value;
                }
                return 0;
            }
        }

        /// <summary>
        /// Null until setDbs and again after Close. The query methods use it as it is, so in that
        /// state their adapter or GetSchema call fails.
        /// </summary>
        private FbConnection _cnn = null;

        public Dbs()
        {
        }
        /// <summary>
        /// Database Connection establish
        /// </summary>
        /// <param name="sDatabaseFile"></param>
        public void setDbs(string sDatabaseFile)
        {
            // The directory only appears in the error text below; the connection itself uses
            // sDatabaseFile as given.
            var fn = Environment.CurrentDirectory;
            if (!fn.EndsWith(@"\")) fn += @"\";
            // The server is reached on localhost port 3050, with pooling up to 50 connections;
            // sDatabaseFile is inserted into the string unchanged.
            string s = "User=SYSDBA;Password=<password>;Database=" + sDatabaseFile + ";DataSource=localhost;Port=3050;Dialect=3;Charset=NONE;Role=;Connection lifetime=15;Pooling=true;MinPoolSize=0;MaxPoolSize=50;Packet Size=8192;ServerType=1";
            // The connection is opened right after construction and outside any try, so a failure
            // to open throws to the caller of setDbs.
            _cnn = new FbConnection(s);
            if (_cnn == null)
                MessageBox.Show("Fehler beim Öffnen der Datenbank\r\n" + fn + sDatabaseFile, "Fehler");
            else
                _cnn.Open();
        }

        /// <summary>
        /// Create a new fbdatabase
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool createDatabase(string filename)
        {
            // An existing file is deleted first, so the new database always starts empty and any
            // data in the old file is lost.
            if (File.Exists(filename))
            {
                try
                {
                    File.Delete(filename);
                }
                catch (Exception )
                {
                    // Deletion fails while another process holds the file. The method then reports
                    // this and returns false without creating anything.
                    Basis.ErrorMsg("Die Datenbankdatei ist seitens des Betriebssystem noch offen\r\n" +
                        "Bitte das Programm schließen und erneut erzeugen", "Hinweis");
                    return false;
                }
            }
            string s = "User=SYSDBA;Password=<password>;Database=" + filename + ";DataSource=localhost;Dialect=3;Packet Size=8192;ServerType=1";
            // CreateDatabase is not in a try, so its exceptions reach the caller. It does not open
            // the connection the queries use, so setDbs must follow.
            FirebirdSql.Data.FirebirdClient.FbConnection.CreateDatabase(s);
            return true;
        }

        /// <summary>
        /// Datenbankverbindung schließen
        /// </summary>
        public void Close()
        {
            // Calling Close again, or before setDbs, does nothing because of the null check.
            if (_cnn != null)
            {
                _cnn.Close();
                _cnn = null;
            }
        }

        /// <summary>
        /// give SQL-Anweisung to Firebird-Database
        /// create, modify or delete Table will be executed
        /// </summary>
        /// <param name="sSQL"></param>
        public void modifyDBS(string sSQL)
        {
            // Statements run through Fill into a throwaway table. This also executes statements
            // that return no rows, such as CREATE, INSERT, UPDATE and DELETE. The adapter and
            // table are disposed on leaving.
            using (FbDataAdapter da = new FbDataAdapter(sSQL, _cnn))
            {
                try
                {
                    using (DataTable tbl = new DataTable("RELATIONS"))
                    {
                        da.Fill(tbl);
                    }
                }
                catch (Exception E)
                {
                    // A failure is shown to the user and swallowed, so the caller gets neither a
                    // result nor an exception and carries on as if the statement had run.
                    MessageBox.Show("Fehlerhafte SQL-Anweisung\r\n" +
                                    E.Message + "\r\n" +
                                    sSQL, "SQL-Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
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
                FbDataAdapter da = new FbDataAdapter(sSQL, _cnn);
                DataTable tbl = new DataTable("RELATIONS");
                da.Fill(tbl);
                return tbl;
            }
            catch (Exception E)
            {
                // On any error the message is shown and null is returned. The sequence methods and
                // every reader in Dbs_QueriesExecute test for null before touching the table.
                MessageBox.Show("Fehlerhafte SQL-Anweisung\r\n" +
                                E.Message + "\r\n" +
                                sSQL, "SQL-Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        public DataSet getDBSDataSet(string sSQL, string sTable)
        {
            // Unlike selectDBS there is no try here, so a bad statement throws to the caller. The
            // rows land in the DataSet under the table name sTable.
            FbDataAdapter da = new FbDataAdapter(sSQL, _cnn);
            DataSet ds = new DataSet();
            da.Fill(ds, sTable);
            return ds;
        }

        /// <summary>
        /// get from schema all tables
        /// </summary>
        /// <returns></returns>
        public DataTable getTables()
        {
            // The four entries are restriction values for the Tables schema collection. Only the
            // first is set; null leaves a position unrestricted.
            DataTable dt = GetSchema("Tables", new[] { "dbo", null, null, null });
            return dt;
        }

        /// <summary>
        /// Instances the methode GetSchema of class FbConnection
        /// </summary>
        /// <param name="sItem"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetSchema(string sItem, string[] filter)
        {
            // Passes straight through to the connection, so it needs a prior setDbs; with _cnn
            // null this throws a NullReferenceException.
            return _cnn.GetSchema(sItem, filter);
        }

        /// <summary>
        /// get columns from an table and all, their names and datatypes
        /// </summary>
        /// <param name="sTable"></param>
        /// <returns></returns>
        public DataTable getDataTyps(string sTable)
        {
            // The table name is the third restriction of the Columns collection, so the result
            // holds one row per column of sTable.
            DataTable dt = GetSchema("Columns", new[] { null, null, sTable, null });
            return dt;
        }
    }


    /// <summary>
    /// all szenarios
    /// </summary>
    public class Dbs_QueriesExecute
    {
        /// <summary>
        /// These names feed only SQL_getDepartments and SQL_getEmployees. The other statements in
        /// this class name Employee and Department literally, so reassigning these fields changes
        /// those two read queries but not the inserts, updates, deletes or DeptIndex lookups.
        /// </summary>
        public static string TBL_Department = "Department";
        public static string TBL_Employee = "Employee";
        /// <summary>
        /// get company departments
        /// </summary>
        /// <returns></returns>
        public static string SQL_getDepartments()
        {
            // The column order Pindex, city, country is the order getItemsFromDept reads by
            // positions 0 to 2.
            string sql = "SELECT Pindex, city, country FROM " + TBL_Department + " ORDER BY city, country;";
            return sql;
        }
        /// <summary>
        /// get company departments
        /// </summary>
        /// <returns></returns>
        public static Company.ViewModels.ObservableCollection_Dept getItemsFromDept()
        {
            // Rows are added straight to the collection's Items list. The collection comes back
            // empty when the query fails.
            Company.ViewModels.ObservableCollection_Dept odept = new Company.ViewModels.ObservableCollection_Dept();
            System.Collections.Generic.List<Company.Models.ModelDept> dept = odept.Items;
            string sql = SQL_getDepartments();
            Dbs dbs = Dbs.getInstance();
            DataTable dt = dbs.selectDBS(sql);
            if (dt == null) return odept;
            Company.Models.ModelDept mdept = null;
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                mdept = new Company.Models.ModelDept();
                // Fields are cast by position. A NULL column arrives as DBNull.Value and makes its
                // cast throw InvalidCastException.
                mdept.Pindex = (int)dr.ItemArray[0];
                mdept.City = (string)dr.ItemArray[1];
                mdept.Country = (string)dr.ItemArray[2];
                // Both flags are cleared for every row read from the database.
                mdept.newAttrib = false;
                mdept.modifyAttrib = false;
                dept.Add(mdept);
            }
            return odept;
        }


        /// <summary>
        /// get employees
        /// </summary>
        /// <returns></returns>
        public static string SQL_getEmployees(bool sortDept, int deptindex = -1)
        {
            // There are four statements. sortDept puts deptIndex ahead of lastname, firstname in
            // ORDER BY, and deptindex > 0 adds a WHERE filter; 0 or a negative number, including
            // the default -1, means all employees. Example: (true, 3) gives WHERE deptindex=3
            // ORDER BY deptIndex,lastname, firstname, and (false, -1) gives all rows ORDER BY
            // lastname, firstname.
            if (sortDept)
            {
                if (deptindex > 0)
                    return "SELECT Pindex, firstname, lastname, MONTHLYSALARY, street, ZIPCODE, city, country, mobile, rem, deptindex " +
                           "FROM " + TBL_Employee + " WHERE deptindex=" + deptindex + " " +
                           "ORDER BY deptIndex,lastname, firstname;";
                else
                    return "SELECT Pindex, firstname, lastname, MONTHLYSALARY, street, ZIPCODE, city, country, mobile, rem, deptindex FROM " + TBL_Employee + " " +
                       "ORDER BY deptIndex,lastname, firstname;";
            }
            else
            {
                if (deptindex > 0)
                    return "SELECT Pindex, firstname, lastname, MONTHLYSALARY, street, ZIPCODE, city, country, mobile, rem, deptindex " +
                           "FROM " + TBL_Employee + " WHERE deptindex=" + deptindex + " " +
                           "ORDER BY lastname, firstname;";
                else
                    return "SELECT Pindex, firstname, lastname, MONTHLYSALARY, street, ZIPCODE, city, country, mobile, rem, deptindex FROM " + TBL_Employee + " " +
                       "ORDER BY lastname, firstname;";
            }
        }
        /// <summary>
        /// get employees
        /// </summary>
        /// <returns></returns>
        public static Company.ViewModels.ObservableCollection_Employee getItemsFromEmployees(bool sortDept, int deptindex = -1)
        {
            Company.ViewModels.ObservableCollection_Employee oempl = new Company.ViewModels.ObservableCollection_Employee();
            System.Collections.Generic.List<Company.Models.ModelEmployee> empl = oempl.Items;
            // All four statement variants select the same eleven columns in one fixed order, which
            // the casts below read by indexes 0 to 10.
            string sql = SQL_getEmployees(sortDept, deptindex);
            Dbs dbs = Dbs.getInstance();
            DataTable dt = dbs.selectDBS(sql);
            if (dt == null) return oempl;
            Company.Models.ModelEmployee mempl = null;
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                mempl = new Company.Models.ModelEmployee();
                mempl.Pindex = (int)dr.ItemArray[0];
                mempl.Firstname = (string)dr.ItemArray[1];
                mempl.Lastname = (string)dr.ItemArray[2];
                // MONTHLYSALARY must come back as decimal, and Pindex and deptindex as int, for
                // these casts to succeed. A NULL in any column, rem for example, throws on its
                // cast.
                mempl.Monthlysalary = (Decimal)dr.ItemArray[3];
                mempl.Street = (string)dr.ItemArray[4];
                mempl.Zipcode = (string)dr.ItemArray[5];
                mempl.City = (string)dr.ItemArray[6];
                mempl.Country = (string)dr.ItemArray[7];
                mempl.Mobile = (string)dr.ItemArray[8];
                mempl.Rem = (string)dr.ItemArray[9];
                mempl.Deptindex = (int)dr.ItemArray[10];
                mempl.newAttrib = false;
                mempl.modifyAttrib = false;
                empl.Add(mempl);
            }
            return oempl;
        }

        /// <summary>
        /// get all integer for departments from table employee
        /// </summary>
        /// <returns></returns>
        public static string SQL_getAbteilungenFromMitarbeiter()
        {
            return "SELECT DISTINCT DeptIndex FROM Employee;";
        }
        /// <summary>
        /// was department in use by employees?
        /// </summary>
        /// <param name="aindex"></param>
        /// <returns></returns>
        public static bool deptIsFKInEmployee(long aindex)
        {
            // The loop compares each distinct DeptIndex with aindex. Rows 1, 2, 5 with aindex 5
            // give true; with aindex 3 they give false.
            string sql = SQL_getAbteilungenFromMitarbeiter();
            Dbs dbs = Dbs.getInstance();
            DataTable dt = dbs.selectDBS(sql);
            // unknown after an error: counted as in use, so the branch is not deleted
            if (dt == null) return true;
            bool bret = false;
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                // The Int32 value widens to Int64 for the comparison with the long parameter. A
                // NULL deptindex arrives as DBNull and makes this cast throw.
                Int64 deptindex = (Int32)dr.ItemArray[0];
                if (deptindex == aindex)
                { bret = true; break; }
            }
            return bret;
        }
        /// <summary>
        /// get insert-Employee to Access
        /// </summary>
        /// <param name="empl"></param>
        /// <returns></returns>
        public static string getinsertEmployee2AccessSQL(Company.Models.ModelEmployee empl)
        {
            // Only builds the statement, and unlike insertModelEmployee it leaves out rem. The
            // salary is formatted with "#0.00", then any comma becomes a dot so a decimal-comma
            // culture still yields an SQL number. For example, 1234.5 under a German culture
            // becomes "1234,50" and then "1234.50". The format has no group separator, so the
            // decimal comma is the only one.
            return "INSERT INTO Employee(pindex, firstname, lastname, monthlysalary, street, zipcode, city, country, mobile, deptindex) Values (" + empl.Pindex + ", " +
                    empl.getFirstnameQuote() + ", " + empl.getLastnameQuote() + ", " + empl.Monthlysalary.ToString("#0.00").Replace(',', '.') + ", " +
                    empl.getStreetQuote() + ", " + empl.getZipcodeQuote() + ", " + empl.getCityQuote() + ", " + empl.getCountryQuote() + ", " +
                    empl.getMobileQuote() + ", " + empl.Deptindex + ");";
        }
        /// <summary>
        /// get insert-Department to Access
        /// </summary>
        /// <param name="dept"></param>
        /// <returns></returns>
        public static string getinsertDept2AccessSQL(Company.Models.ModelDept dept)
        {
            // Builds the same statement that insertModelDept executes; pindex comes from the
            // model, not from the database.
            return "INSERT INTO Department(pindex, city, country) Values (" + dept.Pindex + ", " + dept.getCityQuote() + ", " + dept.getCountryQuote() + ");";
        }

        /// <summary>
        /// get distinct department indexes of employees
        /// </summary>
        /// <returns></returns>
        public static string SQL_getEmployeesDeptIndex()
        {
            // Sorted ascending, so getEmployeesDeptIndex returns the indexes in order.
            return "SELECT distinct deptindex FROM Employee ORDER BY deptindex";
        }
        /// <summary>
        /// get employees dept-index  AS List<int>
        /// </summary>
        public static System.Collections.Generic.List<int> getEmployeesDeptIndex()
        {
            System.Collections.Generic.List<int> deptIndexes = new System.Collections.Generic.List<int>();
            string sql = SQL_getEmployeesDeptIndex();
            Dbs dbs = Dbs.getInstance();
            DataTable dt = dbs.selectDBS(sql);
            // On a query error the list comes back empty, the same as when no employee exists,
            // whereas deptIsFKInEmployee counts an error as "in use".
            if (dt == null) return deptIndexes;
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                deptIndexes.Add((int)dr.ItemArray[0]);
            }
            return deptIndexes;
        }

        /// <summary>
        /// No reference check happens here; deptIsFKInEmployee answers that separately. Errors
        /// surface only as modifyDBS's message box, and nothing is returned.
        /// </summary>
        public static void deleteModelDept(Company.Models.ModelDept dept)
        {
            Dbs db = Dbs.getInstance();
            string sql = "DELETE FROM Department WHERE pindex=" + dept.Pindex + ";";
            db.modifyDBS(sql);
        }
        /// <summary>
        /// insert Department
        /// </summary>
        /// <param name="dept"></param>
        public static void insertModelDept(Company.Models.ModelDept dept)
        {
            // Pindex is taken from the model as it stands; no key is generated here.
            Dbs db = Dbs.getInstance();
            string sql = "INSERT INTO Department(pindex, city, country) " +
                       "Values (" + dept.Pindex + ", " + dept.getCityQuote() + ", " + dept.getCountryQuote() + ");";
            db.modifyDBS(sql);
        }
        /// <summary>
        /// update Department
        /// </summary>
        /// <param name="dept"></param>
        public static void updateModelDept(Company.Models.ModelDept dept)
        {
            Dbs db = Dbs.getInstance();
            // Only city and country change. A pindex with no matching row updates nothing and
            // raises no error.
            string sql = "UPDATE Department " +
                         " SET " +
                         " city=" + dept.getCityQuote() + ", " +
                         " country=" + dept.getCountryQuote() + " " +
                         " WHERE pindex=" + dept.Pindex + ";";
            db.modifyDBS(sql);
        }

        public static void deleteModelEmployee(Company.Models.ModelEmployee empl)
        {
            Dbs db = Dbs.getInstance();
            // Removes one row by pindex; as with deleteModelDept, failures appear only as a
            // message box.
            string sql = "DELETE FROM Employee WHERE pindex=" + empl.Pindex + ";";
            db.modifyDBS(sql);
        }

        /// <summary>
        /// insert Employee
        /// </summary>
        /// <param name="empl"></param>
        public static void insertModelEmployee(Company.Models.ModelEmployee empl)
        {
            Dbs db = Dbs.getInstance();
            // Writes all eleven columns including rem. The salary is formatted as in
            // getinsertEmployee2AccessSQL.
            string sql = "INSERT INTO Employee(pindex, firstname, lastname, monthlysalary, street, zipcode, city, country, mobile, rem, deptindex) " +
                         "Values (" + empl.Pindex + ", " + empl.getFirstnameQuote() + ", " + empl.getLastnameQuote() + ", " +
                         empl.Monthlysalary.ToString("#0.00").Replace(',', '.') + ", " + empl.getStreetQuote() + ", " +
                         empl.getZipcodeQuote() + ", " + empl.getCityQuote() + ", " + empl.getCountryQuote() + ", " + empl.getMobileQuote() + ", " + empl.getRemQuote() + ", " +
                         empl.Deptindex + ");";
            db.modifyDBS(sql);
        }
        /// <summary>
        /// update Employee
        /// </summary>
        /// <param name="empl"></param>
        internal static void updateModelEmployee(Company.Models.ModelEmployee empl)
        {
            Dbs db = Dbs.getInstance();
            // Every column except pindex is overwritten from the model. "0.00" gives the same text
            // as "#0.00" here: 0.5 becomes "0.50".
            string sql = "UPDATE Employee " +
                         " SET " +
                         " firstname=" + empl.getFirstnameQuote() + ", " +
                         " lastname=" + empl.getLastnameQuote() + ", " +
                         " monthlysalary=" + empl.Monthlysalary.ToString("0.00").Replace(',', '.') + ", " +
                         " street=" + empl.getStreetQuote() + ", " +
                         " zipcode=" + empl.getZipcodeQuote() + ", " +
                         " city=" + empl.getCityQuote() + ", " +
                         " Country=" + empl.getCountryQuote() + ", " +
                         " mobile=" + empl.getMobileQuote() + ", " +
                         " rem=" + empl.getRemQuote() + ", " +
                         " deptindex=" + empl.Deptindex +
                         " WHERE pindex=" + empl.Pindex + ";";
            db.modifyDBS(sql);
        }
    }
}
