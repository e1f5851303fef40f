/*
 * Shows the departments from the database in an editable DataGrid. Rows are checked on cell edit,
 * on row commit and on insert, and are filtered by City prefix. The constructor loads the items,
 * binds the grid and attaches a row rule that reports back through IError. setError turns the OK
 * button on or off, and the closing logic reads that button. Inserts, deletes and edits stay in
 * memory until save2Database runs, either from OK or from a Yes when the window closes.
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
using System.Windows.Data;
 
namespace Company.Views {
    public partial class WDepartment2 : Window, INavigatorbar, IError {
        /// <summary>
        /// Forms part of the registry value name under which the window position is stored and
        /// read.
        /// </summary>
        private String dbtable="WDepartment2";
        private ObservableCollection_Dept dept_class;
        private List<ModelDept> dept_Items;
        private String filter = "";
        private String[] filteritems = null;

        public WDepartment2(Window owner) {
            InitializeComponent();
            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dept_class = Dbs_QueriesExecute.getItemsFromDept();
            dept_Items = dept_class.Items;
            datagrid.ItemsSource = dept_class.Items;
            // Because of UpdatedValue, the rule runs after the edited values have been written
            // into the ModelDept, so it reads them from the bound item itself.
            datagrid.RowValidationRules.Add(new AbteilungValidationRule1(this, datagrid, dept_Items) { ValidationStep = ValidationStep.UpdatedValue });
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // Registers this window with the navigation bar; the count below starts with every
            // item shown.
            navibar.setDatabaseParent(this, 1);
            Title = "Anzahl: " + dept_Items.Count.ToString();
            // Sets column widths by index, so it depends on the grid's column order.
            datagrid.Columns[0].Width = 100;
            datagrid.Columns[2].Width = 50;
            datagrid.Columns[1].Width = 300;
            navibar.setCount(dept_class.Items.Count, dept_class.Items.Count);
            Basis.setWindowPositionFromRegistry(this, Companyregistry.C_REG_ADR + "\\position", "table" + dbtable);
        }

        public void setError(bool error) {
            bnOk.IsEnabled = !error;
        }

        /// <summary>
        /// Receives the window as IError so that a failed row can disable OK, and holds the full
        /// item list so that duplicates are found even among rows the filter hides.
        /// </summary>
        public class AbteilungValidationRule1: ValidationRule {
            DataGrid grid;
            List<ModelDept> abtitems;
            IError error;
            
            public AbteilungValidationRule1(IError error, DataGrid grid, List<ModelDept> abtitems) {
                this.error = error;
                this.grid = grid;
                this.abtitems = abtitems;
            }

            /// <summary>
            /// Rejects an empty City or a City and Country already used by another row, ignoring case.
            /// A failure disables OK until a later row passes.
            /// </summary>
            public override ValidationResult Validate(Object value, System.Globalization.CultureInfo cultureInfo) {
                ModelDept abtitem = (value as BindingGroup).Items[0] as ModelDept;
                // The edited City is trimmed and upper-cased, but other rows' City values are only
                // upper-cased. For example, "berlin " matches a stored "Berlin", but a stored
                // "Berlin " would not match.
                String kurzbez = abtitem.City.Trim().ToUpper();

                if (kurzbez.Length == 0) { 
                    MessageBox.Show("Bitte geben Sie einen Kurzbezeichung ein. Eine leere Kurzbezeichung ist verboten.", "Eintrag Bearbeitung", MessageBoxButton.OK, MessageBoxImage.Error);
                    error.setError(true);
                    return new ValidationResult(false, "Bitte geben Sie eine Kurzbezeichung ein. Eine leerer Kurzbezeichung ist verboten."); 
                }
                for (int i = 0; i < abtitems.Count; i++) {
                    // The row being edited is skipped itself, whatever the grid's sort or filter.
                    if (abtitems[i] != abtitem && abtitems[i].City.ToUpper().Equals(kurzbez) && abtitems[i].Country.ToUpper().Equals(abtitem.Country.Trim().ToUpper())) {
                        MessageBox.Show("Die Kurzbezeichung ist schon vorhanden.", "Eintrag Bearbeitung", MessageBoxButton.OK, MessageBoxImage.Error);
                        error.setError(true);
                        return new ValidationResult(false, "Die Kurzbezeichung ist schon vorhanden.");
                    }
                }
                error.setError(false);
                return ValidationResult.ValidResult;
            }
        }

        /// <summary>
        /// Reopens the input dialog with the same item after a duplicate, so the user's entries
        /// stay there to be corrected; cancelling the dialog adds nothing. The int argument is not
        /// used here.
        /// </summary>
        public void setInsert(int nr) {
            ModelDept dept_item = new ModelDept();
            bool repeat = true;
            while(repeat) {
                repeat = false;
                WInputDept wabt = new WInputDept(this, true, dept_item);
                wabt.ShowDialog();
                if (!wabt.Retcode) {
                    return;
                }
                // The duplicate test ignores case but does not trim; a null City or Country never
                // equals an existing value.
                String city = dept_item.City == null ? null : dept_item.City.ToUpper();
                String country = dept_item.Country == null ? null : dept_item.Country.ToUpper();
               
                for (int i = 0; i < dept_Items.Count; i++) {
                    if (dept_Items[i].City.ToUpper().Equals(city) && dept_Items[i].Country.ToUpper().Equals(country)) {
                        MessageBox.Show("Die Niederlassung ist schon vorhanden.", "Neuer Eintrag", MessageBoxButton.OK, MessageBoxImage.Error);
                        repeat = true;
                        break;
                    }
                }
                if (repeat) { continue; }
                dept_Items.Add(dept_item);
                // Reapplies the current filter and rebinds the grid, so the new row appears only
                // if its City matches the filter.
                setFilter(1, filter);
            }
        }

        /// <summary>
        /// Does nothing when no row is selected. A department that employees still refer to by
        /// Pindex is refused before the user is even asked to confirm.
        /// </summary>
        public void setDelete(int nr) {
            ModelDept abtitem = (ModelDept)datagrid.SelectedItem;
            if (abtitem != null) {
                bool checkFK = Dbs_QueriesExecute.deptIsFKInEmployee(abtitem.Pindex);
                if (checkFK) {
                    Basis.Message("Diese Abteilung darf nicht gelöscht werden, da sie noch verwendet wird", "Hinweis");
                    return;
                }
                if (Basis.readYesNo("Wollen Sie wirklich diese Abteilung löschen ?\r\nAbteilung: " + abtitem.City + " (" + abtitem.Country + ")", "Abteilung löschen")) {
                    // The deletion is only recorded in dept_class, which getModify then counts
                    // until the list is saved.
                    dept_class.Delete(abtitem);
                    setFilter(1, filter);
                }
            }
        }

        /// <summary>
        /// A row passes only if its City starts with every ';'-separated part of the filter, and
        /// the check is case-sensitive. For example, "Be;Ber" keeps "Berlin" but drops "Bern", and
        /// "Ber;" keeps "Berlin" because the empty part matches any City. An empty filter keeps
        /// every row.
        /// </summary>
        public void setFilter(int nr, String filter) {
            this.filter = filter;
            String[] filters = { ";" };
            filteritems = filter.Split(filters, StringSplitOptions.None);

            int count = 0;
            foreach (ModelDept abt in dept_Items) {
                // Writes the result into each item's isChecked flag, which the rebinding below
                // reads.
                abt.isChecked = true;
                if (filter.Length > 0) {
                    foreach (String filteritem in filteritems) {
                        if (!abt.City.StartsWith(filteritem)) abt.isChecked = false;
                    }
                }
                if (abt.isChecked) {
                    count++;
                }
            }
            // Rebinds to a list of the rows whose isChecked flag was set above; a list keeps the grid editable.
            datagrid.ItemsSource = dept_Items.Where(dept => dept.isChecked == true).ToList();
            // Passes the number of visible rows and the total, for example 3 of 12.
            navibar.setCount(count, dept_class.Items.Count);
        }


        /// <summary>
        /// Reports a change if any item is flagged as modified or new, or if any deletion is
        /// pending.
        /// </summary>
        private bool getModify() {
            bool modify=false;
            foreach (ModelDept abt in dept_Items) {
                if (abt.modifyAttrib) modify = true;
                if (abt.newAttrib) modify = true;
            }
            if (dept_class.getDeleteItemsCount() > 0) modify = true; 
            return modify;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // Yes saves, No discards, and Cancel keeps the window open; so does Yes while a row
            // fails validation (OK disabled), as its values are already in the model. The window
            // position is saved only when the window actually closes.
            e.Cancel = false;
            if (getModify()) {
                MessageBoxResult dr = Basis.readYesNoCancel("Sollen die Änderungen gespeichert werden?", "Dialog beenden");
                // A Yes while OK is disabled is turned into Cancel, so invalid row values are not
                // saved.
                if (dr == MessageBoxResult.Yes && !bnOk.IsEnabled) dr = MessageBoxResult.Cancel;
                if (dr == MessageBoxResult.Yes) {
                    dept_class.save2Database();
                }
                if (dr == MessageBoxResult.Cancel) { 
                    e.Cancel = true;
                    return;
                }
            }
            Basis.writeWindowPosition2Registry(this, Companyregistry.C_REG_ADR + "\\position", "table" + dbtable);
        }

        /// <summary>
        /// Saves only when something changed. Close then raises Window_Closing, which runs
        /// getModify again and saves the window position.
        /// </summary>
        private void bnOk_Click(object sender, RoutedEventArgs e) {
            if (getModify())
            {
                dept_class.save2Database();
            }
            Close(); 
        }

        private void bnEsc_Click(object sender, RoutedEventArgs e) {
            Close(); 
        }

        private void datagrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e) {
            DataGridColumn dgc = e.Column;
            // Makes the Pindex column read-only by cancelling any edit that starts in it.
            if (dgc.Header.Equals("Pindex")) { e.Cancel = true; return; }
        }

        private void datagrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e) {
            DataGridColumn dgc = e.Column;
            e.Cancel = false;
            // Cancelling the edit keeps the cell in edit mode, so an empty City or Country cannot
            // be committed.
            if (dgc.Header.Equals("City")) {
                // Both branches assume the editing element is a TextBox; a cell whose editor is
                // another type would give null here.
                var editingTextBox = e.EditingElement as TextBox;
                String editingTextBoxText = editingTextBox.Text.Trim();
                if (editingTextBoxText.Length == 0) e.Cancel = true;
            }
            if (dgc.Header.Equals("Country")) {
                var editingTextBox = e.EditingElement as TextBox;
                String editingTextBoxText = editingTextBox.Text.Trim();
                if (editingTextBoxText.Length == 0) e.Cancel = true;
            }
        }

    }
}
