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
        private string dbtable = "WEmployee1";
        private string filter = "";
        private string[] filteritems = null;

        public WEmployee1(Window owner) {
            InitializeComponent();
            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            empl_class = Dbs_QueriesExecute.getItemsFromEmployees(false);
            empl_Items = empl_class.Items;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            navibar.setDatabaseParent(this, 1);
            Title = "Anzahl: " + empl_Items.Count;
            datagrid.ToolTip = "Bearbeiten mit einem Doppelklick";
            datagrid.IsReadOnly = true;
            datagrid.CanUserAddRows = false;
            datagrid.CanUserDeleteRows = false;
            datagrid.CanUserResizeColumns = true;
            datagrid.CanUserSortColumns = true;

            datagrid.ItemsSource = empl_class.Items;
            navibar.setCount(empl_class.Items.Count, empl_class.Items.Count);
            Basis.setWindowPositionFromRegistry(this, Companyregistry.C_REG_ADR + "\\position", "table" + dbtable);
        }

        public void setInsert(int nr) {
            ModelEmployee neuItem = new ModelEmployee();

            // After a duplicate warning the dialog is shown again with the same object, so the
            // entries stay in place. Cancel leaves without adding anything.
            bool runnn = true;
            while (runnn) {
                runnn = false;
                WInputEmployee measure = new WInputEmployee(this, true, neuItem);
                measure.ShowDialog();
                if (!measure.Retcode) return;
                for (int i = 0; i < empl_Items.Count; i++) {
                    // Duplicates are judged by last and first name together, ignoring case.
                    if (String.Equals(empl_Items[i].Lastname, neuItem.Lastname, StringComparison.CurrentCultureIgnoreCase) && String.Equals(empl_Items[i].Firstname, neuItem.Firstname, StringComparison.CurrentCultureIgnoreCase)) {
                        MessageBox.Show("Der Mitarbeiter ist schon vorhanden.", "Neuer Eintrag", MessageBoxButton.OK, MessageBoxImage.Hand);
                        runnn = true;
                        break;
                    }
                }
                if (runnn) {
                    continue;
                }
                empl_Items.Add(neuItem);
                setFilter(1, filter);
            }
        }

        public void setDelete(int nr) {
            ModelEmployee measure = (ModelEmployee) datagrid.SelectedItem;
            if (measure != null) {
                if (Basis.readYesNo("Wollen Sie wirklich diesen Mitarbeiter löschen ?\r\nMitarbeiter: " + measure.Lastname + ", " + measure.Firstname, "Mitarbeiter löschen")) {
                    empl_class.Delete(measure);
                    setFilter(1, filter);
                }
            }
        }

        private void datagrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if (datagrid.SelectedIndex >= 0) {
                ModelEmployee measure = (ModelEmployee) datagrid.SelectedItem;
                LEmployee.Content = measure.Lastname + ", " + measure.Firstname;
            }
        }

        private void datagrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (datagrid.SelectedIndex >= 0) {
                bool runnn = true;
                ModelEmployee measure = (ModelEmployee) datagrid.SelectedItem;
                ModelEmployee measureNeu = new ModelEmployee();

                while (runnn) {
                    // Each retry starts again from the stored row; edits rejected as duplicates
                    // are discarded.
                    measureNeu.init(measure, false);
                    WInputEmployee measureDlg = new WInputEmployee(this, false, measureNeu);
                    measureDlg.ShowDialog();
                    if (!measureDlg.Retcode) return;
                    runnn = false;
                    for (int i = 0; i < empl_Items.Count; i++) {
                        // The edited row itself is skipped by Pindex.
                        if (empl_Items[i].Pindex != measureNeu.Pindex)
                            if (measureNeu.Lastname == empl_Items[i].Lastname && measureNeu.Firstname == empl_Items[i].Firstname) {
                                MessageBox.Show("Der Mitarbeiter ist schon vorhanden.", "Eintrag bearbeiten", MessageBoxButton.OK, MessageBoxImage.Hand);
                                runnn = true;
                                break;
                            }
                    }
                    if (!runnn) {
                        measure.init(measureNeu, true);
                        datagrid.Items.Refresh();
                        datagrid.Focus();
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
                        if (!empl.Lastname.StartsWith(filteritem)) empl.isChecked = false;
                    }
                }
                if (empl.isChecked) {
                    cnt++;
                }
            }
            datagrid.ItemsSource = empl_Items.Where(empl => empl.isChecked);
            navibar.setCount(cnt, empl_class.Items.Count);
        }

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
                MessageBoxResult ret = Basis.readYesNoCancel("Sollen die Änderungen gespeichert werden?", "Dialog beenden");
                switch (ret) {
                case MessageBoxResult.Yes:
                    empl_class.save2Database();
                    break;
                case MessageBoxResult.Cancel:
                    e.Cancel = true;
                    return;
                default:
                    break;
                }
            }
            Basis.writeWindowPosition2Registry(this, Companyregistry.C_REG_ADR + "\\position", "table" + dbtable);
        }
    }
}
