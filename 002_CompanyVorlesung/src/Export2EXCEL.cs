/*
 * Writes a binary worksheet file as a sequence of records, each a header of little-endian 16-bit
 * words plus an optional payload. openFile creates the file and writes the opening record, each
 * Write overload appends one cell, and closeFile writes the closing record and closes the streams,
 * so calls must come in that order.
 */
using System;
using System.IO;

namespace Company_Vorlesung
{
    public class Export2EXCEL
    {
        private FileStream fout;
        private BinaryWriter dout;
        private String sFilename = null;

        /// <summary>
        /// In each record header, word 0 is the record code and word 1 the byte count that follows
        /// it; the opening header's 8 counts its four remaining words.
        /// </summary>
        private UInt16[] CXlsBof = new UInt16[6];
        private UInt16[] CXlsEof = new UInt16[2];
        private UInt16[] CXlsString = new UInt16[6];
        private UInt16[] CXlsDouble = new UInt16[5];
        private UInt16[] CXlsInt = new UInt16[5];

        public Export2EXCEL(String sFilename)
        {
            this.sFilename = sFilename;

            CXlsBof[0] = 0x809; CXlsBof[1] = 8;     CXlsBof[2] = 0; CXlsBof[3] = 0x10; CXlsBof[4] = 1; CXlsBof[5] = 0;
            CXlsEof[0] = 0x0A; CXlsEof[1] = 0x00;
        }

        public void openFile()
        {
            fout = new FileStream(sFilename, FileMode.Create);
            dout = new BinaryWriter(fout);

            for (int i = 0; i < CXlsBof.Length; i++)
            {
                dout.Write(CXlsBof[i]);
            }
        }

        public void closeFile()
        {
            for (int i = 0; i < CXlsEof.Length; i++)
            {
                dout.Write(CXlsEof[i]);
            }
            dout.Close();
            fout.Close();
        }

        /// <summary>
        /// Each Write reuses the header arrays, so the row, column and length words left by the
        /// previous call are reset first; word 5 of the string header is not reset here, but
        /// Write(string) always sets it.
        /// </summary>
        private void ClearArrays()
        {
            CXlsString[0] = 0x204;
            CXlsString[1] = 0;
            CXlsString[2] = 0;
            CXlsString[3] = 0;
            CXlsString[4] = 0;

            CXlsDouble[0] = 0x203;
            CXlsDouble[1] = 14;
            CXlsDouble[2] = 0;
            CXlsDouble[3] = 0;
            CXlsDouble[4] = 0;

            CXlsInt[0] = 0x27E;
            // 10 counts the row, column and zero words (6 bytes) plus the 4-byte value written
            // after the header.
            CXlsInt[1] = 10;
            CXlsInt[2] = 0;
            CXlsInt[3] = 0;
            CXlsInt[4] = 0;
        }

        public void Write(int Col, int Row, int iValue)
        {
            ClearArrays();

            // Row and column are cast to 16 bits, so values above 65535 wrap.
            CXlsInt[2] = (UInt16)Row;
            CXlsInt[3] = (UInt16)Col;

            for (int i = 0; i < CXlsInt.Length; i++)
            {
                dout.Write(CXlsInt[i]);
            }
            // Shifts the value left two bits and sets the low two bits to binary 10, so 5 becomes
            // 22 and the top two bits of iValue are lost.
            int z = ((iValue << 2) | 0x02);
            dout.Write(z);
        }

        /// <summary>
        /// The decimal is converted to double, so digits beyond double precision are rounded.
        /// </summary>
        public void Write(int Col, int Row, decimal dValue)
        {
            ClearArrays();

            CXlsDouble[2] = (UInt16)Row;
            CXlsDouble[3] = (UInt16)Col;

            for (int i = 0; i < CXlsDouble.Length; i++)
            {
                dout.Write(CXlsDouble[i]);
            }
            // The record holds the 8 bytes of a double, as its length word of 14 declares.
            dout.Write((double)dValue);
        }

        public void Write(int Col, int Row, double dValue)
        {
            ClearArrays();

            CXlsDouble[2] = (UInt16)Row;
            CXlsDouble[3] = (UInt16)Col;

            for (int i = 0; i < CXlsDouble.Length; i++)
            {
                dout.Write(CXlsDouble[i]);
            }
            dout.Write(dValue);
        }

        public void Write(int Col, int Row, string sValue)
        {
            ClearArrays();

            int slen = sValue.Length;

            // Four words follow the code and length words (8 bytes), then one byte per character,
            // so "abc" gives a length of 11.
            CXlsString[1] = (UInt16)(8 + slen);
            CXlsString[2] = (UInt16)Row;
            CXlsString[3] = (UInt16)Col;
            CXlsString[5] = (UInt16)slen;

            for (int i = 0; i < CXlsString.Length; i++)
            {
                dout.Write(CXlsString[i]);
            }

            char[] a = sValue.ToCharArray();

            for (int i = 0; i < a.Length; i++)
            {
                // Only the low byte of each char is written, so characters above U+00FF keep only
                // their lower 8 bits.
                dout.Write((byte)a[i]);
            }
        }
    }
}
