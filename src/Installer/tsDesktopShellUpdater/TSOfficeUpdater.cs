/*
 * Upgrades a config XML string in a fixed order. It first renames type namespace prefixes in the
 * raw text, and then, on the parsed document, renames one task, deletes another, rewrites several
 * web-link URLs, moves a report task type to another assembly and adds file-exists policies.
 * Update returns true when any step reports a change, and UpdatedConfig serializes the cached
 * document.
 */
using System;
using System.Xml;

namespace Sage.Desktop
{
    /// <summary>
    /// Updates namespaces, tasks, web links and report tasks in the configuration.
    /// </summary>
    public class TSOfficeUpdater : IConfigUpdateProvider
    {        
        #region Init
        // Member Variables
        private XmlDocument _configDocument;
        private string _config = string.Empty;

        public TSOfficeUpdater()
        {
        }
        #endregion Init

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
                    _configDocument.XmlResolver = null;
                    _configDocument.LoadXml(ConfigXml);
                }

                return _configDocument;
            }
        }
        #endregion Helpers

        #region IConfigUpdateProvider Members

        public string UpdatedConfig
        {
            get	{return ConfigDocument.OuterXml;}
        }

        public bool Update(string configXml)
        {
            bool result = false;

            // ConfigXml must be set before any step touches ConfigDocument, because ConfigDocument
            // parses it on first access.
            ConfigXml = configXml;
            // This step must run first because it edits the raw _config string. Once
            // ConfigDocument has been parsed, later edits to that text would no longer reach the
            // document or UpdatedConfig.
            result |= UpdateNamespaces();
            result |= UpdateBLTasks();
            result |= UpdatePJTasks();
            result |= UpdateWebLinkTasks();
            result |= UpdateCrystalTasks();
            // Policies are appended without checking for existing ones, so running this updater
            // again on its own output gives each task a second policy.
            result |= FileExistsPolicyUpdater.Update(ConfigDocument);

            return result;
        }

        private bool UpdateNamespaces()
        {
            bool result = false;

            // replace old namespace
            result |= UpdaterUtil.UpdateNamespace(ref _config, "Timberline.PlatformServices.", "Sage.");
            // The longer prefix has to be replaced before the shorter one. If the shorter prefix
            // went first, a type under the longer prefix would get the new prefix but keep its
            // middle segment, and the longer pattern would then find nothing.
            result |= UpdaterUtil.UpdateNamespace(ref _config, "Timberline.", "Sage.");
            // Restores the old prefix for this one provider type after the general rename. This
            // change does not affect the returned flag.
            if (_config.Contains("Type=\"Sage.pjComServer.CustomLogTaskProvider\""))
            {
                _config = _config.Replace("Type=\"Sage.pjComServer.CustomLogTaskProvider\"" ,
                        "Type=\"Timberline.pjComServer.CustomLogTaskProvider\"" );
            }
            return result;
        }

        private bool UpdateBLTasks()
        {
            DummyTask bl303Task = new DummyTask();
            bl303Task.LongName = "BL > [303I]-Based [306IP]";
            bl303Task.ShortName = "[303I]-Based [306IP]";
            bl303Task.TimberlineTaskID = "3008";

            // Rewrites ShortName, LongName, TimberlineTaskID and any SecurityInfo FeatureID on the
            // TaskInfo with this ID. URL stays empty on the DummyTask, so that attribute is not
            // touched.
            return UpdaterUtil.UpdateTask(ConfigDocument,
                                "e4e01a8a-5e0c-429e-8b78-5e7b76fece8f",
                                bl303Task);
        }

        private bool UpdatePJTasks()
        {
            // Removes the whole element that encloses the TaskInfo with this ID, not just the
            // TaskInfo.
            return UpdaterUtil.DeleteTask(ConfigDocument, "ef1c24e1-f941-4635-b1be-dfc3ef81186f");
        }

        private bool UpdateWebLinkTasks()
        {
            bool isDone = false;
            // Each old URL is matched exactly, so the two login forms need separate calls. An
            // empty name leaves ShortName and LongName unchanged.
            isDone |= UpdaterUtil.UpdateUrl(ConfigDocument,
                "http://www.timberline.com/company/media/press_releases/index.htm",
                "http://www.vendor.example/company/media/press_releases/",
                string.Empty);

            isDone |= UpdaterUtil.UpdateUrl(ConfigDocument,
                "http://www.timberline.com/service/index.htm",
                "http://www.vendor.example/service/",
                string.Empty);

            isDone |= UpdaterUtil.UpdateUrl(ConfigDocument, 
                "http://www.timberline.com/login/index.htm",
                "http://online.vendor.example",
                "Timberline Online");

            isDone |= UpdaterUtil.UpdateUrl(ConfigDocument,
                "http://www.timberline.com/login/",
                "http://online.vendor.example",
                "Timberline Online");

            return isDone;
        }

        private bool UpdateCrystalTasks()
        {
            // Only Task elements that have both this assembly and this type move to the new
            // assembly; other types in the old assembly stay where they are.
            return UpdaterUtil.UpdateAssembly(ConfigDocument, "tsShellTasks", 
                "Sage.UI.AppShell.CrystalReportTask", "tsShellReportWindow");
        }
        #endregion IConfigUpdateProvider Members
    }
}
