/*
 * A single shared instance, created on first access, wraps an XML document that Load fills from a
 * file; the properties read values by slash-separated element paths beneath the document element.
 */
using System;
using Evberen.XO.Utility.Files.Xml;

namespace Evberen.XO.Utility.Settings
{
    public class UserConfig
    {
        /// <summary>
        /// Guards only the creation of the single instance; Load and the property reads take no
        /// lock.
        /// </summary>
        private static object myLock = new object();

        private EvberenXmlDocument xmlDoc;
        private static UserConfig instance;

        private UserConfig()
        {
            xmlDoc = new EvberenXmlDocument("config");
        }

        public static UserConfig Instance
        {
            get
            {
                lock (myLock)
                {
                    if (instance == null)
                    {
                        instance = new UserConfig();
                    }
                    return instance;
                }
            }
        }

        public void Load(string path)
        {
            xmlDoc.Load(path);
        }

        public string AutoFileSaveFilename
        {
            get
            {
                return XmlHelper.GetValueByPath(xmlDoc.DocumentElement, "fileoptions/autofilesavefilename", null);
            }
        }

        public string DefaultFileSaveDirectory
        {
            get
            {
                string res = XmlHelper.GetValueByPath(xmlDoc.DocumentElement, "fileoptions/defaultfilesavedirectory", null);
                // Removes one trailing backslash, so C:\Data\ becomes C:\Data, while a path ending
                // in two backslashes loses only the last one.
                if (res != null && res.EndsWith("\\"))
                {
                    res = res.Substring(0, res.Length - 1);
                }
                return res;
            }
        }

        public string DefaultFileOpenDirectory
        {
            get
            {
                string res = XmlHelper.GetValueByPath(xmlDoc.DocumentElement, "fileoptions/defaultfileopendirectory", null);
                // Same single trailing-backslash trim as DefaultFileSaveDirectory.
                if (res != null && res.EndsWith("\\"))
                {
                    res = res.Substring(0, res.Length - 1);
                }
                return res;
            }
        }

        public string UserMode
        {
            get 
            {
                return XmlHelper.GetValueByPath(xmlDoc.DocumentElement, "application/usermode", null);
            }
        }

        public bool QuickTransferMode
        {
            get
            {
                // bool.Parse accepts true or false in any letter case, with surrounding white
                // space, and throws FormatException for other text, so a malformed entry makes
                // this getter throw.
                return bool.Parse( XmlHelper.GetValueByPath(xmlDoc.DocumentElement, "application/quicktransfermode", "true"));
            }
        }
    }
}
