/*
 * Loads printing shortcuts into the desktop print preferences window, applies them to the print
 * ticket, and writes the window's control values back into the ticket. InitSettings builds the
 * shortcut list once from the driver property bag. It then adds the docked shortcuts saved in the
 * printer property bag, fills listPrintingShortcuts and selects the shortcut named in the ticket's
 * JobVars. LoadPresetShortcut replaces options in xlTicket with the matching options from xlCaps,
 * first turning locale-dependent tokens into concrete media size and duplex options.
 * CollectSettings copies each control's state into its feature helper and then calls
 * ModifyPrintTicketXml.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media;
using System.Collections;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Windows.Xps;
using System.Xml.Schema;
using System.Windows.Markup;
using System.Drawing.Printing;
using System.Runtime;
using Microsoft.Win32;
using Monotype.PrinterExtension;
using Monotype.PrinterExtension.Helpers;
using Monotype.PrinterExtension.Types;
using System.Management.Automation; // Windows PowerShell assembly.

namespace PrinterExtensionDesktop
{
    /// <summary>
	/// DesktopPrintPrefrence UI
	/// </summary>
    public partial class DesktopPrintPreference : Window, INotifyPropertyChanged
    {
        #region Helpers

        /// <summary>
        /// Init xml name space prefix
        /// </summary>
        private void InitNamespacePrefix()
        {
            // Namespace declarations on the ticket root are attributes whose value is the
            // namespace URI, so comparing each value with psk, psf, mti, xsi and xsd shows which
            // local name is used as the prefix for that namespace. A namespace that is not
            // declared leaves its prefix field unchanged.
            foreach (XAttribute attr in xlTicket.Attributes())
            {
                // The else-if chain lets one attribute set at most one prefix, checked in the
                // order psk, psf, mti, xsi, xsd.
                if ((XNamespace)attr.Value == psk)
                    pskPrefix = attr.Name.LocalName;
                else if ((XNamespace)attr.Value == psf)
                    psfPrefix = attr.Name.LocalName;
                else if ((XNamespace)attr.Value == mti)
                    mtiPrefix = attr.Name.LocalName;
                else if ((XNamespace)attr.Value == xsi)
                    xsiPrefix = attr.Name.LocalName;
                else if ((XNamespace)attr.Value == xsd)
                    xsdPrefix = attr.Name.LocalName;
            }
        }

        /// <summary>
        /// Load preset shortcut
        /// </summary>
        /// <param name="xlShortcut">current selection shortcut</param>
        private void LoadPresetShortcut(XElement xlShortcut)
        {
            // These defaults stand when DriverPropertyBag is null or a read throws. With
            // Monochrome and speed 0, the duplex rule further down always picks OneSided.
            string strColorSupport = "Monochrome";
            int iEngineSpeed = 0;
            if (DriverPropertyBag != null)
            {
                try
                {
                    // The read is wrapped because a missing or mistyped key surfaces as an
                    // exception, and a failed read must not stop the preset from loading.
                    strColorSupport = DriverPropertyBag.GetString("ColorSupport");
                }
                catch
                {
                    strColorSupport = "Monochrome";
                }

                try
                {
                    // The engine speed in pages per minute is compared with 40 or 45 in the duplex
                    // rule for European locales.
                    iEngineSpeed = DriverPropertyBag.GetInt("EngineSpeedPPM");
                }
                catch
                {
                    iEngineSpeed = 0;
                }
            }

            // Each Feature child of the shortcut gives a short feature name in its name attribute
            // and the wanted value in its option attribute.
            foreach (XElement el in xlShortcut.Elements("Feature"))
            {
                string shortName = el.Attribute("name").Value;
                // The shortcut holds the short name, but ticket features carry the qualified name,
                // so the short name is qualified with the psk namespace before comparing.
                IEnumerable<XElement> features = from node in xlTicket.Elements(psf + "Feature")
                                                 where node.Attribute("name").Value == getQName(shortName, psk)
                                                 select node;
                // A shortcut feature that the ticket lacks is skipped, so a preset written for a
                // richer device still loads its other features.
                if (features.Count() < 1) continue;
                XElement feature = features.ElementAt(0);
                // The qualified ticket name is kept so the matching capabilities feature can be
                // found by exact name.
                string fullName = feature.Attribute("name").Value;

                // For N-up and poster, the option attribute holds a page count rather than an
                // option name. The match is made on the product of the horizontal and vertical
                // sheet counts.
                if (shortName == "DocumentNUp" || shortName == "PagePoster")
                {
                    int desiredValue = 0;
                    try
                    {
                        // Example: a value of 4 matches a capabilities option whose
                        // NumberOfSheetsHorizontalInN is 2 and NumberOfSheetsVerticalInN is 2. A
                        // value of 6 could match 3 by 2 or 2 by 3, and FirstOrDefault takes
                        // whichever comes first in xlCaps.
                        desiredValue = Int32.Parse(el.Attribute("option").Value);

                        XElement xlCapFeature = xlCaps.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == fullName);
                        if (xlCapFeature != null)
                        {
                            // Each candidate option's two mti scored properties are read as
                            // strings through GetStringFromTriplet and parsed as integers. An
                            // option without them throws inside the lambda, and the catch below
                            // ends the lookup.
                            XElement xlCurOption = xlCapFeature.Elements(psf + "Option").FirstOrDefault(
                                node => int.Parse(GetStringFromTriplet(node.Elements(psf + "ScoredProperty")
                                .Where(scrNode => scrNode.Attribute("name").Value == getQName("NumberOfSheetsHorizontalInN", mti)).FirstOrDefault()))
                                *
                                int.Parse(GetStringFromTriplet(node.Elements(psf + "ScoredProperty")
                                .Where(scrNode => scrNode.Attribute("name").Value == getQName("NumberOfSheetsVerticalInN", mti)).FirstOrDefault())) == desiredValue);

                            if (xlCurOption != null)
                            {
                                // The ticket's current option is removed before the capabilities
                                // option is added, so the feature is left with exactly one option.
                                feature.Elements(psf + "Option").Remove();
                                feature.Add(xlCurOption);
                            }
                        }
                    }
                    catch
                    {
                    }
                    // Any parse or lookup failure above is swallowed, and the ticket feature then
                    // keeps its previous option. The continue keeps these two features out of the
                    // name-based matching below.
                    continue;
                }

                // For every other feature, the option attribute is an option name and must equal
                // the qualified name used in xlCaps, unless it is one of the _Globalized tokens
                // handled next.
                string desiredString = el.Attribute("option").Value;
                if (shortName == "PageMediaSize")
                {
                    if (desiredString == "_Globalized_MediaSize")
                    {
                        // The globalized media size means Letter for the en-US locale and A4 for
                        // every other locale.
                        if (defaultLocaleName == "en-US")
                            desiredString = getQName("NorthAmericaLetter", psk);
                        else
                            desiredString = getQName("ISOA4", psk);
                    }
                    else if (desiredString == "_Globalized_PhotoMediaSize")
                    {
                        // The photo token always maps to one fixed mti media size, whatever the
                        // locale.
                        desiredString = getQName("HP_4X6_IN", mti);
                    }
                }
                if (shortName == "JobDuplexAllDocumentsContiguously")
                {
                    if (desiredString == "_Globalized_Duplex")
                    {
                        // The listed locales may default to long-edge duplex. Every other locale,
                        // including en-US, resolves the token to OneSided.
                        switch (defaultLocaleName)
                        {
                            case "en-GB":
                            case "de-AT":
                            case "nl-BE":
                            case "fr-BE":
                            case "bg-BG":
                            case "cs-CZ":
                            case "da-DK":
                            case "et-EE":
                            case "fi-FI":
                            case "fr-FR":
                            case "de-DE":
                            case "el-GR":
                            case "hu-HU":
                            case "en-IE":
                            case "it-IT":
                            case "lv-LV":
                            case "lt-LT":
                            case "de-LU":
                            case "fr-LU":
                            case "nl-NL":
                            case "pl-PL":
                            case "pt-PT":
                            case "ro-RO":
                            case "sk-SK":
                            case "sl-SI":
                            case "es-ES":
                            case "sv-SE":
                            case "mt-MT":
                                // duplexInstalled is set by InitSettings from Config:DuplexUnit,
                                // so InitSettings must run before this method for the value to be
                                // meaningful.
                                if (duplexInstalled == "Installed")
                                {
                                    // Two-sided printing is the default only on fast engines: at
                                    // least 40 ppm for color or 45 ppm for monochrome. For
                                    // example, a color engine at 35 ppm gets OneSided. A
                                    // ColorSupport value that is neither Color nor Monochrome
                                    // always gets OneSided.
                                    if ((strColorSupport == "Color" && iEngineSpeed >= 40) ||
                                        (strColorSupport == "Monochrome" && iEngineSpeed >= 45))
                                        desiredString = getQName("TwoSidedLongEdge", psk);
                                    else
                                        desiredString = getQName("OneSided", psk);
                                }
                                else
                                    desiredString = getQName("OneSided", psk);

                                break;
                            default:
                                desiredString = getQName("OneSided", psk);
                                break;
                        }
                    }
                }

                // The option is taken from the capabilities document, not built by hand, so the
                // ticket only ever receives an option the device advertises. If no option matches,
                // the ticket stays unchanged.
                XElement xlOption = xlCaps.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == fullName);
                if (xlOption != null)
                {
                    // Matching compares whole attribute strings, so the prefix in desiredString
                    // must be the same as the one xlCaps uses.
                    XElement xlCurOption = xlOption.Elements(psf + "Option").FirstOrDefault(node => node.Attribute("name").Value == desiredString);
                    if (xlCurOption != null)
                    {
                        feature.Elements(psf + "Option").Remove();
                        feature.Add(xlCurOption);
                    }
                }

            }
        }

        /// <summary>
        /// Init Settings
        /// </summary>
        private void InitSettings()
        {
            XElement tempSettings;

            // The shortcut list is built only the first time. Later calls reuse xlShortcuts and
            // only redo the merge and list box steps further down.
            if (xlShortcuts == null)
            {
                IPrinterPropertyBag printerPropertyBag = PrinterQueue.GetProperties();

                //load DuplexUnit Configuration
                string sDuplexUnit = "";
                try
                {
                    // When Config:DuplexUnit cannot be read, the duplex unit is assumed to be
                    // installed. The resulting value is stored in duplexInstalled for
                    // LoadPresetShortcut.
                    sDuplexUnit = printerPropertyBag.GetString("Config:DuplexUnit");
                }
                catch
                {
                    sDuplexUnit = "Installed";
                }
                duplexInstalled = sDuplexUnit;

                // The presence of this manual-duplex feature helper, or a shared printer, is what
                // hides the duplex-oriented presets when no duplex unit is installed.
                PrintSchemaFeatureHelper duplexFeature = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobHPManualDuplexSupport");

                //load customized shortcut from DriverPropertyBag
                int numShortcut = 0;
                xlShortcuts = XElement.Parse("<Shortcuts/>");
                try
                {
                    // If NumShortcuts cannot be read, numShortcut stays 0 and the list starts
                    // empty.
                    numShortcut = DriverPropertyBag.GetInt("NumShortcuts");
                }
                catch (Exception e)
                {
                }
                try
                {
                    bool isSharedPrinter = IsSharedPrinter(PrinterQueue);

                    string shortcutName = "";
                    // Shortcut keys are 1-based, so a count of 3 reads Shortcut.1 through
                    // Shortcut.3. A bad entry is skipped and the later entries still load.
                    for (int i = 0; i < numShortcut; i++)
                    {
                        XElement xlChild;
                        try
                        {
                            // Each entry is a serialized Shortcut element stored as a string. A
                            // string that does not parse, or an element without a name attribute,
                            // is skipped.
                            xlChild = XElement.Parse(DriverPropertyBag.GetString("Shortcut." + (i +1).ToString()));

                            shortcutName = xlChild.Attribute("name").Value;
                        }
                        catch
                        {
                            continue;
                        }

                        // The _Duplex and _FastEco presets are dropped when the duplex unit is not
                        // reported as Installed and either the manual-duplex feature exists or the
                        // queue is shared.
                        if(shortcutName == "_Duplex" || shortcutName == "_FastEco")
                        {
                            if ((duplexFeature != null || isSharedPrinter) && sDuplexUnit != "Installed")
                                continue;
                        }

                        // The outer catch covers IsSharedPrinter and the loop. A failure there
                        // leaves xlShortcuts holding whatever had been added before it.
                        xlShortcuts.Add(xlChild);
                    }
                }
                catch (Exception e)
                {
                }
            }

            //load driver settings saved in Printer Property Bag
            try
            {
                IPrinterPropertyBag printerPropertyBag = PrinterQueue.GetProperties();
                // Shortcuts saved in the printer property bag are read again on every call. When
                // the value is missing or is not valid XML, an empty Shortcuts element is used.
                tempSettings = XElement.Parse(printerPropertyBag.GetString("Shortcuts"));
            }
            catch (Exception e)
            {
                tempSettings = new XElement("Shortcuts");
            }

            //merge the docked, preset shortcut from Printer Property Bag
            IEnumerable<XElement> xlShortcutsList = xlShortcuts.Elements("Shortcut").ToList();
            foreach (XElement xlShortcut in xlShortcutsList)
            {
                // Every saved shortcut is expected to carry docked and name attributes. Docked
                // shortcuts with the same name as a loaded shortcut are placed right after it, so
                // a docked copy appears next to its preset.
                IEnumerable<XElement> xlDockedShortcutList = from node in tempSettings.Elements("Shortcut")
                                                             where (node.Attribute("docked").Value == "true" && node.Attribute("name").Value == xlShortcut.Attribute("name").Value)
                                                             select node;
                xlShortcut.AddAfterSelf(xlDockedShortcutList);
                foreach (XElement xl in xlDockedShortcutList)
                    xl.SetAttributeValue("docked", "true");
            }

            //Init the shortcut listbox with saved shortcut
            xlShortcutsList = xlShortcuts.Elements("Shortcut");
            foreach (XElement xlShortcut in xlShortcutsList)
            {
                // settingsLBItem wraps the Shortcut element. Its lbi Tag is later read back as
                // that XElement when selecting and enabling buttons.
                settingsLBItem item = new settingsLBItem(xlShortcut);

                listPrintingShortcuts.Items.Add(item.lbi);
            }
            //set default printing shortcut selected
            XElement elJobVars = xlTicket.Elements(psf + "Property").FirstOrDefault(node => node.Attribute("name").Value == getQName("JobVars", mti));
            XElement elShortcutName = null;

            if (elJobVars != null)
                elShortcutName = elJobVars.Elements(psf + "Property").FirstOrDefault(node => node.Attribute("name").Value == getQName("ShortcutName", mti));

            if (elShortcutName != null)
            {
                int selectedItemIndex = 0;
                // Example: if ShortcutName equals the name of the third list item, index 2 is
                // selected. If no item matches, selectedItemIndex stays 0 and the first item is
                // selected.
                for (int i = 0; i < listPrintingShortcuts.Items.Count; i++)
                {
                    if (((XElement)(((ListBoxItem)listPrintingShortcuts.Items[i]).Tag)).Attribute("name").Value == elShortcutName.Value)
                    {
                        selectedItemIndex = i;
                        break;
                    }
                }
                listPrintingShortcuts.SelectedIndex = selectedItemIndex;
            }
            else
                listPrintingShortcuts.SelectedIndex = 0;

            //show the shortcut features
            if (listPrintingShortcuts.SelectedItem != null)
                this.visible_collapsed_shortcuts(((ListBoxItem)listPrintingShortcuts.SelectedItem).Tag as XElement);

            //Disable "Delete" button when select preset shortcut or "Normal" shortcut for listPrintingShortcuts 
            ListBoxItem selectedItem = listPrintingShortcuts.SelectedItem as ListBoxItem;
            if (selectedItem != null)
            {
                XElement xlShortcut = selectedItem.Tag as XElement;
                // Preset shortcuts cannot be deleted. Every Shortcut element must carry a type
                // attribute for this check.
                if (xlShortcut != null && xlShortcut.Attribute("type").Value == "preset")
                    btnSettingsDelete.IsEnabled = false;
                else
                    btnSettingsDelete.IsEnabled = true;
            }
            // Index 0 is treated as the base shortcut and can never be deleted, whatever its type.
            if (listPrintingShortcuts.SelectedIndex == 0)
                btnSettingsDelete.IsEnabled = false;

            // The handlers are attached only after the initial selection, so setting SelectedIndex
            // above does not raise listPrintingShortcuts_SelectionChanged.
            listPrintingShortcuts.Tag = -1;
            listPrintingShortcuts.SelectionChanged += new SelectionChangedEventHandler(listPrintingShortcuts_SelectionChanged);
            listPrintingShortcuts.Loaded += new RoutedEventHandler(listPrintingShortcuts_Loaded);

        }

        /// <summary>
        /// Desktop_print_preference is loaded
        /// </summary>
        private void listPrintingShortcuts_Loaded(object sender, RoutedEventArgs e)
        {
            // The selection is set before the list box has been laid out, so scrolling waits for
            // Loaded to bring a selection far down the list into view.
            listPrintingShortcuts.ScrollIntoView(listPrintingShortcuts.SelectedItem);
        }

        /// <summary>
        /// Collect controller values and stores in Printticket
        /// </summary>
        /// <param name="bSaveTicket">bool, true to save ticket;otherwise, false</param>
        public void CollectSettings(bool bSaveTicket)
        {
            // Each block below finds a feature helper by name and skips it if the device does not
            // expose that feature. Control indexes are assumed to follow the helper's option
            // order, and an unselected combo (index -1) would throw.
            PrintSchemaFeatureHelper helper;
            int pagesPerSheetDocumentNUp = 1;

            #region normal print preference

            helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageOutputQuality");
            if (helper != null)
            {
                // Resolution combo items map one-to-one onto PageOutputQuality options.
                helper.SelectedOption = helper.Options[cboResolution.SelectedIndex];
            }

            helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageOutputColor");
            if (helper != null)
                helper.SelectedOption = helper.Options[cboPrintInGrayscale.SelectedIndex];

            helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobPageOrder");
            if (helper != null)
            {
                // The option order for page order differs between devices, so the first option's
                // name decides whether checking Reverse picks index 1 or index 0.
                if (helper.Options[0].Name == "Standard")
                    helper.SelectedOption = helper.Options[(chkReverse.IsChecked == true) ? 1 : 0];
                else if (helper.Options[0].Name == "Reverse")
                    helper.SelectedOption = helper.Options[(chkReverse.IsChecked == true) ? 0 : 1];
            }

            helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageMediaSize");
            if (helper != null)
            {
                // Custom sizes are rebuilt from the sb buffer and adjustPageMediaSize runs before
                // the media size index is read. The combo index is only meaningful after that
                // adjustment.
                xlCustomSizes = XElement.Parse(sb.ToString());
                adjustPageMediaSize();
                helper.SelectedOption = helper.Options[cboPageMediaSize.SelectedIndex];
            }

            helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageMediaType");
            if (helper != null)
                helper.SelectedOption = helper.Options[cboPageMediaType.SelectedIndex];

            helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobInputBin");
            if (helper != null)
                helper.SelectedOption = helper.Options[cboDocumentInputBin.SelectedIndex];

            helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobDuplexAllDocumentsContiguously");
            if (helper != null)
            {
                pagesPerSheetDocumentNUp = 1;

                PrintSchemaFeatureHelper helperNUp = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentNUp");
                if (helperNUp == null)
                {
                    pagesPerSheetDocumentNUp = 1;
                }
                else
                {
                    // cboDocumentNUp items must implement IPrintSchemaNUpOption. Reading
                    // PagesPerSheet throws if nothing is selected.
                    IPrintSchemaNUpOption NUpOption = (IPrintSchemaNUpOption)cboDocumentNUp.SelectedItem;

                    pagesPerSheetDocumentNUp = (int)NUpOption.PagesPerSheet;
                }

                // The duplex options are expected in the order one-sided, long edge, short edge.
                // Both sides plus flip-up picks 2, both sides alone picks 1, and anything else
                // picks 0.
                if((chkPrintOnBothSides.IsChecked == true) && 
                   (chkFlipPagesUp.IsChecked == true))
                {
                    helper.SelectedOption = helper.Options[2];
                }
                else if ((chkPrintOnBothSides.IsChecked == true) && 
                         (chkFlipPagesUp.IsChecked == false))
                {
                    helper.SelectedOption = helper.Options[1];
                }
                else
                {
                    // A one-sided job also resets the manual both-sides option to its first entry.
                    helper.SelectedOption = helper.Options[0];
                    PrintSchemaFeatureHelper helperDuplexMode = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobHPPrintOnBothSidesManually");
                    if (helperDuplexMode != null)
                    {
                        helperDuplexMode.SelectedOption = helperDuplexMode.Options[0];
                    }
                }
            }

            helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageBlackText");
            if (helper != null)
                helper.SelectedOption = helper.Options[(chkBlackText.IsChecked == true) ? 1 : 0];

            helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageOrientation");
            // Portrait picks the first orientation option and any other radio state picks the
            // second.
            if (helper != null)
                helper.SelectedOption = helper.Options[(rdoPortrait.IsChecked == true) ? 0 : 1];

            #endregion

            #region Advanced print preference

            bool isNUp = false;
            helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentNUp");
            if (helper != null)
            {
                // N-up is only written when the booklet combo exists and has a ComboBoxItem
                // selected. Otherwise isNUp stays false.
                if (cboBookletLayout != null && null != (cboBookletLayout.SelectedItem as ComboBoxItem))
                {
                    helper.SelectedOption = helper.Options[cboDocumentNUp.SelectedIndex];
                    isNUp = cboDocumentNUp.SelectedIndex == 1; //2up is selected
                }
            }

            helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentBinding");
            if (helper != null)
                helper.SelectedOption = helper.Options[cboBookletLayout.SelectedIndex];

            helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobPresentationDirection");
            if (helper != null)
            {
                if (isNUp)
                {
                    // In 2-up mode, the 2-up layout combo offers only two choices, mapped to
                    // presentation direction options 0 and 2. Otherwise the full direction combo
                    // is used.
                    helper.SelectedOption = helper.Options[(cbo2UpLayout.SelectedIndex == 0) ? 0 : 2];
                }
                else 
                    helper.SelectedOption = helper.Options[cboJobPresentationDirection.SelectedIndex];                
            }

            helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobNUpBorders");
            if (helper != null)
                helper.SelectedOption = helper.Options[(chkNUpBorders.IsChecked == false) ? 0 : 1];

            helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobFlipPageUp");
            if (helper != null)
                helper.SelectedOption = helper.Options[(chkFlipPagesUp.IsChecked == true) ? 1 : 0];


            helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "PageBorderless");
            if (helper != null)
                helper.SelectedOption = helper.Options[cboBorderless.SelectedIndex];

            helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentPageRanges");
            if (helper != null)
                helper.SelectedOption = helper.Options[cboPagestoprint.SelectedIndex];

            helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobHPRlt");
            if (helper != null)
                helper.SelectedOption = helper.Options[(chkRLT.IsChecked == true) ? 1 : 0];

            helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "JobHPMaxDpi");
            if (helper != null)
                helper.SelectedOption = helper.Options[(chkMaxDPI.IsChecked == true) ? 1 : 0];

            helper = PrintSchemaHelperSource.Features.Find(node => node.FeatureName == "DocumentMargins");
            // The preserve-layout combo drives DocumentMargins, with indexes matching the option
            // order.
            if (helper != null)
                helper.SelectedOption = helper.Options[cboPreserveLayout.SelectedIndex];

            #endregion

            // After every helper is updated, the ticket XML is regenerated. The flag tells
            // ModifyPrintTicketXml whether to save the ticket.
            ModifyPrintTicketXml(bSaveTicket);
        }

        /// <summary>
        /// Modify DocumentBinding byters in xml
        /// </summary>
        private void ModifyDocumentBinding()
        {
            // The DocumentBinding feature is looked up by its psk-qualified name. Only the first
            // Option child is examined.
            XElement xlTicketDocumentBinding = xlTicket.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentBinding", psk));
            if (xlTicketDocumentBinding != null)
            {
                if (xlTicketDocumentBinding.Element(psf + "Option") != null)
                {
                    XElement xlTicketDocumentBindingOption = xlTicketDocumentBinding.Element(psf + "Option");
                    if (xlTicketDocumentBindingOption != null)
                    {
                        // The cases compare literal prefixed names, so they match only when the
                        // ticket uses these exact prefixes.
                        switch (xlTicketDocumentBindingOption.Attribute("name").Value)
                        {
                            case "psk:None":
                                break;

                            case "psk:Booklet":
                            case "ns0000:JapaneseBooklet":
                                break;

                            case "psk:BindLeft":
                                break;

                            case "psk:BindTop":
                                break;

                            case "psk:BindRight":
                                break;

                            case "psk:BindButtom":
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Modify ModifyDuplex in xml
        /// </summary>
        private void ModifyDuplex()
        {
            // The feature lookup runs before the early return but is used only when a printer with
            // the same name exists.
            XElement xlTicketDuplex = xlTicket.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("JobDuplexAllDocumentsContiguously", psk));

            if (!PrinterWithSameNameExist)
            {
                return;
            }

            IPrinterPropertyBag printerPropertyBag = PrinterQueue.GetProperties();

            //load DuplexUnit Configuration
            string sDuplexUnit = "";
            try
            {
                // This follows the same rule as InitSettings: an unreadable Config:DuplexUnit is
                // treated as Installed.
                sDuplexUnit = printerPropertyBag.GetString("Config:DuplexUnit");
            }
            catch
            {
                sDuplexUnit = "Installed";
            }

            if (xlTicketDuplex != null)
            {
                if (xlTicketDuplex.Element(psf + "Option") != null)
                {
                    XElement xlTicketDuplexOption = xlTicketDuplex.Element(psf + "Option");
                    if (xlTicketDuplexOption != null)
                    {
                        string TicketDuplexOption = xlTicketDuplexOption.Attribute("name").Value;
                        // A one-sided job needs no duplex mode, so only two-sided options are
                        // changed.
                        if (TicketDuplexOption != getQName("OneSided", psk))
                        {
                            XElement DuplexMode = xlTicketDuplexOption.Elements(psf + "ScoredProperty")
                                                                  .FirstOrDefault(node => node.Attribute("name").Value == getQName("DuplexMode", psk));
                            // DuplexMode is rewritten only when the option already carries that
                            // scored property. It becomes Automatic when the duplex unit is
                            // installed and Manual for any other value.
                            if (DuplexMode != null)
                            {
                                if (sDuplexUnit == "Installed")
                                {
                                    addQNameScoredProperty(xlTicketDuplexOption, getQName("DuplexMode", psk), "Automatic");
                                }
                                else
                                {
                                    addQNameScoredProperty(xlTicketDuplexOption, getQName("DuplexMode", psk), "Manual");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Modify DocumentNUp in xml
        /// </summary>
        private void ModifyNUp()
        {
            //update NUp
            XElement xlTicketNUp = xlTicket.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("DocumentNUp", psk));
            // The nested PresentationDirection (psk) and NUpBorders (mti) sub-features are taken
            // out of DocumentNUp. Only the first match of each name is removed.
            if (xlTicketNUp != null)
            {
                //remove any PresentationDirection child
                XElement xlSubFeature = xlTicketNUp.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("PresentationDirection", psk));
                if (xlSubFeature != null)
                    xlSubFeature.Remove();

                //remove any NUpBorders child
                xlSubFeature = xlTicketNUp.Elements(psf + "Feature").FirstOrDefault(node => node.Attribute("name").Value == getQName("NUpBorders",mti));
                if (xlSubFeature != null)
                    xlSubFeature.Remove();
            }
            
        }
        #endregion
    }
}
