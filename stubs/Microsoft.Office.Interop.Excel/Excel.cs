// Stand-in for the Excel interop assembly, which NuGet does not serve; Excel itself is a host
// program and is not rebuilt. Only the members that the two programs call are here: a workbook
// with one sheet whose cell values are kept in memory. Nothing is shown on screen: Visible is kept
// as a flag, and Font and NumberFormat are kept on the range they were set on.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Workbooks Workbooks { get; }
        public Range ActiveCell { get; internal set; }
        public dynamic Selection { get; internal set; }
        public bool Visible { get; set; }

        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        /// <summary>the cells of the active sheet, addressed 1-based as [row, column]</summary>
        public Range Cells
        {
            get { return ((Worksheet)Workbooks.Active.ActiveSheet).Cells; }
        }
    }

    public class Workbooks
    {
        private readonly Application application;
        internal Workbook Active { get; private set; }

        internal Workbooks(Application application)
        {
            this.application = application;
        }

        public Workbook Add(object template = null)
        {
            Active = new Workbook(application);
            return Active;
        }
    }

    public class Workbook
    {
        public object ActiveSheet { get; }

        internal Workbook(Application application)
        {
            ActiveSheet = new Worksheet(application);
        }
    }

    public class Worksheet
    {
        internal readonly Application Application;
        internal readonly Dictionary<long, object> Values = new Dictionary<long, object>();

        internal Worksheet(Application application)
        {
            Application = application;
        }

        public Range Cells
        {
            get { return new Range(this, 1, 1, 1048576, 16384); }
        }

        /// <summary>a range by its address, e.g. "A2" or "A2:B11"</summary>
        public Indexer<string> Range
        {
            get { return new Indexer<string>((address, none) => parseAddress(address)); }
        }

        private Range parseAddress(string address)
        {
            string[] parts = address.Split(':');
            int[] first = parseCell(parts[0]);
            int[] last = parts.Length > 1 ? parseCell(parts[1]) : first;
            return new Range(this, first[0], first[1], last[0] - first[0] + 1, last[1] - first[1] + 1);
        }

        private static int[] parseCell(string cell)
        {
            int col = 0;
            int i = 0;
            for (; i < cell.Length && char.IsLetter(cell[i]); i++)
            {
                col = col * 26 + (char.ToUpper(cell[i]) - 'A' + 1);
            }
            return new[] { int.Parse(cell.Substring(i)), col };
        }
    }

    /// <summary>a property indexed like Excel's Range["A2"], Offset[r, c] and Resize[r, c]</summary>
    public class Indexer<T>
    {
        private readonly Func<T, T, Range> find;

        internal Indexer(Func<T, T, Range> find)
        {
            this.find = find;
        }

        public Range this[T first, T second = default(T)] { get { return find(first, second); } }
    }

    public class Range
    {
        private readonly Worksheet sheet;
        private readonly int Row;
        private readonly int Column;
        private readonly int rows;
        private readonly int columns;

        public Font Font { get; } = new Font();
        public object NumberFormat { get; set; }

        internal Range(Worksheet sheet, int row, int column, int rows, int columns)
        {
            this.sheet = sheet;
            Row = row;
            Column = column;
            this.rows = rows;
            this.columns = columns;
        }

        /// <summary>the cell [row, column] counted 1-based from the top left of this range; setting it sets the cell's value</summary>
        public dynamic this[object row, object column]
        {
            get { return new Range(sheet, Row + Convert.ToInt32(row) - 1, Column + Convert.ToInt32(column) - 1, 1, 1); }
            set { sheet.Values[key(Row + Convert.ToInt32(row) - 1, Column + Convert.ToInt32(column) - 1)] = value; }
        }

        public Indexer<int> Offset
        {
            get { return new Indexer<int>((r, c) => new Range(sheet, Row + r, Column + c, rows, columns)); }
        }

        public Indexer<int> Resize
        {
            get { return new Indexer<int>((r, c) => new Range(sheet, Row, Column, r, c)); }
        }

        /// <summary>
        /// the value of the top left cell; set with a one- or two-dimensional array, the array's
        /// values fill the range as far as both reach
        /// </summary>
        public object Value
        {
            get
            {
                object value;
                return sheet.Values.TryGetValue(key(Row, Column), out value) ? value : null;
            }
            set
            {
                if (value is object[,] block)
                {
                    for (int r = 0; r < Math.Min(rows, block.GetLength(0)); r++)
                        for (int c = 0; c < Math.Min(columns, block.GetLength(1)); c++)
                            sheet.Values[key(Row + r, Column + c)] = block[r, c];
                }
                else if (value is object[] line)
                {
                    for (int c = 0; c < Math.Min(columns, line.Length); c++)
                        sheet.Values[key(Row, Column + c)] = line[c];
                }
                else
                {
                    sheet.Values[key(Row, Column)] = value;
                }
            }
        }

        public object Select()
        {
            sheet.Application.Selection = this;
            sheet.Application.ActiveCell = new Range(sheet, Row, Column, 1, 1);
            return true;
        }

        private static long key(int row, int column)
        {
            return (long)row << 16 | (uint)column;
        }
    }

    public class Font
    {
        public object Size { get; set; }
        public object Bold { get; set; }
    }
}
