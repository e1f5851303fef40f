/*
 * Turns an employee's monthly salary into a background brush for data binding. Five bands split at
 * 1000, 2000, 3000 and 4000; red and green fall as salary rises while blue stays at 255. A value
 * that is not a ModelEmployee gets Brushes.White, and ConvertBack throws, so only one-way bindings
 * work.
 */
using Company.Models;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Company.Datagrid
{
    public class BgSalaryEmployee : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter != null)
            {
                Type t = parameter.GetType();
                Basis.Message(t.ToString(), "");
            }
            if (value is ModelEmployee)
            {
                ModelEmployee model = (ModelEmployee)value;
                // The bounds are strict: 999.99 falls in the first band, 1000 in the second and
                // 2500 in the third.
                if (model.Monthlysalary < 1000M) return new SolidColorBrush(Color.FromArgb(255, 240, 240, 255));
                else if (model.Monthlysalary < 2000M) return new SolidColorBrush(Color.FromArgb(255, 191, 191, 255));
                else if (model.Monthlysalary < 3000M) return new SolidColorBrush(Color.FromArgb(255, 140, 140, 255));
                else if (model.Monthlysalary < 4000M) return new SolidColorBrush(Color.FromArgb(255, 72, 72, 255));
                else return new SolidColorBrush(Color.FromArgb(255, 0, 0, 255));
            }
            else
                return Brushes.White;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
