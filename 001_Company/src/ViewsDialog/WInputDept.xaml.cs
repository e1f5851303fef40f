using Company.Models;
using System;
using System.Windows;

namespace Company.ViewsDialog
{
    /// <summary>
    /// Input of a branch: edits City and Country of the object handed in; Retcode is true only after OK
    /// </summary>
    public partial class WInputDept : Window
    {
        public bool Retcode = false;
        private ModelDept dept;

        public WInputDept(Window owner, bool isNew, ModelDept dept)
        {
            InitializeComponent();
            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.dept = dept;
            Title = isNew ? "Neue Niederlassung" : "Niederlassung bearbeiten";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            tCity.Text = dept.City ?? "";
            tCountry.Text = dept.Country ?? "";
            tCity.Focus();
        }

        private void bnOk_Click(object sender, RoutedEventArgs e)
        {
            String city = tCity.Text.Trim();
            String country = tCountry.Text.Trim();
            if (city.Length == 0)
            {
                Basis.ErrorMsg("Bitte geben Sie eine Stadt ein.", Title);
                tCity.Focus();
                return;
            }
            if (country.Length == 0)
            {
                Basis.ErrorMsg("Bitte geben Sie ein Land ein.", Title);
                tCountry.Focus();
                return;
            }
            // the typed values go into the object handed in, so a caller that shows it again keeps them
            dept.City = city;
            dept.Country = country;
            Retcode = true;
            Close();
        }

        private void bnEsc_Click(object sender, RoutedEventArgs e)
        {
            Retcode = false;
            Close();
        }
    }
}
