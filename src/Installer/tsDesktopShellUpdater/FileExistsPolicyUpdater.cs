/*
 * Adds a file-existence task policy to single- and multi-instance Task elements in a config
 * document, with the policy pointing at the path in the task's TaskInfo Application attribute.
 * Update appends one policy to each matching Task on every call and creates the TaskPolicies
 * container when it is absent. RemoveMultiplePolicies first strips every policy of that type from
 * the whole document and then runs Update, so each matching Task that has a TaskInfo ends up with
 * a single policy.
 */
using System;
using System.Xml;

namespace Sage.Desktop
{
    class FileExistsPolicyUpdater
    {
        public static bool Update(XmlDocument doc)
        {
            bool result = false;
            string[] taskTypesToUpdate = { "Sage.ApplicationServices.UI.Desktop.SingleInstanceTask", "Sage.ApplicationServices.UI.Desktop.MultiInstanceTask" };
            foreach (string taskType in taskTypesToUpdate)
            {
                // The type name goes straight into the XPath literal, so only Task elements whose
                // Type attribute equals it exactly are selected.
                XmlNodeList tasks = doc.SelectNodes(string.Format("//Task[@Type='{0}']", taskType));
                foreach (XmlNode task in tasks)
                {
                    XmlNode taskInfo = task.SelectSingleNode("child::TaskInfo");
                    if (taskInfo != null)
                    {
                        // Each matching TaskInfo must carry an Application attribute, because the
                        // indexer returns null when it is missing and reading Value would then
                        // throw.
                        string appPath = taskInfo.Attributes["Application"].Value;

                        XmlNode taskPolicies = taskInfo.SelectSingleNode("child::TaskPolicies");
                        if (taskPolicies == null)
                        {
                            taskPolicies = doc.CreateElement("TaskPolicies");
                            taskInfo.AppendChild(taskPolicies);
                        }

                        // Nothing checks for an existing file-exists policy before this append, so
                        // calling Update twice on one document gives each task two policies;
                        // RemoveMultiplePolicies clears them first to avoid that.
                        taskPolicies.AppendChild(CreateFileExistsPolicy(doc, appPath));
                        result = true;
                    }
                }

            }
            return result;
        }


        public static bool RemoveMultiplePolicies(XmlDocument doc)
        {
            bool result = false;
            try
            {
                XmlNodeList policies = doc.SelectNodes("//TaskPolicy[@Type='Sage.UI.AppShell.FileExistsPolicy']");
                foreach (XmlNode policy in policies)
                {
                    XmlNode parent = policy.ParentNode;
                    if (parent != null)
                    {
                        parent.RemoveChild(policy);
                    }
                }

                // This re-adds one policy per task. Its return value is ignored, and the method's
                // result comes only from the finally block.
                Update(doc);
            }
            finally
            {
                // The finally block runs on every exit, so the method reports true whenever it
                // returns normally, even when nothing was removed or added. An exception from the
                // removal or from Update still propagates.
                result = true;
            }
            return result;
        }


        /// <summary>
        /// Builds a detached TaskPolicy element with fixed activation, assembly, type and codebase
        /// values and a PolicyInfo/FileExistsInfo child whose FileSpec is appPath; the caller must
        /// attach it.
        /// </summary>
        private static XmlNode CreateFileExistsPolicy(XmlDocument doc, string appPath)
        {
            XmlNode fileExistsNode = doc.CreateElement("TaskPolicy");
            XmlAttribute activationType = doc.CreateAttribute("ActivationType");
            XmlAttribute assembly = doc.CreateAttribute("Assembly");
            XmlAttribute type = doc.CreateAttribute("Type");
            XmlAttribute codebase = doc.CreateAttribute("Codebase");

            activationType.Value = "DOT_NET";
            assembly.Value = "tsShellTaskPolicies";
            type.Value = "Sage.UI.AppShell.FileExistsPolicy";
            codebase.Value = "[tspath://shared]";

            fileExistsNode.Attributes.Append(activationType);
            fileExistsNode.Attributes.Append(assembly);
            fileExistsNode.Attributes.Append(type);
            fileExistsNode.Attributes.Append(codebase);

            XmlNode policyInfo = doc.CreateElement("PolicyInfo");
            fileExistsNode.AppendChild(policyInfo);

            XmlNode fileExistsInfo = doc.CreateElement("FileExistsInfo");
            XmlAttribute fileSpec = doc.CreateAttribute("FileSpec");
            fileSpec.Value = appPath;
            fileExistsInfo.Attributes.Append(fileSpec);
            policyInfo.AppendChild(fileExistsInfo);

            return fileExistsNode;
        }
    }
}
