/*
 * Shows the program's version in lVersion, centred over its owner, and closes on OK.
 */
using System;
using System.Windows;

namespace Company.Dialogs
{
    /// <summary>
    /// Name and version of the program.
    /// </summary>
    public partial class WProgInfo : Window
    {
        public WProgInfo(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            lVersion.Content = "Version " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        private void bnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
