/*
 * Shows the departments in a WPF tree under a red "root" node and adds each department's employees
 * only when its node is first expanded. The constructor loads all departments and all employees
 * once, and Window_Loaded groups the employees into htliste by department index. Departments that
 * have employees get a null dummy child so the tree shows an expander, and treeViewItem_Expanded
 * swaps that dummy for the real employee nodes. Closing the window or pressing OK checks the
 * departments for changes and saves them through dept_class, asking first only on close.
 */
using System;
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
	public partial class WTreeDepartment3 : Window
	{
		private readonly ObservableCollection_Dept      dept_class;
		private readonly List<ModelDept>                  dept_Items;
		private List<ModelEmployee>                   empl_Items;
		private readonly ObservableCollection_Employee  empl_class;
		/// <summary>
		/// Maps a department index to the list of its employees; filled in Window_Loaded and read
		/// in treeViewItem_Expanded.
		/// </summary>
		private readonly Hashtable                        htliste = new Hashtable();

		public WTreeDepartment3(Window owner)
		{
			// Initialize components:
			InitializeComponent( );

			// Initialize window position:
			Owner = owner;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;

			// Query departments:
			dept_class = Dbs_QueriesExecute.getItemsFromDept( );
			dept_Items = dept_class.Items;
            
			// Query all employees:
			empl_class = Dbs_QueriesExecute.getItemsFromEmployees( true, -1 );
			empl_Items = empl_class.Items;
		}

        #region "Window"
        /* ---------------------------------------------------
        * Loaded
        * ---------------------------------------------------
        */
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			Title = "Anzahl: " + dept_Items.Count;

			// Clear tree:
			tree.Items.Clear( );
			tree.ItemsSource = null;

			// Laufzeit feststellen:
			Stopwatch s = new Stopwatch( );
			s.Start( );

			// Generate hashtable:
			List<ModelEmployee> e_lst = null;
			// Starts at -1 so that the first employee with any other index opens the first list.
			int e_pindex = -1;
			// A new list starts only when the index differs from the previous employee's, so this
			// relies on employees arriving grouped by Deptindex: indexes 1,1,2 give two lists,
			// while 1,2,1 would make Add throw on the repeated key 1.
			foreach( ModelEmployee empl in empl_Items )
			{
				if( e_pindex != empl.Deptindex )
				{
					e_lst = new List<ModelEmployee>( );
					htliste.Add( empl.Deptindex, e_lst );
					e_pindex = empl.Deptindex;
				}

				// Add:
				e_lst.Add( empl );
			}

			// Generate treeview:
			// ##################
			// Establish the root of the tree:
			TreeViewItem root = new TreeViewItem
			{
				Header = "root",
				Foreground = Brushes.Red,
				// Expand root node:
				IsExpanded = true
			};

			// Add root node to the tree:
			tree.Items.Add(root);

			// Folder 1:
			foreach( ModelDept dept in dept_Items )
			{
				// Folder 1:
				TreeViewItem d_item = insertDept2Tree( root, dept );

				// Is there a employee entry for this dept index?
				e_lst = (List<ModelEmployee>) htliste[dept.Pindex];
				// The Hashtable indexer returns null for a missing key, so a department without
				// employees gets no dummy child and shows no expander.
				if( e_lst != null )
					d_item.Items.Add( null ); // Dummy insert!
			}
            
			// Laufzeit:
			TimeSpan ts = s.Elapsed;
			// Reports the time spent grouping employees and building the department nodes,
			// excluding the database queries made in the constructor.
			Basis.Message("Zeit: " + ts,"Tree3");
		}
        #endregion

        #region "insert Department"
        /* -----------------------------------------------------
        * insert Department in TreeView
        *------------------------------------------------------
        */
		private TreeViewItem insertDept2Tree(TreeViewItem parent, ModelDept dept)
		{
			TreeViewItem dept_Item = new TreeViewItem
			{
				Header = dept.City + ", " + dept.Country,
				Tag = dept
			};

			// Insert:
			parent.Items.Add( dept_Item );

			// Return:
			return dept_Item;
		}
        #endregion

        #region "Insert Employee"
        /* -----------------------------------------------------
        * insert Employee in tree view
        *------------------------------------------------------
        */
		private TreeViewItem insertEmpl2Tree(TreeViewItem parent, ModelEmployee empl)
		{
			TreeViewItem empl_Item = new TreeViewItem
			{
				Header = empl.ToString( ),
				Tag = empl
			};

			// Insert:
			parent.Items.Add( empl_Item );

			// Return:
			return empl_Item;
		}
        #endregion

        #region "treeViewItem_Expanded"
        /* -----------------------------------------------------
        * Populate dynamic tree item
        * -----------------------------------------------------
        */
		private void treeViewItem_Expanded(object sender, RoutedEventArgs e)
		{
			TreeViewItem item = (TreeViewItem) e.OriginalSource;
			// A single null child marks a department not yet filled. Clearing it means later
			// expansions skip this block, and the root never matches because it holds several
			// children.
			if( item != null && item.Items.Count == 1 && item.Items[0] == null )
			{
				// Have dummy node, time to build custom node:
				item.Items.Clear( );
                
				// Dept:
				ModelDept dept = (ModelDept)item.Tag;

				// Query employees:
				List<ModelEmployee> lst = (List<ModelEmployee>) htliste[dept.Pindex];

				// Insert:
				foreach (ModelEmployee empl in lst )
				{
					// Relies on the dummy being added only for indexes present in htliste, so lst
					// is not null here.
					insertEmpl2Tree(item, empl);
				}
			}
		}
        #endregion

        #region "Modified ?"
		/// <summary>
		/// Returns true if any department is flagged modified or new, or if dept_class reports
		/// deleted items.
		/// </summary>
		private bool getModify( )
		{
			bool modify = false;

			foreach( ModelDept n in dept_Items )
			{
				if( n.modifyAttrib )
					modify = true;
				if( n.newAttrib )
					modify = true;
			}
			if( dept_class.getDeleteItemsCount( ) > 0 )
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
			// The close goes ahead by default; only a Cancel answer keeps the window open, and No
			// closes without saving.
			e.Cancel = false;
			if( getModify( ) )
			{
				MessageBoxResult res = Basis.readYesNoCancel("Sollen die Änderungen gespeichert werden?", "Dialog beenden" );
				// Check result:
				switch( res )
				{
					case MessageBoxResult.Yes:
						dept_class.save2Database( );
						break;

					case MessageBoxResult.No:
						break;

					case MessageBoxResult.Cancel:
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
		private void bnOk_Click( object sender, RoutedEventArgs e )
		{
			// Saves without asking. Close then raises Window_Closing, which runs getModify again.
			if( getModify( ) )
			{
				dept_class.save2Database( );
			}

			// close window
			Close( );
		}

		private void bnEsc_Click(object sender, RoutedEventArgs e)
		{
			// close window
			Close( );
		}
        #endregion
	}
}
