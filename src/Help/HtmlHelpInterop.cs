/*
 * Wraps the HtmlHelpW entry point of hhctrl.ocx: four private overloads marshal the last argument
 * as a raw pointer, a Unicode string or a reference to one of two structs, and each public method
 * pairs one command constant with the matching overload. The struct-based calls fill in cbStruct
 * themselves, so callers set only the remaining fields. Every method returns the native result
 * unchanged.
 */
namespace Evberen.XO.Utility.Help
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Calls of the HTML Help API (hhctrl.ocx).
	/// </summary>
	public class HtmlHelpInterop
	{
		/// <summary>
		/// Command codes passed as uCommand; each public method uses exactly one of them.
		/// </summary>
		private const int HH_DISPLAY_TOPIC = 0x0000;
		private const int HH_DISPLAY_TOC = 0x0001;
		private const int HH_DISPLAY_INDEX = 0x0002;
		private const int HH_DISPLAY_SEARCH = 0x0003;
		private const int HH_KEYWORD_LOOKUP = 0x000D;
		private const int HH_HELP_CONTEXT = 0x000F;

		/// <summary>
		/// Sequential Unicode layout makes the string fields marshal as wide-character pointers in
		/// field order.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct HH_FTS_QUERY
		{
			public int cbStruct;
			public int fUniCodeStrings;
			public string pszSearchQuery;
			public int iProximity;
			public int fStemmedSearch;
			public int fTitleOnly;
			public int fExecute;
			public string pszWindow;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct HH_AKLINK
		{
			public int cbStruct;
			public int fReserved;
			public string pszKeywords;
			public string pszUrl;
			public string pszMsgText;
			public string pszMsgTitle;
			public string pszWindow;
			public int fIndexOnFail;
		}

		/// <summary>
		/// Same native entry point declared with different dwData types; the compiler picks the
		/// overload by the argument passed.
		/// </summary>
		[DllImport("hhctrl.ocx", CharSet = CharSet.Unicode, EntryPoint = "HtmlHelpW")]
		private static extern int HtmlHelp(int hwndCaller, string pszFile, int uCommand, IntPtr dwData);

		[DllImport("hhctrl.ocx", CharSet = CharSet.Unicode, EntryPoint = "HtmlHelpW")]
		private static extern int HtmlHelp(int hwndCaller, string pszFile, int uCommand, string dwData);

		[DllImport("hhctrl.ocx", CharSet = CharSet.Unicode, EntryPoint = "HtmlHelpW")]
		private static extern int HtmlHelp(int hwndCaller, string pszFile, int uCommand, ref HH_FTS_QUERY dwData);

		[DllImport("hhctrl.ocx", CharSet = CharSet.Unicode, EntryPoint = "HtmlHelpW")]
		private static extern int HtmlHelp(int hwndCaller, string pszFile, int uCommand, ref HH_AKLINK dwData);

		public static int HtmlHelp_DisplayTOC(int hwndCaller, string pszFile)
		{
			return HtmlHelp(hwndCaller, pszFile, HH_DISPLAY_TOC, IntPtr.Zero);
		}

		public static int HtmlHelp_DisplaySearch(int hwndCaller, string pszFile, ref HH_FTS_QUERY query)
		{
			// Set here so the size always matches the marshalled layout, whatever the caller left
			// in the field.
			query.cbStruct = Marshal.SizeOf(typeof(HH_FTS_QUERY));
			return HtmlHelp(hwndCaller, pszFile, HH_DISPLAY_SEARCH, ref query);
		}

		public static int HtmlHelp_DisplayIndex(int hwndCaller, string pszFile, string keyword)
		{
			return HtmlHelp(hwndCaller, pszFile, HH_DISPLAY_INDEX, keyword);
		}

		public static int HtmlHelp_KeywordLookup(int hwndCaller, string pszFile, ref HH_AKLINK link)
		{
			link.cbStruct = Marshal.SizeOf(typeof(HH_AKLINK));
			return HtmlHelp(hwndCaller, pszFile, HH_KEYWORD_LOOKUP, ref link);
		}

		public static int HtmlHelp_DisplayTopic(int hwndCaller, string pszFile, string topic)
		{
			return HtmlHelp(hwndCaller, pszFile, HH_DISPLAY_TOPIC, topic);
		}

		public static int HtmlHelp_HelpContext(int hwndCaller, string pszFile, uint contextId)
		{
			// The context id travels by value in the pointer-sized dwData slot, not as an address.
			return HtmlHelp(hwndCaller, pszFile, HH_HELP_CONTEXT, new IntPtr(contextId));
		}
	}
}
