/*
 * Shows the employees in a read-only grid and lets the user add, edit by double-click, delete and
 * filter them, all in memory on the rows of an ObservableCollection_Employee. Insert and edit go
 * through WInputEmployee and are refused while the last and first name match another row. The
 * Navigatorbar calls back setInsert, setDelete and setFilter. Changes reach the database only
 * through save2Database, on OK or on closing with Yes.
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

namespace Company.Views {
    /// <summary>
    /// Interaktionslogik für WEmployee1.xaml
    /// </summary>
    public partial class WEmployee1 : Window, INavigatorbar {
        private ObservableCollection_Employee empl_class;
        private List<ModelEmployee> empl_Items;
        /// <summary>
        /// Part of the registry value name under which the window position is kept:
        /// "tableWEmployee1".
        /// </summary>
        private string dbtable = "WEmployee1";
        /// <summary>
        /// The last filter text, reapplied after each insert, delete and edit so the grid and the
        /// count stay current.
        /// </summary>
        private string filter = "";
        private string[] filteritems = null;

        public WEmployee1(Window owner) {
            InitializeComponent();
            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // empl_Items is the same List as empl_class.Items, so rows added through it are seen
            // by save2Database.
            empl_class = Dbs_QueriesExecute.getItemsFromEmployees(false);
            empl_Items = empl_class.Items;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            navibar.setDatabaseParent(this, 1);
            // The title keeps the count from loading and is not updated by later inserts or
            // deletes.
            Title = "Anzahl: " + empl_Items.Count;
            datagrid.ToolTip = "Bearbeiten mit einem Doppelklick";
            datagrid.IsReadOnly = true;
            datagrid.CanUserAddRows = false;
            datagrid.CanUserDeleteRows = false;
            datagrid.CanUserResizeColumns = true;
            datagrid.CanUserSortColumns = true;

            datagrid.ItemsSource = empl_class.Items;
            navibar.setCount(empl_class.Items.Count, empl_class.Items.Count);
            // Restores the position that Window_Closing stored at the last close.
            Basis.setWindowPositionFromRegistry(this, Companyregistry.C_REG_ADR + "\\position", "table" + dbtable);
        }

        public void setInsert(int nr) {
            ModelEmployee neuItem = new ModelEmployee();

            // After a duplicate warning the dialog is shown again with the same object, so the
            // entries stay in place. Cancel leaves without adding anything.
            bool repeat = true;
            while (repeat) {
                repeat = false;
                WInputEmployee dlg = new WInputEmployee(this, true, neuItem);
                dlg.ShowDialog();
                if (!dlg.Retcode) return;
                for (int i = 0; i < empl_Items.Count; i++) {
                    // Duplicates are judged by last and first name together, ignoring case.
                    if (String.Equals(empl_Items[i].Lastname, neuItem.Lastname, StringComparison.CurrentCultureIgnoreCase) && String.Equals(empl_Items[i].Firstname, neuItem.Firstname, StringComparison.CurrentCultureIgnoreCase)) {
                        MessageBox.Show("Der Mitarbeiter ist schon vorhanden.", "Neuer Eintrag", MessageBoxButton.OK, MessageBoxImage.Hand);
                        repeat = true;
                        break;
                    }
                }
                if (repeat) {
                    continue;
                }
                // The new row still has newAttrib true and Pindex 0; its key is drawn from the
                // sequence only on saving.
                empl_Items.Add(neuItem);
                setFilter(1, filter);
            }
        }

        public void setDelete(int nr) {
            // SelectedItem is null when no row is selected, and then nothing happens.
            ModelEmployee empl = (ModelEmployee) datagrid.SelectedItem;
            if (empl != null) {
                if (Basis.readYesNo("Wollen Sie wirklich diesen Mitarbeiter löschen ?\r\nMitarbeiter: " + empl.Lastname + ", " + empl.Firstname, "Mitarbeiter löschen")) {
                    // A row that was never saved is only dropped from the list; a saved one is
                    // also queued for deletion.
                    empl_class.Delete(empl);
                    setFilter(1, filter);
                }
            }
        }

        private void datagrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if (datagrid.SelectedIndex >= 0) {
                ModelEmployee empl = (ModelEmployee) datagrid.SelectedItem;
                LEmployee.Content = empl.Lastname + ", " + empl.Firstname;
            }
        }

        private void datagrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (datagrid.SelectedIndex >= 0) {
                bool repeat = true;
                ModelEmployee empl = (ModelEmployee) datagrid.SelectedItem;
                // Edits go to this copy, so a cancelled dialog leaves the row in the grid
                // unchanged.
                ModelEmployee emplNeu = new ModelEmployee();

                while (repeat) {
                    // Each retry starts again from the stored row; edits rejected as duplicates
                    // are discarded.
                    emplNeu.init(empl, false);
                    WInputEmployee dlg = new WInputEmployee(this, false, emplNeu);
                    dlg.ShowDialog();
                    if (!dlg.Retcode) return;
                    repeat = false;
                    // Here the names are compared with ==, so a duplicate must also match in case.
                    for (int i = 0; i < empl_Items.Count; i++) {
                        // The edited row itself is skipped by Pindex.
                        if (empl_Items[i].Pindex != emplNeu.Pindex)
                            if (emplNeu.Lastname == empl_Items[i].Lastname && emplNeu.Firstname == empl_Items[i].Firstname) {
                                MessageBox.Show("Der Mitarbeiter ist schon vorhanden.", "Eintrag bearbeiten", MessageBoxButton.OK, MessageBoxImage.Hand);
                                repeat = true;
                                break;
                            }
                    }
                    if (!repeat) {
                        // init with true marks the row changed even if no field was altered, so it
                        // is written on saving.
                        empl.init(emplNeu, true);
                        datagrid.Items.Refresh();
                        datagrid.Focus();
                        // The handler ignores its arguments and only rewrites the name label from
                        // the selected row.
                        datagrid_SelectionChanged(null, null);
                        setFilter(1, filter);
                    }
                }
            }
        }

        public void setFilter(int nr, String filter) {
            this.filter = filter;
            // Several prefixes can be separated by ';'; a last name must start with every one.
            filteritems = filter.Split(';');
            int cnt = 0;

            foreach (ModelEmployee empl in empl_Items) {
                empl.isChecked = true;
                if (filter.Length > 0) {
                    foreach (String filteritem in filteritems) {
                        // StartsWith compares case-sensitively in the current culture. The filter
                        // "Mü;Mül" keeps "Müller" but hides "Mahler" and "müller"; a trailing ";"
                        // adds an empty prefix, which every name starts with.
                        if (!empl.Lastname.StartsWith(filteritem)) empl.isChecked = false;
                    }
                }
                if (empl.isChecked) {
                    cnt++;
                }
            }
            // Only rows with isChecked set are shown; the bar then compares their count with all
            // rows in the list.
            datagrid.ItemsSource = empl_Items.Where(empl => empl.isChecked);
            navibar.setCount(cnt, empl_class.Items.Count);
        }

        /// <summary>
        /// New and changed rows are found through their flags.
        /// </summary>
        private bool getModify() {
            bool anyChanged = false;
            foreach (ModelEmployee empl in empl_Items) {
                if (empl.modifyAttrib) anyChanged = true;
                if (empl.newAttrib) anyChanged = true;
            }
            // Deleted items are no longer in empl_Items, so they are counted separately.
            if (empl_class.getDeleteItemsCount() > 0) anyChanged = true;
            return anyChanged;
        }

        private void bnOk_Click(object sender, RoutedEventArgs e) {
            if (getModify()) {
                // save2Database clears every flag and the pending deletions, so the Closing
                // handler raised by Close finds nothing to save and only stores the position.
                empl_class.save2Database();
            }
            Close();
        }

        private void bnEsc_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            e.Cancel = false;
            if (getModify()) {
                // Yes saves, No closes without saving, and Cancel keeps the window open.
                MessageBoxResult ret = Basis.readYesNoCancel("Sollen die Änderungen gespeichert werden?", "Dialog beenden");
                switch (ret) {
                case MessageBoxResult.Yes:
                    empl_class.save2Database();
                    break;
                // Returning here skips storing the window position, since the window stays open.
                case MessageBoxResult.Cancel:
                    e.Cancel = true;
                    return;
                default:
                    break;
                }
            }
            // Stored under the same key and name read in Window_Loaded, so the next opening
            // restores this position.
            Basis.writeWindowPosition2Registry(this, Companyregistry.C_REG_ADR + "\\position", "table" + dbtable);
        }
    }
}
