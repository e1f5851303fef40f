using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;


namespace Company_Vorlesung
{
    /// <summary>
    /// Interaktionslogik für WUpdateReadYesNo.xaml
    /// </summary>
    public partial class WUpdateReadYesNo : Window
    {
        private String dbtable = "UpdateReadYesNo";

        /// <summary>
        /// Read by the caller after the dialog closes; it is true only when Yes was pressed, and
        /// false when No, Escape or the window close button ends the dialog.
        /// </summary>
        public Boolean retcode = false;

        private String alteVersion = "";
        private String neueVersion = "";
        
        /// <summary>
        /// initialize window for parameter of caller
        /// </summary>
        /// <param name="owner"></param>
        public WUpdateReadYesNo(Window owner, String alteVersion, String neueVersion)
        {
            InitializeComponent();
            this.Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Topmost = true;

            this.alteVersion = alteVersion;
            this.neueVersion = neueVersion;
        }

        /// <summary>
        /// load data on loading window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            labelAktuelleVersion2.Content = alteVersion;
            labelNeueVersion2.Content = neueVersion;

            // The saved position is applied after loading, so it overrides the center-on-owner
            // startup location.
            Basis.setWindowPositionFromRegistry(this, InstallRegistry.C_REG_ADR + "\\position", "table" + dbtable);
        }

        /// <summary>
        /// Confirm and close window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bnYes_Click(object sender, RoutedEventArgs e)
        {
            retcode = true;
            Close();
        }

        /// <summary>
        /// close window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bnNo_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = false;

            // The position is saved however the window is closed, and it is saved under the same
            // key that Window_Loaded reads back.
            Basis.writeWindowPosition2Registry(this, InstallRegistry.C_REG_ADR + "\\position", "table" + dbtable);
        }
    }
}
