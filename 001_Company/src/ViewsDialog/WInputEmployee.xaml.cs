/*
 * Edits a ModelEmployee handed in by the caller. Window_Loaded copies its fields into the text
 * boxes and fills the branch ComboBox from the current departments; OK checks last name, first
 * name, salary and branch, then writes every trimmed value back into the same object and sets
 * Retcode. Esc leaves the object untouched. The depts list kept by Window_Loaded maps the selected
 * ComboBox index back to a department Pindex, so it must stay in the same order as the ItemsSource
 * built from it.
 */
using Company.DBS_Klassen;
using Company.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Company.ViewsDialog
{
    /// <summary>
    /// Input of an employee: edits the fields of the object handed in; Retcode is true only after OK
    /// </summary>
    public partial class WInputEmployee : Window
    {
        /// <summary>
        /// Read by the caller after the window has closed; stays false on Esc or when the window is
        /// closed another way.
        /// </summary>
        public bool Retcode = false;
        private ModelEmployee empl;
        /// <summary>
        /// Filled in Window_Loaded and used by bnOk_Click to turn the selected index into a Pindex.
        /// </summary>
        private List<ModelDept> depts;

        public WInputEmployee(Window owner, bool isNew, ModelEmployee empl)
        {
            InitializeComponent();
            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.empl = empl;
            Title = isNew ? "Neuer Mitarbeiter" : "Mitarbeiter bearbeiten";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            tFirstname.Text = empl.Firstname ?? "";
            tLastname.Text = empl.Lastname ?? "";
            // Shown with two decimals in the user's culture, e.g. 2500 becomes "2500,00" under a
            // German culture.
            tMonthlysalary.Text = empl.Monthlysalary.ToString("0.00", CultureInfo.CurrentCulture);
            tStreet.Text = empl.Street ?? "";
            tZipcode.Text = empl.Zipcode ?? "";
            tCity.Text = empl.City ?? "";
            tCountry.Text = empl.Country ?? "";
            tMobile.Text = empl.Mobile ?? "";
            tRem.Text = empl.Rem ?? "";

            // branches shown as "City, Country"; the index in the list is the index in the ComboBox
            depts = Dbs_QueriesExecute.getItemsFromDept().Items;
            cbDept.ItemsSource = depts.Select(d => d.City + ", " + d.Country).ToList();
            // FindIndex gives -1 when no branch has the employee's Deptindex, e.g. a new employee;
            // nothing is selected then and OK asks for a branch.
            cbDept.SelectedIndex = depts.FindIndex(d => d.Pindex == empl.Deptindex);
            tFirstname.Focus();
        }

        private void bnOk_Click(object sender, RoutedEventArgs e)
        {
            decimal salary;
            // The checks run in this order; the first failing one focuses its field and keeps the
            // dialog open, and nothing is written to empl until all pass.
            if (tLastname.Text.Trim().Length == 0)
            {
                Basis.ErrorMsg("Bitte geben Sie einen Nachnamen ein.", Title);
                tLastname.Focus();
                return;
            }
            if (tFirstname.Text.Trim().Length == 0)
            {
                Basis.ErrorMsg("Bitte geben Sie einen Vornamen ein.", Title);
                tFirstname.Focus();
                return;
            }
            if (!Check.tryDecimal(tMonthlysalary, out salary))
            {
                Basis.ErrorMsg("Das Monatsgehalt ist keine gültige Zahl.", Title);
                tMonthlysalary.Focus();
                return;
            }
            if (cbDept.SelectedIndex < 0)
            {
                Basis.ErrorMsg("Bitte wählen Sie eine Niederlassung aus.", Title);
                cbDept.Focus();
                return;
            }
            empl.Firstname = tFirstname.Text.Trim();
            empl.Lastname = tLastname.Text.Trim();
            empl.Monthlysalary = salary;
            empl.Street = tStreet.Text.Trim();
            empl.Zipcode = tZipcode.Text.Trim();
            empl.City = tCity.Text.Trim();
            empl.Country = tCountry.Text.Trim();
            empl.Mobile = tMobile.Text.Trim();
            empl.Rem = tRem.Text.Trim();
            // Same index in depts and in the ComboBox, so the chosen text maps to its branch's
            // Pindex.
            empl.Deptindex = depts[cbDept.SelectedIndex].Pindex;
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
