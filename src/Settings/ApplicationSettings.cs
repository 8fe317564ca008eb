using System;

namespace Evberen.XO.Utility.Settings
{
    /// <summary>
    /// This class contains all application settings of interest:
    /// <item>the user mode</item>
    /// <item>the design mode (flag)</item>
    /// </summary>
    public sealed class ApplicationSettings
    {
        //the values are too small to justify an own xml file
        private UserMode userMode;
        private DesignMode designMode;
        /// <summary>
        /// Volatile so the double-checked lock below publishes a fully built instance to other
        /// threads.
        /// </summary>
        private static volatile ApplicationSettings instance;
        private static object syncRoot = new Object();

        private ApplicationSettings()
        {
        }

        /// <summary>
        /// a singleton
        /// </summary>
        public static ApplicationSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new ApplicationSettings();
                    }
                }
                return instance;
            }
        }

        public UserMode UserMode
        {
            get { return userMode; }
            set { userMode = value; }
        }

        public DesignMode DesignMode
        {
            get { return designMode; }
            set { designMode = value; }
        }

    }
}
