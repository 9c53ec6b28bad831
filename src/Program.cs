using System;
using Monotype.PrinterExtension;

namespace PrinterExtensionDesktop
{
    /// <summary>
    /// The printer extension app
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Handle the print system's requests
        /// </summary>
        [STAThread]
        public static void Main()
        {
            PrinterExtensionManager manager = new PrinterExtensionManager();
            manager.OnDriverEvent += OnDriverEvent;
            manager.EnableEvents();
        }

        /// <summary>
        /// Show the printing preferences; OK hands the ticket back, Cancel leaves it as it was
        /// </summary>
        private static void OnDriverEvent(object sender, PrinterExtensionEventArgs args)
        {
            DesktopPrintPreference window = new DesktopPrintPreference(args);
            if (window.ShowDialog() == true)
                window.CollectSettings(true);
        }
    }
}
