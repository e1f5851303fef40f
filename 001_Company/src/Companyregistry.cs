using System;

namespace Company
{
    /// <summary>
    /// Registry entries of the program
    /// </summary>
    public class Companyregistry
    {
        public static String C_REG_ADR = @"SOFTWARE\COMPANY\FIRMA";
        public static String C_REG_PRJNAME = "Datenbank";

        /// <summary>
        /// folder of the database that is open
        /// </summary>
        public static void setDatabasePath(String path)
        {
            Basis.WriteRegString(C_REG_ADR, "Datenbankpfad", path);
        }

        /// <summary>
        /// font size of headers, set in the options
        /// </summary>
        public static int HeaderFont
        {
            get { int size = Basis.ReadRegInt(C_REG_ADR, "HeaderFont"); return size > 0 ? size : 14; }
            set { Basis.WriteRegInt(C_REG_ADR, "HeaderFont", value); }
        }

        /// <summary>
        /// font size of texts, set in the options
        /// </summary>
        public static int NormalFont
        {
            get { int size = Basis.ReadRegInt(C_REG_ADR, "NormalFont"); return size > 0 ? size : 12; }
            set { Basis.WriteRegInt(C_REG_ADR, "NormalFont", value); }
        }
    }
}
