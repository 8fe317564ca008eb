using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Evberen.XO.Utility.Files;
using Evberen.XO.Utility.Files.Html;
using Evberen.XO.Utility.Files.Xml;
using Xunit;

namespace Evberen.XO.Utility.Tests
{
    /// <summary>
    /// Tests file, HTML and XML helpers inside a temporary directory that each test instance
    /// creates and Dispose removes, since xUnit builds a new instance per test and disposes it
    /// afterwards. Write places files there, creating parent folders and optionally marking them
    /// read-only, so the helpers can be checked against existing, read-only and missing paths.
    /// </summary>
    public class FilesTests : IDisposable
    {
        private readonly string directory = FileHelper.GetTempDirectory();

        public void Dispose()
        {
            FileHelper.DeleteDirectory(directory);
        }

        private string Write(string relativePath, string content, bool readOnly = false)
        {
            string path = Path.Combine(directory, relativePath);
            // Creates every missing folder on the way, so nested paths such as src/sub need no
            // setup.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            if (readOnly)
            {
                File.SetAttributes(path, FileAttributes.ReadOnly);
            }
            return path;
        }

        [Fact]
        public void FileHelperCopiesClearsAndDeletesTrees()
        {
            // Both copies of a.txt are read-only, so the copy has to overwrite a read-only target.
            Write("src/a.txt", "new a", true);
            Write("src/sub/b.txt", "b");
            Write("dst/a.txt", "old a", true);
            string source = Path.Combine(directory, "src");
            string target = Path.Combine(directory, "dst");

            FileHelper.CopyDirectory(source, target);

            Assert.Equal("new a", File.ReadAllText(Path.Combine(target, "a.txt")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
            FileHelper.ClearDirectory(target);
            // ClearDirectory empties the folder but keeps it.
            Assert.True(Directory.Exists(target));
            Assert.Empty(Directory.GetFileSystemEntries(target));
            FileHelper.DeleteDirectory(source);
            Assert.False(Directory.Exists(source));
            // Deleting a directory that is already gone is expected not to throw.
            FileHelper.DeleteDirectory(source);
            Assert.Throws<ArgumentNullException>(() => FileHelper.ClearDirectory(null));
        }

        [Fact]
        public void FileHelperFindsTheNextFreeNames()
        {
            string log = Write("log.txt", "");
            Write("log_0.txt", "");
            Directory.CreateDirectory(Path.Combine(directory, "data"));

            // log.txt and log_0.txt exist, so numbering continues at _1; a free name comes back
            // unchanged.
            Assert.Equal(Path.Combine(directory, "log_1.txt"), FileHelper.GetNextFilename(log));
            Assert.Equal(Path.Combine(directory, "free.txt"), FileHelper.GetNextFilename(Path.Combine(directory, "free.txt")));
            Assert.Equal(Path.Combine(directory, "data_0"), FileHelper.GetNextDirectoryname(Path.Combine(directory, "data")));
            // A trailing separator is ignored and still yields data_0.
            Assert.Equal(Path.Combine(directory, "data_0"), FileHelper.GetNextDirectoryname(Path.Combine(directory, "data") + Path.DirectorySeparatorChar));
        }

        [Fact]
        public void FileHelperSavesLoadsAndDeletesSingleFiles()
        {
            string path = Path.Combine(directory, "text.txt");

            FileHelper.Save(path, "<a>x</a>");

            Assert.Equal("<a>x</a>", FileHelper.Load(path));
            // Load returns the raw text; LoadXml parses the same file.
            Assert.Equal("x", FileHelper.LoadXml(path).DocumentElement.InnerText);
            File.SetAttributes(path, FileAttributes.ReadOnly);
            // The read-only attribute does not stop the delete, and null or missing paths pass
            // without an exception.
            FileHelper.TryToDeleteFile(path);
            Assert.False(File.Exists(path));
            FileHelper.TryToDeleteFile(null);
            FileHelper.TryToDeleteDirectory(Path.Combine(directory, "missing"));
        }

        [Fact]
        public void TemporaryFileIsDeletedOnDispose()
        {
            TemporaryFile file = new TemporaryFile(new MemoryStream(Encoding.ASCII.GetBytes("content")));
            // The implicit string conversion gives the path of the file the stream's content was
            // written to.
            string path = file;

            Assert.Equal("content", File.ReadAllText(path));
            file.Dispose();
            Assert.False(File.Exists(path));
            Assert.True(file.IsDisposed);
        }

        [Fact]
        public void HtmlGeneratorRendersAListViewAsATable()
        {
            // A list view with a left and a right column, colored subitems, non-ASCII text, a
            // blank cell and a third value without a column.
            ListView listView = new ListView();
            listView.Columns.Add("Name <id>");
            listView.Columns.Add("Wert", 50, HorizontalAlignment.Right);
            ListViewItem item = new ListViewItem(new[] { "Größe & Maß", " " });
            item.UseItemStyleForSubItems = false;
            item.SubItems[0].ForeColor = Color.FromArgb(255, 0, 0);
            item.SubItems[1].BackColor = Color.FromArgb(0, 0, 255);
            listView.Items.Add(item);
            listView.Items.Add(new ListViewItem(new[] { "Zeile", "x", "dropped" }));

            // Header text is escaped and bolded, and umlauts and ß become named entities such as
            // &ouml; and &szlig;.
            string html = HtmlGenerator.GetHtml(listView, "#eeeeee", false, true);

            Assert.Contains("border=\"0\"", html);
            Assert.Contains("<tr bgcolor=\"#eeeeee\">", html);
            Assert.Contains("<b>Name &lt;id&gt;</b>", html);
            Assert.Contains("<div align=\"right\"><b>Wert</b></div>", html);
            Assert.Contains("<div align=\"left\"><font color=\"#ff0000\">Gr&ouml;&szlig;e &amp; Ma&szlig;</font></div>", html);
            // A blank cell becomes &nbsp; and the subitem's BackColor becomes the cell's bgcolor.
            Assert.Contains("<td nowrap bgcolor=\"#0000ff\">&nbsp;</td>", html);
            Assert.Contains("colspan=\"2\"", html);
            // The third value has no column and is left out.
            Assert.DoesNotContain("dropped", html);
            Assert.Equal("<div align=\"center\"><font color=\"#000000\"><i><b>&Auml;</b></i></font></div>",
                HtmlGenerator.GetHtml("Ä", true, true, HorizontalAlignment.Center, Color.Black));
        }

        [Fact]
        public void EvberenXmlDocumentKeepsHeaderAndProperties()
        {
            EvberenXmlDocument document = new EvberenXmlDocument("settings");
            document.Version = "2.1.0.0";
            document.ApplicationName = "Tool";
            document.LastUpdated = new DateTime(2020, 2, 3);
            document.DocumentElement.AppendChild(document.CreateElement("item"));
            string path = Path.Combine(directory, "doc.xml");

            // Renaming the root before saving carries into the file.
            document.RootNodeName = "config";
            document.Save(path);
            EvberenXmlDocument loaded = new EvberenXmlDocument();
            loaded.Load(path);

            Assert.Equal("config", loaded.RootNodeName);
            Assert.Equal("2.1.0.0", loaded.Version);
            Assert.Equal("Tool", loaded.ApplicationName);
            Assert.Equal(new DateTime(2020, 2, 3), loaded.LastUpdated);
            Assert.StartsWith("Copyright (C) " + DateTime.Now.Year, loaded.Copyright);
            Assert.NotNull(loaded.DocumentElement.SelectSingleNode("item"));
            Assert.Equal("", new EvberenXmlDocument().ApplicationName);
            Assert.Contains("ISO-8859-1", File.ReadAllText(path));
        }

        [Fact]
        public void AnOldDocumentIsUpdatedToTheEvberenFormInPlace()
        {
            XmlDocument old = new XmlDocument();
            old.LoadXml("<old><item a='1'><sub/></item></old>");
            XmlDocument withProperties = new XmlDocument();
            withProperties.LoadXml("<old><properties version='3.0.0.0'/></old>");

            EvberenXmlDocument.UpdateEvberenXmlDocumentHeader(old, "config");
            EvberenXmlDocument.UpdateEvberenXmlDocumentHeader(withProperties, "config");

            Assert.Equal(XmlNodeType.XmlDeclaration, old.FirstChild.NodeType);
            Assert.StartsWith("Copyright (C) ", old.FirstChild.NextSibling.Value);
            Assert.Equal("config", old.DocumentElement.Name);
            Assert.NotNull(old.SelectSingleNode("/config/item[@a='1']/sub"));
            Assert.Equal("1.0.0.0", old.SelectSingleNode("/config/properties/@version").Value);
            Assert.Equal("3.0.0.0", withProperties.SelectSingleNode("/config/properties/@version").Value);
            // An existing properties element keeps its version and is not duplicated.
            Assert.Equal(1, withProperties.SelectNodes("//properties").Count);
        }

        [Fact]
        public void EvberenXmlDocumentKeepsItsContentWhenALoadFails()
        {
            EvberenXmlDocument document = new EvberenXmlDocument("kept");
            string path = Write("broken.xml", "<root>");

            // The failed load leaves the previous content in place.
            XmlException exception = Assert.ThrowsAny<XmlException>(() => document.Load(path));
            Assert.Equal("kept", document.RootNodeName);
            // The stack trace still reaches XmlDocument.Load, so the exception is passed on with
            // its original trace.
            Assert.Contains("System.Xml.XmlDocument.Load", exception.StackTrace);
            File.WriteAllText(path, "<root/>");
            EvberenXmlDocument other = new EvberenXmlDocument();
            // A load on a worker thread is expected to work as well.
            System.Threading.Tasks.Task.Run(() => other.Load(path)).Wait();
            Assert.Equal("root", other.RootNodeName);
        }

        [Fact]
        public void XmlHelperCreatesAndReadsNodesAndAttributes()
        {
            XmlDocument document = new XmlDocument();

            // The trailing slash is ignored and the whole path root/a/b is created; the second
            // call returns the same node.
            XmlNode node = XmlHelper.GetOrCreateNodeElement(document, "root/a/b/");
            XmlHelper.SetAttribute(document, node, "name", "x");
            // Setting an existing attribute replaces its value, leaving y.
            XmlHelper.SetAttribute(document, node, "name", "y");
            node.InnerText = "value";

            Assert.Same(node, XmlHelper.GetOrCreateNodeElement(document, "root/a/b"));
            Assert.Equal("value", XmlHelper.GetValueByPath(document, "root/a/b", "default"));
            Assert.Equal("default", XmlHelper.GetValueByPath(document, "root/c", "default"));
            // Missing paths and an invalid XPath such as "root[" both give the default.
            Assert.Equal("default", XmlHelper.GetValueByPath(document, "root[", "default"));
            Assert.Equal("default", XmlHelper.GetValue(null, "default"));
            Assert.Equal("y", XmlHelper.GetAttribute(node, "name", null));
            Assert.Equal("none", XmlHelper.GetAttribute(null, "name", "none"));
            // A leading slash is ignored too.
            Assert.Equal("root", XmlHelper.GetOrCreateNodeElement(new XmlDocument(), "/root/").Name);
            Assert.Equal("a &lt; b &amp; c", XmlHelper.ConvertText2Xml("a < b & c"));

            // 20000 parallel calls check that each concurrent call gets its own input back
            // escaped.
            System.Threading.Tasks.Parallel.For(0, 20000, i => Assert.Equal("&lt;" + i, XmlHelper.ConvertText2Xml("<" + i)));

        }
    }
}
