/*
 * Keeps settings in an in-memory XML document. Groups are component elements with a name
 * attribute, holding parameter elements with text values and parameternode elements with one XML
 * subtree. Get, Set and Delete act on that document only. Load fills it from a file or stream,
 * once by default, and Save writes it through a memory buffer to the file. BeforeLoad handlers may
 * supply the document instead, and BeforeSave handlers may alter or cancel what is written.
 * WatchFileChanges starts a timer that waits for the file to exist, then a FileSystemWatcher that
 * raises SettingsFileChanged on writes.
 */
using System;
using System.IO;
using System.Xml;
using System.Timers;

namespace Evberen.XO.Utility.Settings
{
    /// <summary>
    /// Einstellungen in einer XML-Datei speichern.
    /// </summary>
    /// <seealso cref="ISettings"/>
    public class FileSettings : ISettings, IDisposable
    {
        /// <summary>
        /// Used by the parameterless constructor; being relative, it resolves against the current
        /// directory.
        /// </summary>
        private const string DefaultFilename = "Settings.xml";
        /// <summary>
        /// Element names for the two kinds of entry: parameter holds a text value, parameternode
        /// holds an XML subtree.
        /// </summary>
        private const string ParameterName = "parameter";
        private const string ParameterNodeName = "parameternode";
        /// <summary>
        /// Used when creating groups; GetGroupNode searches for the same name written as a literal.
        /// </summary>
        private const string GroupName = "component";

        private string path;
        private System.IO.FileSystemWatcher fileWatcher;
        /// <summary>
        /// Every read and write goes to this document; the file changes only through Save. A
        /// cancelling BeforeLoad handler can replace it.
        /// </summary>
        private Files.Xml.EvberenXmlDocument xmlDoc = null;
        /// <summary>
        /// Set after the first Load while SingleLoad is on; after that, further loads do nothing.
        /// </summary>
        private bool isLoaded = false;
        private event LoadHandler BeforeLoadEvent;
        private event LoadHandler BeforeSaveEvent;
        /// <summary>
        /// fileChangesWatched holds the state last requested through WatchFileChanges.
        /// fileChangesWatchedInit becomes true only after the timer callback has configured the
        /// watcher.
        /// </summary>
        private bool fileChangesWatched;
        private bool fileChangesWatchedInit = false;
        /// <summary>
        /// Tells a timer callback that is already running that the watch was stopped before the
        /// watcher was configured.
        /// </summary>
        private bool stopFileWatch;
        private bool saveEverySetCommand = false;
        private bool singleLoad = true;
        private event EventHandler settingsFileChanged;
        /// <summary>
        /// Polls, at the Timer default of 100 ms, until the settings file exists, and then
        /// configures fileWatcher.
        /// </summary>
        private System.Timers.Timer fileWatchInitTimer;

        public FileSettings()
            : this(DefaultFilename)
        {
        }

        /// <summary>
        /// Nothing is read from path until Load is called.
        /// </summary>
        public FileSettings(string path)
        {
            this.Path = path;
            this.xmlDoc = new Files.Xml.EvberenXmlDocument("settings");
        }

        private System.Xml.XmlNode GetGroupNode(string group)
        {
            // Names are quoted as XPath literals, so any text, apostrophes too, can be a name.
            return xmlDoc.DocumentElement.SelectSingleNode("component[@name=" + NameLiteral(group) + "]");
        }

        /// <summary>
        /// Returns null when either the group or the parameter element is missing.
        /// </summary>
        private System.Xml.XmlNode GetParameterNode(string group, string parameter)
        {
            XmlNode groupNode = GetGroupNode(group);
            if (groupNode == null)
                return null;
            return groupNode.SelectSingleNode("parameter[@name=" + NameLiteral(parameter) + "]");
        }

        /// <summary>
        /// Same lookup as GetParameterNode, but for parameternode elements.
        /// </summary>
        private System.Xml.XmlNode GetParameterNodeNode(string group, string parameter)
        {
            XmlNode groupNode = GetGroupNode(group);
            if (groupNode == null)
                return null;
            return groupNode.SelectSingleNode("parameternode[@name=" + NameLiteral(parameter) + "]");
        }

        /// <summary>
        /// Quotes a name as an XPath string literal; a name holding both kinds of quote is joined
        /// with concat.
        /// </summary>
        private static string NameLiteral(string name)
        {
            // it's has no double quote, so it becomes "it's". For a'b"c the replace gives
            // a',"'",'b"c, wrapped as concat('a',"'",'b"c'), which evaluates back to the original
            // name.
            if (name.IndexOf('\'') < 0)
                return "'" + name + "'";
            if (name.IndexOf('"') < 0)
                return "\"" + name + "\"";
            return "concat('" + name.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Appends a new component element with a name attribute when none matches, so a group
        /// exists after the first Set into it.
        /// </summary>
        private System.Xml.XmlNode GetOrCreateGroupNode(string group)
        {
            XmlNode root = xmlDoc.DocumentElement;
            XmlNode groupNode = GetGroupNode(group);
            if (groupNode == null)
            {
                groupNode = xmlDoc.CreateElement(GroupName);
                XmlAttribute nameattribute = xmlDoc.CreateAttribute("name");
                nameattribute.InnerText = group;
                groupNode.Attributes.Append(nameattribute);
                root.AppendChild(groupNode);
            }
            return groupNode;
        }

        /// <summary>
        /// Finds or creates the entry element of the given kind in the group, creating the group
        /// too. Repeated calls with the same names return the same element, so duplicates do not
        /// arise.
        /// </summary>
        private XmlNode GetOrCreateParameterNode(string group, string parameter,
            string parameterNodeName)
        {
            XmlNode groupNode = GetOrCreateGroupNode(group);
            XmlNode parameterNode = groupNode.SelectSingleNode(parameterNodeName +
                "[@name=" + NameLiteral(parameter) + "]");
            if (parameterNode == null)
            {
                parameterNode = xmlDoc.CreateElement(parameterNodeName);
                XmlAttribute nameattribute = xmlDoc.CreateAttribute("name");
                nameattribute.InnerText = parameter;
                parameterNode.Attributes.Append(nameattribute);
                groupNode.AppendChild(parameterNode);
            }
            return parameterNode;
        }

        private XmlNode GetOrCreateParameterNode(string group, string parameter)
        {
            return GetOrCreateParameterNode(group, parameter, ParameterName);
        }

        /// <summary>
        /// Returns the element's text, which is empty after Set stored null; the default comes back
        /// only when the element is missing.
        /// </summary>
        public string Get(string group, string parameter, string defaultValue)
        {
            XmlNode parameterNode = GetParameterNode(group, parameter);
            if (parameterNode != null)
            {
                return parameterNode.InnerText;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// The default travels as text and is parsed back, so a missing entry returns it. Stored
        /// text that does not parse, such as abc, throws inside the try and also returns
        /// defaultValue.
        /// </summary>
        public int Get(string group, string parameter, int defaultValue)
        {
            try
            {
                return Int32.Parse(Get(group, parameter,
                    defaultValue.ToString(System.Globalization.CultureInfo.CurrentCulture)));
            }
            catch
            {
                return defaultValue;
            }
        }

        public void Set(string group, string parameter, Int32 parValue)
        {
            Set(group, parameter, parValue.ToString(System.Globalization.CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Creates the group and parameter on first use, and null is stored as empty text. With
        /// SaveEverySetCommand on, each call writes the whole file.
        /// </summary>
        public void Set(string group, string parameter, string parValue)
        {
            XmlNode parameterNode = GetOrCreateParameterNode(group, parameter);
            if (parValue != null)
            {
                parameterNode.InnerText = parValue;
            }
            else
            {
                parameterNode.InnerText = "";
            }

            if (this.saveEverySetCommand)
            {
                Save();
            }
        }

        public void Delete()
        {
            // RemoveAll drops every group and also the root element's attributes; the root element
            // itself remains.
            xmlDoc.DocumentElement.RemoveAll();
        }

        public void Delete(string group)
        {
            XmlNode groupNode = GetGroupNode(group);
            if (groupNode != null)
            {
                groupNode.ParentNode.RemoveChild(groupNode);
            }
        }

        public void Delete(string group, string parameter)
        {
            // Only parameter elements are removed; a parameternode entry of the same name needs
            // DeleteNode.
            XmlNode parameterNode = GetParameterNode(group, parameter);
            if (parameterNode != null)
            {
                parameterNode.ParentNode.RemoveChild(parameterNode);
            }
        }

        public void DeleteNode(string group, string parameter)
        {
            XmlNode parameterNode = GetParameterNodeNode(group, parameter);
            if (parameterNode != null)
            {
                parameterNode.ParentNode.RemoveChild(parameterNode);
            }
        }

        /// <summary>
        /// Returns the first node stored in the specified parameter.
        /// </summary>
        /// <param name="group"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public XmlNode GetNode(string group, string parameter)
        {
            XmlNode paramNode = GetParameterNodeNode(group, parameter);
            if (paramNode != null && paramNode.HasChildNodes)
            {
                return paramNode.ChildNodes[0];
            }
            return null;
        }

        public void SetNode(string group, string parameter, XmlNode node)
        {
            // Deep-copies the node into this document, since a node that belongs to another
            // XmlDocument cannot be appended here.
            node = xmlDoc.ImportNode(node, true);
            XmlNode paramNode = GetOrCreateParameterNode(group, parameter, ParameterNodeName);
            //remove all old childs, only one expected!
            int children = paramNode.ChildNodes.Count;
            // Removing child 0 as many times as there were children empties the element; the new
            // node then becomes its only child.
            for (int i = 0; i < children; i++)
            {
                paramNode.RemoveChild(paramNode.ChildNodes[0]);
            }
            paramNode.AppendChild(node);
            if (this.saveEverySetCommand)
            {
                Save();
            }
        }

        public void Save()
        {
            Save(this.path);
        }

        public void Save(string path)
        {
            // The parent folder is created even if a BeforeSave handler then cancels.
            CreateParentDirectory(path);
            // The document is written to memory first, so a save that a BeforeSave handler
            // cancels leaves the file as it was.
            using (MemoryStream ms = new MemoryStream())
            {
                Save(ms);
                // Otherwise WriteAllBytes replaces the file's whole content at once.
                if (ms.Length > 0)
                {
                    File.WriteAllBytes(path, ms.ToArray());
                }
            }
        }

        /// <summary>
        /// With BeforeSave handlers attached, they receive the document in LoadSaveArgs and may
        /// cancel. What gets written is the document the args carry afterwards. Without handlers,
        /// xmlDoc is written directly.
        /// </summary>
        public void Save(Stream destination)
        {
            if (BeforeSaveEvent != null)
            {
                LoadSaveArgs args = new LoadSaveArgs(this.xmlDoc);
                BeforeSaveEvent(this, args);
                if (args.CancelLoadSave == false)
                {
                    // This is the folder of the configured path, independent of where destination
                    // writes to.
                    string path = System.IO.Path.GetDirectoryName(this.path);
                    if (!string.IsNullOrEmpty(path) && !Directory.Exists(path)) Directory.CreateDirectory(path);
                    args.XmlDataDocument.Save(destination);
                }
            }
            else
            {
                xmlDoc.Save(destination);
            }
            
        }

        /// <summary>
        /// Creates the parent directory of the given path if it does not exist.
        /// </summary>
        /// <param name="path"></param>
        private void CreateParentDirectory(string path)
        {
            string directoryName = System.IO.Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
        }

        public void Load()
        {
            Load(this.path);
        }

        /// <summary>
        /// With SingleLoad off, every call loads; with it on, only the first call does, and later
        /// calls return without reading source. A BeforeLoad handler that sets CancelLoadSave
        /// supplies the document through the args instead of source. In single-load mode that case
        /// still counts as loaded.
        /// </summary>
        public void Load(Stream source)
        {
            if (singleLoad == false)
            {
                if (BeforeLoadEvent != null)
                {
                    LoadSaveArgs args = new LoadSaveArgs();
                    BeforeLoadEvent(this, args);
                    if (args.CancelLoadSave == true)
                    {
                        xmlDoc = args.XmlDataDocument;
                        return;
                    }
                    
                    // Loading replaces whatever content xmlDoc held before.
                    xmlDoc.Load(source);
                
                }
                else
                {
                    xmlDoc.Load(source);
                }
            }
            // load only once
            else if (singleLoad == true && isLoaded == false)
            {
                if (BeforeLoadEvent != null)
                {
                    LoadSaveArgs args = new LoadSaveArgs();
                    BeforeLoadEvent(this, args);
                    if (args.CancelLoadSave == true)
                    {
                        xmlDoc = args.XmlDataDocument;
                    }
                    else
                    {
                        xmlDoc.Load(source);
                    }
                    
                }
                else
                {
                    xmlDoc.Load(source);
                }
                isLoaded = true;
            }
        }

        public void Load(string path)
        {
            // The file is opened even when Load(Stream) will skip reading, so a missing file
            // throws FileNotFoundException either way. FileShare.Read lets other readers open it
            // meanwhile.
            using (System.IO.FileStream fs = new System.IO.FileStream(path,
                FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Load(fs);
            }
        }

        public event LoadHandler BeforeLoad
        {
            add { BeforeLoadEvent += value; }
            remove { BeforeLoadEvent -= value; }
        }

        public event LoadHandler BeforeSave
        {
            add { BeforeSaveEvent += value; }
            remove { BeforeSaveEvent -= value; }
        }

        /// <summary>
        /// whether file changes should be watched. If true
        /// an event ist fired when the settings file changes
        /// </summary>
        public bool WatchFileChanges
        {
            // Three transitions act. Starting while neither requested nor configured creates the
            // watcher and the polling timer. Stopping before configuration sets stopFileWatch so a
            // running callback returns, then disposes both. Stopping after configuration disposes
            // both and clears the init flag. Other calls, such as starting twice, only record the
            // value.
            set
            {
                if (value == true && fileChangesWatched == false && fileChangesWatchedInit == false)
                {
                    stopFileWatch = false;
                    fileChangesWatchedInit = false;
                    fileWatcher = new FileSystemWatcher();
                    fileWatchInitTimer = new System.Timers.Timer();
                    fileWatchInitTimer.Elapsed += new ElapsedEventHandler(fileWatchInitTimer_Elapsed);
                    fileWatchInitTimer.Enabled = true;
                }
                else if (value == false && fileChangesWatched == true && fileChangesWatchedInit == false)
                {
                    stopFileWatch = true;
                    fileWatchInitTimer.Dispose();
                    fileWatcher.Dispose();
                }
                else if (value == false && fileChangesWatched == true && fileChangesWatchedInit == true)
                {
                    fileWatchInitTimer.Dispose();
                    fileWatcher.Dispose();
                    // Lets a later start create and configure a new watcher.
                    fileChangesWatchedInit = false;
                }
                fileChangesWatched = value;
            }
        }

        public string Path
        {
            set { path = value; }
            get { return path; }
        }

        /// <summary>
        /// Reading a missing entry yields null.
        /// </summary>
        public string this[string group, string parameter]
        {
            get { return Get(group, parameter, null); }
            set { Set(group, parameter, value); }
        }

        /// <summary>
        /// LastUpdated, Version, ApplicationName and RootNodeName pass straight through to xmlDoc,
        /// so a load that replaces xmlDoc changes what they return.
        /// </summary>
        public System.DateTime LastUpdated
        {
            set { xmlDoc.LastUpdated = value; }
            get { return xmlDoc.LastUpdated; }
        }

        public string Version
        {
            set { xmlDoc.Version = value; }
            get { return xmlDoc.Version; }
        }

        public string ApplicationName
        {
            set { xmlDoc.ApplicationName = value; }
            get { return xmlDoc.ApplicationName; }
        }

        public string RootNodeName
        {
            set { xmlDoc.RootNodeName = value; }
            get { return xmlDoc.RootNodeName; }
        }

        public bool SaveEverySetCommand
        {
            set { saveEverySetCommand = value; }
            get { return saveEverySetCommand; }
        }

        public bool SingleLoad
        {
            set { singleLoad = value; }
            get { return singleLoad; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Stops and releases a running watch and its timer.
            WatchFileChanges = false;
        }

        #endregion

        /// <summary>
        /// Event which is raised when the settings file is changed.
        /// </summary>
        public event EventHandler SettingsFileChanged
        {
            add { settingsFileChanged += value; }
            remove { settingsFileChanged -= value; }
        }

        private void fileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            FireFileChanged();
        }

        private void FireFileChanged()
        {
            if (settingsFileChanged != null)
            {
                // Handlers receive null instead of an EventArgs instance, on the watcher's
                // thread-pool thread rather than a UI thread.
                settingsFileChanged(this, null);
            }
        }

        private void fileWatchInitTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer stays enabled while the file is missing, so this check repeats at the
            // current interval until the file appears.
            if (!File.Exists(this.path))
            {
                return;
            }
            // Disabled before configuring so that further ticks do not run this setup again.
            fileWatchInitTimer.Enabled = false;

            try
            {
                // the file watch has been stopped in the meantime
                if (stopFileWatch)
                {
                    return;
                }

                // The full path gives a file name without a directory part the current one.
                fileWatcher.Path = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(this.path));
                fileWatcher.Filter = System.IO.Path.GetFileName(this.path);
                // Only writes count as changes; plain reads of the file raise nothing.
                fileWatcher.NotifyFilter = NotifyFilters.LastWrite;
                fileWatcher.Changed += new FileSystemEventHandler(fileWatcher_Changed);
                fileWatcher.EnableRaisingEvents = true;
                // Marks configuration as done, which makes a later stop take the third branch of
                // WatchFileChanges.
                fileChangesWatchedInit = true;
            }
            catch
            {
                // If configuring fails, for example because the folder is not accessible, retry
                // every 5 seconds.
                fileWatchInitTimer.Interval = 5000;
                fileWatchInitTimer.Enabled = true;
            }
        }
    }
}
