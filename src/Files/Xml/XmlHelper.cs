using System;
using System.Text;
using System.Xml;

namespace Evberen.XO.Utility.Files.Xml
{
    /// <summary>
    /// Provides methods for reading and writing xml data.
    /// </summary>
    public class XmlHelper
    {
    	private XmlHelper()
    	{
    	}

        /// <summary>
        /// Reads the value from xml file.
        /// </summary>
        public static string GetValueByPath(XmlNode baseNode, string path, string defaultValue)
        {
            try
            {
                XmlNode node = baseNode.SelectSingleNode(path);

                if (node == null)
                {
                    return defaultValue;
                }

                return node.InnerText;
            }
            catch (Exception)
            {
            }
            return defaultValue;
        }

        public static string GetValue(XmlNode node,string defaultValue)
        {
            try
            {
                return node.InnerText;
            }
            catch (Exception)
            {
            }
            return defaultValue;
        }

        public static string ConvertText2Xml(string text)
        {
            XmlNode convertNode = new XmlDocument().CreateElement("tempNode");

            // Setting InnerText escapes markup characters, and InnerXml then returns the escaped
            // form. Each call has its own node, so concurrent calls keep their own text.
            convertNode.InnerText = text;
            return convertNode.InnerXml;
        }

        public static XmlNode GetOrCreateNodeElement(XmlDocument xmlDoc, string xPath)
        {
            if (xmlDoc == null ||
                xPath == null)
            {
                throw new ArgumentNullException();
            }
            try
            {
                // path ends with "/"?
                if (xPath.EndsWith("/") )
                {
                    // remove it!
                    xPath = xPath.Remove(xPath.Length-1, 1);
                }
                // The document is the context node, so "/a/b" and "a/b" select the same nodes.
                if (xPath.StartsWith("/") && !xPath.StartsWith("//"))
                {
                    xPath = xPath.Substring(1);
                }

                XmlNode xndResult = xmlDoc.SelectSingleNode(xPath);
                // An existing node is returned without creating anything.
                if (xndResult != null)
                    return xndResult;

                // if we get here the path must be created
                StringBuilder path = new StringBuilder(50);
				// Builds the path one segment at a time and creates every segment that does not
				// yet exist. A leading "//" gives an empty first segment, and CreateElement
				// rejects it; the catch then returns null.
				string[] paths = xPath.Split('/');

				for (int i = 0; i < paths.Length; i++ )
                {
                    path.Append(paths[i]);
                    XmlNode next = xmlDoc.SelectSingleNode(path.ToString());

                    if (next == null)
                    {
                        next = xmlDoc.CreateElement(paths[i]); 

                        // Only the first missing element can become the document root; later ones
                        // are appended to the previous node.
                        if (xmlDoc.DocumentElement == null)
                        {
                            xndResult = xmlDoc.AppendChild( next );
                        }
                        else
                        {
                            // xndResult still holds the previous level's node here, because the
                            // SelectSingleNode result at the top was null.
                            xndResult.AppendChild(next);
                        }

                    }
                    xndResult = next;
                
                    path.Append("/");

                }
                return xndResult;
            }
            catch (Exception)
            {
            }
            // Any failure, including an invalid XPath, yields null.
            return null;
        }

        public static XmlNode SetAttribute(XmlDocument xmlDoc, XmlNode node, string name, string value)
        {
            try
            {
                // try to find the attribute
                XmlAttribute attr = node.Attributes[name];

                // no attribute found -> create it
                if (attr == null)
                {
                    attr = xmlDoc.CreateAttribute(name);
                    node.Attributes.Append(attr);
                }

                // set the new value
                attr.InnerText = value;

                return attr;
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static string GetAttribute(XmlNode node, string name, string defaultValue)
        {
            try
            {
                if (node != null)
                {
                    XmlAttribute attrib = node.Attributes[name];
                    if (attrib != null)
                        return attrib.InnerText;
                }
            }
            catch (Exception)
            {
            }
            return defaultValue;
        }
        


    }
}
