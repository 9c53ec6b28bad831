// Stand-in for the printer extension library and the print system behind it: the print system's
// side, which hands the app one printing-preferences request for the sample printer in SamplePrinter/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Monotype.PrinterExtension.Types;

namespace Monotype.PrinterExtension
{
    /// <summary>
    /// Raises the print system's requests
    /// </summary>
    public class PrinterExtensionManager
    {
        /// <summary>
        /// A request of the print system
        /// </summary>
        public event EventHandler<PrinterExtensionEventArgs> OnDriverEvent;

        /// <summary>
        /// Raises one printing-preferences request for the sample printer
        /// </summary>
        public void EnableEvents()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SamplePrinter");
            PrinterExtensionEventArgs args = new PrinterExtensionEventArgs(folder);
            if (OnDriverEvent != null)
                OnDriverEvent(this, args);
        }
    }

    /// <summary>
    /// A printing-preferences request
    /// </summary>
    public class PrinterExtensionEventArgs : EventArgs
    {
        private string ticketPath;

        /// <summary>
        /// The printer's queue
        /// </summary>
        public IPrinterQueue PrinterQueue { get; private set; }

        /// <summary>
        /// The driver's property bag
        /// </summary>
        public IPrinterPropertyBag DriverProperties { get; private set; }

        /// <summary>
        /// The user's print ticket
        /// </summary>
        public XElement PrintTicket { get; private set; }

        /// <summary>
        /// The printer's capabilities
        /// </summary>
        public XElement PrintCapabilities { get; private set; }

        /// <summary>
        /// Request for the printer whose files are in the folder
        /// </summary>
        internal PrinterExtensionEventArgs(string folder)
        {
            ticketPath = Path.Combine(folder, "PrintTicket.xml");
            PrinterQueue = new PrinterQueue(folder);
            DriverProperties = new PrinterPropertyBag(Path.Combine(folder, "DriverProperties.txt"));
            PrintTicket = XElement.Load(ticketPath);
            PrintCapabilities = XElement.Load(Path.Combine(folder, "PrintCapabilities.xml"));
        }

        /// <summary>
        /// Hands the ticket back; the print system keeps it for the next request
        /// </summary>
        public void Complete(XElement printTicket)
        {
            printTicket.Save(ticketPath);
        }
    }

    /// <summary>
    /// The queue of the printer whose files are in a folder
    /// </summary>
    internal class PrinterQueue : IPrinterQueue
    {
        private string folder;

        /// <summary>
        /// The folder's name
        /// </summary>
        public string Name
        {
            get { return Path.GetFileName(folder); }
        }

        /// <summary>
        /// Queue of the printer in the folder
        /// </summary>
        public PrinterQueue(string folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// The printer's PrinterProperties.txt
        /// </summary>
        public IPrinterPropertyBag GetProperties()
        {
            return new PrinterPropertyBag(Path.Combine(folder, "PrinterProperties.txt"));
        }
    }

    /// <summary>
    /// A property bag read from a file of name=value lines
    /// </summary>
    internal class PrinterPropertyBag : IPrinterPropertyBag
    {
        private Dictionary<string, string> properties = new Dictionary<string, string>();

        /// <summary>
        /// Reads the file; each line is split at its first '='
        /// </summary>
        public PrinterPropertyBag(string path)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                int equals = line.IndexOf('=');
                if (equals > 0)
                    properties[line.Substring(0, equals)] = line.Substring(equals + 1);
            }
        }

        /// <summary>
        /// The value of a name; throws KeyNotFoundException when the bag has none
        /// </summary>
        public string GetString(string name)
        {
            return properties[name];
        }

        /// <summary>
        /// The value of a name as a number
        /// </summary>
        public int GetInt(string name)
        {
            return int.Parse(GetString(name));
        }
    }
}
