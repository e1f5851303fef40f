/*
 * Runs the application's main ribbon window, which opens a file database and shows its departments
 * and their employees. When the window loads, setGUI sets up the two read-only grids and binds
 * each MyCommands command to a handler here, then setLastdatabase reads the last used path from
 * the registry to offer it again. Every way of opening a database ends in openDataBase, which
 * stores the path, writes it back to the registry, updates the title and label, repoints the
 * shared Dbs instance and fills the department grid. Choosing a department then loads that
 * department's employees into the second grid. Commands bound with CheckCanExecuted stay disabled
 * while databasefile is null, and the window position is restored on load and saved on closing
 * under one shared registry key.
 */
using Company.DBS_Klassen;
using Company.ViewModels;
using Company.Views;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Company
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow
    {
        /// <summary>
        /// Used only as a suffix, giving the registry value name "tableMainWindow" under which the
        /// window position is read and written.
        /// </summary>
        private string dbtable = "MainWindow";
        /// <summary>
        /// Stays null until openDataBase runs, so CheckCanExecuted keeps most ribbon commands
        /// disabled until then; it holds the full path of the open database.
        /// </summary>
        private String databasefile = null;


        /// <summary>
        /// Holds the full path of the last database as read from the registry; an empty string
        /// means no file is offered for reopening.
        /// </summary>
        String registryfilename = "";
        /// <summary>
        /// Holds the department rows shown in datagridDept, and is replaced each time a database is
        /// opened.
        /// </summary>
        List<Models.ModelDept> dept_Items = null;


        /*******************************************
          * Constructor
          *******************************************/
        public MainWindow()
        {
            // Creates the named XAML elements such as datagridDept and tLastdatabasefile, which
            // the Loaded handler and setGUI use later.
            InitializeComponent();
        }


        /*******************************************
          * Window_Loaded
          *******************************************/
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            setGUI();

            // setGUI runs first and has already filled registryfilename with the full path from
            // the registry in setLastdatabase. The path is checked again for emptiness and
            // existence; the box shows only the file name, the tooltip the full path.
            if (!registryfilename.Equals("") && System.IO.File.Exists(registryfilename))
            {
                tLastdatabasefile.Text = Basis.getFilename(registryfilename);
                tLastdatabasefile.ToolTip = registryfilename;

            }
            else
            {
                // Clearing the path makes OpenlastdatabasefileExecuted and
                // bnOpenLastDatabase_Click do nothing, because both test it for an empty string.
                registryfilename = "";
                tLastdatabasefile.IsEnabled = false;
                bnOpenLastDatabase.IsEnabled = false;

            }

            // Uses the same key and value name as Window_Closing, so a change to one must be made
            // to the other as well.
            Basis.setWindowPositionFromRegistry(this, Companyregistry.C_REG_ADR + "\\position", "table" + dbtable);
        }

        private void setGUI()
        {
            datagridDept.ToolTip = "Auswahl mit einem Doppelklick";
            // Both grids only show query results, so adding, deleting and editing rows are
            // switched off while sorting and resizing columns stay allowed.
            datagridDept.IsReadOnly = true;
            datagridDept.CanUserAddRows = false;
            datagridDept.CanUserDeleteRows = false;
            datagridDept.CanUserResizeColumns = true;
            datagridDept.CanUserSortColumns = true;

            datagridEmpl.IsReadOnly = true;
            datagridEmpl.CanUserAddRows = false;
            datagridEmpl.CanUserDeleteRows = false;
            datagridEmpl.CanUserResizeColumns = true;
            datagridEmpl.CanUserSortColumns = true;

            //****commands File****
            this.CommandBindings.Add(new CommandBinding(MyCommands.NewDBFile, NewDBFileExecuted));
            // These file commands, Openlastdatabasefile and Options are bound without a CanExecute
            // handler, so WPF treats them as always enabled and they work before any database is
            // open.
            this.CommandBindings.Add(new CommandBinding(MyCommands.OpenDBFile, OpenDBFileExecuted));
            this.CommandBindings.Add(new CommandBinding(MyCommands.Close, CloseExecuted));

            // Each binding below passes CheckCanExecuted, so these windows can only be opened once
            // a database file has been set.
            this.CommandBindings.Add(new CommandBinding(MyCommands.Employee1, Employee1Executed, CheckCanExecuted));
            this.CommandBindings.Add(new CommandBinding(MyCommands.Employee2, Employee2Executed, CheckCanExecuted));
            this.CommandBindings.Add(new CommandBinding(MyCommands.Employee3, Employee3Executed, CheckCanExecuted));

            this.CommandBindings.Add(new CommandBinding(MyCommands.Department1, Department1Executed, CheckCanExecuted));
            this.CommandBindings.Add(new CommandBinding(MyCommands.Department2, Department2Executed, CheckCanExecuted));

            this.CommandBindings.Add(new CommandBinding(MyCommands.MasterDetails, MasterDetailsExecuted, CheckCanExecuted));

            this.CommandBindings.Add(new CommandBinding(MyCommands.Analyse, AnalyseExecuted, CheckCanExecuted));
            this.CommandBindings.Add(new CommandBinding(MyCommands.ExportXMLJSon, ExportXMLJSonExecuted, CheckCanExecuted));
            this.CommandBindings.Add(new CommandBinding(MyCommands.ImportAscii, ImportAsciiExecuted, CheckCanExecuted));
            this.CommandBindings.Add(new CommandBinding(MyCommands.ImportXML, ImportXMLExecuted, CheckCanExecuted));

            this.CommandBindings.Add(new CommandBinding(MyCommands.DBS_Console, DBS_ConsoleExecuted, CheckCanExecuted));

            this.CommandBindings.Add(new CommandBinding(MyCommands.Openlastdatabasefile, OpenlastdatabasefileExecuted));
            this.CommandBindings.Add(new CommandBinding(MyCommands.Options, OptionsExecuted));

            this.CommandBindings.Add(new CommandBinding(MyCommands.TreeDepartment1, TreeDepartment1Executed, CheckCanExecuted));
            this.CommandBindings.Add(new CommandBinding(MyCommands.TreeDepartment2, TreeDepartment2Executed, CheckCanExecuted));
            this.CommandBindings.Add(new CommandBinding(MyCommands.TreeDepartment3, TreeDepartment3Executed, CheckCanExecuted));
            this.CommandBindings.Add(new CommandBinding(MyCommands.TreeDepartment4, TreeDepartment4Executed, CheckCanExecuted));

            // Runs last, after the bindings, and fills registryfilename for the check that follows
            // in Window_Loaded.
            setLastdatabase();
        }


        /*******************************************************
         * setLastdatabase()
         * *****************************************************/
        private void setLastdatabase()
        {
            registryfilename = Basis.ReadRegString(Companyregistry.C_REG_ADR, Companyregistry.C_REG_PRJNAME);
            // The empty-string test comes first, so File.Exists is called only for a real path; a
            // path whose file was deleted also disables the label and button.
            if (!registryfilename.Equals("") && System.IO.File.Exists(registryfilename))
            {
                tLastdatabasefile.Text = Basis.getFilename(registryfilename);
                tLastdatabasefile.ToolTip = registryfilename;
            }
            else
            {
                // registryfilename keeps its value on this branch; Window_Loaded repeats the check
                // and clears it.
                tLastdatabasefile.IsEnabled = false;
                bnOpenLastDatabase.IsEnabled = false;
            }
        }


        private void CheckCanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // WPF asks this again whenever it re-queries commands; before any open, databasefile
            // is null and the result is false, and after openDataBase sets the path it becomes
            // true.
            e.CanExecute = databasefile != null;
        }


        private void OpenlastdatabasefileExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Prevents opening an empty path when no usable file came from the registry.
            if (!registryfilename.Equals(""))
            {
                openDataBase(registryfilename);
            }
        }


        private void Employee1Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Each window gets this window as a constructor argument and is shown with ShowDialog,
            // so the main window stays blocked until it closes.
            WEmployee1 w = new WEmployee1(this);
            w.ShowDialog();
        }

        private void Employee2Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WEmployee2 w = new WEmployee2(this);
            w.ShowDialog();
        }

        private void Employee3Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WEmployee3 w = new WEmployee3(this);
            w.ShowDialog();
        }


        /*******************************************
         * Department_Executed
         *******************************************/
        private void Department1Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WDepartment1 w = new WDepartment1(this);
            w.ShowDialog();
        }

        private void Department2Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WDepartment2 w = new WDepartment2(this);
            w.ShowDialog();
        }

        private void MasterDetailsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            WMasterDetails w = new WMasterDetails(this);
            w.ShowDialog();
        }

        private void AnalyseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            WAnalyse w = new WAnalyse(this);
            w.ShowDialog();
        }

        private void ExportXMLJSonExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var w = new Company.ViewsDialog.WDialogExportXMLJSon(this);
            w.ShowDialog();
        }

        private void ImportAsciiExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Basis.Message("not implemented", "yet");
        }

        private void ImportXMLExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var w = new Company.ViewsDialog.WDialogImportXML(this);
            w.ShowDialog();
        }


        private void TreeDepartment1Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WTreeDepartment1 t = new WTreeDepartment1(this);
            t.ShowDialog();
        }

        private void TreeDepartment2Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WTreeDepartment2 t = new WTreeDepartment2(this);
            t.ShowDialog();
        }

        private void TreeDepartment3Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WTreeDepartment3 t = new WTreeDepartment3(this);
            t.ShowDialog();
        }

        private void TreeDepartment4Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WTreeDepartment4 t = new WTreeDepartment4(this);
            t.ShowDialog();
        }


        private void CloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Calls Window.Close, which raises Window_Closing and so saves the window position.
            Close();
        }


        /*******************************************************
         * NewDBFileExecuted()
         * *****************************************************/
        private void NewDBFileExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            String filename = "";
            // The new file's path comes from a save dialog limited by default to .fdb files and
            // starting in the current working directory.
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Datenbankdateien (*.fdb)|*.fdb|Alle Dateien|*.*";
            dlg.DefaultExt = ".fdb";
            dlg.FilterIndex = 1;
            dlg.InitialDirectory = Environment.CurrentDirectory;

            // Show save file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                filename = dlg.FileName;

                //Datenbank erstellen
                Dbs dbs = Dbs.getInstance();
                // The file is created before setDbs points the shared instance at it, and the
                // table creation below relies on that connection.
                dbs.createDatabase(filename);
                dbs.setDbs(filename);

                //Datenbanktabellen erstellen
                Company.ViewsDialog.WProgressBarCreateTables w = new Company.ViewsDialog.WProgressBarCreateTables(this, Basis.getProgPath() + "db_company.txt");
                // Unlike openDataBase, this path leaves databasefile, the title, the registry
                // entry and the department grid as they were.
                w.ShowDialog();

            }

        }



        /******************************************************
         * OpenDBFile_Click
         ******************************************************/
        private void OpenDBFile_Click(object sender, RoutedEventArgs e)
        {
            // Passing nulls works because OpenDBFileExecuted never reads its sender or arguments.
            OpenDBFileExecuted(null, null);
        }


        /******************************************************
         * OpenDBFileExecuted
         ******************************************************/
        private void OpenDBFileExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //OpenFile-Dialog
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Datenbankdateien (*.fdb)|*.fdb|Alle Dateien|*.*";
            dlg.DefaultExt = ".fdb";
            dlg.FilterIndex = 1;
            dlg.InitialDirectory = Environment.CurrentDirectory;


            Nullable<bool> result = dlg.ShowDialog();
            if (result == true)
            {
                // A cancelled dialog returns false or null, so nothing is opened and the current
                // database stays active.
                openDataBase(dlg.FileName);

            }
        }


        /******************************************************
         * openDataBase
         ******************************************************/
        private void openDataBase(String filename)
        {
            // Setting the path first lets CheckCanExecuted enable the database commands on WPF's
            // next re-query.
            databasefile = filename;
            //Datenbankpfad
            Companyregistry.setDatabasePath(Basis.getPath(filename));



            //filename in Registry
            Basis.WriteRegString(Companyregistry.C_REG_ADR, Companyregistry.C_REG_PRJNAME, filename);

            tLastdatabasefile.Text = Basis.getFilename(filename);
            tLastdatabasefile.ToolTip = filename;
            // The label is coloured blue once a database is actually open, unlike the state after
            // startup, where it only shows the remembered name.
            tLastdatabasefile.Foreground = Brushes.Blue;

            this.Title = "Firma: " + Basis.getFilename(filename);


            Dbs db = Dbs.getInstance();
            // The previous connection is closed before the shared instance is pointed at the new
            // file, so a second open replaces the first.
            db.Close();
            db.setDbs(filename);

            // Must come after setDbs, so the department query runs against the newly opened file.
            setDeptFromDatabase();
        }

        private void bnOpenLastDatabase_Click(object sender, RoutedEventArgs e)
        {
            // Does the same as OpenlastdatabasefileExecuted, for the button on the window.
            if (!registryfilename.Equals(""))
            {
                openDataBase(registryfilename);
            }
        }

        private void setDeptFromDatabase()
        {
            // Reads all departments through the current Dbs connection.
            ObservableCollection_Dept c = Dbs_QueriesExecute.getItemsFromDept();
            // The list is kept in a field; it stays null until a database has been opened.
            dept_Items = c.Items;

            // Replacing the source clears the grid's selection, which
            // datagridDept_SelectionChanged handles through its index check.
            datagridDept.ItemsSource = dept_Items;
        }

        /*******************************************
         * datagridDept_SelectionChanged
         *******************************************/
        private void datagridDept_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when the selection is cleared, for example after the item source
            // is replaced, and the cast would then give null.
            if (datagridDept.SelectedIndex >= 0)
            {
                // The selected row itself: after a sort the grid index differs from dept_Items.
                Models.ModelDept modelDept = (Models.ModelDept)datagridDept.SelectedItem;
                // The selected department's Pindex is passed as the key for the employee query.
                datagridEmpl.ItemsSource = Dbs_QueriesExecute.getItemsFromEmployees(false, modelDept.Pindex).Items;
                // Widths are set after the new source is bound; columns 0 to 2 must exist at that
                // point, otherwise the indexer throws.
                datagridEmpl.Columns[0].Width = 100.0;
                datagridEmpl.Columns[1].Width = 200.0;
                datagridEmpl.Columns[2].Width = 200.0;
            }
        }


        /*******************************************
         * DBS_ConsoleExecuted
         *******************************************/
        private void DBS_ConsoleExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            WDBConsole w = new WDBConsole(this);
            w.ShowDialog();
        }


        private void OptionsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Dialogs.WOptions w = new Dialogs.WOptions(this);
            w.ShowDialog();
        }

        private void bnProgInfo_Click(object sender, RoutedEventArgs e)
        {
            Dialogs.WProgInfo w = new Dialogs.WProgInfo(this);
            w.ShowDialog();
        }



        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Saves under the same key that Window_Loaded reads, so the next start restores this
            // size and position.
            Basis.writeWindowPosition2Registry(this, Companyregistry.C_REG_ADR + "\\position", "table" + dbtable);
        }


    }

    /***********************************************************
     * MyCommands
     ***********************************************************/
    public class MyCommands
    {
        /// <summary>
        /// Each command is created once in the static constructor, which runs before the first
        /// access from setGUI or the XAML.
        /// </summary>
        public static RoutedUICommand OpenDBFile { get; set; }
        public static RoutedUICommand NewDBFile { get; set; }
        public static RoutedUICommand Close { get; set; }

        public static RoutedUICommand Openlastdatabasefile { get; set; }

        public static RoutedUICommand Employee1 { get; set; }
        public static RoutedUICommand Employee2 { get; set; }
        public static RoutedUICommand Employee3 { get; set; }
        public static RoutedUICommand MasterDetails { get; set; }

        public static RoutedUICommand Department1 { get; set; }

        public static RoutedUICommand Department2 { get; set; }
        public static RoutedUICommand TreeDepartment1 { get; set; }
        public static RoutedUICommand TreeDepartment2 { get; set; }
        public static RoutedUICommand TreeDepartment3 { get; set; }
        public static RoutedUICommand TreeDepartment4 { get; set; }
        public static RoutedUICommand Analyse { get; set; }
        public static RoutedUICommand ExportXMLJSon { get; set; }
        public static RoutedUICommand ImportAscii { get; set; }
        public static RoutedUICommand ImportXML { get; set; }
        public static RoutedUICommand DBS_Console { get; set; }
        public static RoutedUICommand Options { get; set; }

        static MyCommands()
        {
            // The second argument is the command's name and typeof(MyCommands) its owner; Ctrl+N
            // works wherever a binding for the command exists, here on MainWindow.
            NewDBFile = new RoutedUICommand("Neue Datenbank", "newDatabase", typeof(MyCommands));
            NewDBFile.InputGestures.Add(new KeyGesture(Key.N, ModifierKeys.Control));

            // Ctrl+O triggers OpenDBFileExecuted through the window's binding, just like the
            // ribbon entry.
            OpenDBFile = new RoutedUICommand("Öffnen einer Datenbank", "openDatabase", typeof(MyCommands));
            OpenDBFile.InputGestures.Add(new KeyGesture(Key.O, ModifierKeys.Control));

            // Close and the commands after it get no key gesture, so they are only reached through
            // the controls bound to them.
            Close = new RoutedUICommand("Schließen", "close", typeof(MyCommands));

            Openlastdatabasefile = new RoutedUICommand("Öffnen der letzten Datenbank", "lastdatabasefile", typeof(MyCommands));

            // The first argument is the German text the ribbon shows for the command.
            Employee1 = new RoutedUICommand("Mitarbeiter", "mitarbeiter", typeof(MyCommands));
            Employee2 = new RoutedUICommand("Mitarbeiter mit Listview", "employee2", typeof(MyCommands));
            Employee3 = new RoutedUICommand("Mitarbeiter mit Datagrid,edit", "employee3", typeof(MyCommands));

            MasterDetails = new RoutedUICommand("Masterdetails", "masterdetails", typeof(MyCommands));

            // The department commands differ only in text and name; which window each opens is set
            // by the bindings in setGUI.
            Department1 = new RoutedUICommand("Niederlassung (1)", "department1", typeof(MyCommands));
            Department2 = new RoutedUICommand("Niederlassung (2)", "department2", typeof(MyCommands));
            TreeDepartment1 = new RoutedUICommand("Niederlassung Baum (1)", "treeDepartment1", typeof(MyCommands));
            TreeDepartment2 = new RoutedUICommand("Niederlassung Baum (2)", "treeDepartment2", typeof(MyCommands));
            TreeDepartment3 = new RoutedUICommand("Niederlassung Baum (3)", "treeDepartment3", typeof(MyCommands));
            TreeDepartment4 = new RoutedUICommand("Niederlassung Baum (4)", "treeDepartment4", typeof(MyCommands));

            // Analysis, export and import use the same string for both their text and their name.
            Analyse = new RoutedUICommand("Analyse", "Analyse", typeof(MyCommands));
            ExportXMLJSon = new RoutedUICommand("ExportXMLJSon", "ExportXMLJSon", typeof(MyCommands));
            ImportXML = new RoutedUICommand("ImportXML", "ImportXML", typeof(MyCommands));
            ImportAscii = new RoutedUICommand("ImportAscii", "ImportAscii", typeof(MyCommands));

            // Opens WDBConsole through its binding, and like the analysis commands it needs an
            // open database.
            DBS_Console = new RoutedUICommand("Datenbank Konsole", "DBS_Console", typeof(MyCommands));
            
            // Options is bound without CheckCanExecuted, so the settings window opens even without
            // a database.
            Options = new RoutedUICommand("Einstellungen", "Options", typeof(MyCommands));
        }


    }
}
