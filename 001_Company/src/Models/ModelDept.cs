using System;

namespace Company.Models
{
    /// <summary>
    /// A branch (table Department)
    /// </summary>
    public class ModelDept
    {
        public bool newAttrib = true;
        public bool modifyAttrib = false;
        public bool isChecked = true;

        private String city;
        private String country;

        public static String[] CaptionItemArray = { "Nr", "Stadt", "Land" };

        public int Pindex { get; set; }

        public String City
        {
            get { return city; }
            set { city = value; modifyAttrib = true; }
        }

        public String Country
        {
            get { return country; }
            set { country = value; modifyAttrib = true; }
        }

        /// <summary>
        /// copy the values of src
        /// </summary>
        public void init(ModelDept src, bool modify)
        {
            Pindex = src.Pindex;
            City = src.City;
            Country = src.Country;
            modifyAttrib = modify;
        }

        /// <summary>
        /// a text as SQL literal, quotes doubled, null as empty text
        /// </summary>
        public static String quote(String s)
        {
            return "'" + (s ?? "").Replace("'", "''") + "'";
        }

        public String getCityQuote()
        {
            return quote(City);
        }

        public String getCountryQuote()
        {
            return quote(Country);
        }

        /// <summary>
        /// the columns of CaptionItemArray into a row of the Excel export
        /// </summary>
        public void insertinItemArray(object[] items)
        {
            items[0] = Pindex;
            items[1] = City;
            items[2] = Country;
        }

        public void insertinItemArray(int row, object[,] items)
        {
            items[row, 0] = Pindex;
            items[row, 1] = City;
            items[row, 2] = Country;
        }
    }
}
