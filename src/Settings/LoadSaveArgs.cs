/*
 * Event data that passes an XML settings document between a load or save operation and its
 * handlers, along with a flag that handlers can change to cancel the operation.
 */
using System;
using Evberen.XO.Utility.Files.Xml;

namespace Evberen.XO.Utility.Settings
{
    public class LoadSaveArgs : EventArgs
    {
        private EvberenXmlDocument xmlDataDocument;
        /// <summary>
        /// Defaults to true, so CancelLoadSave reports true until a handler sets it otherwise.
        /// </summary>
        private bool cancelLoadSave = true;

        public LoadSaveArgs(EvberenXmlDocument xmlDoc)
        {
            XmlDataDocument = xmlDoc;
        }

        /// <summary>
        /// Leaves XmlDataDocument null.
        /// </summary>
        public LoadSaveArgs() : this(null)
        {
        }

        public bool CancelLoadSave
        {
            get
            {
                return cancelLoadSave;
            }
            set
            {
                cancelLoadSave = value;
            }
        }

        public EvberenXmlDocument XmlDataDocument
        {
            get
            {
                return xmlDataDocument;
            }
            set
            {
                xmlDataDocument = value;
            }
        }
    }
}
