/*
 * Writes three cells through Export2EXCEL, then reads the file back word by word and checks each
 * record in turn, from the begin record to the end record.
 */
using System;
using System.IO;
using Company_Vorlesung;
using Xunit;

namespace Company.Tests
{
    public class VorlesungExportTests
    {
        [Fact]
        public void Export2EXCEL_writes_begin_label_integer_number_and_end_records()
        {
            string file = Path.GetTempFileName();
            try
            {
                Export2EXCEL export = new Export2EXCEL(file);
                export.openFile();
                // The first argument is the column and the second the row: Write(1, 2, 5) ends up
                // as row 2, column 1 in the integer record below.
                export.Write(0, 0, "abc");
                export.Write(1, 2, 5);
                // A decimal is written as a number record holding a double.
                export.Write(3, 4, 2500.5M);
                export.closeFile();

                using (BinaryReader r = new BinaryReader(File.OpenRead(file)))
                {
                    Assert.Equal(new ushort[] { 0x809, 8, 0, 0x10, 1, 0 }, words(r, 6));
                    // label: type, length 8 + 3 characters, row, column, format, length of the text
                    Assert.Equal(new ushort[] { 0x204, 11, 0, 0, 0, 3 }, words(r, 6));
                    Assert.Equal(new byte[] { (byte)'a', (byte)'b', (byte)'c' }, r.ReadBytes(3));
                    // integer: type, length 10, row 2, column 1, format, then the RK value 5 << 2 | 2
                    Assert.Equal(new ushort[] { 0x27E, 10, 2, 1, 0 }, words(r, 5));
                    Assert.Equal(22, r.ReadInt32());
                    // number: type, length 14 = row, column, format and the 8 bytes of a double
                    Assert.Equal(new ushort[] { 0x203, 14, 4, 3, 0 }, words(r, 5));
                    Assert.Equal(2500.5, r.ReadDouble());
                    Assert.Equal(new ushort[] { 0x0A, 0 }, words(r, 2));
                    // Nothing may follow the end record.
                    Assert.Equal(r.BaseStream.Length, r.BaseStream.Position);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// BinaryReader reads 16-bit values little-endian, the byte order the expected words are
        /// given in.
        /// </summary>
        private static ushort[] words(BinaryReader r, int n)
        {
            ushort[] w = new ushort[n];
            for (int i = 0; i < n; i++) w[i] = r.ReadUInt16();
            return w;
        }
    }
}
