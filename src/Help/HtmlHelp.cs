/*
 * Shows CHM help for controls, optionally jumping to topics mapped in an XML file. AddHelpHandler
 * hooks a control's HelpRequested; the handler builds a culture-specific help path, raises
 * HelpRequestedExt so subscribers can fill in or handle the request, and otherwise calls ShowHelp.
 * ShowHelp loads the mapping once through Init into static tables of topics and page references,
 * plus a default topic id and a topic mode. It then picks a topic by explicit id, topic name, page
 * reference or default, before falling back to Help.ShowHelp.
 */
namespace Evberen.XO.Utility.Help
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Threading;
	using System.Windows.Forms;
	using System.Xml;

	public class HtmlHelp
	{
		/// <summary>
		/// Directory for help files; when null, the handler uses the Help folder under the startup
		/// path.
		/// </summary>
		public static string HelpPath = null;
		#region Members
		/// <summary>
		/// Raw navigator value that ShowHelp accepts like TopicId for numeric ids, and that
		/// ShowHelpTopic passes on the 1.1 runtime.
		/// </summary>
		private const HelpNavigator TopicHelpNavigatorDotNet1 = (HelpNavigator)15;
		private const HelpNavigator TopicHelpNavigatorDotNet2 = HelpNavigator.TopicId;
		/// <summary>
		/// Navigator value that ShowHelp treats as a request to look up param as a topic name.
		/// </summary>
		private const HelpNavigator TopicHelpNavigatorNamed = unchecked((HelpNavigator)0x80000008);
		private const int UnknownTopicId = -1;

		/// <summary>
		/// Stays DontShow unless the mapping sets topicmode, and while DontShow every topic lookup
		/// in ShowHelp is skipped.
		/// </summary>
		private static TopicMode topicMode = TopicMode.DontShow;
		/// <summary>
		/// Keys are lowercased, trimmed names: topicIds maps topic names to Topic entries, and
		/// references maps page names to topic names.
		/// </summary>
		private static Hashtable topicIds = new Hashtable();
		private static Hashtable references = new Hashtable();
		private static bool isInit;
		/// <summary>
		/// Holds UnknownTopicId (-1) when the mapping has no defaulttopicid.
		/// </summary>
		private static int defaultTopicId;

		/// <summary>
		/// Used as the parent of the help window for requests raised through AddHelpHandler, in
		/// place of the control that raised them.
		/// </summary>
		public static Control Parent;
		#endregion

		#region Events
		public static event HelpHandlerExt HelpRequestedExt;
		#endregion

		#region Properties
		/// <summary>
		/// Gibt den HelpNavigator zurück, den man benutzt um zu einem Thema mit fester TopiID zu navigieren.
		/// <p>Windows XP im .NET Framewrok 1.1 => HelpNavigator.Topic</p>
		/// <p>Windows XP im .NET Framewrok 2.0 => HelpNavigator.TopicId</p>
		/// </summary>
		public static HelpNavigator TopicHelpNavigator
		{
			get
			{
				// GetSystemVersion returns a string such as v1.1.4322, so characters 1 to 3 give
				// 1.1; any other runtime gets TopicId.
				if (RuntimeEnvironment.GetSystemVersion().Substring(1, 3) == "1.1")
				{
					return TopicHelpNavigatorDotNet1;
				}
				return HelpNavigator.TopicId;
			}
		}

		/// <summary>
		/// Gibt den HelpNavigator zurück, den man benutzt um zu einem benanntem Thema zu navigieren.
		/// </summary>
		public static HelpNavigator NamedTopicHelpNavigator
		{
			get { return TopicHelpNavigatorNamed; }
		}
		#endregion

		#region Interface
		/// <summary>
		/// Fügt dem Control einen Help-Handler hinzu, der beim klick auf der Hilfe aufgerufen wird.
		/// </summary>
		/// <param name="control">Control auf das sich die Hilfe beziehen sollte.</param>
		public static void AddHelpHandler(Control control) { control.HelpRequested += OnHelpEventHandler; }

		/// <summary>
		/// Zeigt eine Hilfe an.
		/// </summary>
		/// <param name="parent">Das entsprechende FOrm-Objekt</param>
		/// <param name="url">Der Pfad zur Hilfe-Datei.</param>
		/// <param name="command">Der Navigator-Befehl.</param>
		/// <param name="param">Der T otpic/Link Pfad.</param>
		public static void ShowHelp(Control parent, string url, HelpNavigator command, object param) { ShowHelp(parent, url, command, param, null, false); }

		/// <summary>
		/// Zeigt eine Hilfe an.
		/// <p>HtmlHelpMode muss auf "DeactivateNativeHTMLHelp" stehen und TopicIds müssen
		/// gesetzt sein.</p>
		/// </summary>
		/// <param name="parent">Das entsprechende FOrm-Objekt</param>
		/// <param name="url">Der Pfad zur Hilfe-Datei.</param>
		/// <param name="command">Der Navigator-Befehl.</param>
		/// <param name="param">Der T otpic/Link Pfad.</param>
		/// <param name="pageName">Die PageName-Referenz. Benötigt um ein Topic in Abhängigkeit des PageName zu bestimmen.</param>
		/// <param name="autoTopicSearch">Zeigt an ob ein Topic automatisch gesucht werden sollte.</param>
		public static void ShowHelp(Control parent, string url, HelpNavigator command, object param, string pageName, bool autoTopicSearch)
		{
			// Loads the mapping on the first call only; later calls reuse the tables.
			Init();

			// The page name goes through references to a topic name and then to its id; a null or
			// unmatched name gives -1.
			int topicId = GetTopicId(pageName);
			// For a numeric navigator, param must parse as an int, or int.Parse throws to the
			// caller.
			if (param != null && topicMode != TopicMode.DontShow && (command == TopicHelpNavigatorDotNet1 || command == HelpNavigator.TopicId))
			{
				ShowHelpTopic(parent, url, int.Parse(param.ToString()));
			}
			else if (param != null && topicMode != TopicMode.DontShow && command == NamedTopicHelpNavigator)
			{
				// A name missing from topicIds opens the help file without a topic.
				int namedTopicId = GetTopicIdByTopicName(param as string);
				if (namedTopicId != UnknownTopicId)
				{
					ShowHelpTopic(parent, url, namedTopicId);
				}
				else
				{
					Help.ShowHelp(parent, url);
				}
			}
			else if (topicMode != TopicMode.DontShow && autoTopicSearch && topicId != UnknownTopicId)
			{
				// With autoTopicSearch, the page reference picks the topic, and failing that the
				// configured default topic is used.
				ShowHelpTopic(parent, url, topicId);
			}
			else if (topicMode != TopicMode.DontShow && autoTopicSearch && topicId == UnknownTopicId && defaultTopicId != UnknownTopicId)
			{
				ShowHelpTopic(parent, url, defaultTopicId);
			}
			else
			{
				// DontShow mode, a null param, or no chosen topic hands the original command and
				// param to the standard Help.ShowHelp.
				Help.ShowHelp(parent, url, command, param);
			}
		}
		#endregion

		#region Helpers
		private static void Init()
		{
			if (isInit)
			{
				return;
			}

			// Errors are swallowed and isInit is still set in finally, so a mapping that fails to
			// load is never retried and the tables may stay partly filled.
			try
			{
				defaultTopicId = UnknownTopicId;
				references.Clear();
				topicIds.Clear();
				XmlDocument xmldoc = new XmlDocument();
				bool xmldocLoaded = false;
				// For App.exe the file is App_HtmlHelp.xml in the Help folder under the startup
				// directory.
				string mappingFileName = Path.GetFileNameWithoutExtension(Application.ExecutablePath) + "_HtmlHelp.xml";
				string resourceName;
				string mappingFilePath = Application.StartupPath + "\\Help";
				mappingFilePath = Path.Combine(mappingFilePath, mappingFileName);
				if (File.Exists(mappingFilePath))
				{
					xmldoc.Load(mappingFilePath);
					xmldocLoaded = true;
				}
				else
				{
					// Without a file on disk, the first manifest resource of the entry assembly
					// whose name ends in _HtmlHelp.xml is used.
					resourceName = null;
					Assembly entryAssembly = Assembly.GetEntryAssembly();
					foreach (string s in entryAssembly.GetManifestResourceNames())
					{
						if (s.EndsWith("_HtmlHelp.xml"))
						{
							resourceName = s;
							break;
						}
					}
					if (resourceName != null && entryAssembly != null)
					{
						using (Stream stream = entryAssembly.GetManifestResourceStream(resourceName))
						{
							xmldoc.Load(stream);
						}

						xmldocLoaded = true;
					}
				}

				if (xmldocLoaded)
				{
					// Both settings are optional, and a missing node keeps the current value; a
					// non-numeric defaulttopicid throws into the outer catch.
					XmlNode xmlNode = xmldoc.DocumentElement.SelectSingleNode("component[@name='settings']/parameter[@name='defaulttopicid']");
					if (xmlNode != null)
					{
						defaultTopicId = int.Parse(xmlNode.InnerText);
					}
					xmlNode = xmldoc.DocumentElement.SelectSingleNode("component[@name='settings']/parameter[@name='topicmode']");
					if (xmlNode != null)
					{
						topicMode = ParseTopicMode(xmlNode.InnerText);
					}
					XmlNodeList xmlNodeList = xmldoc.DocumentElement.SelectNodes("component[@name='topicids']/parameter");
					foreach (XmlNode node in xmlNodeList)
					{
						// Names that differ only in case or outer spaces collide, and the first
						// entry wins. An empty value gives the id -1, and a missing path attribute
						// gives an empty path.
						string key = node.Attributes["name"].InnerText.ToLower().Trim();
						if (!topicIds.ContainsKey(key))
						{
							string value = node.InnerText.Trim();
							Topic newTopic = new Topic();
							newTopic.Name = node.Attributes["name"].InnerText;
							newTopic.ID = value.Length > 0 ? int.Parse(value) : UnknownTopicId;
							newTopic.Path = node.Attributes["path"] != null ? node.Attributes["path"].InnerText : "";
							topicIds.Add(key, newTopic);
						}
					}
					xmlNodeList = xmldoc.DocumentElement.SelectNodes("component[@name='references']/parameter");
					foreach (XmlNode node in xmlNodeList)
					{
						// Reference values are the topic names that are later looked up in
						// topicIds.
						string key = node.Attributes["name"].InnerText.ToLower().Trim();
						if (!references.ContainsKey(key))
						{
							references.Add(key, node.InnerText.Trim());
						}
					}
				}
			}
			catch {}
			finally
			{
				isInit = true;
			}
		}

		private static void OnHelpEventHandler(object sender, HelpEventArgs hlpevent)
		{
			// For App.exe under culture de-DE this tries Help\App.de-DE.chm and falls back to
			// Help\App.chm when that file is missing. Only the text before the first dot of the
			// file name is used, so My.App.exe gives My.
			string cultureName = Thread.CurrentThread.CurrentUICulture.Name;
			string exename = Path.GetFileName(Application.ExecutablePath).Split('.')[0];
			string helpDirectory = HelpPath;
			if(helpDirectory == null)
				helpDirectory = Application.StartupPath + "\\Help";
			string helpFilePath = helpDirectory + "\\" + exename + (cultureName.Length == 0 ? "" : "." + cultureName) + ".chm";
			if (!File.Exists(helpFilePath))
			{
				helpFilePath = helpDirectory + "\\" + exename + ".chm";
			}

			// Only the mouse position is copied; Command, Param and Reference start empty so
			// subscribers can set them.
			HelpEventArgsExt helpEventArgsExt = new HelpEventArgsExt(hlpevent);
			helpEventArgsExt.Parent = Parent;
			helpEventArgsExt.URL = helpFilePath;

			// Subscribers may fill in the request, or set Handled to show help themselves.
			if (HelpRequestedExt != null)
			{
				HelpRequestedExt(sender, helpEventArgsExt);
			}
			if (!helpEventArgsExt.Handled)
			{
				// This resolves to the HelpEventArgsExt overload, not back to this method.
				OnHelpEventHandler(sender, helpEventArgsExt);
			}

			// The original event is always marked handled, so parent controls do not also handle
			// it.
			hlpevent.Handled = true;
		}

		private static void OnHelpEventHandler(object sender, HelpEventArgsExt helpEventArgsExt)
		{
			try
			{
				// A missing help file, or any error while showing help, ends in the localized
				// message box.
				if (!File.Exists(helpEventArgsExt.URL))
				{
					throw new FileNotFoundException("Could not find help file");
				}
				// Reference serves as the page name, and automatic topic search runs only while
				// ParameterChanged is false.
				ShowHelp(Parent, helpEventArgsExt.URL, helpEventArgsExt.Command, helpEventArgsExt.Param, helpEventArgsExt.Reference, !helpEventArgsExt.ParameterChanged);
			}
			catch
			{
				MessageBox.Show(Form.ActiveForm, HelpResource.CouldNotHelpMessage, HelpResource.CouldNotHelpCaption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		private static int GetTopicId(string pageName)
		{
			if (pageName == null)
			{
				return UnknownTopicId;
			}

			string topicName = GetTopicNameByPageName(pageName);
			if (topicName != null)
			{
				return GetTopicIdByTopicName(topicName);
			}
			return UnknownTopicId;
		}

		/// <summary>
		/// Keys are only lowercased here, to match the lowercased keys that Init stores.
		/// </summary>
		private static string GetTopicNameByPageName(string pageName) { return references[pageName.ToLower()] as string; }

		private static int GetTopicIdByTopicName(string topicName)
		{
			Topic topic = topicIds[topicName.ToLower()] as Topic;
			if (topic != null)
			{
				return topic.ID;
			}
			else
			{
				return UnknownTopicId;
			}
		}

		/// <summary>
		/// Matching ignores case; any unrecognized text yields DontShow.
		/// </summary>
		private static TopicMode ParseTopicMode(string mode)
		{
			switch (mode.ToLower())
			{
				case "demo":
					return TopicMode.Demo;
				case "debug":
					return TopicMode.Debug;
				case "show":
					return TopicMode.Show;
				default:
					return TopicMode.DontShow;
			}
		}

		private static void ShowHelpTopic(Control parent, string url, int topicID)
		{
			// Demo only announces the topic in a message box, Show only opens it, and Debug does
			// both.
			if (topicMode == TopicMode.Demo || topicMode == TopicMode.Debug)
			{
				Topic topic = GetTopicById(topicID);
				string topicName = topic != null ? topic.Name : "";
				string topicPath = topic != null ? topic.Path : "";
				MessageBox.Show(parent, "Die Hilfe würde mit folgenden Angaben aufgerufen werden:\r\n\r\nDateiname=" +
				                        Path.GetFullPath(url) + 
										"\r\nPfad(-Beschreibung)=" + topicPath + 
										"\r\n\r\nTopicName (Bezeichner)=" +
				                        topicName + "\r\nTopicId=" + topicID, "Topic Id Demo Mode");
			}
			if (topicMode == TopicMode.Show || topicMode == TopicMode.Debug)
			{
				// The 1.1 runtime gets the raw navigator with an int id; later runtimes get
				// TopicId with the id as a string.
				if (RuntimeEnvironment.GetSystemVersion().Substring(1, 3) == "1.1")
				{
					Help.ShowHelp(parent, url, TopicHelpNavigatorDotNet1, topicID);
				}
				else
				{
					Help.ShowHelp(parent, url, HelpNavigator.TopicId, topicID.ToString());
				}
			}
		}

		private static Topic GetTopicById(int topicId)
		{
			// A linear scan; if several topics share an id, which one is returned depends on
			// Hashtable enumeration order.
			foreach (Topic topic in topicIds.Values)
			{
				if (topic.ID == topicId)
				{
					return topic;
				}
			}
			return null;
		}

		// ReSharper disable once InconsistentNaming
		private class Topic
		{
			public int ID = UnknownTopicId;
			public string Name;
			public string Path;
		}

		/// <summary>
		/// Konstanten um debugging support bei der Anzeige der Hilfe-Files zu unterstützen.
		/// </summary>
		private enum TopicMode
		{
			DontShow,
			Demo,
			Debug,
			Show
		}
		#endregion
	}
}
