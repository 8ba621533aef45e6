/*
 * Loads the relay plug-in into the example host on a small text project and checks what the
 * plug-in gives back: its name and revisions, property defaults, document and tool verbs, type
 * data, dispatchers and registry reads. Load writes the project into a fresh data folder and loads
 * the kernel with the plug-in object, and only then calls Initialize with that kernel, so each
 * test starts from a kernel that already holds the plug-in's objects. The LD tool tests add edited
 * settings and fault records to the project and read them through the relay values the kernel
 * keeps. Messages, written files and relay values left after each run are then checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DRAVEVIO.PCM.ObjectTypes.FI;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Logging;
using Microsoft.Win32;
using PCMHost;
using Xunit;
using static Tests.UiDriver;
using Loader = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ObjectType.ProductPropertyDescriptorLoader;

namespace Tests
{
    public class PluginTests
    {
        /// <summary>
        /// Each line is one record of the project: the frame version, two objects of the plug-in's
        /// type (one at a deeper path), and one object of another type that the plug-in must leave
        /// alone. Relay 1 alone gets an order code, a count of 2 and a maximum of 32.
        /// </summary>
        private const string Project =
            "frame 2.4\n" +
            "object Site/Bay 1/Relay 1 | RET615A\n" +
            "object Site/Bay 2/Deep/Relay 2 | RET615A\n" +
            "object Site/Meter | Other\n" +
            "property Relay 1 | OrderCode | HBTDAEAEANB1BNN11G\n" +
            "relay Relay 1 | LD0.FLTMSTA1.OpCnt.stVal | 2\n" +
            "relay Relay 1 | LD0.FLTMSTA1.SelRow.maxVal | 32\n";

        /// <summary>Loads the plug-in as the example host does, on a project of the given lines.</summary>
        private static Kernel Load(string project, out TigerObject tiger)
        {
            string folder = NewDataFolder();
            string file = Path.Combine(folder, "test.project");
            File.WriteAllText(file, project);
            tiger = new TigerObject();
            Kernel kernel = Kernel.Load(file, folder, new IPCMObjectType_v3[] { tiger });
            // Initialize takes the kernel, so it can only run after Kernel.Load has built it.
            tiger.Initialize(kernel);
            return kernel;
        }

        private static string LDToolProject()
        {
            // Adds five edited settings for each of the six setting groups, each valued at the
            // group number followed by 0, so group 3's high setting is 30. It then adds two fault
            // records, each with a time and twelve currents (four names by three phases), all
            // valued at the record number plus .5.
            string project = Project;
            for (int group = 1; group <= 6; group++)
                foreach (string name in new[] { "HiSet.setVal", "LoSet.setVal", "EndScn1.setMag.f", "SpeScn2.setMag.f", "EndScn2.setMag.f" })
                    project += "edited Relay 1 | LD0.MPDIF1." + name + "_SG_" + group + " | " + group + "0\n";
            foreach (int record in new[] { 1, 2 })
            {
                project += "fault Relay 1 | " + record + " | LD0.FLTMSTA1.OpCnt.t | 0" + record + ".03.2015 10.3045\n";
                foreach (string name in new[] { "MxDifAClc", "MxRstAClc", "DifAmps", "RstAmps" })
                    foreach (string phase in new[] { "A", "B", "C" })
                        project += "fault Relay 1 | " + record + " | LD0.FLTMSTA1." + name + phase + ".mag.f | " + record + ".5\n";
            }
            return project;
        }

        [Fact]
        public void LoadingTakesNameAndConnpackVersionFromTheProductLoader()
        {
            TigerObject tiger;
            Load(Project, out tiger);
            Assert.Equal("RET615A", tiger.Name);
            Assert.Equal("5.1.2", Get<string>(tiger, "connpackVersion"));
            Assert.Equal("5.1", tiger.GetPropertyDescriptor().GetDefaultRevision());
            // The other loader names the other product of the same descriptor file.
            Assert.Equal("2.0", DRAVEVIO.PCM.ObjectTypes.FI.ProductPropertyDescriptorLoader.DefaultRevision());
        }

        [Fact]
        public void ProjectOpenResetsOnlyThisTypesObjectsAfterOpening()
        {
            TigerObject tiger;
            Kernel kernel = Load(Project, out tiger);
            NavigatorObject relay1 = kernel.Find("Relay 1"), relay2 = kernel.Find("Relay 2"), meter = kernel.Find("Meter");
            foreach (NavigatorObject o in new[] { relay1, relay2, meter })
                o.SetPropertyValue("CRWOngoing", true);
            relay2.Properties.Remove("ConPackRevision");
            meter.SetPropertyValue("ConPackRevision", "1.0");

            // A call in the Before phase is expected to change nothing.
            tiger.ProjectOpen("server", "test", kernel.Root.GuidValue, HookPhase.Before);
            Assert.Equal(true, relay1.GetPropertyValue("CRWOngoing"));

            // In the After phase, the flag is cleared on both objects of the plug-in's type
            // whatever their path depth. The revision is written only where the property exists,
            // and the object of another type keeps both of its values.
            tiger.ProjectOpen("server", "test", kernel.Root.GuidValue, HookPhase.After);
            Assert.Equal(false, relay1.GetPropertyValue("CRWOngoing"));
            Assert.Equal(false, relay2.GetPropertyValue("CRWOngoing"));
            Assert.Equal("5.1.2", relay1.GetPropertyValue("ConPackRevision"));
            Assert.False(relay2.HasProperty("ConPackRevision"));
            Assert.Equal(true, meter.GetPropertyValue("CRWOngoing"));
            Assert.Equal("1.0", meter.GetPropertyValue("ConPackRevision"));
        }

        [Fact]
        public void NewObjectGetsThePropertyHandlerWithResourceCategories()
        {
            TigerObject tiger;
            Kernel kernel = Load(Project, out tiger);
            // The property set built for new objects takes its categories from resources, read
            // here through the component model's descriptors.
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(tiger.CreatePropertySet());
            Assert.Equal("Hardware", properties["IEDType"].Category);
            Assert.Equal("Order code", properties["OrderCode"].Category);
            // Relay 2 has no property lines in the project, so these are the values a new object
            // gets, with an empty order code.
            NavigatorObject relay = kernel.Find("Relay 2");
            Assert.Equal("RET615A", relay.GetPropertyValue("IEDType"));
            Assert.Equal("5.1", relay.GetPropertyValue("RevisionTiger"));
            Assert.Equal("", relay.GetPropertyValue("OrderCode"));
            Assert.Equal("6.1", relay.GetPropertyValue("ConPackRevision"));
            Assert.Equal("bin", relay.GetPropertyValue("ConPackBuild"));
        }

        [Fact]
        public void DocumentVerbsFindManualsAndStartTheHelperWithTheTechnicalManual()
        {
            TigerObject tiger;
            Kernel kernel = Load(Project, out tiger);
            // The plug-in looks for manuals in a Documents folder three levels above its own
            // assembly, so the test rebuilds that folder from nothing.
            string documents = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(typeof(TigerObject).Assembly.Location))), "Documents");
            if (Directory.Exists(documents))
                Directory.Delete(documents, true);
            string english = Path.Combine(documents, "EN", "IEC"), german = Path.Combine(documents, "DE", "IEC");
            Directory.CreateDirectory(english);
            Directory.CreateDirectory(german);
            File.WriteAllText(Path.Combine(german, "RER615 Product Guide.pdf"), "");
            File.WriteAllText(Path.Combine(english, "RER615 Product Guide.pdf"), "");
            File.WriteAllText(Path.Combine(english, "RER615 Technical Manual.pdf"), "");
            File.WriteAllText(Path.Combine(english, "LabelPrint.exe"), "");
            string helpFolder = Path.GetDirectoryName(typeof(AutoReclosingHelp.MainForm).Assembly.Location);
            // The helper's executables, libraries and config files are copied next to the English
            // manual, where the help verb is expected to start it.
            foreach (string file in Directory.GetFiles(helpFolder).Where(f => f.EndsWith(".exe") || f.EndsWith(".dll") || f.EndsWith(".config")))
                File.Copy(file, Path.Combine(english, Path.GetFileName(file)), true);

            // German with an unknown standard falls back to DE/IEC, the rest to EN/IEC.
            NavigatorObject relay = kernel.Find("Relay 1");
            relay.SetPropertyValue("Language", "DE");
            relay.SetPropertyValue("Standard", "ANSI");
            PCMDocumentVerbCollection verbs = tiger.GetDocumentVerbs(relay);
            Assert.Equal(new[] { "Product Guide", "Technical Manual", "AutoReclosing Help", "Label Printing" }, verbs.Select(v => v.Caption));
            // A German copy of the product guide exists, so it is taken. The technical manual
            // exists only in the English folder, so it comes from there.
            Assert.Equal(Path.Combine(german, "RER615 Product Guide.pdf"), verbs[0].Path);
            string manual = Path.Combine(english, "RER615 Technical Manual.pdf");
            // A verb path holds the program, a question mark and then the program's arguments:
            // here the quoted manual and page 154.
            Assert.Equal(Path.Combine(english, "AutoReclosingHelp.exe") + "?\"" + manual + "\" 154", verbs[2].Path);
            // With the full order code, the label verb gets the English folder followed by D.
            Assert.Equal(Path.Combine(english, "LabelPrint.exe") + "?\"" + english + Path.DirectorySeparatorChar + "D\"", verbs[3].Path);

            // A short order code gives LabelPrint no folder; no OrderCode gives the default one.
            relay.SetPropertyValue("OrderCode", "HBT");
            Assert.Equal(Path.Combine(english, "LabelPrint.exe"), tiger.GetDocumentVerbs(relay)[3].Path);
            // The meter has no order code, so its last verb ends in a quoted default folder.
            Assert.EndsWith("default\"", tiger.GetDocumentVerbs(kernel.Find("Meter")).Last().Path);

            // The helper creates its Samples folder under the data location it is handed, which
            // shows that it started. It is killed in finally whatever the asserts gave.
            Process help = ExampleHost.Program.StartDocument(verbs[2], kernel.PCMDataLocation);
            try
            {
                DateTime end = DateTime.Now.AddSeconds(20);
                while (!Directory.Exists(Path.Combine(kernel.PCMDataLocation, "AutoReclosing Help", "Samples")) && DateTime.Now < end)
                    System.Threading.Thread.Sleep(100);
                Assert.True(Directory.Exists(Path.Combine(kernel.PCMDataLocation, "AutoReclosing Help", "Samples")));
                Assert.False(help.HasExited);
            }
            finally
            {
                help.Kill();
            }
        }

        [Fact]
        public void TypeDataReportListsTheRelayTypeData()
        {
            TigerObject tiger;
            Kernel kernel = Load(Project, out tiger);
            NavigatorObject relay = kernel.Find("Relay 1");
            // With frame version 2.4, the plug-in returns the v3 dispatcher.
            Assert.IsType<DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.CDSTypeDataDispatcher_v3>(tiger.GetCDSTypeData(relay));

            string report = null;
            // The report verb first asks a question, answered Yes, and then shows the report in a
            // form with a rich text box. The test keeps that text and closes the form.
            Answer(f => f.GetType().Name == "MessageBoxForm", f =>
            {
                Answer(g => g.Controls.OfType<RichTextBox>().Any(), g => { report = g.Controls.OfType<RichTextBox>().First().Text; g.Close(); });
                Click(f, "Yes");
            });
            tiger.GetVerbs(relay).Values.First(v => v.Caption == "Type data report").Invoke(relay);
            // The report lists housings, modules with their channels, system functions with their
            // signals, and a missing function block description, but no duplicate GUIDs.
            Assert.Contains("Name: 4U half 19in, Desc: Plug-in unit housing, NumberOfSLots: 3", report);
            Assert.Contains("\tName: BIO0005, Desc: Binary input and output module, FunctionType: BinaryIO, VariantName: A, Type: BIO, BIPath: found something", report);
            Assert.Contains("FunctionType: null", report);
            Assert.Contains("\tChannel name: SO1, Desc: Signal output 1, InternalTypeName: BIO0005.SO1, Direction: Output", report);
            Assert.Contains("Typedata included following System functions:\nName: LLN0", report);
            Assert.Contains("\tSignal name: OPERATE", report);
            Assert.Contains("Missing FB descs:\nFLTMSTA\n", report);
            Assert.DoesNotContain("Same guids", report);

            // An older frame gets the older dispatcher.
            kernel.PCMFrameVersion = new Version(2, 3);
            Assert.IsType<DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.CDSTypeDataDispatcher>(tiger.GetCDSTypeData(relay));
        }

        [Fact]
        public void LDToolFillsTheTemplateFromParametersAndFaultRecords()
        {
            TigerObject tiger;
            Kernel kernel = Load(LDToolProject(), out tiger);
            NavigatorObject relay = kernel.Find("Relay 1");
            // A setting the host hands as a number is written with a point under a comma locale.
            relay.EditedParameters["LD0.MPDIF1.LoSet.setVal_SG_1"] = 0.5;
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            List<string> messages = new List<string>();
            Action<PCMToolMessage> posted = m => messages.Add(m.Text);
            // Messages are collected through the static event. The handler and the culture are
            // restored in finally, so a failure does not carry over into other tests.
            PCMToolMessage.Posted += posted;
            try
            {
                tiger.GetVerbs(relay).Values.First(v => v.Caption == "Create LD tool file").Invoke(relay);
            }
            finally
            {
                PCMToolMessage.Posted -= posted;
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
            string path = Path.Combine(kernel.PCMDataLocation, "Differential Characteristics Tool", "RED615Tool_LD.xml");
            Assert.Contains("The LD tool file was saved to " + path, messages);
            Assert.Contains("Getting setting group 6 (42%)", messages);
            XmlDocument document = new XmlDocument();
            document.Load(path);
            // Setting group 3 holds the value 30 that the project gave to that group's high
            // setting.
            Assert.Equal("30", document.SelectSingleNode("//SettingGroup[@Name='Setting group 3']/HighOperateValue").InnerText);
            Assert.Equal("0.5", document.SelectSingleNode("//SettingGroup[@Name='Setting group 1']/LowOperateValue").InnerText);
            XmlNodeList records = document.SelectNodes("//FaultRecord");
            Assert.Equal(2, records.Count);
            // The second record's time and currents come from the lines made for record 2.
            Assert.Equal("2015-03-02T10-30:45", records[1].SelectSingleNode("Time").InnerText);
            Assert.Equal("250", records[1].SelectSingleNode("PhaseC/BiasCurrent").InnerText);
            // After the run, the record selection control holds 1, edit mode is back at 0 and the
            // relay session is closed.
            Assert.Equal("1", relay.Relay.Values["LD0.FLTMSTA1.SelRow.Oper.ctlVal"].ToString());
            Assert.Equal("0", relay.Relay.Values["LD0.LLN0.SGCB.CnfEdit"].ToString());
            Assert.False(relay.Relay.SessionOpen);
        }

        [Fact]
        public void LDToolStopsOnAFailingRelayReadAndSetsAccessBack()
        {
            TigerObject tiger;
            // The Replace takes record 2's time line out of the fault data, and the Remove below
            // drops the time value from the relay, so the tool's read of that time fails.
            Kernel kernel = Load(LDToolProject().Replace("fault Relay 1 | 2 | LD0.FLTMSTA1.OpCnt.t", "# "), out tiger);
            NavigatorObject relay = kernel.Find("Relay 1");
            relay.Relay.Values.Remove("LD0.FLTMSTA1.OpCnt.t");
            string error = null;
            Answer(f => f.GetType().Name == "MessageBoxForm", f => { error = f.Text; Click(f, "OK"); });
            string template = Path.Combine(Path.GetDirectoryName(typeof(TigerObject).Assembly.Location), "LDTool", "RED615Tool.xml");
            // On that failure, CreateLDToolFile shows an Error message box and returns null. It
            // still puts the control and edit values back and closes the session.
            Assert.Null(Call(tiger, "CreateLDToolFile", template, relay));
            Assert.Equal("Error", error);
            Assert.Equal("1", relay.Relay.Values["LD0.FLTMSTA1.SelRow.Oper.ctlVal"].ToString());
            Assert.Equal("0", relay.Relay.Values["LD0.LLN0.SGCB.CnfEdit"].ToString());
            Assert.False(relay.Relay.SessionOpen);

            // A failing read of the record count is thrown on, with the session ended.
            relay.Relay.Values.Remove("LD0.FLTMSTA1.SelRow.maxVal");
            // Without the maximum record count, the read fails earlier and the exception is passed
            // on. It arrives wrapped in TargetInvocationException because the method is called
            // through reflection.
            Assert.Throws<System.Reflection.TargetInvocationException>(() => Call(tiger, "CreateLDToolFile", template, relay));
            Assert.False(relay.Relay.SessionOpen);
        }

        [Fact]
        public void TransactionDispatcherClearsTempFoldersAndCachedTypeData()
        {
            TigerObject tiger;
            Kernel kernel = Load(Project, out tiger);
            NavigatorObject relay = kernel.Find("Relay 1");
            // Fetching type data fills a cache keyed by the relay's GUID.
            tiger.GetCDSTypeData(relay);
            Dictionary<string, XmlDocument> cache = Get<Dictionary<string, XmlDocument>>(tiger, "ad_type_data_documents");
            Assert.NotNull(cache[relay.GuidValue]);
            string temp = Path.Combine(kernel.PCMDataLocation, "scl-temp");
            Directory.CreateDirectory(Path.Combine(temp, "inner"));
            Get<List<string>>(tiger, "l_SclDispTempFolders").Add(temp);

            // Getting a transaction dispatcher is expected to delete the listed temp folders with
            // their contents, empty the list and set the cached document to null while keeping its
            // key. Each call returns a new dispatcher.
            DRAVEVIO.PCM.PCMInterfaces.Tools.CRW.ITransactionDispatcher first = tiger.GetTransactionDispatcher(relay);
            Assert.False(Directory.Exists(temp));
            Assert.Null(cache[relay.GuidValue]);
            Assert.Empty(Get<List<string>>(tiger, "l_SclDispTempFolders"));
            Assert.NotSame(first, tiger.GetTransactionDispatcher(relay));
            // The other dispatcher and the broker are also created anew on each call.
            Assert.NotSame(tiger.GetIEDUMDispatcher(), tiger.GetIEDUMDispatcher());
            Assert.NotSame(tiger.GetIEDUMTypeDataBroker(), tiger.GetIEDUMTypeDataBroker());
        }

        [Fact]
        public void InstalledProductIsReadFromTheRegistry()
        {
            const string install = @"SOFTWARE\DRAVEVIO\Products\SA Connectivity Packages\RET615A\5.1.2";
            const string documents = @"SOFTWARE\DRAVEVIO\Products\Connpack Documentation\RET615A\5.1.2";
            // The keys are deleted before and after the test so it starts and ends without them.
            // The false argument stops DeleteSubKeyTree from throwing when a key is missing.
            Registry.LocalMachine.DeleteSubKeyTree(install, false);
            Registry.LocalMachine.DeleteSubKeyTree(documents, false);
            // With no install key, the product counts as production status and the document path
            // is empty.
            Assert.True(Loader.IsConnpackInstalledProductionStatus());
            Assert.Equal("", Loader.GetConnpackDocumentInstallPath());

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(install))
                key.SetValue("ProductStatus", "Beta");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(documents))
                key.SetValue("DocumentPath", "/opt/connpack/documents");
            // A ProductStatus of Beta turns the production check false, and DocumentPath is
            // returned as stored.
            Assert.False(Loader.IsConnpackInstalledProductionStatus());
            Assert.Equal("/opt/connpack/documents", Loader.GetConnpackDocumentInstallPath());
            Registry.LocalMachine.DeleteSubKeyTree(install, false);
            Registry.LocalMachine.DeleteSubKeyTree(documents, false);
        }
    }
}
