using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DictionaryGUIDVerb = System.Collections.Generic.Dictionary<System.Guid, DRAVEVIO.PCM.PCMInterfaces.PCMVerb>;

namespace DRAVEVIO.PCM.ObjectTypes.FI
{
    /// <summary>
    /// The members the host calls to load the object type, its verbs and its new objects'
    /// properties, and the state the other parts of TigerObject share.
    /// </summary>
    public partial class TigerObject
    {
        private static readonly Guid GetPropsVerbGuid = new Guid("6f1d2c47-3a51-4e0b-9d8e-2b7a4c1e5f01");
        private static readonly Guid LDToolVerbGuid = new Guid("6f1d2c47-3a51-4e0b-9d8e-2b7a4c1e5f02");

        private IPCMKernel kernel;

        private ResourceManager resourceManager =
            new ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.Dyn_TigerObject", Assembly.GetExecutingAssembly());

        private string connpackVersion = Tiger.ObjectType.ProductPropertyDescriptorLoader.DefaultConnPackVersion();

        // Type data documents read for each object, by its GuidValue; null means read it again.
        private Dictionary<string, XmlDocument> ad_type_data_documents = new Dictionary<string, XmlDocument>();

        // Temporary folders of SCL dispatchers, deleted before the next transaction.
        private List<string> l_SclDispTempFolders = new List<string>();

        // Time in ticks and loop counts spent on type data in this session, reported by getProps_Click.
        private long extraMenuBuilding = 0;
        private long fileReadTime = 0;
        private long parameterTypeDataReading = 0;
        private long menuTypeDataReading = 0;
        private long parameterReaderReading = 0;
        private long menubuilder = 0;
        private int parameterLooperCount = 0;
        private int parameterInnerLooperCount = 0;
        private int menuLooperCount = 0;
        private int menuInnerLooperCount = 0;
        private string missingLocalizations = "";

        public string Name
        {
            get { return Tiger.ObjectType.ProductPropertyDescriptorLoader.Name; }
        }

        public void Initialize(IPCMKernel kernel)
        {
            this.kernel = kernel;
        }

        public DictionaryGUIDVerb GetVerbs(IPCMNavigatorStructureObject nso)
        {
            DictionaryGUIDVerb verbs = new DictionaryGUIDVerb();
            verbs.Add(GetPropsVerbGuid, new PCMVerb(resourceManager.GetString("getPropsVerb"), new PCMVerbEventHandler(getProps_Click)));
            if (Tiger.ObjectType.ProductPropertyDescriptorLoader.HasLDTool)
                verbs.Add(LDToolVerbGuid, new PCMVerb(resourceManager.GetString("ldToolVerb"), new PCMVerbEventHandler(ldTool_Click)));
            return verbs;
        }

        /// <summary>
        /// The property set the host gives a new object of this type.
        /// </summary>
        public object CreatePropertySet()
        {
            return new Tiger.ObjectType.PropertyHandler();
        }

        public IPropertyDescriptor GetPropertyDescriptor()
        {
            return Tiger.ObjectType.ProductPropertyDescriptorLoader.GetPropertyDescriptor();
        }

        public IPCMCDSTypeData GetCDSTypeData(IPCMNavigatorStructureObject nso)
        {
            XmlDocument typeData = GetTypeDataDocument(nso);
            if (nso.Kernel.PCMFrameVersion.Major > 2 || (nso.Kernel.PCMFrameVersion.Major >= 2 && nso.Kernel.PCMFrameVersion.Minor >= 4))
                return new Tiger.CDS.CDSTypeDataDispatcher_v3(typeData);
            return new Tiger.CDS.CDSTypeDataDispatcher(typeData);
        }

        /// <summary>
        /// The type data of the relay type, shipped beside the plug-in as TypeData/&lt;IED type&gt;.xml,
        /// read once for each object until it is reset.
        /// </summary>
        private XmlDocument GetTypeDataDocument(IPCMNavigatorStructureObject nso)
        {
            XmlDocument document;
            if (!ad_type_data_documents.TryGetValue(nso.GuidValue, out document) || document == null)
            {
                long start = DateTime.Now.Ticks;
                document = new XmlDocument();
                document.Load(Path.Combine(Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "TypeData"),
                                           Tiger.ObjectType.ProductPropertyDescriptorLoader.IedType + ".xml"));
                fileReadTime += DateTime.Now.Ticks - start;
                ad_type_data_documents[nso.GuidValue] = document;
            }
            return document;
        }

        private void cds_CDSResyncControlsEvent(object sender, EventArgs e)
        {
            // The configuration has changed, so the type data is read again when next asked for.
            foreach (string key in new List<string>(ad_type_data_documents.Keys))
                ad_type_data_documents[key] = null;
        }

        private void ldTool_Click(object sender, PCMVerbEventArgs e)
        {
            string template = Path.Combine(Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "LDTool"), "RED615Tool.xml");
            string path = CreateLDToolFile(template, e.Nso);
            if (path != null)
                new PCMToolMessage(resourceManager.GetString("ldToolSaved") + " " + path, Category.Info, Name, e.Nso.Caption);
        }

        private void RE_615Object_OnProgressMessage(object sender, string message, int percent)
        {
            new PCMToolMessage(message + " (" + percent + "%)", Category.Info);
        }

        /// <summary>
        /// Sets the fault record selection back to the first record and ends the setting editing,
        /// as CreateLDToolFile does when it has read all records.
        /// </summary>
        private void SetParameterAccess(CommunicationHelper communicationWrapper, IPCMNavigatorStructureObject iednso)
        {
            try
            {
                List<PCMInterfaces.Communication.PCMParameterDescription> writeList = new List<PCMInterfaces.Communication.PCMParameterDescription>();
                writeList.Add(new PCMInterfaces.Communication.PCMParameterDescription("LD0.FLTMSTA1.SelRow.Oper.ctlVal", 1));
                communicationWrapper.WriteParameter(iednso, writeList, 5);
                writeList.Clear();
                writeList.Add(new PCMInterfaces.Communication.PCMParameterDescription("LD0.LLN0.SGCB.CnfEdit", 0));
                communicationWrapper.WriteParameter(iednso, writeList, 5);
            }
            catch (Exception ex)
            {
                new PCMToolMessage("Setting the parameter access back failed. " + ex.Message, Category.Warning);
            }
        }

        private void DeleteSCLDispatcherTempFiles()
        {
            foreach (string folder in l_SclDispTempFolders)
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
