/*
 * Provides shared WPF helpers: it remembers window positions in the current user's registry,
 * splits paths, shows message boxes, reads and writes typed registry values, and applies two small
 * character and number transforms. Every registry helper opens a subkey of HKEY_CURRENT_USER given
 * as `root`. The Read methods return an empty string, 0 or false when the key or value is missing.
 * Any exception is shown in an error box and then turned into the same default. The
 * window-position methods store four integers per window title through WriteRegInt and read them
 * back through ReadRegInt, so both sides use the same value names.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows.Controls;

using System.Windows.Automation.Peers;

namespace Company_Vorlesung
{
    /// <summary>
    /// Holds constants shared with the installer window: the registry subkey passed as `root` to
    /// the Basis helpers, and the main program's file name, which is appended to the install
    /// directory read from the registry.
    /// </summary>
    public class InstallRegistry
    {
        public InstallRegistry()
        {
        }
        /// <summary>
        /// This is a path relative to HKEY_CURRENT_USER, because every Basis registry helper opens
        /// it below Registry.CurrentUser. Window positions are kept under its "\position" subkey.
        /// </summary>
        public static String C_REG_ADR = @"SOFTWARE\COMPANY\COMPANY";
        public static int DbVersion = 1;
        public static String C_MAINPROG = "Company_Vorlesung.exe";
    }

    public class Basis
    {
        public static string getTempFile()
        {
            return Path.GetTempFileName();
        }
        /// <summary>
        /// Reads `&lt;title&gt;_Top1`, `_Left1`, `_Width1` and `_Height1`, which
        /// writeWindowPosition2Registry saved earlier. It applies them only if they fit the virtual
        /// screen. A missing value reads as 0, so a window seen for the first time fails the `top
        /// &gt; 0` test and gets the fallback position.
        /// </summary>
        public static void setWindowPositionFromRegistry(Window dialog, string regadr, string title)
        {
            // position
            int top = Basis.ReadRegInt(regadr, title + "_Top1");
            int left = Basis.ReadRegInt(regadr, title + "_Left1");
            int width = Basis.ReadRegInt(regadr, title + "_Width1");
            int height = Basis.ReadRegInt(regadr, title + "_Height1");

            int lin = (int)System.Windows.SystemParameters.VirtualScreenLeft;
            int widthV = (int)System.Windows.SystemParameters.VirtualScreenWidth;
            int heightV = (int)System.Windows.SystemParameters.VirtualScreenHeight;
            // Top must be positive, and the window's vertical centre must not sit below the
            // virtual screen height. Left must lie within the virtual screen's horizontal span,
            // and the width must exceed 50. For example, top 300 and height 400 give 300 - 200 =
            // 100, which passes on any screen at least 100 high.
            if (top > 0 && top - (height >> 1) <= heightV  && left >= lin && left <= lin + widthV && width > 50)
            {
                dialog.Top = top;
                dialog.Left = left;
                dialog.Width = width;
                dialog.Height = height;
            }
            else
            {
                // Only the position is set here, so the window keeps the size it was given in its
                // markup.
                dialog.Top = 100;
                dialog.Left = 20;
            }
        }
        /// <summary>
        /// Restores only the stored size and leaves the position alone. The same `width &gt; 50`
        /// test rejects missing values, which read as 0.
        /// </summary>
        public static void setWindowPositionFromRegistryWidthHeight(Window dialog, string regadr, string title)
        {
            // position
            int width = Basis.ReadRegInt(regadr, title + "_Width1");
            int height = Basis.ReadRegInt(regadr, title + "_Height1");

            if (width > 50)
            {
                dialog.Width = width;
                dialog.Height = height;
            }
            else
            {
                dialog.Top = 100;
                dialog.Left = 20;
            }
        }
        /// <summary>
        /// The casts to int drop the fractional part of the WPF coordinates. The value names match
        /// the ones read by the two set methods above.
        /// </summary>
        public static void writeWindowPosition2Registry(Window dialog, string regadr, string title)
        {
            Basis.WriteRegInt(regadr, title + "_Top1", (int)dialog.Top);
            Basis.WriteRegInt(regadr, title + "_Left1", (int)dialog.Left);
            Basis.WriteRegInt(regadr, title + "_Width1", (int)dialog.Width);
            Basis.WriteRegInt(regadr, title + "_Height1", (int)dialog.Height);
        }
        /// <summary>
        /// Splits at the last backslash only. For example, "C:\a\b.txt" gives "b.txt", and a string
        /// without a backslash comes back unchanged.
        /// </summary>
        public static string getFilename(string sPathFilename)
        {
            int index = sPathFilename.LastIndexOf('\\');
            if (index >= 0)
            {
                return sPathFilename.Substring(index + 1);
            }
            return sPathFilename;
        }
        /// <summary>
        /// Keeps everything up to and including the last backslash, so "C:\a\b.txt" gives "C:\a\".
        /// With no backslash, the index is -1 and the result is the empty string.
        /// </summary>
        public static string getPath(string sPathFilename)
        {
            int index = sPathFilename.LastIndexOf('\\');
            return sPathFilename.Substring(0, index + 1);
        }
        /// <summary>
        /// Takes the path of the running program from the first command-line argument and cuts off
        /// the file name. The trailing backslash is always present, because a name without a
        /// directory becomes "\" here, so callers can append file names directly.
        /// </summary>
        public static string getProgPath()
        {
            String[] CommandLineArgs = System.Environment.GetCommandLineArgs();
            String Programm = CommandLineArgs[0];
            int LastIndex = Programm.LastIndexOf("\\");
            String ProgrammPath = Programm.Substring(0, LastIndex + 1);
            if (!ProgrammPath.EndsWith("\\")) ProgrammPath += "\\";
            return ProgrammPath;
        }
        /// <summary>
        /// Returns the raw result so callers can tell Cancel apart from No.
        /// </summary>
        public static MessageBoxResult readYesNoCancel(String message, String title)
        {
            MessageBoxResult result = System.Windows.MessageBox.Show(message,
                                                                     title,
                                                                     MessageBoxButton.YesNoCancel,
                                                                     MessageBoxImage.Question);
            return result;
        }
        public static bool readYesNo(String message, String title)
        {
            MessageBoxResult result = System.Windows.MessageBox.Show(message,
                                                                     title,
                                                                     MessageBoxButton.YesNo,
                                                                     MessageBoxImage.Question);
            return result == MessageBoxResult.Yes;
        }
        /// <summary>
        /// Same as readYesNo, but No is the default button, so pressing Enter answers No.
        /// </summary>
        public static bool readNoYes(String message, String title)
        {
            MessageBoxResult result = System.Windows.MessageBox.Show(message,
                                                                     title,
                                                                     MessageBoxButton.YesNo,
                                                                     MessageBoxImage.Question,
                                                                     MessageBoxResult.No);
            return result == MessageBoxResult.Yes;
        }

        public static void Message(String text, String title)
        {
            System.Windows.MessageBox.Show(text, title, MessageBoxButton.OK, MessageBoxImage.Information);
        }
        public static void ErrorMsg(String text, String title)
        {
            System.Windows.MessageBox.Show(text, title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
        /// <summary>
        /// Directory.CreateDirectory also creates missing parent folders and succeeds if the folder
        /// already exists. Any failure is returned as false without showing a message.
        /// </summary>
        public static bool createPath(String path)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Regex.IsMatch succeeds on a match anywhere in `item` unless the pattern is anchored. On
        /// a mismatch the user sees `errormessage` before false is returned.
        /// </summary>
        public static bool CheckRegex(String item, string regexpr, String errormessage)
        {
            if (Regex.IsMatch(item, regexpr))
            {
                return true;
            }
            Basis.Message(errormessage, "Hinweis");
            return false;
        }

        /// <summary>
        /// OpenSubKey opens the key read-only and returns null when it does not exist. The same
        /// open, test for null, GetValue and convert pattern is repeated by every Read method
        /// below, each with its own default.
        /// </summary>
        public static string ReadRegString(String root, String KeyName)
        {
            try
            {
                String sKeyValue;
                // Opening the registry key
                using RegistryKey rk = Registry.CurrentUser.OpenSubKey(root);
                // Open failed, return ""
                if (rk == null)
                {
                    return "";
                }
                // if the value does not exist, return""; otherwise, return the value
                if (rk.GetValue(KeyName) == null) sKeyValue = "";
                else
                {
                    sKeyValue = rk.GetValue(KeyName).ToString();
                }
                return sKeyValue;

            }
            catch (Exception e)
            {
                Basis.ErrorMsg(e.ToString(), "Writing registry " + KeyName.ToUpper());
                return "";
            }
        }
        /// <summary>
        /// The value text is parsed as an unsigned 64-bit number and then cast to long. A text with
        /// a minus sign makes Convert throw, and the catch returns 0 after the error box.
        /// </summary>
        public static long ReadRegLong(String root, String KeyName)
        {
            try
            {
                long sKeyValue;
                // Opening the registry key
                using RegistryKey rk = Registry.CurrentUser.OpenSubKey(root);
                // Open failed, return 0
                if (rk == null)
                {
                    return 0;
                }
                // if the value does not exist, return 0; otherwise, return the value
                if (rk.GetValue(KeyName) == null) sKeyValue = 0;
                else
                {
                    String dummy = rk.GetValue(KeyName).ToString();
                    sKeyValue = (long)Convert.ToUInt64(dummy);
                }
                return sKeyValue;

            }
            catch (Exception e)
            {
                Basis.ErrorMsg(e.ToString(), "Reading registry long" + KeyName.ToUpper());
                return 0;
            }
        }
        /// <summary>
        /// Because the value is turned into text first, both DWORD values written by WriteRegInt
        /// and string values holding a decimal integer are accepted.
        /// </summary>
        public static int ReadRegInt(String root, String KeyName)
        {
            try
            {
                int sKeyValue;
                // Opening the registry key
                using RegistryKey rk = Registry.CurrentUser.OpenSubKey(root);
                // Open failed, return 0
                if (rk == null)
                {
                    return 0;
                }
                // if the value does not exist, return 0; otherwise, return the value
                if (rk.GetValue(KeyName) == null) sKeyValue = 0;
                else
                {
                    String dummy = rk.GetValue(KeyName).ToString();
                    sKeyValue = Convert.ToInt32(dummy);
                }
                return sKeyValue;

            }
            catch (Exception e)
            {
                Basis.ErrorMsg(e.ToString(), "Reading registry int" + KeyName.ToUpper());
                return 0;
            }
        }
        /// <summary>
        /// Pairs with WriteRegULong, which stores the number as text.
        /// </summary>
        public static ulong ReadRegULong(String root, String KeyName)
        {
            String dummy;
            UInt64 sKeyValue = 0;
            try
            {
                // Opening the registry key
                using RegistryKey rk = Registry.CurrentUser.OpenSubKey(root);
                // Open failed, return 0
                if (rk == null)
                {
                    return 0;
                }
                // if the value does not exist, return 0; otherwise, return the value
                if (rk.GetValue(KeyName) == null) sKeyValue = 0;
                else
                {
                    dummy = rk.GetValue(KeyName).ToString();
                    sKeyValue = Convert.ToUInt64(dummy);
                }
                return sKeyValue;

            }
            catch (Exception e)
            {
                Basis.ErrorMsg(e.ToString(), "Reading registry double" + KeyName.ToUpper());
                return 0;
            }
        }
        public static double ReadRegDouble(String root, String KeyName)
        {
            String dummy;
            double sKeyValue = 0;
            try
            {
                // Opening the registry key
                using RegistryKey rk = Registry.CurrentUser.OpenSubKey(root);
                // Open failed, return 0
                if (rk == null)
                {
                    return 0;
                }
                // if the value does not exist, return 0; otherwise, return the value
                if (rk.GetValue(KeyName) == null) sKeyValue = 0;
                else
                {
                    dummy = rk.GetValue(KeyName).ToString();
                    sKeyValue = Convert.ToDouble(dummy);
                }
                return sKeyValue;

            }
            catch (Exception e)
            {
                Basis.ErrorMsg(e.ToString(), "Reading registry double" + KeyName.ToUpper());
                return 0;
            }
        }
        /// <summary>
        /// Expects a DWORD as written by WriteRegBool. Only 1 counts as true. A value stored as
        /// text fails the int cast and ends in the catch, which returns false.
        /// </summary>
        public static bool ReadRegBool(String root, String KeyName)
        {
            try
            {
                bool sKeyValue;
                // Opening the registry key
                using RegistryKey rk = Registry.CurrentUser.OpenSubKey(root);
                // Open failed, return false
                if (rk == null)
                {
                    return false;
                }
                // if the value does not exist, return false; otherwise, return the value
                if (rk.GetValue(KeyName) == null) sKeyValue = false;
                else
                {
                    int dummy = (int)rk.GetValue(KeyName);
                    sKeyValue = dummy == 1;
                }
                return sKeyValue;
            }
            catch (Exception e)
            {
                Basis.ErrorMsg(e.ToString(), "Reading registry bool" + KeyName.ToUpper());
                return false;
            }
        }

        // Registry schreiben
        public static bool WriteRegString(String root, String KeyName, String Value)
        {
            // CreateSubKey opens the key for writing, or creates it along with any missing
            // parents. All the Write methods below follow this pattern and report failures through
            // an error box and a false result.
            try
            {
                using RegistryKey rk = Registry.CurrentUser.CreateSubKey(root);
                // Save failed, return false
                if (rk == null) return false;
                rk.SetValue(KeyName, Value, RegistryValueKind.String);
                return true;
            }
            catch (Exception e)
            {
                Basis.ErrorMsg(e.ToString(), "Writing registry string" + KeyName.ToUpper());
                return false;
            }
        }
        public static bool WriteRegULong(String root, String KeyName, UInt64 Value)
        {
            try
            {
                using RegistryKey rk = Registry.CurrentUser.CreateSubKey(root);
                // Save failed, return false
                if (rk == null) return false;
                // The number is stored as text rather than as a QWORD, and ReadRegULong parses it
                // back with Convert.ToUInt64.
                rk.SetValue(KeyName, Value.ToString(), RegistryValueKind.String);
                return true;
            }
            catch (Exception e)
            {
                Basis.ErrorMsg(e.ToString(), "Writing registry long" + KeyName.ToUpper());
                return false;
            }
        }
        public static bool WriteRegInt(String root, String KeyName, int Value)
        {
            try
            {
                using RegistryKey rk = Registry.CurrentUser.CreateSubKey(root);
                // Save failed, return false
                if (rk == null) return false;
                // Stored as a DWORD, which the Read methods first convert to text and then parse.
                rk.SetValue(KeyName, Value, RegistryValueKind.DWord);
                return true;
            }
            catch (Exception e)
            {
                Basis.ErrorMsg(e.ToString(), "Writing registry int" + KeyName.ToUpper());
                return false;
            }
        }
        public static bool WriteRegDouble(String root, String KeyName, double Value)
        {
            try
            {
                using RegistryKey rk = Registry.CurrentUser.CreateSubKey(root);
                // Save failed, return false
                if (rk == null) return false;
                // Value.ToString uses the current culture, so the stored text matches what
                // ReadRegDouble parses under the same culture.
                rk.SetValue(KeyName, Value.ToString(), RegistryValueKind.String);
                return true;
            }
            catch (Exception e)
            {
                Basis.ErrorMsg(e.ToString(), "Writing registry double" + KeyName.ToUpper());
                return false;
            }
        }
        public static bool WriteRegBool(String root, String KeyName, bool Value)
        {
            try
            {
                using RegistryKey rk = Registry.CurrentUser.CreateSubKey(root);
                // Save failed, return false
                if (rk == null)
                {
                    return false;
                }
                // Writes 1 or 0 as a DWORD, the only form ReadRegBool can cast back.
                if (Value == true)
                    rk.SetValue(KeyName, 1, RegistryValueKind.DWord);
                else
                    rk.SetValue(KeyName, 0, RegistryValueKind.DWord);
                return true;
            }
            catch (Exception e)
            {
                Basis.ErrorMsg(e.ToString(), "Writing registry bool" + KeyName.ToUpper());
                return false;
            }
        }
        /// <summary>
        /// XORs each character with a mask chosen by its position. Applying the method twice
        /// returns the original string, because XOR with the same mask undoes itself. Results can
        /// include non-printable characters.
        /// </summary>
        public static String ChangeXOR(String s)
        {
            char c;
            int a;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                c = s[i];
                a = c;
                // Even indices (0, 2, …) use the first mask, and odd indices use the second.
                if ((i % 2) == 0) a = a ^ 0x8F; else a = a ^ 0x1E;
                sb.Append((char)a);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The last decimal digit of key1 selects one of four formulas, and the remaining digits
        /// are their input. For example, key1 = 51 gives v = 1 and key1 = 5, so (5 &lt;&lt; 2) + (5
        /// &gt;&gt; 2) + 10 = 20 + 1 + 10 = 31, and the method returns "31". A last digit of 0 or
        /// 5–9 gives "0".
        /// </summary>
        public static String isScreenPrimary(int key1)
        {
            int key;

            // Integer division drops the selector digit, so 51 becomes 5.
            int v = key1 % 10; key1 = key1 / 10;
            switch (v)
            {
                case 1: key = (key1 << 2) + (key1 >> 2) + 10; break;
                case 2: key = (key1 >> 5) + (key1 & 4075) + 13; break;
                case 3: key = (key1 >> 8) + (key1 & 16378) + 5; break;
                case 4: key = (key1 >> 6) + (key1 >> 3) + 21; break;
                default: key = 0; break;
            }

            return key.ToString();
        }

    }
}
