// Stand-in for the printer extension library and the print system behind it: the types the window uses.
namespace Monotype.PrinterExtension.Types
{
    /// <summary>
    /// Named settings of a printer or its driver
    /// </summary>
    public interface IPrinterPropertyBag
    {
        /// <summary>
        /// The value of a name; throws when the bag has no such name
        /// </summary>
        string GetString(string name);

        /// <summary>
        /// The value of a name as a number; throws when the bag has no such name
        /// </summary>
        int GetInt(string name);
    }

    /// <summary>
    /// A print queue
    /// </summary>
    public interface IPrinterQueue
    {
        /// <summary>
        /// The queue's name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The printer's property bag
        /// </summary>
        IPrinterPropertyBag GetProperties();
    }

    /// <summary>
    /// An option of a Print Schema feature
    /// </summary>
    public interface IPrintSchemaOption
    {
        /// <summary>
        /// The option's name without prefix
        /// </summary>
        string Name { get; }
    }

    /// <summary>
    /// An option of the DocumentNUp feature
    /// </summary>
    public interface IPrintSchemaNUpOption : IPrintSchemaOption
    {
        /// <summary>
        /// The option's psk:PagesPerSheet
        /// </summary>
        uint PagesPerSheet { get; }
    }
}
