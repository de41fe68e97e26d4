using System.Xml;

namespace Sage.Desktop
{
	/// <summary>
	/// CodebaseUpdater
	/// </summary>
	public class CodebaseUpdater : IConfigUpdateProvider
	{
		private string _updatedConfig;

		/// <summary>
		/// Default constructor.
		/// </summary>
        public CodebaseUpdater()
		{
		}

		#region IConfigUpdateProvider Members

		public bool Update(string configXml)
		{
            // description of various nodes in the Task taskinfo element containing an Assembly and Codebase attribute
            string[] tasksWithPotentialCodebase = { "//Task", "//TaskPolicy", "//ExecutePolicy", "//DynamicProvider" };

			bool Result	= false;

			// load config xml
			XmlDocument doc = new XmlDocument();
			// With no resolver set, DTDs and external entities named in the input are not fetched
			// while it is loaded.
			doc.XmlResolver = null;
			doc.LoadXml(configXml);

            // check all TimberlineSpecificAssemblies for codebase attribute and update if assembly is timberline specific.

            foreach (string nodePath in tasksWithPotentialCodebase)
            {
                // Get task information nodes that contain Codebase attribute
                XmlNodeList taskInfoList = doc.SelectNodes(nodePath);

                foreach (XmlNode taskInfo in taskInfoList)
                {
                    // Only nodes that have an Assembly attribute naming one of the listed
                    // assemblies are touched. Nodes with no Assembly attribute are skipped.
                    if (taskInfo.Attributes.GetNamedItem("Assembly") != null &&
                        IsTimberlineSpecificAssembly(taskInfo.Attributes.GetNamedItem("Assembly").Value))
                    {
                        XmlAttribute codebaseAttribute = null;

                        // An existing Codebase value is kept as it is. Only a missing attribute is
                        // added.
                        if (taskInfo.Attributes.GetNamedItem("Codebase") != null)
                        {
                            codebaseAttribute = (XmlAttribute)taskInfo.Attributes.GetNamedItem("Codebase");
                        }
                        else
                        {
                            // Create a new codebase attributeand then update it.
                            codebaseAttribute = doc.CreateAttribute("Codebase");
                            codebaseAttribute.Value = "[tspath://shared]";
                            taskInfo.Attributes.Append(codebaseAttribute);

                            // Result turns true only when an attribute is added. A config whose
                            // listed nodes all have a Codebase already reports no change.
                            Result = true;
                        }
                    }
                }
            }
			
			// _updatedConfig is only assigned on a change. After an unchanged run, UpdatedConfig
			// still returns the earlier value, or null.
			if (Result)
			{
				_updatedConfig	= doc.OuterXml;
			}

			return Result;
		}

        /// <summary>
        /// Checks whether the assembly is a timberline specific or not
        /// </summary>
        /// <param name="assemblyName">The name of the assembly to be checked </param>
        /// <returns></returns>
        private bool IsTimberlineSpecificAssembly(string assemblyName)
        {
            // These are exact, case-sensitive matches on the bare name. "tsDesktopTasks.dll" or a
            // full assembly name does not match.
            return assemblyName == "tsDesktopTasks" ||
                assemblyName == "tsDesktopTaskProviders" ||
                assemblyName == "tsDesktopTaskPolicies" ||
                assemblyName == "tsInqMnu" ||
                assemblyName == "tsShellReportWindow";
        }

        public string UpdatedConfig
        {
            get { return _updatedConfig; }
        }
		#endregion
	}
}
