/*
 * Lists the employees read at construction in a ListView without editing. It keeps the window
 * position in the registry between openings under the value name "tableWEmployee2".
 */
using Company.DBS_Klassen;
using Company.Models;
using System.Collections.Generic;
using System.Windows;

namespace Company.Views {
    /// <summary>
    /// Interaktionslogik für WEmployee2.xaml: die Mitarbeiter in einer ListView, nur lesend
    /// </summary>
    public partial class WEmployee2 : Window {
        private string dbtable = "WEmployee2";
        private List<ModelEmployee> empl_Items;

        public WEmployee2(Window owner) {
            InitializeComponent();
            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            empl_Items = Dbs_QueriesExecute.getItemsFromEmployees(false).Items;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            Title = "Anzahl: " + empl_Items.Count;
            listview.ItemsSource = empl_Items;
            // Restores the position stored by Window_Closing; both use the key C_REG_ADR plus
            // "\position".
            Basis.setWindowPositionFromRegistry(this, Companyregistry.C_REG_ADR + "\\position", "table" + dbtable);
        }

        private void bnClose_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // Nothing can change here, so closing only stores the position.
            Basis.writeWindowPosition2Registry(this, Companyregistry.C_REG_ADR + "\\position", "table" + dbtable);
        }
    }
}
