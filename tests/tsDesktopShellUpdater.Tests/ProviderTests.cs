/*
 * Tests each configuration update provider by passing a small inline configuration to Update,
 * parsing UpdatedConfig, and checking attributes and nodes through XPath. Run asserts that a
 * change was reported, so every test built on it also checks that the return value is true. Tests
 * that expect no change call Update directly and assert false. Each test creates its own provider
 * instance, so no state is shared between tests.
 */
using System.Xml;
using Xunit;

namespace Sage.Desktop.Tests
{
    /// <summary>
    /// Runs each configuration update provider over a small configuration.
    /// </summary>
    public class ProviderTests
    {
        /// <summary>
        /// Type names as they read after migration, built into the inputs of the file exists policy
        /// tests through raw string interpolation.
        /// </summary>
        private const string SingleInstanceTask = "Sage.ApplicationServices.UI.Desktop.SingleInstanceTask";
        private const string MultiInstanceTask = "Sage.ApplicationServices.UI.Desktop.MultiInstanceTask";
        private const string FileExistsPolicy = "Sage.UI.AppShell.FileExistsPolicy";

        /// <summary>
        /// Runs the provider, which must report a change, and loads its updated configuration.
        /// </summary>
        private static XmlDocument Run(IConfigUpdateProvider provider, string configXml)
        {
            // Asserting here means a provider that wrongly reports no change fails the test before
            // any attribute is checked. Parsing the output lets checks ignore whitespace and
            // attribute order.
            Assert.True(provider.Update(configXml));
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(provider.UpdatedConfig);
            return doc;
        }

        /// <summary>
        /// Returns null when the node lacks the attribute. A path that matches no node throws
        /// instead, so callers only use paths they expect to exist.
        /// </summary>
        private static string Attribute(XmlDocument doc, string path, string name)
        {
            XmlAttribute attribute = doc.SelectSingleNode(path).Attributes[name];
            return attribute == null ? null : attribute.Value;
        }

        #region CodebaseUpdater

        /// <summary>
        /// Both the Task and its nested TaskPolicy get the shared Codebase, so the updater is
        /// expected to handle more than top-level tasks.
        /// </summary>
        [Fact]
        public void CodebaseUpdater_AddsCodebaseToTimberlineAssemblies()
        {
            XmlDocument doc = Run(new CodebaseUpdater(), """
                <Tasks>
                  <Task Assembly="tsDesktopTasks" Type="T">
                    <TaskInfo ID="a"><TaskPolicies><TaskPolicy Assembly="tsDesktopTaskPolicies" Type="P" /></TaskPolicies></TaskInfo>
                  </Task>
                </Tasks>
                """);

            Assert.Equal("[tspath://shared]", Attribute(doc, "//Task", "Codebase"));
            Assert.Equal("[tspath://shared]", Attribute(doc, "//TaskPolicy", "Codebase"));
        }

        [Fact]
        public void CodebaseUpdater_LeavesExistingCodebaseAndOtherAssembliesAlone()
        {
            // An existing Codebase and an assembly the updater doesn't recognise both leave this
            // input unchanged, so Update must return false.
            const string untouched = """
                <Tasks>
                  <Task ID="own" Assembly="tsInqMnu" Codebase="C:\Own" Type="T" />
                  <Task ID="other" Assembly="OtherAssembly" Type="T" />
                </Tasks>
                """;
            Assert.False(new CodebaseUpdater().Update(untouched));

            // Adding one recognised task just before the closing tag forces a change. The checks
            // that follow then prove the two original tasks still came through unaltered.
            XmlDocument doc = Run(new CodebaseUpdater(), untouched.Replace("</Tasks>", "<Task Assembly=\"tsShellReportWindow\" Type=\"T\" /></Tasks>"));
            Assert.Equal("C:\\Own", Attribute(doc, "//Task[@ID='own']", "Codebase"));
            Assert.Null(Attribute(doc, "//Task[@ID='other']", "Codebase"));
        }

        #endregion

        #region TSOfficeUpdater

        /// <summary>
        /// Covers three changes in one pass: the BL entry is renamed and renumbered, the PJ task is
        /// removed, and the report task moves to a new assembly and namespace.
        /// </summary>
        [Fact]
        public void TSOfficeUpdater_UpdatesBLTaskRemovesPJTaskAndMovesCrystalReports()
        {
            XmlDocument doc = Run(new TSOfficeUpdater(), """
                <Tasks>
                  <Task Assembly="tsShellTasks" Type="Timberline.UI.AppShell.Task">
                    <TaskInfo ID="e4e01a8a-5e0c-429e-8b78-5e7b76fece8f" ShortName="BL" LongName="BL" TimberlineTaskID="3000">
                      <SecurityInfo FeatureID="3000" />
                    </TaskInfo>
                  </Task>
                  <Task Assembly="tsShellTasks" Type="Timberline.UI.AppShell.Task">
                    <TaskInfo ID="ef1c24e1-f941-4635-b1be-dfc3ef81186f" ShortName="PJ" LongName="PJ" />
                  </Task>
                  <Task Assembly="tsShellTasks" Type="Timberline.UI.AppShell.CrystalReportTask">
                    <TaskInfo ID="report" ShortName="Report" LongName="Report" />
                  </Task>
                </Tasks>
                """);

            const string bl = "//TaskInfo[@ID='e4e01a8a-5e0c-429e-8b78-5e7b76fece8f']";
            Assert.Equal("[303I]-Based [306IP]", Attribute(doc, bl, "ShortName"));
            // The new LongName keeps the old ShortName as a prefix in front of the new ShortName.
            Assert.Equal("BL > [303I]-Based [306IP]", Attribute(doc, bl, "LongName"));
            Assert.Equal("3008", Attribute(doc, bl, "TimberlineTaskID"));
            // The nested SecurityInfo FeatureID must follow the new task ID, both becoming 3008.
            Assert.Equal("3008", Attribute(doc, bl + "/SecurityInfo", "FeatureID"));
            Assert.Null(doc.SelectSingleNode("//TaskInfo[@ID='ef1c24e1-f941-4635-b1be-dfc3ef81186f']"));
            // A count of two out of three shows the whole PJ Task element was removed, not just
            // its TaskInfo.
            Assert.Equal(2, doc.SelectNodes("//Task").Count);
            Assert.Equal("tsShellReportWindow", Attribute(doc, "//Task[@Type='Sage.UI.AppShell.CrystalReportTask']", "Assembly"));
        }

        /// <summary>
        /// The old root namespace is swapped for the new one, and the data namespace also drops a
        /// segment, while the custom log task provider keeps its old type name.
        /// </summary>
        [Fact]
        public void TSOfficeUpdater_MovesNamespacesToSageButKeepsCustomLogTaskProvider()
        {
            XmlDocument doc = Run(new TSOfficeUpdater(), """
                <Tasks>
                  <Task ID="a" Type="Timberline.PlatformServices.Data.Task" />
                  <Task ID="b" Type="Timberline.UI.AppShell.Task" />
                  <Task ID="c" Type="Timberline.pjComServer.CustomLogTaskProvider" />
                </Tasks>
                """);

            Assert.Equal("Sage.Data.Task", Attribute(doc, "//Task[@ID='a']", "Type"));
            Assert.Equal("Sage.UI.AppShell.Task", Attribute(doc, "//Task[@ID='b']", "Type"));
            Assert.Equal("Timberline.pjComServer.CustomLogTaskProvider", Attribute(doc, "//Task[@ID='c']", "Type"));
        }

        /// <summary>
        /// Both login entries, with and without the trailing file name, get the same new address
        /// and name. The unrelated entry only has its address rewritten, and its names stay as they
        /// were.
        /// </summary>
        [Fact]
        public void TSOfficeUpdater_RenamesOnlyTheLoginLinks()
        {
            XmlDocument doc = Run(new TSOfficeUpdater(), """
                <Tasks>
                  <Task Type="T"><TaskInfo ID="a" ShortName="Login" LongName="Login" URL="http://www.timberline.com/login/index.htm" /></Task>
                  <Task Type="T"><TaskInfo ID="b" ShortName="Login" LongName="Login" URL="http://www.timberline.com/login/" /></Task>
                  <Task Type="T"><TaskInfo ID="c" ShortName="Service" LongName="Service" URL="http://www.timberline.com/service/index.htm" /></Task>
                </Tasks>
                """);

            foreach (string id in new string[] { "a", "b" })
            {
                string path = string.Format("//TaskInfo[@ID='{0}']", id);
                Assert.Equal("http://online.vendor.example", Attribute(doc, path, "URL"));
                Assert.Equal("Timberline Online", Attribute(doc, path, "ShortName"));
                Assert.Equal("Timberline Online", Attribute(doc, path, "LongName"));
            }
            // The non-login address keeps its path but loses the trailing file name.
            Assert.Equal("http://www.vendor.example/service/", Attribute(doc, "//TaskInfo[@ID='c']", "URL"));
            Assert.Equal("Service", Attribute(doc, "//TaskInfo[@ID='c']", "ShortName"));
        }

        #endregion

        #region File exists policies

        /// <summary>
        /// The task type still carries the old namespace, yet it gains a policy. A TaskPolicies
        /// element is created because none existed, and FileSpec is copied from TaskInfo's
        /// Application.
        /// </summary>
        [Fact]
        public void TSOfficeUpdater_AddsFileExistsPolicyUnderNewTaskPolicies()
        {
            XmlDocument doc = Run(new TSOfficeUpdater(), """
                <Tasks>
                  <Task Type="Timberline.ApplicationServices.UI.Desktop.SingleInstanceTask">
                    <TaskInfo ID="a" Application="C:\TS\app.exe" />
                  </Task>
                </Tasks>
                """);

            const string policy = "//TaskInfo[@ID='a']/TaskPolicies/TaskPolicy";
            Assert.Equal(FileExistsPolicy, Attribute(doc, policy, "Type"));
            Assert.Equal("C:\\TS\\app.exe", Attribute(doc, policy + "/PolicyInfo/FileExistsInfo", "FileSpec"));
        }

        [Fact]
        public void TSOffice97_LeavesExactlyOneFileExistsPolicyOnEachInstanceTask()
        {
            string policy = string.Format("<TaskPolicy Type=\"{0}\" />", FileExistsPolicy);
            // Task a starts with a duplicated policy, b with none, and c, which is not an instance
            // task, with a policy placed directly under TaskInfo.
            XmlDocument doc = Run(new TSOffice97(), $"""
                <Tasks>
                  <Task Type="{SingleInstanceTask}">
                    <TaskInfo ID="a" Application="a.exe"><TaskPolicies>{policy}{policy}</TaskPolicies></TaskInfo>
                  </Task>
                  <Task Type="{MultiInstanceTask}"><TaskInfo ID="b" Application="b.exe" /></Task>
                  <Task Type="Sage.UI.AppShell.Task"><TaskInfo ID="c" Application="c.exe">{policy}</TaskInfo></Task>
                </Tasks>
                """);

            foreach (string id in new string[] { "a", "b" })
            {
                // The descendant axis finds policies whether or not they sit inside TaskPolicies,
                // so the check covers both placements.
                XmlNodeList policies = doc.SelectNodes(string.Format("//TaskInfo[@ID='{0}']//TaskPolicy", id));
                Assert.Single(policies);
                // Each remaining policy's FileSpec must match its own task's Application, for
                // example a.exe for a.
                Assert.Equal(id + ".exe", policies[0].SelectSingleNode("PolicyInfo/FileExistsInfo").Attributes["FileSpec"].Value);
            }
            // The stray policy on the non-instance task is removed rather than left or repaired.
            Assert.Null(doc.SelectSingleNode("//TaskInfo[@ID='c']//TaskPolicy"));
        }

        #endregion

        #region TSOffice97

        [Fact]
        public void TSOffice97_SetsWindowStrategyAndProcessReuse()
        {
            // Existing False values are overwritten with True, and WindowStrategy is replaced, on
            // this one listed TaskInfo ID only.
            XmlDocument doc = Run(new TSOffice97(), """
                <Tasks>
                  <Task Type="T">
                    <TaskInfo ID="ef585ee6-018d-47d9-a9e7-e4ac03ce04d3" WindowStrategy="WSMDIChild" Reinitialize="False" CacheProcess="False" />
                  </Task>
                </Tasks>
                """);

            const string path = "//TaskInfo[@ID='ef585ee6-018d-47d9-a9e7-e4ac03ce04d3']";
            Assert.Equal("WSFramedModal", Attribute(doc, path, "WindowStrategy"));
            Assert.Equal("True", Attribute(doc, path, "Reinitialize"));
            Assert.Equal("True", Attribute(doc, path, "CacheProcess"));
        }

        /// <summary>
        /// Reuse attributes that are missing get added, but WindowStrategy is not created when it
        /// is absent.
        /// </summary>
        [Fact]
        public void TSOffice97_AddsMissingReuseAttributesButNoWindowStrategy()
        {
            XmlDocument doc = Run(new TSOffice97(), """
                <Tasks>
                  <Task Type="T"><TaskInfo ID="e9821796-7702-4078-9a0f-4be5cd0f4315" /></Task>
                  <Task Type="T"><TaskInfo ID="other" /></Task>
                </Tasks>
                """);

            const string path = "//TaskInfo[@ID='e9821796-7702-4078-9a0f-4be5cd0f4315']";
            Assert.Null(Attribute(doc, path, "WindowStrategy"));
            Assert.Equal("True", Attribute(doc, path, "Reinitialize"));
            Assert.Equal("True", Attribute(doc, path, "CacheProcess"));
            // The other TaskInfo must still have only its ID attribute, which proves the updater
            // targets IDs and not every TaskInfo.
            Assert.Single(doc.SelectSingleNode("//TaskInfo[@ID='other']").Attributes);
        }

        #endregion

        #region S300CRE_12_1

        /// <summary>
        /// TaskInfo entries whose IDs are on the obsolete list are removed, and any other ID
        /// survives.
        /// </summary>
        [Fact]
        public void S300CRE_12_1_RemovesObsoleteTasks()
        {
            XmlDocument doc = Run(new S300CRE_12_1(), """
                <Tasks>
                  <Task Type="T"><TaskInfo ID="4870a67b-7574-4414-aa93-6f2062436d5b" /></Task>
                  <Task Type="T"><TaskInfo ID="c008f6f4-d340-463a-93ea-27bb4c711fb0" /></Task>
                  <Task Type="T"><TaskInfo ID="kept" /></Task>
                </Tasks>
                """);

            XmlNodeList tasks = doc.SelectNodes("//TaskInfo");
            Assert.Single(tasks);
            Assert.Equal("kept", tasks[0].Attributes["ID"].Value);
        }

        /// <summary>
        /// With no obsolete IDs present, Update reports no change, so the runner above would leave
        /// the file unwritten.
        /// </summary>
        [Fact]
        public void S300CRE_12_1_AnswersFalseWithoutObsoleteTasks()
        {
            Assert.False(new S300CRE_12_1().Update("<Tasks><Task Type=\"T\"><TaskInfo ID=\"kept\" /></Task></Tasks>"));
        }

        #endregion
    }
}
