/*
 * Shows departments under a red root node in a TreeView, but builds each department's employee
 * nodes only when that node is first expanded. Window_Loaded gives each department that has at
 * least one employee a single null placeholder child, which makes the node expandable.
 * treeViewItem_Expanded then swaps that placeholder for the matching employees. Saving covers only
 * departments: getModify looks for new, changed or deleted ones, and OK or a Yes in Window_Closing
 * writes them through dept_class.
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
    /// Interaction logic for WTreeDepartment2.xaml
    /// </summary>
    public partial class WTreeDepartment2 : Window
    {
        //-----
        private ObservableCollection_Dept dept_class;
        private List<ModelDept> dept_Items;

        /// <summary>
        /// The employees stay in memory for the life of the window because later expansions read
        /// them.
        /// </summary>
        private ObservableCollection_Employee empl_class;
        private List<ModelEmployee> empl_Items;
        //-----
        public WTreeDepartment2(Window owner)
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
            // Clearing ItemsSource lets the nodes be added through Items directly, which WPF
            // refuses while an ItemsSource is set.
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
            // The scan stops at the first matching employee. A department whose employees sit
            // early in the list costs a few comparisons, while one without employees scans the
            // whole list and gets no placeholder and no expander.
            foreach (ModelDept dept in dept_Items)
            {
                TreeViewItem item1 = insertDept2Tree(item, dept);
                foreach (ModelEmployee empl in empl_Items)
                {
                    if (empl.Deptindex == dept.Pindex)
                    {
                        item1.Items.Add(null);
                        break;   // nur ein mal einfügen
                    }
                }
            }
            watch.Stop();
            TimeSpan ts = watch.Elapsed;
            // The measured time covers only the placeholder pass; employee nodes are built later,
            // outside this timing.
            Basis.Message("Zeit: " + ts.ToString(), "Tree2");
        }
        //----------
        private TreeViewItem insertDept2Tree(TreeViewItem parent, ModelDept dept)
        {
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
        private void treeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            // Expanded bubbles up from nested items, so OriginalSource is the node that was
            // actually expanded rather than the tree.
            TreeViewItem item = (TreeViewItem)e.OriginalSource;
            if (item != null)
            {
                // Only a node whose sole child is the placeholder is filled. Once employees
                // replace it, later expansions skip this block, so each department loads once. The
                // root never matches, because its children are department nodes.
                if (item.Items.Count == 1 && item.Items[0] == null)
                {
                    item.Items.Clear();
                    // Only department nodes receive a placeholder, so Tag here holds a ModelDept.
                    ModelDept dept = (ModelDept)item.Tag;
                    foreach (ModelEmployee empl in empl_Items)
                    {
                        if (empl.Deptindex == dept.Pindex)
                        {
                            insertEmpl2Tree(item, empl);
                        }
                    }
                }
            }
        }
        //----------
        private bool getModify()
        {
            // Only department flags and deletions count; expanding nodes or loading employees
            // never makes the result true.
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
                MessageBoxResult result = Basis.readYesNoCancel("Sollen die Änderungen gespeichert werden?", "Dialog beenden");
                switch (result)
                {
                    case MessageBoxResult.Yes:
                        dept_class.save2Database();
                        break;
                    case MessageBoxResult.No:
                        break;
                    case MessageBoxResult.Cancel:
                        // Cancelling the event keeps the window open with its changes still
                        // pending.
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
            this.Close();
        }
        //---------
        private void bnEsc_Click(object sender, RoutedEventArgs e)
        {
            // This still goes through Window_Closing, which asks before discarding department
            // changes.
            this.Close();
        }
    }
}
