using System;
using System.Xml;
using System.Globalization;

using System.Threading;

namespace Evberen.XO.Utility.Files.Xml
{
	public class EvberenXmlDocument : XmlDocument
	{
		/// <summary>
		/// Formats as year-month-day, for example 2024, 3, 7 gives "2024-03-07".
		/// </summary>
		const string LastUpdatedFormat = "{0:0000}-{1:00}-{2:00}";
		const string PropertyComment = "Version and last update of this file";

		/// <summary>
		/// Construcotr to create a new document element.
		/// </summary>
		public EvberenXmlDocument
			()
		{
			CreateEvberenXmlDocumentHeader(this, "evberen");
		}

		public EvberenXmlDocument(string rootNodeName)
		{
			CreateEvberenXmlDocumentHeader(this, rootNodeName);
		}

		internal const int LoadSaveTimeout = 10000;

		/// <summary>
		/// Returns a system wide unique mutex name.
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		string GetLoadSaveMutexName(string path)
		{
			byte[] utf8Text = System.Text.Encoding.UTF8.GetBytes(path);

			// The path bytes are hashed with MD5 and a fixed prefix is added, so every process
			// using the same path string gets the same named mutex; different spellings of one
			// file get different mutexes.
			return "{552045AE-9C8D-4525-BB24-2504171FF28E}" +
					BitConverter.ToString((new System.Security.Cryptography.MD5CryptoServiceProvider()).ComputeHash(utf8Text)).Replace("-", "").ToLower();
		}

		/// <summary>
		/// Creates a new XML Document:
		/// <?xml version="1.0" encoding="ISO-8859-1" standalone="no"?>
		/// followed by the copyright comment.
		/// </summary>
		/// <param name="xmlDocument"></param>
		/// <param name="rootNodeName"></param>
		static void CreateEvberenXmlDocumentHeader
			(XmlDocument xmlDocument, string rootNodeName, string copyright, DateTime date)
		{
			if ( xmlDocument == null )
			{
				throw new ArgumentNullException();
			}

			if ( rootNodeName == null )
			{
				throw new ArgumentNullException();
			}

			if ( copyright == null )
			{
				throw new ArgumentNullException();
			}

			// The header must be the first content, so a document that already has nodes is
			// rejected.
			if ( xmlDocument.ChildNodes.Count != 0 )
			{
				throw new InvalidOperationException();
			}

			xmlDocument.AppendChild(
				xmlDocument.CreateXmlDeclaration("1.0", "ISO-8859-1", null));

			xmlDocument.AppendChild(
				xmlDocument.CreateComment(copyright));

			xmlDocument.AppendChild(
				xmlDocument.CreateElement(rootNodeName));

			// Properties go under the root element, which is why the root must be appended first.
			AddProperties(xmlDocument, date);
		}

		static void CreateEvberenXmlDocumentHeader
			(XmlDocument xmlDocument, string rootNodeName)
		{
			DateTime time = DateTime.Now;

			string year = string.Format(CultureInfo.CurrentCulture, "{0:0000}", time.Year);

			CreateEvberenXmlDocumentHeader(
				xmlDocument, 
				rootNodeName, 
				"Copyright (C) " + year + " by Zallanex Electric Automation GmbH",
				time);
			
		}

		/// <summary>
		/// Adds the common properties to every file:
		///		- Last Updated
		/// </summary>
		/// <param name="xmlDocument"></param>
		static void AddProperties
			(XmlDocument xmlDocument, DateTime date)
		{
			if ( xmlDocument == null )
			{
				throw new ArgumentNullException();
			}

			XmlNode root = xmlDocument.DocumentElement;

			root.AppendChild(
				xmlDocument.CreateComment(PropertyComment));

			XmlNode properties = root.AppendChild(
				xmlDocument.CreateElement("properties"));

			XmlAttribute attributeVersion = properties.Attributes.Append(
				xmlDocument.CreateAttribute("version"));

			attributeVersion.InnerText = "1.0.0.0";

			XmlAttribute attributeLastUpdated = properties.Attributes.Append(
				xmlDocument.CreateAttribute ("lastupdated"));

			attributeLastUpdated.InnerText = string.Format(
				CultureInfo.CurrentCulture,
				LastUpdatedFormat, 
				date.Year, 
				date.Month, 
				date.Day);
		}

		/// <summary>
		/// Gets a property from the head object.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		string GetProperty
			(string name)
		{
			return XmlHelper.GetAttribute(
				DocumentElement.SelectSingleNode("properties"),
				name,
				null);
		}

		/// <summary>
		/// Sets a property from the head object.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="attributeValue"></param>
		void SetProperty
			(string name, string attributeValue)
		{
			XmlHelper.SetAttribute(
				this,
				DocumentElement.SelectSingleNode("properties"),
				name,
				attributeValue);
		}

		/// <summary>
		/// Updates old configuration files to new versions without changes in the project.
		/// </summary>
		/// <param name="xmlDocument"></param>
		/// <param name="rootNodeName"></param>
		public static void UpdateEvberenXmlDocumentHeader
			(XmlDocument xmlDocument, string rootNodeName)
		{
			if ( xmlDocument == null )
			{
				throw new ArgumentNullException();
			}

			if ( rootNodeName == null )
			{
				throw new ArgumentNullException();
			}

			XmlDocument clone = new EvberenXmlDocument(rootNodeName);
			// The new root takes the old root's child content with its markup in place of the
			// new properties, which are added again only when the old content has none.
			clone.DocumentElement.InnerXml = xmlDocument.DocumentElement.InnerXml;

			if ( clone.DocumentElement.SelectSingleNode("properties") == null )
			{
				AddProperties(clone, DateTime.Now);
			}

			xmlDocument.InnerXml = clone.InnerXml;
		}

		/// <summary>
		/// Load the XML file.
		/// </summary>
		/// <param name="filename"></param>
		public override void Load(string filename)
		{
			// The current content is kept so that a failed load restores it instead of leaving the
			// document half filled.
			string recentXml = this.InnerXml;

			Mutex mutex = new Mutex(false, GetLoadSaveMutexName(filename));

			// If the mutex cannot be acquired within 10 seconds, Load throws a TimeoutException
			// without loading.
			if ( mutex.WaitOne(LoadSaveTimeout, true) )
			{
				try
				{
					base.Load(filename);
				}
				catch ( Exception )
				{
					this.InnerXml = recentXml;

					throw;
				}
				finally
				{
					mutex.ReleaseMutex();
					mutex.Close();
				}
			}
			else
			{
				mutex.Close();
				throw new TimeoutException("The file " + filename + " is locked by another load or save.");
			}
		}

		/// <summary>
		/// Save the XML file.
		/// </summary>
		/// <param name="filename"></param>
		public override void Save(string filename)
		{
			Mutex mutex = new Mutex(false, GetLoadSaveMutexName(filename));

			// As with Load, a timeout throws a TimeoutException; the mutex is released even when
			// base.Save throws.
			if ( mutex.WaitOne(LoadSaveTimeout, true) )
			{
				try
				{
					base.Save(filename);
				}
				finally
				{
					mutex.ReleaseMutex();
					mutex.Close();
				}
			}
			else
			{
				mutex.Close();
				throw new TimeoutException("The file " + filename + " is locked by another load or save.");
			}
		}

		/// <summary>
		/// Gets/sets the last updated property.
		/// </summary>
		public DateTime LastUpdated
		{
			get
			{
				string lastUpdated = GetProperty("lastupdated");

				if ( lastUpdated == null )
				{
					return DateTime.MinValue;
				}

   				CultureInfo provider = new CultureInfo("en-US");
				// The stored value is yyyy-MM-dd, which en-US parsing reads correctly; a missing
				// property gives DateTime.MinValue.
				return DateTime.Parse(lastUpdated, provider);
			}
			set
			{
				SetProperty(
					"lastupdated",
					string.Format(
					CultureInfo.CurrentCulture,
					LastUpdatedFormat, 
					value.Year, 
					value.Month, 
					value.Day));
			}
		}

		/// <summary>
		/// Gets/sets the version property.
		/// </summary>
		public string Version
		{
			get
			{
				return GetProperty("version");
			}
			set
			{
				SetProperty("version", value);
			}
		}

		/// <summary>
		/// Gets/sets the appliacation property.
		/// </summary>
		public string ApplicationName
		{
			get
			{
				string app = GetProperty("applicationname");
				if (app != null)
				{
					return app;
				}
				return "";
			}
			set
			{
				SetProperty("applicationname", value);
			}
		}

		/// <summary>
		/// Gets/sets the copyright setting.
		/// </summary>
		public string Copyright
		{
			get
			{
				foreach ( XmlNode node in ChildNodes )
				{
					if ( node.NodeType == XmlNodeType.Comment )
					{
						return node.InnerText;
					}
				}

				return "";
			}

			set
			{
				foreach ( XmlNode node in ChildNodes )
				{
					if ( node.NodeType == XmlNodeType.Comment )
					{
						node.InnerText = value;
						return;
					}
				}
			}
		}

		public string RootNodeName
		{
			get
			{
				return DocumentElement.Name;
			}
			set
			{
				XmlNode newDocumentElement = CreateElement(value);
				// The new root gets the old root's child content, but the old root's attributes
				// are not carried over.
				XmlNode oldDocumentElement = ReplaceChild(newDocumentElement, DocumentElement);

				DocumentElement.InnerXml = oldDocumentElement.InnerXml;
			}
		}
	}
}
