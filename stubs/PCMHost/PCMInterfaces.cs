// Stand-in for the engineering host tool's interfaces (not the real host): only the types and
// members that the plug-in and the example host call. Interfaces that the plug-in lists and nothing
// calls stay empty.
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.Data.EnumTypes;

namespace DRAVEVIO.PCM.Data.EnumTypes
{
    public enum DataStructureType { Project }

    public enum DataStructureObjectType { Folder_All }
}

namespace DRAVEVIO.PCM.PCMInterfaces
{
    public enum HookPhase { Before, After }

    public interface IPCMKernel
    {
        object GetServiceTool(string name);
        IPCMNavigator Navigator { get; }
        Version PCMFrameVersion { get; }
        string PCMDataLocation { get; }
    }

    public interface IPCMNavigator
    {
        IPCMNavigatorStructure GetStructure(DataStructureType type);
    }

    public interface IPCMNavigatorStructure
    {
        IPCMNavigatorStructureObject GetRoot();
    }

    public interface IPCMNavigatorStructureObject
    {
        IPCMKernel Kernel { get; }
        IPCMDataStructureObject Dso { get; }
        string Caption { get; }
        string GuidValue { get; }
        IPCMObjectType_v3 PCMObjectType { get; }
        IList<IPCMNavigatorStructureObject> Children { get; }
    }

    public interface IPCMDataStructureObject
    {
        bool HasProperty(string name);
        object GetPropertyValue(string name);
        void SetPropertyValue(string name, object value);
    }

    /// <summary>The object type the host loads: its name, kernel, verbs and new-object properties.</summary>
    public interface IPCMObjectType_v3
    {
        string Name { get; }
        void Initialize(IPCMKernel kernel);
        Dictionary<Guid, PCMVerb> GetVerbs(IPCMNavigatorStructureObject nso);
        object CreatePropertySet();
    }

    public interface IPCMProjectHooks
    {
        void ProjectOpen(string serverName, string projectName, string projectGuidValue, HookPhase phase);
    }

    public delegate void PCMVerbEventHandler(object sender, PCMVerbEventArgs e);

    public class PCMVerbEventArgs : EventArgs
    {
        public PCMVerbEventArgs(IPCMNavigatorStructureObject nso) { Nso = nso; }
        public IPCMNavigatorStructureObject Nso { get; private set; }
    }

    public class PCMVerb
    {
        public PCMVerb(string caption, PCMVerbEventHandler click)
        {
            Caption = caption;
            Click = click;
        }

        public string Caption { get; private set; }
        public PCMVerbEventHandler Click { get; private set; }

        public void Invoke(IPCMNavigatorStructureObject nso)
        {
            Click(this, new PCMVerbEventArgs(nso));
        }
    }

    /// <summary>A document offered for an object: the program or file, with its arguments after '?'.</summary>
    public class PCMDocumentVerb
    {
        public PCMDocumentVerb(string caption, string path)
        {
            Caption = caption;
            Path = path;
        }

        public string Caption { get; private set; }
        public string Path { get; private set; }
    }

    public class PCMDocumentVerbCollection : List<PCMDocumentVerb> { }

    public interface IPCMParameterForCommunicationBroker { }
    public interface IPCMLanguageMappingBroker { }
    public interface IPCMGetLanguageMappedParameterDataBroker { }
    public interface IPCMMenuForCommunicationBroker { }
    public interface IPCMLocalization_v3 { }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools
{
    public interface IPCMDocumentViewer
    {
        PCMDocumentVerbCollection GetDocumentVerbs(IPCMNavigatorStructureObject nso);
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.CRW
{
    public interface ITransactionDispatcher { }

    public interface IPCMTransactionDispatcherBroker
    {
        ITransactionDispatcher GetTransactionDispatcher(IPCMNavigatorStructureObject nso);
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM
{
    public interface IIEDUMDispatcher { }
    public interface IIEDUMTypeDataBroker { }

    public interface IIEDUMDispatcherBroker
    {
        IIEDUMDispatcher GetIEDUMDispatcher();
        IIEDUMTypeDataBroker GetIEDUMTypeDataBroker();
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.PST
{
    public interface IPCMParameterDispatcherBrokerWithIedNso { }
    public interface IPCMParameterDispatcherInterfaceVersionBroker { }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces
{
    public interface IPCMSignalMonitoringDispatcherBroker { }
    public interface IPCMEventListDispatcherBroker { }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces
{
    public interface IPCMDRDispatcherBroker { }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability
{
    public interface IPCMSMTCapabilityBroker { }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.GDEInterfaces.GDECapability
{
    public interface IPCMGDECapabilityBroker { }
}

namespace DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces
{
    public interface ICMTBrokers { }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Connectivity
{
    public interface ISCLDispatcherBroker { }
    public interface ISCLTypeDataBroker { }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling
{
    public interface IPCMPaDSMemoryHandling { }
    public interface IPCMCDSMemoryHandling { }
}

namespace DRAVEVIO.PCM.PCMConfigurationWizard
{
    public interface IPCMConfigurationWizardBroker { }
}

namespace DRAVEVIO.PCM.Tools.ACTInterfaces
{
    public interface IPCMACTDispatcherBroker { }
}

namespace DRAVEVIO.PCM.Tools.LCT
{
    public interface ILCTDispatcherBroker { }
}

namespace DRAVEVIO.PCM.Tools.ICMInterfaces
{
    public interface ICMBroker { }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer
{
    public interface IPCMParameterTypeDataBroker { }
    public interface IPCMParameterTypeDataInterfaceVersionBroker { }

    public interface IEditedParameter
    {
        object GetValue();
    }

    public interface IParameterDataServer
    {
        IEditedParameter GetEditedParameter(IPCMNavigatorStructureObject iedNso, string name, bool useDefault);
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces
{
    public delegate void CDSResyncControlsEventHandler(object sender, EventArgs e);

    public interface IPCMConfigurationDataServer
    {
        event CDSResyncControlsEventHandler CDSResyncControlsEvent;
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Communication
{
    public interface IPCMCommunicationMode_v2 { }

    public class PCMParameterDescription
    {
        public PCMParameterDescription(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public object Value { get; set; }
    }

    /// <summary>The host's communication with the relay of an object.</summary>
    public interface IPCMCommunicationServer
    {
        IPCMCommunicationSession OpenSession(IPCMNavigatorStructureObject iedNso);
    }

    public interface IPCMCommunicationSession
    {
        PCMParameterDescription[] Read(IList<string> names, int timeoutSeconds);
        void Write(IList<PCMParameterDescription> values, int timeoutSeconds);
        void Close();
    }
}

namespace DRAVEVIO.PCM.Utility.Logging
{
    public enum Category { Trace, Debug, Info, Warning, Exception }

    /// <summary>A message to the host's output window: posting it is creating it.</summary>
    public class PCMToolMessage
    {
        public static event Action<PCMToolMessage> Posted;

        public PCMToolMessage(string text, Category category) : this(text, category, null, null) { }

        public PCMToolMessage(string text, Category category, string objectTypeName, string objectCaption)
        {
            Text = text;
            Category = category;
            if (Posted != null)
                Posted(this);
        }

        public string Text { get; private set; }
        public Category Category { get; private set; }
    }
}
