/*
 * Shows every department in a TreeView under a red root node, with each department's employees
 * added as child nodes as soon as the window loads. The constructor loads both lists from the
 * database. Window_Loaded matches employees to departments by Deptindex and Pindex and reports how
 * long building the tree took. On closing, getModify checks the department list for pending
 * changes, and the OK button or a Yes answer in Window_Closing writes them back through
 * dept_class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Company.Models;
using Company.ViewModels;
using Company.DBS_Klassen;

namespace Company.Views
{
    /// <summary>
    /// Interaction logic for WTreeDepartment1.xaml
    /// </summary>
    public partial class WTreeDepartment1 : Window
    {
        //-----
        private ObservableCollection_Dept dept_class;
        /// <summary>
        /// The same list as dept_class.Items, so flags set on these items are what getModify sees.
        /// </summary>
        private List<ModelDept> dept_Items;

        /// <summary>
        /// The employees are only read to fill the tree; neither getModify nor the save paths look
        /// at them.
        /// </summary>
        private ObservableCollection_Employee empl_class;
        private List<ModelEmployee> empl_Items;
        //-----
        public WTreeDepartment1(Window owner)
        {
            InitializeComponent();
            //-----
            Owner = owner;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            //-----
            dept_class = Dbs_QueriesExecute.getItemsFromDept();
            dept_Items = dept_class.Items;
            //-----
            empl_class = Dbs_QueriesExecute.getItemsFromEmployees(false, -1);
            empl_Items = empl_class.Items;
        }
        //----------
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title = "Anzahl: " + dept_Items.Count.ToString();
            //-----
            tree.Items.Clear();
            // ItemsSource is cleared so the tree can be filled through Items by hand, since WPF
            // does not allow changes to Items while an ItemsSource is set.
            tree.ItemsSource = null;
            //-----
            Stopwatch watch = new Stopwatch();
            watch.Start();
            //-----
            TreeViewItem item = new TreeViewItem();
            item.Header = "root";
            item.Foreground = Brushes.Red;
            item.IsExpanded = true;
            tree.Items.Add(item);
            // Each department scans the whole employee list, so the cost is departments times
            // employees: 20 departments and 1,000 employees mean 20,000 comparisons.
            foreach (ModelDept dept in dept_Items)
            {
                TreeViewItem item1 = insertDept2Tree(item, dept);
                foreach (ModelEmployee empl in empl_Items)
                {
                    if (empl.Deptindex == dept.Pindex)
                    {
                        insertEmpl2Tree(item1, empl);
                    }
                }
            }
            // The measured time covers only building the nodes, not loading the data in the
            // constructor.
            watch.Stop();
            TimeSpan ts = watch.Elapsed;
            Basis.Message("Zeit: " + ts.ToString(), "Tree1");
        }
        //----------
        private TreeViewItem insertDept2Tree(TreeViewItem parent, ModelDept dept)
        {
            // The model is kept in Tag so code working on a node can get back to its department,
            // and the node is returned so employees can be added under it.
            TreeViewItem item = new TreeViewItem();
            item.Header = dept.City + ", " + dept.Country;
            item.Tag = dept;
            parent.Items.Add(item);
            return item;
        }
        //----------
        private TreeViewItem insertEmpl2Tree(TreeViewItem parent, ModelEmployee empl)
        {
            TreeViewItem item = new TreeViewItem();
            item.Header = empl.ToString();
            item.Tag = empl;
            parent.Items.Add(item);
            return item;
        }
        //----------
        private bool getModify()
        {
            // Any department flagged as new or modified, or any deleted entry counted by
            // dept_class, makes the result true.
            bool result = false;
            foreach (ModelDept dept in dept_Items)
            {
                if (dept.modifyAttrib) result = true;
                if (dept.newAttrib) result = true;
            }
            if (dept_class.getDeleteItemsCount() > 0) result = true;
            return result;
        }
        //----------
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = false;
            if (getModify())
            {
                // Yes saves and closes, No closes without saving, and Cancel keeps the window
                // open; without pending changes the window closes with no question.
                MessageBoxResult result = Basis.readYesNoCancel("Sollen die Änderungen gespeichert werden?", "Dialog beenden");
                switch (result)
                {
                    case MessageBoxResult.Yes:
                        dept_class.save2Database();
                        break;
                    case MessageBoxResult.No:
                        break;
                    case MessageBoxResult.Cancel:
                        e.Cancel = true;
                        break;
                }
            }
        }
        //---------
        private void bnOk_Click(object sender, RoutedEventArgs e)
        {
            if (getModify())
            {
                dept_class.save2Database();
            }
            // Close raises Window_Closing, which calls getModify again after this save.
            this.Close();
        }
        //---------
        private void bnEsc_Click(object sender, RoutedEventArgs e)
        {
            // Closing still passes through Window_Closing, so pending department changes are not
            // dropped without asking.
            this.Close();
        }
    }
}
