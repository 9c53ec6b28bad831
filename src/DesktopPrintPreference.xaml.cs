using System.ComponentModel;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Management.Automation; // Windows PowerShell assembly.
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Monotype.PrinterExtension;
using Monotype.PrinterExtension.Helpers;
using Monotype.PrinterExtension.Types;

namespace PrinterExtensionDesktop
{
    /// <summary>
    /// DesktopPrintPrefrence UI: fields, opening, shortcuts and controls
    /// </summary>
    public partial class DesktopPrintPreference
    {
        #region Fields

        /// <summary>
        /// Print Schema framework namespace
        /// </summary>
        private XNamespace psf = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";

        /// <summary>
        /// Print Schema keywords namespace
        /// </summary>
        private XNamespace psk = "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords";

        /// <summary>
        /// XML Schema instance namespace
        /// </summary>
        private XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";

        /// <summary>
        /// XML Schema namespace
        /// </summary>
        private XNamespace xsd = "http://www.w3.org/2001/XMLSchema";

        /// <summary>
        /// The driver's private namespace
        /// </summary>
        private XNamespace mti = "urn:printerextensiondesktop:sampledriver";

        /// <summary>
        /// Prefixes the ticket uses for the namespaces above
        /// </summary>
        private string psfPrefix = "psf", pskPrefix = "psk", xsiPrefix = "xsi", xsdPrefix = "xsd", mtiPrefix = "mti";

        /// <summary>
        /// The print system's request
        /// </summary>
        private PrinterExtensionEventArgs printerExtensionEventArgs;

        /// <summary>
        /// The print ticket being edited
        /// </summary>
        private XElement xlTicket;

        /// <summary>
        /// The printer's capabilities
        /// </summary>
        private XElement xlCaps;

        /// <summary>
        /// The printing shortcuts
        /// </summary>
        private XElement xlShortcuts;

        /// <summary>
        /// The printer's custom paper sizes
        /// </summary>
        private XElement xlCustomSizes;

        /// <summary>
        /// The printer's custom paper sizes as saved
        /// </summary>
        private StringBuilder sb;

        /// <summary>
        /// The current locale name
        /// </summary>
        private string defaultLocaleName;

        /// <summary>
        /// The printer's duplex unit configuration
        /// </summary>
        private string duplexInstalled;

        /// <summary>
        /// Driver property bag
        /// </summary>
        private IPrinterPropertyBag DriverPropertyBag { get; set; }

        /// <summary>
        /// Printer queue
        /// </summary>
        private IPrinterQueue PrinterQueue { get; set; }

        /// <summary>
        /// Features of the ticket and capabilities
        /// </summary>
        private PrintSchemaHelper PrintSchemaHelperSource { get; set; }

        /// <summary>
        /// A printer of the queue's name is installed
        /// </summary>
        private bool PrinterWithSameNameExist { get; set; }

        /// <summary>
        /// Property changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Printing preferences for a print system request
        /// </summary>
        /// <param name="args">printing preferences request</param>
        public DesktopPrintPreference(PrinterExtensionEventArgs args)
        {
            InitializeComponent();

            printerExtensionEventArgs = args;
            xlTicket = args.PrintTicket;
            xlCaps = args.PrintCapabilities;
            DriverPropertyBag = args.DriverProperties;
            PrinterQueue = args.PrinterQueue;
            defaultLocaleName = CultureInfo.CurrentCulture.Name;
            PrinterWithSameNameExist = PrinterSettings.InstalledPrinters.Cast<string>().Contains(PrinterQueue.Name);

            try
            {
                sb = new StringBuilder(PrinterQueue.GetProperties().GetString("CustomSizes"));
            }
            catch
            {
                sb = new StringBuilder("<CustomSizes/>");
            }

            InitNamespacePrefix();
            PrintSchemaHelperSource = new PrintSchemaHelper(xlTicket, xlCaps);
            xlCustomSizes = XElement.Parse(sb.ToString());
            adjustPageMediaSize();
            InitSettings();
            ShowSettings();
        }

        /// <summary>
        /// Qualified name with the ticket's prefix for the namespace
        /// </summary>
        private string getQName(string name, XNamespace ns)
        {
            string prefix = xsdPrefix;
            if (ns == psf)
                prefix = psfPrefix;
            else if (ns == psk)
                prefix = pskPrefix;
            else if (ns == xsi)
                prefix = xsiPrefix;
            else if (ns == mti)
                prefix = mtiPrefix;
            return prefix + ":" + name;
        }

        /// <summary>
        /// The value of a property or scored property
        /// </summary>
        private string GetStringFromTriplet(XElement xlProperty)
        {
            return xlProperty.Element(psf + "Value").Value;
        }

        /// <summary>
        /// Set a QName scored property of an option, replacing one of the same name
        /// </summary>
        private void addQNameScoredProperty(XElement xlOption, string name, string value)
        {
            xlOption.Elements(psf + "ScoredProperty").Where(node => node.Attribute("name").Value == name).Remove();
            xlOption.Add(new XElement(psf + "ScoredProperty", new XAttribute("name", name),
                new XElement(psf + "Value", new XAttribute(xsi + "type", getQName("QName", xsd)), getQName(value, psk))));
        }

        /// <summary>
        /// Ask Windows PowerShell whether the printer is shared
        /// </summary>
        private bool IsSharedPrinter(IPrinterQueue queue)
        {
            try
            {
                using (PowerShell powerShell = PowerShell.Create())
                {
                    powerShell.AddCommand("Get-Printer").AddParameter("Name", queue.Name);
                    foreach (PSObject printer in powerShell.Invoke())
                        return (bool)printer.Properties["Shared"].Value;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Add the custom paper sizes to the paper size options
        /// </summary>
        private void adjustPageMediaSize()
        {
            PrintSchemaFeatureHelper helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageMediaSize");
            if (helper == null)
                return;
            foreach (XElement xlOption in xlCustomSizes.Elements(psf + "Option"))
            {
                PrintSchemaOption option = new PrintSchemaOption(xlOption);
                if (!helper.Options.Exists(node => node.Name == option.Name))
                    helper.Options.Add(option);
            }
        }

        /// <summary>
        /// Modify the print ticket xml and hand it back when saving
        /// </summary>
        /// <param name="bSaveTicket">bool, true to save ticket;otherwise, false</param>
        private void ModifyPrintTicketXml(bool bSaveTicket)
        {
            ModifyNUp();
            ModifyDuplex();
            ModifyDocumentBinding();
            if (bSaveTicket)
                printerExtensionEventArgs.Complete(xlTicket);
        }

        /// <summary>
        /// Show the features the shortcut sets and collapse the others
        /// </summary>
        private void visible_collapsed_shortcuts(XElement xlShortcut)
        {
            foreach (FrameworkElement line in panelShortcutFeatures.Children)
            {
                bool bSet = xlShortcut.Elements("Feature").Any(node => node.Attribute("name").Value == (string)line.Tag);
                line.Visibility = bSet ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Load the selected shortcut into the ticket and show it
        /// </summary>
        private void listPrintingShortcuts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem selectedItem = listPrintingShortcuts.SelectedItem as ListBoxItem;
            if (selectedItem == null)
                return;
            XElement xlShortcut = selectedItem.Tag as XElement;
            LoadPresetShortcut(xlShortcut);

            // The shortcut's name is kept in the ticket, so the next opening selects it.
            XElement elJobVars = xlTicket.Elements(psf + "Property").FirstOrDefault(node => node.Attribute("name").Value == getQName("JobVars", mti));
            if (elJobVars == null)
            {
                elJobVars = new XElement(psf + "Property", new XAttribute("name", getQName("JobVars", mti)));
                xlTicket.Add(elJobVars);
            }
            elJobVars.Elements(psf + "Property").Where(node => node.Attribute("name").Value == getQName("ShortcutName", mti)).Remove();
            elJobVars.Add(new XElement(psf + "Property", new XAttribute("name", getQName("ShortcutName", mti)),
                new XElement(psf + "Value", new XAttribute(xsi + "type", getQName("string", xsd)), xlShortcut.Attribute("name").Value)));

            ShowSettings();
            visible_collapsed_shortcuts(xlShortcut);
            btnSettingsDelete.IsEnabled = xlShortcut.Attribute("type").Value != "preset" && listPrintingShortcuts.SelectedIndex != 0;
        }

        /// <summary>
        /// OK
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Show the ticket's settings in the controls
        /// </summary>
        private void ShowSettings()
        {
            ShowOptions(cboResolution, "PageOutputQuality");
            ShowOptions(cboPrintInGrayscale, "PageOutputColor");
            PrintSchemaFeatureHelper helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobPageOrder");
            chkReverse.IsChecked = helper != null && helper.SelectedOption != null && helper.SelectedOption.Name == "Reverse";
            ShowOptions(cboPageMediaSize, "PageMediaSize");
            ShowOptions(cboPageMediaType, "PageMediaType");
            ShowOptions(cboDocumentInputBin, "JobInputBin");

            int duplexIndex = SelectedOptionIndex("JobDuplexAllDocumentsContiguously");
            chkPrintOnBothSides.IsChecked = duplexIndex > 0;
            chkFlipPagesUp.IsChecked = duplexIndex == 2;

            chkBlackText.IsChecked = SelectedOptionIndex("PageBlackText") == 1;
            int orientationIndex = SelectedOptionIndex("PageOrientation");
            rdoPortrait.IsChecked = orientationIndex == 0;
            rdoLandscape.IsChecked = orientationIndex > 0;
            ShowOptions(cboDocumentNUp, "DocumentNUp");

            cboBookletLayout.Items.Clear();
            helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentBinding");
            if (helper != null)
            {
                foreach (IPrintSchemaOption option in helper.Options)
                    cboBookletLayout.Items.Add(new ComboBoxItem() { Content = option.Name });
                cboBookletLayout.SelectedIndex = SelectedOptionIndex("DocumentBinding");
            }

            ShowOptions(cboJobPresentationDirection, "JobPresentationDirection");
            cbo2UpLayout.SelectedIndex = (SelectedOptionIndex("JobPresentationDirection") == 2) ? 1 : 0;
            chkNUpBorders.IsChecked = SelectedOptionIndex("JobNUpBorders") == 1;
            ShowOptions(cboBorderless, "PageBorderless");
            ShowOptions(cboPagestoprint, "DocumentPageRanges");
            chkRLT.IsChecked = SelectedOptionIndex("JobHPRlt") == 1;
            chkMaxDPI.IsChecked = SelectedOptionIndex("JobHPMaxDpi") == 1;
            ShowOptions(cboPreserveLayout, "DocumentMargins");
        }

        /// <summary>
        /// List a feature's options in a combo box and select the ticket's
        /// </summary>
        private void ShowOptions(ComboBox cbo, string featureName)
        {
            PrintSchemaFeatureHelper helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == featureName);
            if (helper != null)
            {
                cbo.ItemsSource = helper.Options;
                cbo.SelectedItem = helper.SelectedOption;
            }
        }

        /// <summary>
        /// Index of the ticket's option of a feature; -1 when the capabilities or the ticket lack it
        /// </summary>
        private int SelectedOptionIndex(string featureName)
        {
            PrintSchemaFeatureHelper helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == featureName);
            if (helper == null)
                return -1;
            return helper.Options.IndexOf(helper.SelectedOption);
        }
    }
}
