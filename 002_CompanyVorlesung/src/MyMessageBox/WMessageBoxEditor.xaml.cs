/*
 * Shows a message window with a title, a header and a read-only text, centred on its owner; its
 * only button, OK, closes it.
 */
using System;
using System.Windows;

namespace Company_Vorlesung.MyMessageBox
{
    /// <summary>
    /// Message with a header and a read-only text
    /// </summary>
    public partial class WMessageBoxEditor : Window
    {
        public WMessageBoxEditor(Window owner, String title, String header, String text)
        {
            InitializeComponent();
            this.Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Title = title;
            labelHeader.Content = header;
            tText.Text = text;
        }

        private void bnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
