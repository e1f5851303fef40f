/*
 * Holds one employee row with three flags that drive saving: newAttrib marks a row not yet in the
 * database, modifyAttrib a changed one, and isChecked whether the current filter shows it. Every
 * property setter except Pindex sets modifyAttrib, so any edit, whether from a dialog or a grid
 * cell, is noticed. The get...Quote methods turn the text fields into SQL literals through
 * ModelDept.quote.
 */
using System;

namespace Company.Models
{
    /// <summary>
    /// An employee (table Employee)
    /// </summary>
    public class ModelEmployee
    {
        /// <summary>
        /// Starts true; the collection's save2Database inserts such a row and then clears the flag.
        /// </summary>
        public bool newAttrib = true;
        public bool modifyAttrib = false;
        public bool isChecked = true;

        private String firstname;
        private String lastname;
        private decimal monthlysalary;
        private String street;
        private String zipcode;
        private String city;
        private String country;
        private String mobile;
        private String rem;
        private int deptindex;

        /// <summary>
        /// A plain property, so setting the key does not count as a change.
        /// </summary>
        public int Pindex { get; set; }
        public String Firstname { get { return firstname; } set { firstname = value; modifyAttrib = true; } }
        public String Lastname { get { return lastname; } set { lastname = value; modifyAttrib = true; } }
        public decimal Monthlysalary { get { return monthlysalary; } set { monthlysalary = value; modifyAttrib = true; } }
        public String Street { get { return street; } set { street = value; modifyAttrib = true; } }
        public String Zipcode { get { return zipcode; } set { zipcode = value; modifyAttrib = true; } }
        public String City { get { return city; } set { city = value; modifyAttrib = true; } }
        public String Country { get { return country; } set { country = value; modifyAttrib = true; } }
        public String Mobile { get { return mobile; } set { mobile = value; modifyAttrib = true; } }
        public String Rem { get { return rem; } set { rem = value; modifyAttrib = true; } }
        public int Deptindex { get { return deptindex; } set { deptindex = value; modifyAttrib = true; } }

        /// <summary>
        /// copy the values of src
        /// </summary>
        public void init(ModelEmployee src, bool modify)
        {
            Pindex = src.Pindex;
            Firstname = src.Firstname;
            Lastname = src.Lastname;
            Monthlysalary = src.Monthlysalary;
            Street = src.Street;
            Zipcode = src.Zipcode;
            City = src.City;
            Country = src.Country;
            Mobile = src.Mobile;
            Rem = src.Rem;
            Deptindex = src.Deptindex;
            // The setters above have just set modifyAttrib to true, so this line decides the flag:
            // false for a working copy, true when an edit is taken over.
            modifyAttrib = modify;
        }

        /// <summary>
        /// For example, a last name O'Neil becomes 'O''Neil', and null becomes ''.
        /// </summary>
        public String getFirstnameQuote() { return ModelDept.quote(Firstname); }
        public String getLastnameQuote() { return ModelDept.quote(Lastname); }
        public String getStreetQuote() { return ModelDept.quote(Street); }
        public String getZipcodeQuote() { return ModelDept.quote(Zipcode); }
        public String getCityQuote() { return ModelDept.quote(City); }
        public String getCountryQuote() { return ModelDept.quote(Country); }
        public String getMobileQuote() { return ModelDept.quote(Mobile); }
        public String getRemQuote() { return ModelDept.quote(Rem); }

        public override String ToString()
        {
            // Gives "Lastname, Firstname", so Doe and Jan give "Doe, Jan".
            return Lastname + ", " + Firstname;
        }
    }
}
