using System;
using System.Data;
using System.IO;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;

namespace Company.DBS_Klassen
{
    /// <summary>
    /// Export of a DataTable to Excel, XML and JSON, and the reading of an exported XML file
    /// </summary>
    public class Dt2Export
    {
        /// <summary>
        /// the column captions into row 1, the rows from row 2, then Excel is shown
        /// </summary>
        /// <param name="dt"></param>
        public static void Export2Excel(DataTable dt)
        {
            Application app = new Application();
            Workbook wb = app.Workbooks.Add();
            int n = dt.Columns.Count;

            for (int c = 0; c < n; c++)
            {
                app.Cells[1, c + 1] = dt.Columns[c].Caption;
            }

            Worksheet sheet = (Worksheet)wb.ActiveSheet;
            for (int r = 0; r < dt.Rows.Count; r++)
            {
                object[] items = dt.Rows[r].ItemArray;
                for (int c = 0; c < n; c++)
                {
                    if (items[c] == DBNull.Value) items[c] = null;
                }
                sheet.Range["A2"].Offset[r, 0].Resize[1, n].Value = items;
            }

            app.Visible = true;
        }

        /// <summary>
        /// write the table with its schema, so that a reader gets the column types back
        /// </summary>
        /// <param name="file"></param>
        /// <param name="rootName">name of the DataSet, the root element</param>
        /// <param name="tableName">name of the table, the element of each row</param>
        /// <param name="dt"></param>
        public static void Export2XML(String file, String rootName, String tableName, DataTable dt)
        {
            DataTable copy = dt.Copy();
            copy.TableName = tableName;
            using (DataSet ds = new DataSet(rootName))
            {
                ds.Tables.Add(copy);
                ds.WriteXml(file, XmlWriteMode.WriteSchema);
            }
        }

        /// <summary>
        /// write the table as JSON array of the rows
        /// </summary>
        /// <param name="file"></param>
        /// <param name="dt"></param>
        public static void Export2JSon(String file, DataTable dt)
        {
            File.WriteAllText(file, JsonConvert.SerializeObject(dt, Formatting.Indented));
        }

        /// <summary>
        /// read a file written by Export2XML; the first table, its TableName names the table
        /// </summary>
        /// <param name="file"></param>
        /// <returns>the table, or null if the file holds none</returns>
        public static DataTable ImportXML(String file)
        {
            DataSet ds = new DataSet();
            ds.ReadXml(file);
            if (ds.Tables.Count == 0)
            {
                return null;
            }
            return ds.Tables[0];
        }
    }
}
