using System.Windows.Controls;
using System.Xml.Linq;

namespace PrinterExtensionDesktop
{
    /// <summary>
    /// A printing shortcut in the shortcut list box
    /// </summary>
    public class settingsLBItem
    {
        /// <summary>
        /// The list box item: Tag is the shortcut, Content its name
        /// </summary>
        public ListBoxItem lbi;

        /// <summary>
        /// List box item for a shortcut
        /// </summary>
        /// <param name="xlShortcut">the shortcut</param>
        public settingsLBItem(XElement xlShortcut)
        {
            lbi = new ListBoxItem();
            lbi.Tag = xlShortcut;
            lbi.Content = xlShortcut.Attribute("name").Value;
        }
    }
}
