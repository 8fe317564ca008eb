/*
 * Tests PrintManager, a shared singleton. The constructor therefore resets its output directory
 * and application title and unregisters every page before each test, and Dispose restores the
 * default ExternalResourcePath and removes the temp directory. Each test page's PreparePrint
 * writes an HTML fragment naming the page and the application. Printing fills an HTML template
 * with those fragments and places an images folder next to index.html.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Evberen.XO.Utility.Files;
using Evberen.XO.Utility.Printing;
using Xunit;

namespace Evberen.XO.Utility.Tests
{
    public class PrintingTests : IDisposable
    {
        /// <summary>
        /// Reports the title, rank and header flag it was given. PreparePrint returning false for
        /// the title "skipped" is how a page drops itself from the printout.
        /// </summary>
        private class Page : IPrintPage
        {
            private readonly string title;

            public Page(string title, int rank, bool isHeaderPage = false)
            {
                this.title = title;
                PrintRank = rank;
                IsHeaderPage = isHeaderPage;
            }

            public bool IsHeaderPage { get; }
            public int PrintRank { get; }

            public bool PreparePrint(PrintInfo printInfo)
            {
                printInfo.Title = title;
                printInfo.HTML = "<p>" + title + " of " + printInfo.ApplicationTitle + "</p>";
                return title != "skipped";
            }
        }

        /// <summary>
        /// Dialog whose ToPrintPages returns ToSelectPages reversed, so the printout shows whether
        /// the manager follows the dialog's order instead of rank.
        /// </summary>
        private class PrintDialog : Form, IFrmPrintDialog
        {
            public ArrayList Pages { get; set; }
            public ArrayList ToSelectPages { get; set; }
            public ArrayList HeaderPages { get; set; }
            public string CheckBoxHeaderText { get; set; }
            public ArrayList ToPrintPages { get { return new ArrayList(ToSelectPages.Cast<object>().Reverse().ToArray()); } }
        }

        private readonly string directory = FileHelper.GetTempDirectory();
        private readonly PrintManager manager = PrintManager.Instance;

        public PrintingTests()
        {
            manager.PrintOutputDirectory = Path.Combine(directory, "out");
            manager.ApplicationTitle = "Tool™";
            // Iterates a copy so that UnRegister can change the registered pages during the loop.
            foreach (IPrintPage page in manager.GetPrintablePages().ToArray())
            {
                manager.UnRegister(page);
            }
        }

        public void Dispose()
        {
            manager.ExternalResourcePath = "ExternalResource";
            FileHelper.DeleteDirectory(directory);
        }

        /// <summary>
        /// Cuts the HTML to start at "&lt;body&gt;", so text in the title and head cannot satisfy
        /// the body assertions.
        /// </summary>
        private static string Body(string html)
        {
            return html.Substring(html.IndexOf("<body>"));
        }

        [Fact]
        public void RegisteredPagesArePrintedInRankOrderIntoTheEmbeddedTemplate()
        {
            Page second = new Page("Second page", 5);
            manager.Register(second);
            manager.Register(new Page("First page", 1));
            manager.Register(new Page("skipped", 3));
            // The rank 0 header page and the page that refuses PreparePrint must both stay out of
            // the body. Ranks 5, 1 and 3 are registered out of order to prove the sorting.
            manager.Register(new Page("Header", 0, true));
            string output = Path.Combine(directory, "print");

            manager.Print(manager.GetPrintablePages(), output);

            string html = File.ReadAllText(Path.Combine(output, "index.html"));
            // The trademark sign from the application title is written as the &trade; entity.
            Assert.Contains("<title>Tool&trade;</title>", html);
            Assert.DoesNotContain("##placeholder#", html);
            string body = Body(html);
            Assert.True(body.IndexOf("First page of Tool&trade;") < body.IndexOf("Second page of Tool&trade;"));
            Assert.DoesNotContain("skipped", body);
            Assert.DoesNotContain("Header", body);
            foreach (string image in new[] { "blind.gif", "format.css", "gray_square.gif", "Kasten_OL.jpg", "logo_ol.gif", "Quadrat_rot.jpg" })
            {
                Assert.True(File.Exists(Path.Combine(output, "images", image)), image);
            }
            // A second print into the same folder overwrites index.html and includes the newly
            // registered page.
            manager.Register(new Page("Third page", 7));
            manager.Print(manager.GetPrintablePages(), output);
            Assert.Contains("Third page of Tool&trade;", File.ReadAllText(Path.Combine(output, "index.html")));
            manager.UnRegister(second);
            // Four pages were registered and one was unregistered, which leaves three.
            Assert.Equal(3, manager.GetPrintablePages().Count);
        }

        [Fact]
        public void AnExternalTemplateFolderIsCopiedInstead()
        {
            string template = Path.Combine(directory, "template", "Print");
            Directory.CreateDirectory(Path.Combine(template, "images"));
            File.WriteAllText(Path.Combine(template, "index.html"), "<html>##placeholder#documenttitle##<body>##placeholder#body##</body></html>");
            File.WriteAllText(Path.Combine(template, "images", "own.css"), "p {}");
            File.SetAttributes(Path.Combine(template, "index.html"), FileAttributes.ReadOnly);
            // Climbs from the startup path to the root with one "..\\" per folder level, then
            // appends the template folder without its first character. The relative
            // ExternalResourcePath then resolves to the temp template folder.
            int depth = Application.StartupPath.Split(Path.DirectorySeparatorChar).Length - 1;
            manager.ExternalResourcePath = string.Concat(Enumerable.Repeat("..\\", depth)) + Path.Combine(directory, "template").Substring(1);
            manager.Register(new Page("Only page", 1));
            string output = Path.Combine(directory, "external");

            manager.Print(manager.GetPrintablePages(), output);

            Assert.StartsWith("<html>Tool&trade;<body><table", File.ReadAllText(Path.Combine(output, "index.html")));
            Assert.Contains("Only page of Tool&trade;", File.ReadAllText(Path.Combine(output, "index.html")));
            Assert.True(File.Exists(Path.Combine(output, "images", "own.css")));
            // The external folder replaces the embedded resources, so only its own files appear
            // under images.
            Assert.False(File.Exists(Path.Combine(output, "images", "logo_ol.gif")));
            string blocked = Path.Combine(directory, "blocked");
            Directory.CreateDirectory(blocked);
            // A file named images blocks the images folder. Printing must still write index.html,
            // and the asserted title tag, which the external template lacks, shows that the
            // embedded template was used.
            File.WriteAllText(Path.Combine(blocked, "images"), "");
            manager.Print(manager.GetPrintablePages(), blocked);
            Assert.Contains("<title>Tool&trade;</title>", File.ReadAllText(Path.Combine(blocked, "index.html")));

        }


        [Fact]
        public void ThePrintDialogPrintsTheChosenPages()
        {
            manager.Register(new Page("Alpha", 1));
            manager.Register(new Page("Beta", 2));
            ArrayList preselected = new ArrayList(manager.GetPrintablePages());
            using (PrintDialog dialog = new PrintDialog())
            {
                DialogResult result = DialogResult.None;
                // Shows the dialog with both registered pages preselected and the given text for
                // the header checkbox.
                TestSupport.AnswerDialogs(() => result = manager.ShowPrintDialog(null, dialog, preselected, "Header pages"));

                Assert.Equal(DialogResult.OK, result);
                Assert.Equal("Header pages", dialog.CheckBoxHeaderText);
                Assert.Same(manager.GetPrintablePages(), dialog.Pages);
            }

            // With no output folder given, the print lands in a single new folder under
            // PrintOutputDirectory whose name begins with the executable's name, a dash and the
            // current year.
            string printed = Directory.GetDirectories(Path.Combine(directory, "out")).Single();
            Assert.StartsWith(Path.Combine(directory, "out", Path.GetFileNameWithoutExtension(Application.ExecutablePath)) + "-" + DateTime.Now.Year, printed);
            string body = Body(File.ReadAllText(Path.Combine(printed, "index.html")));
            // Beta comes before Alpha despite its higher rank, because the dialog hands its pages
            // back reversed.
            Assert.True(body.IndexOf("Beta of") < body.IndexOf("Alpha of"));
        }
    }
}
