/*
 * Opens views of a CHM help file through HtmlHelpInterop calls, each passing the stored path and a
 * parent window handle of 0, which nothing in this class changes. Every method returns the int
 * result of its last interop call.
 */
namespace Evberen.XO.Utility.Help
{
	using System.IO;

	public class ChmHelp
	{
		private int parentWindowHandle;
		private string helpFilePath;

		public ChmHelp(string helpFilePath)
		{
			// Only the constructor checks that the file exists; the HelpFilePath setter accepts
			// any path.
			if (!File.Exists(helpFilePath))
			{
				throw new FileNotFoundException("Specified CHM file not found!", helpFilePath);
			}
			this.helpFilePath = helpFilePath;
			this.parentWindowHandle = 0;
		}

		public string HelpFilePath
		{
			get { return this.helpFilePath; }
			set { this.helpFilePath = value; }
		}

		public int ShowContentPage()
		{
			return HtmlHelpInterop.HtmlHelp_DisplayTOC(this.parentWindowHandle, this.helpFilePath);
		}

		public int ShowSearchPage()
		{
			HtmlHelpInterop.HH_FTS_QUERY query = new HtmlHelpInterop.HH_FTS_QUERY();
			return HtmlHelpInterop.HtmlHelp_DisplaySearch(this.parentWindowHandle, this.helpFilePath, ref query);
		}

		public int ShowIndex(string index)
		{
			// The result of this call is dropped; only the keyword lookup result for the same
			// string is returned.
			HtmlHelpInterop.HtmlHelp_DisplayIndex(this.parentWindowHandle, this.helpFilePath, index);
			HtmlHelpInterop.HH_AKLINK akLink = new HtmlHelpInterop.HH_AKLINK();
			akLink.pszKeywords = index;
			return HtmlHelpInterop.HtmlHelp_KeywordLookup(this.parentWindowHandle, this.helpFilePath, ref akLink);
		}

		public int ShowTopic(string topic)
		{
			return HtmlHelpInterop.HtmlHelp_DisplayTopic(this.parentWindowHandle, this.helpFilePath, topic);
		}

		public int ShowTopic(int id)
		{
			int result = HtmlHelpInterop.HtmlHelp_HelpContext(this.parentWindowHandle, this.helpFilePath, (uint)id);

			// A result of 0 from the context lookup falls back to the table of contents.
			if (result == 0)
			{
				result = HtmlHelpInterop.HtmlHelp_DisplayTOC(this.parentWindowHandle, this.helpFilePath);
			}

			return result;
		}
	}
}
