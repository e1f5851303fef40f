/*
 * Asks a question in a window with a title, a header and a read-only text, centred on its owner.
 * Only the Ja button sets Retcode to true; No or closing the window leaves it false, and callers
 * read it after the window has closed.
 */
using System;
using System.Windows;

namespace Company_Vorlesung.MyMessageBox
{
    /// <summary>
    /// Question with a header and a read-only text; Retcode is true only after Ja
    /// </summary>
    public partial class WMessageYesNoBoxEditor : Window
    {
        public bool Retcode = false;

        public WMessageYesNoBoxEditor(Window owner, String title, String header, String text)
        {
            InitializeComponent();
            this.Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Title = title;
            labelHeader.Content = header;
            tText.Text = text;
        }

        private void bnYes_Click(object sender, RoutedEventArgs e)
        {
            Retcode = true;
            Close();
        }

        private void bnNo_Click(object sender, RoutedEventArgs e)
        {
            // Retcode is not touched and stays false.
            Close();
        }
    }
}
