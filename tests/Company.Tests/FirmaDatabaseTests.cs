/*
 * Gives each test its own embedded Firebird database built from the schema script, so rows and
 * sequence values never carry over; the constructor creates and opens it, Dispose closes and
 * deletes it, and the private helpers run statements and read result sets on that one connection.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Company.DBS_Klassen;
using Company.Models;
using FirebirdSql.Data.FirebirdClient;
using Xunit;

namespace Company.Tests
{
    /// <summary>
    /// The Firebird schema of db_company.txt on a database made by Dbs.createDatabase, filled and read
    /// through the program's own SQL builders. (Dbs.setDbs/selectDBS name WPF's MessageBox and cannot
    /// run here, so the statements go through a connection of the test's own.)
    /// </summary>
    public class FirmaDatabaseTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per fact, so the GUID gives each fact a file of its own.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "firma-" + Guid.NewGuid().ToString("N") + ".fdb");
        private readonly FbConnection cnn;

        public FirmaDatabaseTests()
        {
            Assert.True(Dbs.getInstance().createDatabase(file));
            // ServerType=1 selects the embedded server, which opens the file in-process without a
            // running service.
            cnn = new FbConnection("User=SYSDBA;Password=masterkey;Database=" + file + ";Dialect=3;Charset=NONE;ServerType=1");
            cnn.Open();
            string schema = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "db_company.txt"));
            // The script is cut at every semicolon and the non-blank pieces run in order, so no
            // statement may hold a semicolon of its own.
            foreach (string sql in schema.Split(';').Where(s => s.Trim().Length > 0))
                execute(sql);
        }

        /// <summary>
        /// The pools are cleared after closing because a pooled connection would keep the file open
        /// and the delete would fail.
        /// </summary>
        public void Dispose()
        {
            cnn.Dispose();
            FbConnection.ClearAllPools();
            File.Delete(file);
        }

        private void execute(string sql)
        {
            using (FbCommand cmd = new FbCommand(sql, cnn)) cmd.ExecuteNonQuery();
        }

        private DataTable select(string sql)
        {
            DataTable dt = new DataTable();
            new FbDataAdapter(sql, cnn).Fill(dt);
            return dt;
        }

        private static ModelEmployee employee(int pindex, string first, string last, decimal salary, int dept)
        {
            return new ModelEmployee { Pindex = pindex, Firstname = first, Lastname = last, Monthlysalary = salary, Street = "Hauptstr. 1", Zipcode = "10115", City = "Berlin", Country = "D", Mobile = "0170", Deptindex = dept };
        }

        /// <summary>
        /// Departments 1 and 2 go in before the employees that refer to them: employee 10 in
        /// department 1, and 11 and 12 in department 2. The apostrophe in the surname of 11 tests
        /// the quoting.
        /// </summary>
        private void fill()
        {
            execute(Dbs_QueriesExecute.getinsertDept2AccessSQL(new ModelDept { Pindex = 1, City = "Köln", Country = "D" }));
            execute(Dbs_QueriesExecute.getinsertDept2AccessSQL(new ModelDept { Pindex = 2, City = "Aachen", Country = "D" }));
            execute(Dbs_QueriesExecute.getinsertEmployee2AccessSQL(employee(10, "Ingo", "Schulz", 2500.5M, 1)));
            execute(Dbs_QueriesExecute.getinsertEmployee2AccessSQL(employee(11, "Sean", "O'Brien", 1800M, 2)));
            execute(Dbs_QueriesExecute.getinsertEmployee2AccessSQL(employee(12, "Anna", "Meier", 3100M, 2)));
        }

        [Fact]
        public void Rows_written_by_the_insert_builders_are_read_back_by_the_queries_with_the_types_the_loaders_cast_to()
        {
            fill();

            // Departments are sorted by city, so index 2 comes first, and the index reads as int.
            DataTable depts = select(Dbs_QueriesExecute.SQL_getDepartments());
            Assert.Equal(new object[] { 2, "Aachen", "D" }, depts.Rows[0].ItemArray);
            Assert.Equal(new object[] { 1, "Köln", "D" }, depts.Rows[1].ItemArray);

            DataTable byName = select(Dbs_QueriesExecute.SQL_getEmployees(false));
            Assert.Equal(new[] { "Meier", "O'Brien", "Schulz" }, byName.Rows.Cast<DataRow>().Select(r => (string)r.ItemArray[2]));
            object[] obrien = byName.Rows[1].ItemArray;
            Assert.Equal(11, (int)obrien[0]);
            Assert.Equal(1800M, (decimal)obrien[3]);
            // The casts check each column's .NET type; column 9 comes back as an empty string, not
            // DBNull.
            Assert.Equal("", (string)obrien[9]);
            Assert.Equal(2, (int)obrien[10]);

            DataTable byDept = select(Dbs_QueriesExecute.SQL_getEmployees(true));
            // With the flag, rows are ordered by department first and by last name second.
            Assert.Equal(new[] { "Schulz", "Meier", "O'Brien" }, byDept.Rows.Cast<DataRow>().Select(r => (string)r.ItemArray[2]));

            DataTable oneDept = select(Dbs_QueriesExecute.SQL_getEmployees(false, 2));
            // The department filter keeps 12 and 11, still ordered by last name.
            Assert.Equal(new[] { 12, 11 }, oneDept.Rows.Cast<DataRow>().Select(r => (int)r.ItemArray[0]));

            DataTable deptIndexes = select(Dbs_QueriesExecute.SQL_getEmployeesDeptIndex());
            Assert.Equal(new[] { 1, 2 }, deptIndexes.Rows.Cast<DataRow>().Select(r => (int)r.ItemArray[0]));
        }

        [Fact]
        public void Employees_exported_to_XML_are_read_back_by_the_import_and_to_JSON_with_their_values()
        {
            fill();
            DataTable employees = select(Dbs_QueriesExecute.SQL_getEmployees(false));
            string xml = file + ".xml";
            string json = file + ".json";
            try
            {
                // XML comes back with table name Employee and mixed-case column names, whereas the
                // JSON keeps the upper-case names Firebird gives unquoted identifiers.
                Dt2Export.Export2XML(xml, "Company", Dbs_QueriesExecute.TBL_Employee, employees);
                Assert.Equal("Company", System.Xml.Linq.XDocument.Load(xml).Root.Name.LocalName);

                DataTable back = Dt2Export.ImportXML(xml);
                Assert.Equal("Employee", back.TableName);
                Assert.Equal(3, back.Rows.Count);
                Assert.Equal(11, back.Rows[1]["Pindex"]);
                Assert.Equal("O'Brien", back.Rows[1]["Lastname"]);
                Assert.Equal(1800M, back.Rows[1]["Monthlysalary"]);

                Dt2Export.Export2JSon(json, employees);
                // Json.NET returns numbers as Int64 or Double, hence the conversion to decimal;
                // 2500.5 passes through a double exactly.
                DataTable fromJson = Newtonsoft.Json.JsonConvert.DeserializeObject<DataTable>(File.ReadAllText(json));
                Assert.Equal(3, fromJson.Rows.Count);
                Assert.Equal("O'Brien", fromJson.Rows[1]["LASTNAME"]);
                Assert.Equal(1800M, Convert.ToDecimal(fromJson.Rows[1]["MONTHLYSALARY"]));
                Assert.Equal(2500.5M, Convert.ToDecimal(fromJson.Rows[2]["MONTHLYSALARY"]));
            }
            finally
            {
                File.Delete(xml);
                File.Delete(json);
            }
        }

        [Fact]
        public void Each_table_has_its_own_sequence_for_new_keys()
        {
            // A fresh sequence yields 1 as a BIGINT, read as long; had both tables shared one
            // sequence, the second query would give 2.
            Assert.Equal(1L, (long)select("SELECT NEXT VALUE FOR " + ViewModels.ObservableCollection_Dept.SEQUENCE + " FROM RDB$DATABASE").Rows[0][0]);
            Assert.Equal(1L, (long)select("SELECT NEXT VALUE FOR " + ViewModels.ObservableCollection_Employee.SEQUENCE + " FROM RDB$DATABASE").Rows[0][0]);
        }
    }
}
