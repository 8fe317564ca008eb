namespace Evberen.XO.Utility.Printing
{
    /// <summary>
    /// A page that can be registered with the PrintManager and printed as HTML.
    /// </summary>
    public interface IPrintPage
    {
        /// <summary>
        /// Header pages are only handed to the print dialog.
        /// </summary>
        bool IsHeaderPage { get; }

        /// <summary>
        /// Pages are printed in ascending rank.
        /// </summary>
        int PrintRank { get; }

        /// <summary>
        /// Fills the title and HTML of the page; false skips the page.
        /// </summary>
        bool PreparePrint(PrintInfo printInfo);
    }
}
