using System;
using System.Globalization;
using System.Windows.Controls;

namespace Company
{
    /// <summary>
    /// Checks of input fields
    /// </summary>
    public class Check
    {
        /// <summary>
        /// the text of the box as decimal number; false if it is none
        /// </summary>
        public static bool tryDecimal(TextBox box, out decimal value)
        {
            return Decimal.TryParse(box.Text.Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out value);
        }
    }
}
