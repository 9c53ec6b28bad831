// Stand-in for the printer extension library and the print system behind it: views over the
// window's own print ticket and capabilities, so every change lands in the ticket.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Monotype.PrinterExtension.Types;

namespace Monotype.PrinterExtension.Helpers
{
    /// <summary>
    /// The features of a print ticket and its capabilities
    /// </summary>
    public class PrintSchemaHelper
    {
        /// <summary>
        /// Print Schema framework namespace
        /// </summary>
        internal static readonly XNamespace psf = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";

        /// <summary>
        /// One helper per top-level feature of the capabilities, in order
        /// </summary>
        public List<PrintSchemaFeatureHelper> Features { get; private set; }

        /// <summary>
        /// Views over the ticket and the capabilities
        /// </summary>
        public PrintSchemaHelper(XElement ticket, XElement capabilities)
        {
            Features = capabilities.Elements(psf + "Feature").Select(xlFeature => new PrintSchemaFeatureHelper(ticket, xlFeature)).ToList();
        }

        /// <summary>
        /// The name attribute of an element without its prefix
        /// </summary>
        internal static string LocalName(XElement xl)
        {
            string name = xl.Attribute("name").Value;
            return name.Substring(name.IndexOf(':') + 1);
        }
    }

    /// <summary>
    /// A feature of the capabilities and its selection in the ticket
    /// </summary>
    public class PrintSchemaFeatureHelper
    {
        private XNamespace psf = PrintSchemaHelper.psf;
        private XElement xlTicket;
        private string qName;

        /// <summary>
        /// The feature's name without prefix
        /// </summary>
        public string FeatureName { get; private set; }

        /// <summary>
        /// The feature's options, in order
        /// </summary>
        public List<IPrintSchemaOption> Options { get; private set; }

        /// <summary>
        /// View over a capabilities feature and the ticket
        /// </summary>
        internal PrintSchemaFeatureHelper(XElement ticket, XElement xlFeature)
        {
            xlTicket = ticket;
            qName = xlFeature.Attribute("name").Value;
            FeatureName = PrintSchemaHelper.LocalName(xlFeature);
            Options = xlFeature.Elements(psf + "Option").Select(xlOption => (IPrintSchemaOption)new PrintSchemaOption(xlOption)).ToList();
        }

        /// <summary>
        /// The option the ticket holds, null when none; setting it puts a copy of the option into the ticket
        /// </summary>
        public IPrintSchemaOption SelectedOption
        {
            get
            {
                XElement xlFeature = TicketFeature();
                XElement xlOption = xlFeature == null ? null : xlFeature.Element(psf + "Option");
                if (xlOption == null)
                    return null;
                return Options.Find(option => option.Name == PrintSchemaHelper.LocalName(xlOption));
            }
            set
            {
                XElement xlFeature = TicketFeature();
                if (xlFeature == null)
                {
                    xlFeature = new XElement(psf + "Feature", new XAttribute("name", qName));
                    xlTicket.Add(xlFeature);
                }
                xlFeature.Elements(psf + "Option").Remove();
                xlFeature.Add(new XElement(((PrintSchemaOption)value).xlOption));
            }
        }

        /// <summary>
        /// The ticket's feature of this name, null when none
        /// </summary>
        private XElement TicketFeature()
        {
            return xlTicket.Elements(psf + "Feature").FirstOrDefault(node => PrintSchemaHelper.LocalName(node) == FeatureName);
        }
    }

    /// <summary>
    /// An option's XML
    /// </summary>
    public class PrintSchemaOption : IPrintSchemaNUpOption
    {
        internal XElement xlOption;

        /// <summary>
        /// View over a psf:Option
        /// </summary>
        public PrintSchemaOption(XElement xlOption)
        {
            this.xlOption = xlOption;
        }

        /// <summary>
        /// The option's name without prefix
        /// </summary>
        public string Name
        {
            get { return PrintSchemaHelper.LocalName(xlOption); }
        }

        /// <summary>
        /// The value of the option's PagesPerSheet scored property
        /// </summary>
        public uint PagesPerSheet
        {
            get
            {
                XElement xlProperty = xlOption.Elements(PrintSchemaHelper.psf + "ScoredProperty").First(node => PrintSchemaHelper.LocalName(node) == "PagesPerSheet");
                return uint.Parse(xlProperty.Element(PrintSchemaHelper.psf + "Value").Value);
            }
        }
    }
}
