/*
 * Lets the user set the header and text font sizes. On load both boxes show the stored values from
 * Companyregistry. OK writes them back only after both parse as positive integers, and Esc closes
 * without writing.
 */
using System;
using System.Windows;

namespace Company.Dialogs
{
    /// <summary>
    /// Font sizes of the program, kept in the registry by Companyregistry.
    /// </summary>
    public partial class WOptions : Window
    {
        public WOptions(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            tHeaderFont.Text = Companyregistry.HeaderFont.ToString();
            tNormalFont.Text = Companyregistry.NormalFont.ToString();
        }

        /// <summary>
        /// Stores both sizes only if both are whole numbers greater than 0.
        /// </summary>
        private void bnOk_Click(object sender, RoutedEventArgs e)
        {
            int headerFont, normalFont;
            // int.TryParse rejects "12.5" and empty text, and the extra test rejects "0" and "-3";
            // a failure returns before anything is stored.
            if (!int.TryParse(tHeaderFont.Text, out headerFont) || headerFont <= 0)
            {
                Basis.ErrorMsg("Die Schriftgröße der Überschriften muss eine ganze Zahl größer 0 sein.", "Fehler");
                tHeaderFont.Focus();
                return;
            }
            if (!int.TryParse(tNormalFont.Text, out normalFont) || normalFont <= 0)
            {
                Basis.ErrorMsg("Die Schriftgröße des Textes muss eine ganze Zahl größer 0 sein.", "Fehler");
                tNormalFont.Focus();
                return;
            }
            // Reached only when both checks pass, so the two sizes are never stored one without
            // the other.
            Companyregistry.HeaderFont = headerFont;
            Companyregistry.NormalFont = normalFont;
            Close();
        }

        private void bnEsc_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
