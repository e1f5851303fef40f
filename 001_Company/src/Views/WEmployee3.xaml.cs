/*
 * Shows the employees in an editable DataGrid, with insert, delete and filter driven by the
 * Navigatorbar. Cell edits write straight into the ModelEmployee setters, which set modifyAttrib,
 * so getModify sees them without extra code. Pindex cells cannot be edited, and an empty last name
 * cannot be committed. Changes are written by save2Database on OK, or on closing when the user
 * answers Yes.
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

namespace Company.Views {
    /// <summary>
    /// Interaktionslogik für WEmployee3.xaml: die Mitarbeiter im editierbaren DataGrid
    /// </summary>
    public partial class WEmployee3 : Window, INavigatorbar {
        private String dbtable = "WEmployee3";
        private ObservableCollection_Employee empl_class;
        private List<ModelEmployee> empl_Items;
        private String filter = "";
        private String[] filteritems = null;

        public WEmployee3(Window owner) {
            InitializeComponent();
            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // WPF formats bound values for en-US unless Language is set, so this makes the grid
            // show and parse values such as Monthlysalary in the user's culture.
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            empl_class = Dbs_QueriesExecute.getItemsFromEmployees(false);
            empl_Items = empl_class.Items;
            // Set in the constructor, before Window_Loaded; setFilter later replaces it with a
            // filtered list.
            datagrid.ItemsSource = empl_class.Items;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // The number 1 comes back in every call from the bar and is not used by the handlers
            // here.
            navibar.setDatabaseParent(this, 1);
            Title = "Anzahl: " + empl_Items.Count;
            navibar.setCount(empl_class.Items.Count, empl_class.Items.Count);
            Basis.setWindowPositionFromRegistry(this, Companyregistry.C_REG_ADR + "\\position", "table" + dbtable);
        }

        /// <summary>
        /// Reopens the input dialog on the same ModelEmployee until the user cancels or enters a
        /// last/first name pair not yet in the list.
        /// </summary>
        public void setInsert(int nr) {
            ModelEmployee empl_item = new ModelEmployee();
            bool repeat = true;
            while (repeat) {
                repeat = false;
                WInputEmployee wempl = new WInputEmployee(this, true, empl_item);
                wempl.ShowDialog();
                if (!wempl.Retcode) {
                    return;
                }
                for (int i = 0; i < empl_Items.Count; i++) {
                    // Names match ignoring case in the current culture, so "Müller" and "MÜLLER"
                    // count as the same employee.
                    if (String.Equals(empl_Items[i].Lastname, empl_item.Lastname, StringComparison.CurrentCultureIgnoreCase) && String.Equals(empl_Items[i].Firstname, empl_item.Firstname, StringComparison.CurrentCultureIgnoreCase)) {
                        MessageBox.Show("Der Mitarbeiter ist schon vorhanden.", "Neuer Eintrag", MessageBoxButton.OK, MessageBoxImage.Error);
                        repeat = true;
                        break;
                    }
                }
                if (repeat) { continue; }
                // The row keeps newAttrib true and so is inserted with a sequence key on saving.
                empl_Items.Add(empl_item);
                setFilter(1, filter);
            }
        }

        public void setDelete(int nr) {
            ModelEmployee empl = (ModelEmployee) datagrid.SelectedItem;
            if (empl != null) {
                if (Basis.readYesNo("Wollen Sie wirklich diesen Mitarbeiter löschen ?\r\nMitarbeiter: " + empl.Lastname + ", " + empl.Firstname, "Mitarbeiter löschen")) {
                    // Rows that were never saved are only dropped; saved ones are queued for
                    // deletion by save2Database.
                    empl_class.Delete(empl);
                    setFilter(1, filter);
                }
            }
        }

        /// <summary>
        /// Semicolon-separated prefixes must all match the start of the last name.
        /// An empty filter shows all rows.
        /// </summary>
        public void setFilter(int nr, String filter) {
            this.filter = filter;
            filteritems = filter.Split(';');

            int count = 0;
            foreach (ModelEmployee empl in empl_Items) {
                empl.isChecked = true;
                if (filter.Length > 0) {
                    foreach (String filteritem in filteritems) {
                        if (!empl.Lastname.StartsWith(filteritem)) empl.isChecked = false;
                    }
                }
                if (empl.isChecked) {
                    count++;
                }
            }
            // A list (not a lazy query), so the grid can still edit the rows.
            datagrid.ItemsSource = empl_Items.Where(empl => empl.isChecked).ToList();
            // Shows, for example, "3 von 10" when three of ten rows pass.
            navibar.setCount(count, empl_class.Items.Count);
        }

        private bool getModify() {
            bool modify = false;
            foreach (ModelEmployee empl in empl_Items) {
                if (empl.modifyAttrib) modify = true;
                if (empl.newAttrib) modify = true;
            }
            // Deleted rows have left empl_Items, so the queue of deletions is checked as well.
            if (empl_class.getDeleteItemsCount() > 0) modify = true;
            return modify;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            e.Cancel = false;
            if (getModify()) {
                MessageBoxResult dr = Basis.readYesNoCancel("Sollen die Änderungen gespeichert werden?", "Dialog beenden");
                // The answer No falls through both tests: nothing is saved and the window closes.
                if (dr == MessageBoxResult.Yes) {
                    empl_class.save2Database();
                }
                if (dr == MessageBoxResult.Cancel) {
                    // The window stays open, and its position is not stored.
                    e.Cancel = true;
                    return;
                }
            }
            Basis.writeWindowPosition2Registry(this, Companyregistry.C_REG_ADR + "\\position", "table" + dbtable);
        }

        private void bnOk_Click(object sender, RoutedEventArgs e) {
            if (getModify()) {
                // Afterwards every flag and the deletion queue are cleared, so the Closing handler
                // raised by Close does not ask again.
                empl_class.save2Database();
            }
            Close();
        }

        private void bnEsc_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void datagrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e) {
            // The header text is compared, so the key column stays at the value loaded or drawn
            // from the sequence.
            if (e.Column.Header.Equals("Pindex")) { e.Cancel = true; }
        }

        private void datagrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e) {
            // An empty last name cannot be committed; the cell stays in edit mode.
            if (e.EditAction == DataGridEditAction.Commit && e.Column.Header.Equals("Lastname")) {
                TextBox editingTextBox = e.EditingElement as TextBox;
                // Text of only spaces also counts as empty, since it is trimmed first.
                if (editingTextBox.Text.Trim().Length == 0) e.Cancel = true;
            }
        }
    }
}
