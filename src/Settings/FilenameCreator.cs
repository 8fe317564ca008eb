using System;
using System.Xml;
using Evberen.XO.Utility.Files.Xml;
using static Evberen.XO.Utility.Defines.Hardware;
using System.IO;

namespace Evberen.XO.Utility.Settings
{
    /// <summary>
    /// This class offers a help for the creation of filenames, which contain
    /// controller serial, controller-type and firmware version(file open dialog...)
    /// </summary>
    public class FilenameCreator
    {
        private string definition;
        private XmlNode userInfoNode;
        private ControllerTargetTypes controllerType;
        private Version firmwareVersion;

        public FilenameCreator(string definition)
            :this(definition,null,ControllerTargetTypes.None,null) { }

        public FilenameCreator(string definition, ControllerTargetTypes controllerType, Version firmwareVersion)
            : this(definition, null, controllerType, firmwareVersion) { }

        public FilenameCreator(string definition, XmlNode userInfoNode)
            : this(definition, userInfoNode, ControllerTargetTypes.None, null) { }

        public FilenameCreator(string definition, XmlNode userInfoNode, ControllerTargetTypes controllerType,
                Version firmwareVersion)
        {
            this.definition = definition;
            this.userInfoNode = userInfoNode;
            this.controllerType = controllerType;
            this.firmwareVersion = firmwareVersion;
        }

        /// <summary>
        /// replaces all filename signs, which are not allowed
        /// </summary>
        /// <param name="input"></param>
        /// <param name="placeHolder"></param>
        /// <returns></returns>
        public string ReplaceNotAllowedFileSign(string input, string placeHolder)
        {
            string[] notAllowedSigns = new string[] {@"\", @"/", @":", @"*", @"?", "\"", @"<", @">", @"|"};

            string result = input;
            foreach (string notAllowed in notAllowedSigns)
            {
                result = result.Replace(notAllowed, placeHolder);
            }
            return result;
        }

        private string ReplaceUserInfo(string input)
        {
            string result = input;
            //Username, Machinename, and hardware information
            if (userInfoNode != null)
            {
                string paramUserName = XmlHelper.GetValueByPath(userInfoNode, "username", "");
                string paramMachineName = XmlHelper.GetValueByPath(userInfoNode, "machinename", "");
                string paramHardwareCode = XmlHelper.GetValueByPath(userInfoNode, "controllerhardware", "");

                result = result.Replace("<username>", paramUserName);
                result = result.Replace("<machinename>", paramMachineName);
                result = result.Replace("<hardwarecode>", paramHardwareCode);
            }
            return result;
        }

        private string ReplaceControllerTypeAndVersion(string input)
        {
            string result = input;
            // controller type
            if (controllerType != ControllerTargetTypes.None)
            {
                result = result.Replace("<controllertype>", controllerType.ToString());
            }
            else
            {
                result = result.Replace("<controllertype>", "Unknown");
            }

            // firmware version
            if (firmwareVersion != null)
            {
                // All four parts are always written. A Version made from two parts has Build and
                // Revision -1, so 1.2 becomes "1.2.-1.-1".
                result = result.Replace("<firmwareversion>", string.Format("{0}.{1}.{2}.{3}",
                    firmwareVersion.Major, firmwareVersion.Minor, firmwareVersion.Build, firmwareVersion.Revision));
            }
            else
            {
                result = result.Replace("<firmwareversion>", "Unknown");
            }
            return result;
        }

        /// <summary>
        /// reads all placeholders and creates a filename
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        public string GetNextName(string directory)
        {
            // Replacement order matters little because the placeholders do not overlap; the date
            // and time come from one reading of the clock.
            string result = definition;

            //Username, Machinename, and hardware information
            result = ReplaceUserInfo(result);

            // controller type
            result = ReplaceControllerTypeAndVersion(result);

            //date and time
            DateTime now = DateTime.Now;
            string date = now.ToString("yyyy-MM-dd");
            result = result.Replace("<date>", date);
            string time = now.ToString("HH-mm-ss");
            result = result.Replace("<time>", time);

            //counter, could be time consuming for long counts
            if (result.IndexOf("<counter>") != -1)
            {
                //finding each time the same name is slow, but we have no persistent
                //counter system...
                for (int count = 1; count < Int32.MaxValue; count++)
                {
                    string completeName = result.Replace("<counter>", count.ToString());
                    //remove not allowed signs from date, cause project name can include signs
                    completeName = ReplaceNotAllowedFileSign(completeName, "x");
                    if (!File.Exists(Path.Combine(directory, completeName)))
                    {
                        return completeName;
                    }
                }
                // Reached only if every counter up to Int32.MaxValue - 1 is taken.
                return null; //no file name we were able to create...
            }
            else
            {
                return ReplaceNotAllowedFileSign(result, "x"); //we don't have counter

            }
        }
    }
}
