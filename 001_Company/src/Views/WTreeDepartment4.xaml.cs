using System.Collections;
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
	public partial class WTreeDepartment4 : Window
	{
		private readonly ObservableCollection_Dept dept_class;
		private readonly List<ModelDept> dept_Items;
		private readonly Hashtable htliste = new Hashtable();

		public WTreeDepartment4(Window owner)
		{
			// Initialize components:
			InitializeComponent();

			// Initialize window position:
			Owner = owner;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;

			// Query departments:
			dept_class = Dbs_QueriesExecute.getItemsFromDept();
			dept_Items = dept_class.Items;
		}

        #region "Window"
        /* ---------------------------------------------------
        * Loaded
        * ---------------------------------------------------
        */
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// The title shows only the department count.
			Title = "Anzahl: " + dept_Items.Count;

			// Clear tree:
			tree.Items.Clear();
			tree.ItemsSource = null;

			// Laufzeit feststellen:
			var stopWatch = new Stopwatch();
			stopWatch.Start();

			// Generate hashtable:
			var model = new ModelDept();

			// The hashtable is used only as a set of department indexes that have employees. Every
			// key maps to the same non-null model, so the lookup below can test for null. A
			// duplicate index in deptIndexes would make Add throw.
			List<int> deptIndexes = Dbs_QueriesExecute.getEmployeesDeptIndex();
			foreach( int deptIndex in deptIndexes)
				htliste.Add(deptIndex, model);

			// Generate treeview:
			// ##################
			// Establish the root of the tree:
			var root = new TreeViewItem
			{
				Header = "root",
				Foreground = Brushes.Red,
				// Expand root node:
				IsExpanded = true
			};

			// Add root node to the tree:
			tree.Items.Add(root);

			// Folder 1:
			foreach (ModelDept dept in dept_Items)
			{
				// Folder 1:
				TreeViewItem d_item = insertDept2Tree(root, dept);

				// Is there a employee entry for this dept index?
				model = (ModelDept) htliste[dept.Pindex];
				// A missing key gives null, so only departments listed by getEmployeesDeptIndex
				// get the dummy child and an expander.
				if( model != null)
					d_item.Items.Add(null); // Dummy insert!
			}

			// Laufzeit:
			var ts = stopWatch.Elapsed;
			// The elapsed time covers reading the department indexes and building the department
			// nodes. It does not include any employee loading.
			Basis.Message("Zeit: " + ts, "Tree4");
		}
        #endregion

        #region "insert Department"
        /* -----------------------------------------------------
        * insert Department in TreeView
        *------------------------------------------------------
        */
		private TreeViewItem insertDept2Tree(TreeViewItem parent, ModelDept dept)
		{
			var deptItem = new TreeViewItem
			{
				Header = dept.City + ", " + dept.Country,
				Tag = dept
			};

			// Insert:
			parent.Items.Add(deptItem);

			// Return:
			return deptItem;
		}
        #endregion

        #region "Insert Employee"
        /* -----------------------------------------------------
        * insert Employee in tree view
        *------------------------------------------------------
        */
		private TreeViewItem insertEmpl2Tree(TreeViewItem parent, ModelEmployee empl)
		{
			var emplItem = new TreeViewItem
			{
				Header = empl.ToString(),
				Tag = empl
			};

			// Insert:
			parent.Items.Add(emplItem);

			// Return:
			return emplItem;
		}
        #endregion

        #region "treeViewItem_Expanded"
        /* -----------------------------------------------------
        * Populate dynamic tree item
        * -----------------------------------------------------
        */
		private void treeViewItem_Expanded(object sender, RoutedEventArgs e)
		{
			var item = (TreeViewItem)e.OriginalSource;
			List<ModelEmployee> empl_Items = null;

			// Expanded bubbles from every TreeViewItem. Only an item whose one child is the null
			// dummy gets filled, so each department is queried once, on its first expansion.
			// Collapsing and reopening does not query again.
			if (item != null && item.Items.Count == 1 && item.Items[0] == null)
			{
				// Have dummy node, time to build custom node:
				item.Items.Clear();

				// Dept:
				var dept = (ModelDept)item.Tag;

				// Query employees:
				empl_Items = Dbs_QueriesExecute.getItemsFromEmployees(false, dept.Pindex).Items;

				// Insert:
				foreach (ModelEmployee empl in empl_Items)
				{
					insertEmpl2Tree(item, empl);
				}
			}
		}
        #endregion

        #region "Modified ?"
		/// <summary>
		/// Any new or modified department, or any pending delete, counts as a change.
		/// </summary>
		private bool getModify()
		{
			bool modify = false;

			foreach (ModelDept n in dept_Items)
			{
				if (n.modifyAttrib)
					modify = true;
				if (n.newAttrib)
					modify = true;
			}
			if (dept_class.getDeleteItemsCount() > 0)
				modify = true;

			// Return
			return modify;
		}
        #endregion

        #region "Window_Closing"
        /* --------------------------------------------
        * Window_Closing
        * --------------------------------------------
        */
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing also runs when the buttons call Close, so Esc with pending changes still
			// asks whether to save.
			e.Cancel = false;
			if (getModify())
			{
				MessageBoxResult res = Basis.readYesNoCancel("Sollen die Änderungen gespeichert werden?", "Dialog beenden");
				// Check result:
				switch (res)
				{
					case MessageBoxResult.Yes:
						dept_class.save2Database();
						break;

					case MessageBoxResult.No:
						break;

					case MessageBoxResult.Cancel:
						// Cancel keeps the window open with the changes unsaved.
						e.Cancel = true;
						break;
				}
			}
		}
        #endregion

        #region "Button OK / ESC"
        /* --------------------------------------------
         * Button OK
         * --------------------------------------------
         */
		private void bnOk_Click(object sender, RoutedEventArgs e)
		{
			// OK saves without asking. Close then raises Window_Closing, which checks getModify
			// again.
			if (getModify())
			{
				dept_class.save2Database();
			}

			// close window
			Close();
		}

		private void bnEsc_Click(object sender, RoutedEventArgs e)
		{
			// close window
			Close();
		}
        #endregion
	}
}
