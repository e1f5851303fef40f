using System;

namespace Company_Vorlesung.DBS_Klassen
{
    /// <summary>
    /// The schema of company.mdb as numbered updates: version 1 is the empty file
    /// </summary>
    public class UpdateSQL
    {
        private static String[] sqls =
        {
            "",
            "CREATE TABLE DBVERSION (dbVersion INTEGER);" +
            "INSERT INTO DBVERSION (dbVersion) VALUES (2);",
            "CREATE TABLE employee (pindex COUNTER PRIMARY KEY, firstname TEXT(50), lastname TEXT(50), monthlysalary CURRENCY, " +
            "street TEXT(50), zipcode TEXT(10), city TEXT(50), country TEXT(50), mobile TEXT(30), rem MEMO);"
        };

        /// <summary>
        /// number of the last version
        /// </summary>
        public static int AnzSQL = sqls.Length;

        /// <summary>
        /// SQL-Statements of the update to version i, separated by ';'
        /// </summary>
        public static String getSQL(int i)
        {
            return sqls[i - 1];
        }

        /// <summary>
        /// the update to version i has run
        /// </summary>
        public static void actionSQL(int i)
        {
            InstallRegistry.DbVersion = i;
        }
    }
}
