/*
 * Shows the branches (departments) in a master grid and, for the selected branch, its employees in
 * a detail grid. Rows are edited only through the WInputDept and WInputEmployee dialogs, and each
 * edit is checked against the loaded rows for duplicates. The navigation bar drives insert,
 * delete, filter and cancel through the public set methods, all of which ignore their nr argument.
 * Employee edits are saved as soon as each dialog is accepted. Branch changes stay in memory until
 * OK or closing, and are saved only when getModify reports new, modified or deleted rows.
 */
using Company.DBS_Klassen;
using Company.Models;
using Company.UserControls;
using Company.ViewModels;
using Company.ViewsDialog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Company.Views
{
    public partial class WMasterDetails : Window, INavigatorbar, IError, System.ComponentModel.INotifyPropertyChanged
    {



        // Event definieren
        private void NotifyPropertyChanged(String p)
        {
            // Listeners receive datagridDept as the sender, not this window.
            if (PropertyChanged != null)
                // Event ausloesen
                PropertyChanged(datagridDept, new System.ComponentModel.PropertyChangedEventArgs(p));
        }

        // Event vom Typ PropertyChanged erzeugen
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Branch collection loaded once in the constructor; it owns the deletions and the save to
        /// the database.
        /// </summary>
        private ObservableCollection_Dept dept_class;
        private List<ModelDept> dept_Items;
        /// <summary>
        /// Last filter text, kept so setInsert and setDelete can reapply it after changing the
        /// list.
        /// </summary>
        private string filter = "";
        /// <summary>
        /// Employees of the currently selected branch, replaced on every branch selection.
        /// </summary>
        private ObservableCollection_Employee empl_class = null;
        private List<ModelEmployee> empl_Items = null;
        private string[] filteritems = null;

        public WMasterDetails(Window owner)
        {
            InitializeComponent();

            Owner = owner;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Niederlassungen aus der Datenbank holen
            dept_class = Dbs_QueriesExecute.getItemsFromDept();
            // dept_Items is the list that setInsert, setFilter and getModify work on.
            dept_Items = dept_class.Items;

            //  Binding
            datagridDept.ItemsSource = dept_class.Items;
        }

        // Das Control laden
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // das Control über das Setting benachrichtigen
            navibar.setDatabaseParent(this, 1);

            // Fenstertitel richtig setzen mit Anzahl der Items
            Title = "Anzahl: " + dept_Items.Count;

            // Column indexes 0 to 2 are set directly, so both grids need at least three columns
            // when the window loads.
            datagridDept.Columns[0].Width = 100;
            datagridDept.Columns[2].Width = 50;

            datagridDept.Columns[1].Width = 300;


            datagridDept.ToolTip = "Bearbeiten mit einem Doppelklick";
            datagridDept.IsReadOnly = true;
            datagridDept.CanUserAddRows = false;
            datagridDept.CanUserDeleteRows = false;
            datagridDept.CanUserResizeColumns = true;
            datagridDept.CanUserSortColumns = true;

            datagridEmpl.Columns[0].Width = 100;
            datagridEmpl.Columns[1].Width = 200;
            datagridEmpl.Columns[2].Width = 50;

            datagridEmpl.ToolTip = "Bearbeiten mit einem Doppelklick";
            datagridEmpl.IsReadOnly = true;
            datagridEmpl.CanUserAddRows = false;
            datagridEmpl.CanUserDeleteRows = false;
            datagridEmpl.CanUserResizeColumns = true;
            datagridEmpl.CanUserSortColumns = true;


        }

        // Button im Error wird gesperrt
        public void setError(bool error)
        {
            // The navigation bar reports input errors here, and OK stays disabled while one is
            // present.
            bnOk.IsEnabled = !error;
        }

        private void datagridDept_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No selection: the detail grid keeps the employees of the previous branch.
            if (datagridDept.SelectedIndex < 0) return;

            // The selected row itself: with a filter or a sort the grid index differs from dept_Items.
            ModelDept m_dept = (ModelDept)datagridDept.SelectedItem;

            LDepartment.Content = m_dept.City + ", " + m_dept.Country;
            // The employees are loaded fresh for the branch's Pindex each time; the null arguments
            // passed from the branch double-click are never read.
            empl_class = Dbs_QueriesExecute.getItemsFromEmployees(false, m_dept.Pindex);
            empl_Items = empl_class.Items;

            datagridEmpl.ItemsSource = empl_class.Items;
        }

        // neuer Datensatz
        public void setInsert(int nr)
        {
            ModelDept m_dept = new ModelDept();

            // Each pass reopens the dialog with the same m_dept, so after a duplicate message the
            // user corrects the values already entered.
            bool error = true;
            while (error)
            {
                error = false;
                WInputDept item = new WInputDept(this, true, m_dept);
                item.ShowDialog();
                // Cancelling the dialog leaves without adding anything.
                if (!item.Retcode) return;

                // Both sides are compared in upper case, so "Berlin"/"de" matches an existing
                // "BERLIN"/"DE".
                string city = m_dept.City == null ? null : m_dept.City.ToUpper();
                string country = m_dept.Country == null ? null : m_dept.Country.ToUpper();

                for (int i = 0; i < dept_Items.Count; i++)
                {
                    if (dept_Items[i].City.ToUpper().Equals(city) && dept_Items[i].Country.ToUpper().Equals(country))
                    {
                        MessageBox.Show("Die Niederlassung ist schon vorhanden.", "Neuer Eintrag", MessageBoxButton.OK, MessageBoxImage.Hand);
                        error = true;
                        break;
                    }
                }
                if (error) continue;

                error = false;

                // The loop ends after this pass because error stays false. Reapplying the filter
                // rebinds the grid, so the new row is shown.
                dept_Items.Add(m_dept);
                setFilter(1, filter);
            }
        }

        private void datagridEmpl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            int index = datagridEmpl.SelectedIndex;
            if (index < 0) return;
            bool error = true;
            // The dialog edits the copy m_empl; the grid row is only overwritten after the
            // duplicate check passes.
            ModelEmployee m_empl_orig = (ModelEmployee)datagridEmpl.SelectedItem;
            ModelEmployee m_empl = new ModelEmployee();

            while (error)
            {
                // The copy is refilled from the stored row on every pass, so a rejected edit
                // restarts from the saved values.
                m_empl.init(m_empl_orig, false);
                WInputEmployee item = new WInputEmployee(this, false, m_empl);
                item.ShowDialog();
                if (!item.Retcode) return;

                error = false;
                for (int i = 0; i < empl_Items.Count; i++)
                {
                    // A row with the same Pindex is the one being edited and is skipped. Names are
                    // compared exactly with ==, so "Meier" and "MEIER" count as different.
                    if ( empl_Items[i].Pindex != m_empl.Pindex && m_empl.Lastname == empl_Items[i].Lastname && m_empl.Firstname == empl_Items[i].Firstname)
                    {
                        MessageBox.Show("Der Mitarbeiter ist schon vorhanden.", "Neuer Eintrag", MessageBoxButton.OK, MessageBoxImage.Hand);
                        error = true;
                        break;
                    }

                }


                if (error) continue;

                // The employee collection is written to the database at once, unlike branch edits,
                // which wait for OK or closing.
                m_empl_orig.init(m_empl, true);
                empl_class.save2Database();

                // Refresh redraws the rows, because the edited object stays in the list and only
                // its fields change.
                datagridEmpl.Items.Refresh();
                datagridEmpl.Focus();
            }
        }

        private void datagridDept_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            int index = datagridDept.SelectedIndex;
            if (index < 0) return;
            bool error = true;
            // Same copy, check and write-back pattern as the employee double-click, but nothing is
            // saved here.
            ModelDept mDept = (ModelDept)datagridDept.SelectedItem;
            ModelDept m_dept = new ModelDept();

            while (error)
            {
                m_dept.init(mDept, false);
                WInputDept item = new WInputDept(this, false, m_dept);
                item.ShowDialog();
                if (!item.Retcode) return;

                error = false;
                for (int i = 0; i < dept_Items.Count; i++)
                {
                    // Unlike setInsert, City and Country are compared case-sensitively here.
                    if (dept_Items[i].Pindex != m_dept.Pindex && m_dept.City == dept_Items[i].City && m_dept.Country == dept_Items[i].Country)
                    {
                        MessageBox.Show("Die Niederlassung ist schon vorhanden.", "Eintrag bearbeiten", MessageBoxButton.OK, MessageBoxImage.Hand);
                        error = true;
                        break;
                    }

                }

                if (error) continue;

                // Copies the edited values back into the row object the grid shows.
                mDept.init(m_dept, true);

                datagridDept.Items.Refresh();
                datagridDept.Focus();
                // Mitarbeiter refreshen 
                datagridDept_SelectionChanged(null, null);
            }
        }


        // Datensatz löschen
        public void setDelete(int nr)
        {
            // Null when no row is selected, in which case nothing happens.
            ModelDept dept = (ModelDept)datagridDept.SelectedItem;

            // der Datensatz wird nur gelöscht, wenn noch keine Mitarbeiter eingetragen sind
             if (dept != null)
            {
                // A branch that is still referenced by employees is never removed.
                bool vorhanden = Dbs_QueriesExecute.deptIsFKInEmployee(dept.Pindex);

                if (vorhanden)
                {
                    Basis.Message("Diese Abteilung darf nicht gelöscht werden, da sie noch verwendet wird", "Hinweis");
                }
                else
                {
                    // war der Benutzer einverstanden
                    if (Basis.readYesNo("Wollen Sie wirklich diese Abteilung löschen ?\r\nAbteilung: " + dept.City
                        + " (" + dept.Country + ")", "Abteilung löschen"))
                    {

                        // Delete goes through dept_class, which counts deletions for getModify.
                        // setFilter then rebinds the grid so the removed row disappears.
                        dept_class.Delete(dept);
                        setFilter(1, filter);
                    }
                }


            }
        }

        // neu laden
        public void setCancel(int nr)
        {
            // the rows are ModelDept objects, edited only through the dialogs: a grid edit of a
            // DataRowView is all there is to cancel
            (datagridDept.SelectedItem as System.Data.DataRowView)?.Row.CancelEdit();



        }

        // Filtern im Control
        public void setFilter(int nr, string filter)
        {
            // Stored so the same filter can be reapplied after an insert or delete.
            this.filter = filter;
            string[] Separators = new string[] { ";" };
            // Liste aus Zeichenfolgen zu filtern
            filteritems = filter.Split(Separators, StringSplitOptions.None);

            // alle Einträge markieren, die zum Filter passen
            foreach (ModelDept m_dept in dept_Items)
            {
                m_dept.isChecked = true;
                if (filter.Length > 0)
                {
                    foreach (string s in filteritems)
                    {
                        // Each part must be a case-sensitive prefix of City. With "Ber;Be",
                        // "Berlin" passes; with "Ber;Mu", no city can pass.
                        if (!m_dept.City.StartsWith(s)) m_dept.isChecked = false;
                    }
                }
            }

            // Filtern über Linq
            datagridDept.ItemsSource = dept_Items.Where(dept => dept.isChecked);
        }

        /// <summary>
        /// True when any row is new or modified, or a deletion is pending in dept_class. Unchanged
        /// data needs no prompt and no save.
        /// </summary>
        private bool getModify()
        {
            bool modify = false;

            // nachsehen ob sich die Daten geändert haben
            foreach (ModelDept m_dept in dept_Items)
            {
                if (m_dept.modifyAttrib) modify = true;
                if (m_dept.newAttrib) modify = true;
            }
            if (dept_class.getDeleteItemsCount() > 0) modify = true;
            return modify;



        }
        // Dialog wird geschlossen
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing proceeds unless the user picks Cancel in the prompt below.
            e.Cancel = false;

            if (getModify())
            {
                // nachfragen ob gespeichert werder soll
                MessageBoxResult result = Basis.readYesNoCancel("Sollen die Änderungen gespeichert werden?", "Dialog beenden");
                if (result == MessageBoxResult.Yes)
                {
                    // wenn Ja erkannt wird der Dialog geschlossen und der Datensatz gesichert
                    dept_class.save2Database();
                }
                else if (result == MessageBoxResult.No)
                {
                    // wenn Nein erkannt wird der Dialog geschlossen und der Datensatz verworfen
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    // wenn Cancel erkannt wird der Dialog weiter geöffnet
                    e.Cancel = true;

                }

            }
        }

        // mit OK geschlossen wird der Datensatz gesichert
        private void bnOk_Click(object sender, RoutedEventArgs e)
        {
            if (getModify())
            {
                dept_class.save2Database();

            }
            // Close raises Window_Closing, which runs getModify again.
            this.Close();

        }

        // ohne OK geschlossen wird der Datensatz verworfen
        private void bnEsc_Click(object sender, RoutedEventArgs e)
        {

            // Window_Closing still runs, so pending branch changes trigger the save prompt here
            // too.
            Close();

        }


    }
}
