/*
 * Forwards the bar's insert, delete and filter actions to the INavigatorbar set by
 * setDatabaseParent, passing back the number given there. It also shows the count of entries as
 * "shown von total".
 */
using System.Windows;
using System.Windows.Controls;

namespace Company.UserControls
{
    /// <summary>
    /// Bar over a list: new, delete, filter and the count of the shown entries
    /// </summary>
    public partial class Navigatorbar : UserControl
    {
        private INavigatorbar parent = null;
        private int nr = 0;

        public Navigatorbar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Until this is called, parent is null and the buttons and the filter box do nothing.
        /// </summary>
        public void setDatabaseParent(INavigatorbar parent, int nr)
        {
            this.parent = parent;
            this.nr = nr;
        }

        public void setCount(int shown, int total)
        {
            lCount.Content = shown + " von " + total;
        }

        private void bnInsert_Click(object sender, RoutedEventArgs e)
        {
            if (parent != null) parent.setInsert(nr);
        }

        private void bnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (parent != null) parent.setDelete(nr);
        }

        private void tFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Called on every keystroke, with the whole text of the box.
            if (parent != null) parent.setFilter(nr, tFilter.Text);
        }
    }
}
