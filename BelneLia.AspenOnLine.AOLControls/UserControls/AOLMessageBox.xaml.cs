/*
 * A WPF user control wrapping the text box xText. Its Clear and AddLines return the program's
 * usual error string, "" on success.
 */
using System;
using System.Reflection;
using System.Windows.Controls;

namespace BelneLia.AspenOnLine.AOLControls.UserControls
{
    /// <summary>
    /// A read-only, scrolling, multi-line text area for progress and error messages.
    /// </summary>
    public partial class AOLMessageBox : UserControl
    {
        public AOLMessageBox()
        {
            // This loads the XAML and sets xText; the other methods rely on that field.
            InitializeComponent();
        }

        public string Clear()
        {
            string sErr = "";
            try
            {
                xText.Clear();
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sErr.Length > 0)
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sErr;
        }

        public string AddLines(string sLines)
        {
            string sErr = "";
            try
            {
                // Each call starts on a new line; the view follows the last line.
                if (xText.Text.Length > 0)
                {
                    // AddLines("a") followed by AddLines("b") gives "a", a line break, then "b";
                    // no break is put before the first line.
                    xText.AppendText(Environment.NewLine);
                }
                xText.AppendText(sLines);
                xText.ScrollToEnd();
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sErr.Length > 0)
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().ToString();
            }
            return sErr;
        }
    }
}
