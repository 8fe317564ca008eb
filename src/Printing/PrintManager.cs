/*
 * Builds a printable HTML report from registered pages and opens it. Pages register into two
 * lists, normal pages and header pages, each kept in ascending PrintRank order. ShowPrintDialog
 * hands both lists to a form, and on OK it prints the pages the dialog reports. Print copies an
 * HTML template into a timestamped folder. The template comes from a directory near the executable
 * or, failing that, from embedded resources. Print then fills the template's placeholders with
 * each page's HTML, saves it and starts it. One shared instance is reached through Instance.
 */
#region Using

using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

#endregion Using

namespace Evberen.XO.Utility.Printing
{
    public class PrintManager
    {
        #region fields

        /// <summary>
        /// Stays null until the first read of Instance creates it.
        /// </summary>
        private static PrintManager instance = null;
        /// <summary>
        /// Lock held while Instance checks a second time and creates the shared object.
        /// </summary>
        protected static object syncRoot = new object();

        private string printOutputDirectory = null;

        #endregion fields

        #region constructor

        public static PrintManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            // Init runs before the instance is published, so no other thread sees
                            // it uninitialized, and it runs once. The protected constructor does
                            // nothing.
                            PrintManager printManager = new PrintManager();
                            printManager.Init();
                            instance = printManager;
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Header pages, kept in ascending PrintRank order by Register and handed to the dialog as
        /// HeaderPages.
        /// </summary>
        private ArrayList headerpages = new ArrayList();
        private string externalResourcePath = "ExternalResource";
        private string externalPrintPath = "Print";

        /// <summary>
        /// Normal pages in ascending PrintRank order. Register inserts here and UnRegister removes
        /// from here. GetPrintablePages returns this same list object, so changes made through it
        /// show up here.
        /// </summary>
        protected ArrayList pages = new ArrayList();
        /// <summary>
        /// Base of the output folder name built in Print; Init sets it to the entry assembly's
        /// simple name.
        /// </summary>
        protected string stdfilename = "";
        private string applicationTitle = "";

        protected PrintManager()
        { }

        #endregion constructor

        #region methodes

        /// <summary>
        /// Called once from Instance before the object is published. The title is assigned to the
        /// field directly, so the ApplicationTitle setter's ™ replacement does not apply to this
        /// initial value.
        /// </summary>
        private void Init()
        {
            string entryAssemblyName = Assembly.GetEntryAssembly().GetName().Name;
            stdfilename = entryAssemblyName;
            applicationTitle = entryAssemblyName;
        }

        /// <summary>
        /// Fallback for when the template directory cannot be copied. Writes the embedded index
        /// page as mainfile in dest, and the images and stylesheet into dest\images.
        /// WriteResource's results are ignored, so a resource that is not found simply leaves its
        /// file out.
        /// </summary>
        private void CopyResources(string dest, string mainfile)
        {
            WriteResource("Evberen.XO.Utility.Printing.resources.index.html", dest, mainfile);
            WriteResource("Evberen.XO.Utility.Printing.resources.images.blind.gif", dest + "\\images", "blind.gif");
            WriteResource("Evberen.XO.Utility.Printing.resources.images.format.css", dest + "\\images", "format.css");
            WriteResource("Evberen.XO.Utility.Printing.resources.images.gray_square.gif", dest + "\\images", "gray_square.gif");
            WriteResource("Evberen.XO.Utility.Printing.resources.images.Kasten_OL.jpg", dest + "\\images", "Kasten_OL.jpg");
            WriteResource("Evberen.XO.Utility.Printing.resources.images.logo_ol.gif", dest + "\\images", "logo_ol.gif");
            WriteResource("Evberen.XO.Utility.Printing.resources.images.Quadrat_rot.jpg", dest + "\\images", "Quadrat_rot.jpg");
        }

        /// <summary>
        /// Copies one embedded resource of this assembly to path\filename, creating path first.
        /// Returns false when the resource name is not found or any step throws. Returns true after
        /// the whole stream was written.
        /// </summary>
        private bool WriteResource(string name, string path, string filename)
        {
            try
            {
                using (Stream ist = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
                {
                    if (ist == null)
                    {
                        return false;
                    }

                    Directory.CreateDirectory(path);
                    // FileMode.Create overwrites an existing file, so each print starts from the
                    // template. Both streams are closed, also when a step throws.
                    using (BinaryWriter ostr = new BinaryWriter(new FileStream(path + "\\" + filename, FileMode.Create)))
                    {
                        int x;
                        // ReadByte returns -1 at the end of the stream; every other value is one
                        // byte to write.
                        while ((x = ist.ReadByte()) != -1)
                        {
                            ostr.Write((byte)x);
                        }
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string ApplicationTitle
        {
            get { return applicationTitle; }
            set
            {
                applicationTitle = value;
                // Turns the trademark sign into an HTML entity, because the title is pasted as raw
                // HTML into a page saved as ISO-8859-1, which has no such character. Setting null
                // throws here.
                applicationTitle = applicationTitle.Replace("™", "&trade;");
            }
        }

        public string ExternalResourcePath
        {
            get { return externalResourcePath; }
            set { externalResourcePath = value; }
        }

        public string ExternalPrintPath
        {
            get { return externalPrintPath; }
            set { externalPrintPath = value; }
        }

        /// <summary>
        /// Directory in which the output is to be generated!!
        /// </summary>
        public string PrintOutputDirectory
        {
            get {
                // Default output directory is %TEMP%\EVBEREN\<executable name>, computed once and
                // cached until set explicitly.
                if (printOutputDirectory == null)
                {
                    string tmpPath = Path.Combine(Path.GetTempPath(), "EVBEREN");
                    tmpPath = Path.Combine(tmpPath, Path.GetFileNameWithoutExtension(Application.ExecutablePath));
                    printOutputDirectory = tmpPath;

                }
                return printOutputDirectory;
            }
            set { printOutputDirectory = value; }
        }

        /// <summary>
        /// sort in depending on the page rank
        /// </summary>
        /// <param name="page"></param>
        public bool Register(IPrintPage page)
        {
            // Inserts the page before the first entry whose PrintRank is greater or equal, keeping
            // each list ascending; a new page goes ahead of existing pages of equal rank. For
            // ranks 1, 3, 5 and a new rank 3, the loop stops at index 1, giving 1, 3 (new), 3, 5.
            // Any exception, for instance from a null page, yields false.
            try
            {
                if (!page.IsHeaderPage)
                {
                    int i = 0;
                    for (; i < pages.Count; ++i)
                    {
                        if (((IPrintPage)pages[i]).PrintRank >= page.PrintRank)
                        {
                            break;
                        }
                    }
                    pages.Insert(i, page);
                }
                else
                {
                    int i = 0;
                    for (; i < headerpages.Count; ++i)
                    {
                        if (((IPrintPage)headerpages[i]).PrintRank >= page.PrintRank)
                        {
                            break;
                        }
                    }
                    headerpages.Insert(i, page);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// removes a page from the list of pages, which is printed 
        /// </summary>
        /// <param name="page"></param>
        public bool UnRegister(IPrintPage page)
        {
            try
            {
                // Acts on the normal page list only; header pages are not touched. Removing a page
                // that is not in the list changes nothing and still returns true.
                pages.Remove(page);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// return all pages, which can be printed
        /// </summary>
        /// <returns></returns>
        public ArrayList GetPrintablePages()
        {
            // Returns the live list, not a copy, in ascending PrintRank order.
            return pages;
        }

        /// <summary>
        /// Shows the standard print dialog for printing documentation
        /// </summary>
        /// <param name="owner"></param>
        public DialogResult ShowPrintDialog(IWin32Window owner, IFrmPrintDialog printDialog, string comboBoxHeaderText)
        {
            // Offers every registered normal page as the pages to choose from.
            return ShowPrintDialog(owner, printDialog, pages, comboBoxHeaderText);
        }

        /// <summary>
        /// start printing
        /// </summary>
        /// <param name="pages">Arraylist with all pages which should be printed - sorted</param>
        public void Print(ArrayList pages)
        {
            DateTime now = System.DateTime.Now;
            // Names a new subfolder <stdfilename>-YYYY-MM-DD_hh-mm-ss under PrintOutputDirectory,
            // so prints in different seconds get separate folders. Two prints within the same
            // second share one folder.
            string outputDirectory = Path.Combine(PrintOutputDirectory,
                stdfilename + "-" +
                now.Year.ToString("0000") + "-" +
                now.Month.ToString("00") + "-" +
                now.Day.ToString("00") + "_" +
                now.Hour.ToString("00") + "-" +
                now.Minute.ToString("00") + "-" +
                now.Second.ToString("00"));

            // Only the parent folder is created here; CopyDirectory or WriteResource creates the
            // timestamped subfolder.
            if (!Directory.Exists(PrintOutputDirectory))
            {
                Directory.CreateDirectory(PrintOutputDirectory);
            }

            Print(pages, outputDirectory);
        }

        /// <summary>
        /// start printing
        /// </summary>
        /// <param name="pages">Arraylist with all pages which should be printed - sorted</param>
        public void Print(ArrayList pages, string destinationPath)
        {
            // Looks for the template in ExternalResourcePath\ExternalPrintPath below the startup
            // folder first. If that is missing, it uses the same path two levels higher.
            string templateDirectory = Application.StartupPath + "\\" + ExternalResourcePath + "\\" + ExternalPrintPath;
            if (!Directory.Exists(templateDirectory))
            {
                templateDirectory = Application.StartupPath + "\\..\\..\\" + ExternalResourcePath + "\\" + ExternalPrintPath;
            }

            string indexFileName = "index.html";

            // Listing a missing template folder throws, so CopyDirectory returns false and the
            // embedded copies are written instead. The destination folder gets created on either
            // path.
            if (!CopyDirectory(templateDirectory, destinationPath))
            {
                CopyResources(destinationPath, indexFileName);
            }

            // The copied index.html is read, filled and written back over itself before the
            // browser is started on it.
            string html = LoadHTMLFromFile(destinationPath + "\\" + indexFileName);
            html = PrepareHTMLDocument(pages, html, destinationPath);
            SaveHTMLToFile(destinationPath + "\\" + indexFileName, html);
            StartBrowser(destinationPath + "\\" + indexFileName);
        }

        public DialogResult ShowPrintDialog(IWin32Window owner, IFrmPrintDialog printDialog, ArrayList toselectpages, string checkBoxHeaderText)
        {
            // Pages always receives every registered normal page, while ToSelectPages receives the
            // caller's list; through the other overload both are the same list.
            printDialog.Pages = pages;
            printDialog.ToSelectPages = toselectpages;
            printDialog.HeaderPages = headerpages;
            printDialog.CheckBoxHeaderText = checkBoxHeaderText;
            // A dialog that is not a Form is never shown; Retry is returned and nothing is
            // printed.
            if (!(printDialog is Form)) return DialogResult.Retry;
            DialogResult ret = ((Form)printDialog).ShowDialog(owner);
            switch (ret)
            {
                case DialogResult.OK:
                    // Prints the list the dialog exposes as ToPrintPages. Results other than OK
                    // print nothing and are returned unchanged.
                    Print(printDialog.ToPrintPages);
                    break;
                case DialogResult.Cancel:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Recursively copies src into dst, creating dst and subfolders and overwriting files of
        /// the same name. Returns false as soon as anything throws, for example a missing src or an
        /// empty path, and can leave a partial copy behind.
        /// </summary>
        public bool CopyDirectory(string src, string dst)
        {
            try
            {
                // Appending a separator lets names be added directly with +. An empty string
                // throws at this index and leads to false.
                if (dst[dst.Length - 1] != Path.DirectorySeparatorChar)
                {
                    dst = dst + Path.DirectorySeparatorChar;
                }
                if (src[src.Length - 1] != Path.DirectorySeparatorChar)
                {
                    src = src + Path.DirectorySeparatorChar;
                }
                if (!Directory.Exists(dst))
                {
                    Directory.CreateDirectory(dst);
                }

                // Subfolders are copied before files, and a failure in any one of them ends the
                // whole copy with false.
                foreach (string directory in Directory.GetDirectories(src))
                {
                    if (!CopyDirectory(directory, dst + Path.GetFileName(directory)))
                    {
                        return false;
                    }
                }

                foreach (string file in Directory.GetFiles(src))
                {
                    string target = dst + Path.GetFileName(file);
                    File.Copy(file, target, true);
                    // Clears ReadOnly on each copy, so a read-only template index.html can later
                    // be overwritten by SaveHTMLToFile.
                    File.SetAttributes(target, File.GetAttributes(target) & ~FileAttributes.ReadOnly);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Each page then receives an empty TempPath.
        /// </summary>
        protected string PrepareHTMLDocument(ArrayList pages, string html)
        {
            return PrepareHTMLDocument(pages, html, "");
        }

        protected string PrepareHTMLDocument(ArrayList pages, string html, string tempPath)
        {
            // The title goes in without HTML escaping, and every navigation placeholder is
            // replaced by an empty string.
            html = html.Replace("##placeholder#documenttitle##", ApplicationTitle);
            html = html.Replace("##placeholder#navigation##", "");
            string body = "";

            foreach (IPrintPage page in pages)
            {
                // Each page gets a fresh PrintInfo carrying the title and the output folder as
                // TempPath, and sets its Title and HTML during PreparePrint.
                PrintInfo pi = new PrintInfo();
                pi.ApplicationTitle = ApplicationTitle;
                pi.TempPath = tempPath;
                // A page whose PreparePrint returns false adds nothing. Every other page is
                // appended in list order as a headline table followed by its HTML inside a content
                // table, which GetTextInhaltPre opens and GetTextInhaltPost closes.
                if (page.PreparePrint(pi))
                {
                    body += GetHeadLine(pi.Title);
                    body += GetTextInhaltPre();

                    body += pi.HTML;

                    body += GetTextInhaltPost();
                }
            }
            html = html.Replace("##placeholder#body##", body);
            return html;
        }

        private string GetTextInhaltPost()
        {
            string s = "";
            s += "</td></tr></table><br><br>\r\n";
            return s;
        }

        private string GetTextInhaltPre()
        {
            string s = "";
            s += "<table border=\"0\" class=\"Inhalt\" cellpadding=\"0\" cellspacing=\"0%\" width=\"452\">\r\n";
            s += "<tr><td class=\"TextInhalt\" style=\"background-color: ffffff;\">\r\n";

            return s;
        }

        private string GetHeadLine(string text)
        {
            string s = "";
            s += "<table border=\"0\" class=\"Inhalt\" cellpadding=\"0\" cellspacing=\"0%\" width=\"467\">\r\n";
            s += "<tr><td colspan=\"2\">&nbsp;</td></tr>\r\n";
            s += "<tr valign=\"top\">\r\n";
            s += "<td class=\"UeberschriftLinks\" style=\"color: #006eae\">\r\n";
            s += "</td>\r\n";
            s += "<td class=\"Ueberschrift\" style=\"color: #006eae\" align=\"left\" width=\"100%\">\r\n";
            s += text + "\r\n";
            s += "</td>\r\n";
            s += "</tr>\r\n";
            s += "</table>\r\n";

            return s;
        }

        protected string LoadHTMLFromFile(string filename)
        {
            // Reads as ISO-8859-1; SaveHTMLToFile writes with the same encoding, so characters in
            // that range keep their bytes through the round trip.
            TextReader tr = new StreamReader(filename, System.Text.Encoding.GetEncoding("ISO-8859-1"));
            string html = tr.ReadToEnd();
            tr.Close();
            return html;
        }

        protected void SaveHTMLToFile(string filename, string html)
        {
            // append is false, so any existing file is replaced.
            TextWriter tw = new StreamWriter(filename, false, System.Text.Encoding.GetEncoding("ISO-8859-1"));
            tw.Write(html);
            tw.Close();
        }

        protected void StartBrowser(string filename)
        {
            try
            {
                ProcessStartInfo p = new ProcessStartInfo();
                p.FileName = filename;
                // Any failure to start is swallowed, so Print returns normally even when nothing
                // opens.
                Process.Start(p);
            }
            catch (Exception)
            {
            }
        }

        #endregion methodes
    }
}
