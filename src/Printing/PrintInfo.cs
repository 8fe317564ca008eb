/*
 * Holds four strings used for printing: HTML content, a title, an application title and a
 * temporary path. Each property is a plain get and set with no checks.
 */
namespace Evberen.XO.Utility.Printing
{
    /// <summary>
    /// it holds the necessay informations to make a printprobe of the tables 
    /// </summary>
    public class PrintInfo
    {
        public PrintInfo()
        {
        }

        public string HTML
        {
            get { return html; }
            set { html = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string ApplicationTitle
        {
            get { return applicationtitle; }
            set { applicationtitle = value; }
        }

        public string TempPath
        {
            get { return tempPath; }
            set { tempPath = value; }
        }

        /// <summary>
        /// Every field starts as an empty string, so a getter returns "" rather than null until it
        /// is set; a setter can still store null.
        /// </summary>
        private string html = "";
        private string title = "";
        private string applicationtitle = "";
        private string tempPath = "";

    }

}
