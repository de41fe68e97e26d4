/*
 * Static helpers, each applying one kind of edit to a config. They find elements by XPath on an
 * attribute value, change or remove them, and report whether anything matched. All but
 * UpdateNamespace change a parsed XmlDocument in place. UpdateNamespace rewrites the raw XML text
 * through a ref string, so it has to run before that text is parsed. The private constructor keeps
 * the class from being instantiated.
 */
using System;
using System.Xml;

namespace Sage.Desktop
{
    /// <summary>
    /// Common updater code
    /// </summary>
    class UpdaterUtil
    {
        private UpdaterUtil() { }
        /// <summary>
        /// This function updates the task xml element.
        /// </summary>
        public static bool UpdateTask(XmlDocument doc, string taskID, DummyTask task)
        {
            bool result = false;

            // get task element with matching id
            string path = string.Format("//TaskInfo[@ID='{0}']", taskID);
            // The ID is placed into the XPath literal as is and compared exactly, and every
            // matching TaskInfo is updated, not only the first.
            XmlNodeList taskList = doc.SelectNodes(path);

            foreach (XmlNode item in taskList)
            {
                // An empty TimberlineTaskID or URL on task means that attribute is left alone. A
                // missing attribute is never created here.
                if (task.TimberlineTaskID != string.Empty &&
                    item.Attributes.GetNamedItem("TimberlineTaskID") != null)
                {
                    item.Attributes.GetNamedItem("TimberlineTaskID").Value = task.TimberlineTaskID;
                }

                if (task.URL != string.Empty &&
                    item.Attributes.GetNamedItem("URL") != null)
                {
                    item.Attributes["URL"].Value = task.URL;
                }

                // ShortName and LongName are always overwritten and must exist on the element,
                // since GetNamedItem returns null otherwise. An empty name on task is written as
                // empty.
                item.Attributes.GetNamedItem("ShortName").Value = task.ShortName;
                item.Attributes.GetNamedItem("LongName").Value = task.LongName;
                // The .// path searches all descendants of the TaskInfo, so a nested SecurityInfo
                // is found. The check is against null, not empty, so FeatureID is overwritten with
                // whatever ID task holds. For example, the BL task in TSOfficeUpdater sets both
                // TimberlineTaskID and FeatureID to 3008.
                XmlNode securityInfo = item.SelectSingleNode(".//SecurityInfo");
                if (securityInfo != null
                    && task.TimberlineTaskID != null
                    && securityInfo.Attributes.GetNamedItem("FeatureID") != null)
                {
                    // Keep the security feature ID in line with the task ID
                    securityInfo.Attributes.GetNamedItem("FeatureID").Value = task.TimberlineTaskID;
                }

                // Set as soon as one TaskInfo matched, whether or not any value actually differed.
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Removes the specified task.
        /// </summary>
        /// <param name="doc">The config document.</param>
        /// <param name="taskID">The task ID.</param>
        /// <returns>True if moddifications were made</returns>
        public static bool DeleteTask(XmlDocument doc, string taskID)
        {
            bool result = false;

            // get task element with matching id
            string path = string.Format("//TaskInfo[@ID='{0}']", taskID);
            XmlNodeList taskList = doc.SelectNodes(path);

            foreach (XmlNode item in taskList)
            {
                // Removes the TaskInfo's parent from the grandparent, so the enclosing element and
                // everything in it is deleted. A TaskInfo without a grandparent is left in place.
                XmlNode parent = item.ParentNode;
                if (parent != null)
                {
                    XmlNode grandParent = parent.ParentNode;
                    if (grandParent != null)
                    {
                        grandParent.RemoveChild(parent);
                        result = true;
                    }
                }
            }

            return result;
        }

        public static bool UpdateNamespace(ref string docString, string oldNameSpace, string newNameSpace)
        {
            bool result = false;
            // The pattern is the old prefix written after Type=", so only attribute text starting
            // with that prefix is rewritten, and every occurrence in the string is replaced.
            string regex = "Type=\"" + oldNameSpace;
            if (System.Text.RegularExpressions.Regex.IsMatch(docString, regex))
            {
                string replacement = "Type=\"" + newNameSpace;
                docString = System.Text.RegularExpressions.Regex.Replace(docString, regex, replacement);
                result = true;
            }
            return result;
        }

        public static bool UpdateUrl(XmlDocument doc, string oldUrl, string newUrl, string newName)
        {
            bool result = false;

            // The URL attribute must match exactly, so a trailing slash or a longer path counts as
            // a different string.
            string path = string.Format("//TaskInfo[@URL='{0}']", oldUrl);
            XmlNodeList tasks = doc.SelectNodes(path);

            foreach (XmlNode item in tasks)
            {
                item.Attributes["URL"].Value = newUrl;
                result = true;

                // An empty newName keeps the existing ShortName and LongName; otherwise both get
                // the same new value.
                if (newName != string.Empty)
                {
                    item.Attributes["ShortName"].Value = newName;
                    item.Attributes["LongName"].Value = newName;
                }
            }
            
            return result;
        }

        public static bool UpdateAssembly(XmlDocument doc, string oldAssembly, string oldType, string newAssembly)
        {
            bool result = false;
            
            // Both predicates must hold on the same Task element for it to be selected.
            string path = string.Format("//Task[@Assembly='{0}'][@Type='{1}']", oldAssembly, oldType);
            XmlNodeList tasks = doc.SelectNodes(path);

            foreach (XmlNode item in tasks)
            {
                item.Attributes["Assembly"].Value = newAssembly;
                result = true;
            }

            return result;
        }

        public static bool UpdateTaskToReuseProcess(XmlDocument doc, DummyTask task)
        {
            bool result = false;

            // get task element with matching id
            string path = string.Format("//TaskInfo[@ID='{0}']", task.TaskID);
            // Only the first TaskInfo with this ID is changed, unlike UpdateTask, which changes
            // every match.
            XmlNode taskinfo = doc.SelectSingleNode(path);

            if (taskinfo != null)
            {
                // WindowStrategy is never added. It changes only when the attribute already exists
                // and a non-empty strategy is given.
                if (taskinfo.Attributes["WindowStrategy"] != null
                    && !string.IsNullOrEmpty(task.WindowStrategy))
                {
                    taskinfo.Attributes["WindowStrategy"].Value = task.WindowStrategy;
                }

                if (taskinfo.Attributes["Reinitialize"] != null)
                {
                    // bool.ToString writes True or False. Unlike WindowStrategy, Reinitialize and
                    // CacheProcess are created when they are missing.
                    taskinfo.Attributes["Reinitialize"].Value = task.Reinitialize.ToString();
                }
                else
                {
                    XmlAttribute reinitialize = doc.CreateAttribute("Reinitialize");
                    reinitialize.Value = task.Reinitialize.ToString();
                    taskinfo.Attributes.Append(reinitialize);
                }

                if (taskinfo.Attributes["CacheProcess"] != null)
                {
                    taskinfo.Attributes["CacheProcess"].Value = task.CacheProcess.ToString();
                }
                else
                {
                    XmlAttribute cacheProcess = doc.CreateAttribute("CacheProcess");
                    cacheProcess.Value = task.CacheProcess.ToString();
                    taskinfo.Attributes.Append(cacheProcess);
                }
                // Set whenever the TaskInfo exists, even if every value was already the same.
                result = true;
            }
            return result;
        }
    }
}
