/*
 * Applies one upgrade step to a config XML string. A fixed list of task IDs gets a new window
 * strategy with reinitialization and process caching switched on, and then every file-exists
 * policy is rebuilt. Update stores the input string, and the first use of ConfigDocument parses
 * it. Every helper and UpdatedConfig then work on that one cached document, so UpdatedConfig is
 * meant to be read after Update.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Sage.Desktop
{
    /// <summary>
    /// Updates window strategy and process reuse of tasks and rebuilds the file exists policies.
    /// </summary>
    public class TSOffice97 : IConfigUpdateProvider
    {
        // variables and list initalizations
        private XmlDocument _configDocument;
        /// <summary>
        /// Holds the raw input string, which is read only once, when ConfigDocument first parses
        /// it.
        /// </summary>
        private string _config = string.Empty;

        // Store upgrade info for reinitialize and win stratgy for pj
        private List<UpgradeInfo> UpdateWindowStrategyTaskList = new List<UpgradeInfo>();
        // Constructor
        public TSOffice97()
        {
            // PJ tasks that need their window strategy updated
            UpdateWindowStrategyTaskList.Add(new UpgradeInfo("ef585ee6-018d-47d9-a9e7-e4ac03ce04d3", "WSFramedModal"));
            // Each entry pairs a task ID with the window strategy that task should get. IDs are
            // compared exactly against TaskInfo ID attributes by XPath, so their letter case must
            // match the config.
            UpdateWindowStrategyTaskList.Add(new UpgradeInfo("25ab2b82-4c64-4d89-9f31-1567798b0650", "WSFramedCCMDIChild"));
            UpdateWindowStrategyTaskList.Add(new UpgradeInfo("EA8829A0-269B-42b9-B805-A2D45CEC7CCE", "WSFramedCCMDIChild"));
            UpdateWindowStrategyTaskList.Add(new UpgradeInfo("FAD0097D-9B92-4476-AB5E-102A61E8B76B", "WSFramedCCMDIChild"));
            UpdateWindowStrategyTaskList.Add(new UpgradeInfo("29C32440-70F1-4403-8620-12E70A1C7E94", "WSFramedCCMDIChild"));
            UpdateWindowStrategyTaskList.Add(new UpgradeInfo("e4e9ed74-bbe0-4ae0-8f4a-67430a6e5450", "WSFramedCCMDIChild"));
            UpdateWindowStrategyTaskList.Add(new UpgradeInfo("ef1ed3a7-4c71-4369-887d-a5b422722402", "WSFramedCCMDIChild"));
            UpdateWindowStrategyTaskList.Add(new UpgradeInfo("632AF5B5-38B9-4674-9D52-01B364DE1E34", "WSFramedCCMDIChild"));
            UpdateWindowStrategyTaskList.Add(new UpgradeInfo("e9821796-7702-4078-9a0f-4be5cd0f4315", "WSFramedMDIChild"));
            UpdateWindowStrategyTaskList.Add(new UpgradeInfo("8ae01090-cedb-467b-8b5e-d73d083036a0", "WSFramedMDIChild"));
            UpdateWindowStrategyTaskList.Add(new UpgradeInfo("ec3f19e0-a2dc-42da-851d-c3678ce9eebe", "WSFramedMDIChild"));
            UpdateWindowStrategyTaskList.Add(new UpgradeInfo("524D3C8E-8770-4ca5-B2B5-E670DFF4760B", "WSFramedCCMDIChild"));

            // A tasks that need their window strategy updated
            UpdateWindowStrategyTaskList.Add(new UpgradeInfo("A4AF276F-2BCF-475f-9903-CE9817C71843", "WSFramedCCMDIChild"));
            UpdateWindowStrategyTaskList.Add(new UpgradeInfo("ea867fc0-92a6-4661-94d3-5b522c873b0c", "WSFramedCCMDIChild"));
            UpdateWindowStrategyTaskList.Add(new UpgradeInfo("91631d68-ca26-4be3-88e1-c8148db02301", "WSFramedCCMDIChild"));
            UpdateWindowStrategyTaskList.Add(new UpgradeInfo("20df23ec-2b07-49de-b405-85fb20a8236c", "WSFramedCCMDIChild"));
            UpdateWindowStrategyTaskList.Add(new UpgradeInfo("e2b4f71a-4d40-432f-a9a4-216d47efe213", "WSFramedCCMDIChild"));
            UpdateWindowStrategyTaskList.Add(new UpgradeInfo("ad1255f7-eb56-47d4-8c99-fb467d42cb4d", "WSFramedCCMDIChild"));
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
            get
            {
                // lazy initialization
                if (_configDocument == null)
                {
                    _configDocument = new XmlDocument();
                    // With no resolver set, loading does not fetch external resources such as
                    // DTDs.
                    _configDocument.XmlResolver = null;
                    _configDocument.LoadXml(ConfigXml);
                }

                // The document is built once per instance and not reparsed if ConfigXml changes
                // later, so each instance serves a single Update.
                return _configDocument;
            }
        }
        /// <summary>
        /// Updates to new ProjectManagement tasks
        /// </summary>
        /// <returns></returns>
        private bool UpdatePJTasks()
        {
            bool result = false;
            // Set the window strategy and enable reinitialization and process reuse
            DummyTask task;
            foreach (UpgradeInfo upgradeInfo in UpdateWindowStrategyTaskList)
            {
                // A fresh DummyTask carries each entry's values to UpdaterUtil, which reads only
                // TaskID, WindowStrategy, Reinitialize and CacheProcess.
                task = new DummyTask();
                task.TaskID = upgradeInfo.TaskID;
                task.WindowStrategy = upgradeInfo.WinStrategy;
                task.Reinitialize = true;
                task.CacheProcess = true;
                // The non-short-circuit |= processes every entry even after one succeeds. The
                // result is true if any listed ID was found in the document.
                result |= UpdaterUtil.UpdateTaskToReuseProcess(ConfigDocument, task);
            }
            return result;
        }
        #endregion Helpers

        #region IConfigUpdateProvider Members
        public Boolean Update(String configXml)
        {
            Boolean result = false;

            ConfigXml = configXml;
            result |= UpdatePJTasks();
            // This runs after the window strategy changes, on the same cached document. Because
            // RemoveMultiplePolicies returns true whenever it completes, Update returns true
            // whenever it returns normally.
            result |= FileExistsPolicyUpdater.RemoveMultiplePolicies(ConfigDocument);
            return result;
        }

        public string UpdatedConfig
        {
            // Serializes the cached document, including every change made by Update.
            get { return ConfigDocument.OuterXml; }
        }

        #endregion
    }
}
