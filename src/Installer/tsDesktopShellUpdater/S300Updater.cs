using System;
using System.Collections.Generic;
using System.Xml;

namespace Sage.Desktop
{
    /// <summary>
    /// Removes obsolete page setup, printer and workstation preference tasks from the configuration.
    /// </summary>
    public class S300CRE_12_1 : IConfigUpdateProvider
    {
        // variables and list initalizations
        private XmlDocument _configDocument;
        /// <summary>
        /// Stays empty until Update assigns it. ConfigDocument parses whatever is here on first
        /// access.
        /// </summary>
        private string _config = string.Empty;
        private List<string> ListOfTasksToRemove = new List<string>();

        // Constructor
        public S300CRE_12_1()
        {
            // Page Setup Tasks
            ListOfTasksToRemove.Add("4870a67b-7574-4414-aa93-6f2062436d5b");
            // Preference Printer Settings
            ListOfTasksToRemove.Add("69658f2e-be46-4e94-a061-eb17b6b9f651");
            // This is a second ID under the Preference Printer Settings heading. Both are removed.
            ListOfTasksToRemove.Add("0e104520-46f7-4c4e-aea7-60cae11ff97b");
            // Preference Workstations
            ListOfTasksToRemove.Add("c008f6f4-d340-463a-93ea-27bb4c711fb0");
        }
       
        #region Helpers
        /// <summary>
        /// The input configuration.
        /// </summary>
        private string ConfigXml
        {
            get { return _config; }
            set { _config = value; }
        }
        /// <summary>
        /// Gets the config document.
        /// </summary>
        /// <value>The config document.</value>
        private XmlDocument ConfigDocument
        {
            // The document is parsed only once per instance. Calling Update again with different
            // XML keeps editing the first document.
            get
            {
                // lazy initialization
                if (_configDocument == null)
                {
                    _configDocument = new XmlDocument();
                    _configDocument.XmlResolver = null;
                    _configDocument.LoadXml(ConfigXml);
                }

                return _configDocument;
            }
        }
        /// <summary>
        /// Removes tasks from  config list
        /// </summary>
        /// <returns>True if changes</returns>
        private bool RemoveObsoleteTasks()
        {
            bool result = false;
            foreach (string taskID in ListOfTasksToRemove)
            {
                // Uses |= so every ID is tried. An ID missing from the config is not an error; the
                // result is true if any ID was removed.
                result |= UpdaterUtil.DeleteTask(ConfigDocument, taskID);
            }
            return result;
        }
        #endregion Helpers


        public Boolean Update(String configXml)
        {
            Boolean result = false;

            ConfigXml = configXml;
            result |= RemoveObsoleteTasks();

            return result;
        }

        public string UpdatedConfig
        {
            // Serializes the document even when nothing was changed.
            get {return ConfigDocument.OuterXml;}
        }        
    }
}
