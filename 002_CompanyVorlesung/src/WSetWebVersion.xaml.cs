/*
 * Edits a four-byte file in the working directory that holds three numbers and a module bit mask.
 * Window_Loaded fills the three text boxes and three check boxes from the file, or puts default
 * numbers in the boxes when the file is absent. bnOk_Click checks each number, builds the mask
 * from the check boxes and rewrites the file before closing, while bnEsc_Click closes without
 * writing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace Company_Vorlesung
{
    public partial class WSetWebVersion : Window
    {
        /// <summary>
        /// Each module is a separate bit, so the mask byte holds any combination from 0 to 7, and
        /// adding the values equals OR-ing them.
        /// </summary>
        private const int WEB_BINARY_MODUL1 = 1;
        private const int WEB_BINARY_MODUL2 = 2;
        private const int WEB_BINARY_MODUL3 = 4;

        /// <summary>
        /// A relative name, resolved against the current working directory.
        /// </summary>
        private String filename = "version-mw-2018.bin";

        public WSetWebVersion()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (File.Exists(filename))
            {
                // The file layout is three version bytes and one module bit mask byte.
                byte zahl1, zahl2, zahl3, webmodul;

                FileStream fin = new FileStream(filename, System.IO.FileMode.OpenOrCreate);
                BinaryReader din = new BinaryReader(fin);

                // BinaryReader throws EndOfStreamException if the file is shorter than four bytes.
                zahl1 = din.ReadByte();
                zahl2 = din.ReadByte();
                zahl3 = din.ReadByte();
                webmodul = din.ReadByte();

                din.Close();
                fin.Close();

                this.tZahl1.Text = zahl1.ToString();
                this.tZahl2.Text = zahl2.ToString();
                this.tZahl3.Text = zahl3.ToString();
                // A module is checked when its bit is set; mask 5 checks modules 1 and 3.
                this.chkModul1.IsChecked = (webmodul & WEB_BINARY_MODUL1) > 0;
                this.chkModul2.IsChecked = (webmodul & WEB_BINARY_MODUL2) > 0;
                this.chkModul3.IsChecked = (webmodul & WEB_BINARY_MODUL3) > 0;
            }
            else
            {
                this.tZahl1.Text = "19";
                this.tZahl2.Text = "01";
                this.tZahl3.Text = "19";
            }

            tZahl1.Focus();
        }

        /// <summary>
        /// Selecting the whole text lets typing replace the number.
        /// </summary>
        private void tTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }

        private void bnOk_Click(object sender, RoutedEventArgs e)
        {
            byte zahl1, zahl2, zahl3;

            // byte.TryParse rejects text that is not a whole number from 0 to 255, and the zero
            // check then leaves 1 to 255: "01" passes as 1, while "256" and "0" fail. Each failure
            // shows a message and returns with the file untouched and the window open.
            if (!byte.TryParse(tZahl1.Text, out zahl1))
            {
                Basis.ErrorMsg("Fehlerhafte 1. Zahl", "Fehler");
                return;
            }
            else
            {
                if (!(zahl1 > 0))
                {
                    Basis.ErrorMsg("Fehlerhafte 1. Zahl", "Fehler");
                    return;
                }
            }
            if (!byte.TryParse(tZahl2.Text, out zahl2))
            {
                Basis.ErrorMsg("Fehlerhafte 2. Zahl", "Fehler");
                return;
            }
            else
            {
                if (!(zahl2 > 0))
                {
                    Basis.ErrorMsg("Fehlerhafte 2. Zahl", "Fehler");
                    return;
                }
            }
            if (!byte.TryParse(tZahl3.Text, out zahl3))
            {
                Basis.ErrorMsg("Fehlerhafte 3. Zahl", "Fehler");
                return;
            }
            else
            {
                if (!(zahl3 > 0))
                {
                    Basis.ErrorMsg("Fehlerhafte 3. Zahl", "Fehler");
                    return;
                }
            }

            byte webmodul = 0;

            if (this.chkModul1.IsChecked == true)
            {
                webmodul += WEB_BINARY_MODUL1;
            }
            if (this.chkModul2.IsChecked == true)
            {
                webmodul += WEB_BINARY_MODUL2;
            }
            if (this.chkModul3.IsChecked == true)
            {
                webmodul += WEB_BINARY_MODUL3;
            }


            // FileMode.Create truncates an existing file, so it holds exactly the four bytes
            // written below.
            FileStream fout = new FileStream(filename, System.IO.FileMode.Create);
            BinaryWriter dout = new BinaryWriter(fout);

            dout.Write(zahl1);
            dout.Write(zahl2);
            dout.Write(zahl3);
            dout.Write(webmodul);

            dout.Close();
            fout.Close();

            this.Close();
        }

        private void bnEsc_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
