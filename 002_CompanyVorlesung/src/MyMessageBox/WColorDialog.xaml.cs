/*
 * Lets the user mix a colour with three sliders for red, green and blue, with a preview that is
 * repainted on every slider change. The Red, Green and Blue properties read the sliders directly,
 * so they always match what is shown. A caller can preset the sliders with setColor and reads
 * Retcode and the three values after closing.
 */
using System.Windows;
using System.Windows.Media;

namespace Company_Vorlesung.MyMessageBox
{
    /// <summary>
    /// Choose a colour from red, green and blue (0 to 255) with a preview; Retcode is true only after OK
    /// </summary>
    public partial class WColorDialog : Window
    {
        public bool Retcode = false;
        /// <summary>
        /// The cast drops the fraction, e.g. a slider at 127.8 gives 127.
        /// </summary>
        public byte Red { get { return (byte)sRed.Value; } }
        public byte Green { get { return (byte)sGreen.Value; } }
        public byte Blue { get { return (byte)sBlue.Value; } }

        public WColorDialog(Window owner)
        {
            InitializeComponent();
            this.Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public void setColor(byte red, byte green, byte blue)
        {
            sRed.Value = red;
            sGreen.Value = green;
            sBlue.Value = blue;
        }

        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The handler can run while the XAML is still loading, before preview exists, so it is
            // skipped then.
            if (preview != null)
                preview.Background = new SolidColorBrush(Color.FromRgb(Red, Green, Blue));
        }

        private void bnOk_Click(object sender, RoutedEventArgs e)
        {
            Retcode = true;
            Close();
        }

        private void bnEsc_Click(object sender, RoutedEventArgs e)
        {
            // Retcode keeps false, so the caller ignores the slider values.
            Close();
        }
    }
}
