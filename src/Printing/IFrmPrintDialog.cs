using System.Collections;

namespace Evberen.XO.Utility.Printing
{
    /// <summary>
    /// The print dialog Form in which the user chooses the pages to print.
    /// </summary>
    public interface IFrmPrintDialog
    {
        ArrayList Pages { get; set; }

        ArrayList ToSelectPages { get; set; }

        ArrayList HeaderPages { get; set; }

        string CheckBoxHeaderText { get; set; }

        /// <summary>
        /// The pages the user chose, sorted.
        /// </summary>
        ArrayList ToPrintPages { get; }
    }
}
