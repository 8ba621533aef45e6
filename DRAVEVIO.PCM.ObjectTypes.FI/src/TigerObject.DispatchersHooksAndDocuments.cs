/*
 * Supplies the transaction and IEDUM dispatchers, the project lifecycle hooks and the
 * document-viewer verbs for this object type. GetTransactionDispatcher clears temporary SCL
 * dispatcher folders and drops the cached type-data document of the given node before handing out
 * a new dispatcher. ProjectOpen, once the open has completed, subscribes to the configuration data
 * server's resync event. It then walks the project tree, clearing the ongoing flag and stamping
 * the revision on nodes of this type. GetDocumentVerbs picks a documents folder from the node's
 * language and standard, falling back to IEC and then English, and builds one verb per manual
 * found plus verbs for two helper executables.
 */
using System;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using System.Collections.Generic;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.PCMInterfaces.Tools;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.IEDUM;
using DRAVEVIO.PCM.Tools.ICMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling;
using DRAVEVIO.PCM.PCMInterfaces.Tools.GDEInterfaces.GDECapability;
using System.Windows.Forms.Design;
using System.Reflection;
using System.Resources;


namespace DRAVEVIO.PCM.ObjectTypes.FI
{
	public partial class TigerObject: 
        GlobalizedObject,
        PCMInterfaces.IPCMObjectType_v3, 
        PCMInterfaces.Tools.PST.IPCMParameterDispatcherBrokerWithIedNso, 
        PCMInterfaces.Data.ParameterDataServer.IPCMParameterTypeDataBroker, 
        PCMInterfaces.Data.ParameterDataServer.IPCMParameterTypeDataInterfaceVersionBroker, 
        PCMInterfaces.Tools.MonitoringInterfaces.IPCMSignalMonitoringDispatcherBroker, 
        PCMInterfaces.Tools.DRInterfaces.IPCMDRDispatcherBroker, 
        DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizardBroker, 
        IPCMParameterForCommunicationBroker, 
        IPCMLanguageMappingBroker, 
        PCMInterfaces.Tools.PST.IPCMParameterDispatcherInterfaceVersionBroker, 
        DRAVEVIO.PCM.Tools.ACTInterfaces.IPCMACTDispatcherBroker, 
        DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSDispatcherBroker, 
        DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSTypeDataBroker, 
        DRAVEVIO.PCM.PCMInterfaces.Communication.IPCMCommunicationMode_v2, 
        DRAVEVIO.PCM.Tools.LCT.ILCTDispatcherBroker, 
        PCMInterfaces.CMTInterfaces.ICMTBrokers,
        DRAVEVIO.PCM.PCMInterfaces.Connectivity.ISCLDispatcherBroker, 
        DRAVEVIO.PCM.PCMInterfaces.Connectivity.ISCLTypeDataBroker, 
        DRAVEVIO.PCM.PCMInterfaces.Tools.CRW.IPCMTransactionDispatcherBroker, 
        DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM.IIEDUMDispatcherBroker,
        PCMInterfaces.IPCMProjectHooks, 
        DRAVEVIO.PCM.Tools.ICMInterfaces.ICMBroker,
        PCMInterfaces.Tools.IPCMDocumentViewer,
        IPCMGetLanguageMappedParameterDataBroker,
        IPCMMenuForCommunicationBroker,
        PCMInterfaces.IPCMLocalization_v3,        
        PCMInterfaces.Tools.SMTInterfaces.SMTCapability.IPCMSMTCapabilityBroker,
        PCMInterfaces.Connectivity.MemoryHandling.IPCMPaDSMemoryHandling,
        PCMInterfaces.Tools.MonitoringInterfaces.IPCMEventListDispatcherBroker,
        PCMInterfaces.Tools.GDEInterfaces.GDECapability.IPCMGDECapabilityBroker,
        PCMInterfaces.Connectivity.MemoryHandling.IPCMCDSMemoryHandling,
        Tiger.IPropertyDescriptorBroker
	{
        #region TransactionDispatcherRelatedMethods
        // Builds a fresh transaction dispatcher and first resets shared state that an earlier
        // dispatcher run may have left behind: SCL temp folders and the cached type-data document
        // of this node.
        public DRAVEVIO.PCM.PCMInterfaces.Tools.CRW.ITransactionDispatcher GetTransactionDispatcher(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
            // The cleanup runs before the tracking list is replaced, so a new empty list starts
            // collecting temp folders for the dispatcher returned below.
            DeleteSCLDispatcherTempFiles();
            l_SclDispTempFolders = new List<string>() ;
            //Simply sets the document to null, which means that the next element will cal the method to initialize it.
            if (ad_type_data_documents != null && ad_type_data_documents.ContainsKey(nso.GuidValue))
                ad_type_data_documents[nso.GuidValue] = null;

            // A new instance is created on every call; nothing is cached on this object.
            return new Tiger.CRW.TransactionDispatcher();
        }
        #endregion
        #region IEDUM

        // Each call returns a new IEDUM dispatcher; no state is shared between calls.
        public DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM.IIEDUMDispatcher GetIEDUMDispatcher()
        {
            return new Tiger.IEDUM.IEDUMDispatcher();
        }


        // Like the dispatcher above, a new type-data broker is created per call.
        public DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM.IIEDUMTypeDataBroker GetIEDUMTypeDataBroker()
        {
            return new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.IEDUM.IEDUMTypeDataBroker();
        }
        #endregion
        #region IPCMProjectHooks Members

        // The interface requires these project hooks. Close, copy, create, delete, export, import
        // and move have empty bodies, so those lifecycle events change nothing for this object
        // type.
        public void ProjectClose(string serverName, string projectName, string projectGuidValue, DRAVEVIO.PCM.PCMInterfaces.HookPhase phase)
        {
            
        }

        public void ProjectCopy(string sourceServerName, string sourceProjectName, string sourceProjectGuidValue, string targetServerName, string targetProjectName, string targetProjectGuidValue, DRAVEVIO.PCM.PCMInterfaces.HookPhase phase)
        {
        }

        public void ProjectCreate(string serverName, string projectName, string projectGuidValue, DRAVEVIO.PCM.PCMInterfaces.HookPhase phase)
        {
        }

        public void ProjectDelete(string serverName, string projectName, string projectGuidValue, DRAVEVIO.PCM.PCMInterfaces.HookPhase phase)
        {
        }

        public void ProjectExport(string dataLocation, string serverName, string projectName, string projectGuidValue)
        {
        }

        public void ProjectImport(string dataLocation, string serverName, string projectName, string projectGuidValue)
        {
        }

        public void ProjectMove(string sourceServerName, string targetServerName, string projectName, string projectGuidValue, DRAVEVIO.PCM.PCMInterfaces.HookPhase phase)
        {
        }

        // Only the After phase does work, so nodes are touched once the project is fully opened.
        // Calls for any other phase return without effect.
        public void ProjectOpen(string serverName, string projectName, string projectGuidValue, PCMInterfaces.HookPhase phase)
        {
            //fixes CR78762. In CPA55 resetting of ongoing tool value has done
            //In CPA50 value is not resetted in delivered projects
            //Otherwise it is not possible to access any functions after opening delivered project


            //Also moving to CPA 50 version change is moved also here.
            //Because of ConPack SCL dispatcher issue. Versio update and change
            //mechanism to support CPA 50 is disturbed by SCL Dispatcher
            if (phase == HookPhase.After)
            {
                // The empty list created here is replaced by the result of GetChildNsos below.
                IPCMNavigatorStructureObject nso = null;
                List<PCMInterfaces.IPCMNavigatorStructureObject> l_nsos = new List<PCMInterfaces.IPCMNavigatorStructureObject>();
                //Affect only the objects in this particular component
                PCMInterfaces.CDSInterfaces.IPCMConfigurationDataServer cds =
                    (PCMInterfaces.CDSInterfaces.IPCMConfigurationDataServer)kernel.GetServiceTool("ConfigurationDataServer");
                // The handler is attached on each open that reaches the After phase;
                // cds_CDSResyncControlsEvent is the method that will receive resync notifications
                // from the server.
                cds.CDSResyncControlsEvent += new DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.CDSResyncControlsEventHandler(cds_CDSResyncControlsEvent);
                // Starts from the root of the Project structure, so the search covers the whole
                // open project.
                nso = kernel.Navigator.GetStructure(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.Project).GetRoot();
                // Collects the root's child nodes using the Folder_All filter; the loop then
                // narrows them to this object type.
                l_nsos = Tiger.ConPackUtilities.ConPackUtilities.GetChildNsos(nso, DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.Folder_All);
                foreach (IPCMNavigatorStructureObject nso_obj in l_nsos)
                {
                    // Matching on the object type name restricts the changes to nodes owned by
                    // this component. Nodes of other types are left untouched.
                    if (nso_obj.PCMObjectType.Name == this.Name)
                    {
                        // The flag is cleared unconditionally, whatever value was stored before.
                        Tiger.ConPackUtilities.ConPackUtilities.SetCRWOngoing(nso_obj, false);
                        // The revision is written only where the data object already has the
                        // property, so nodes lacking it are not given one. The value written is
                        // connpackVersion.
                        if (nso_obj.Dso.HasProperty("ConPackRevision"))
                            nso_obj.Dso.SetPropertyValue("ConPackRevision", connpackVersion);
                    }
                    
                }
            }
        }

        #endregion

        #region IPCMDocumentViewer Members

        // Returns the documents the viewer offers for a node. Each entry pairs a localized label
        // from resourceManager with a file path, and the helper executables may get an argument
        // string after a '?'. The result may be empty when no files are found.
        public PCMDocumentVerbCollection GetDocumentVerbs(IPCMNavigatorStructureObject nso)
        {
            PCMDocumentVerbCollection pdvc = new PCMDocumentVerbCollection();
            // These paths start as empty strings. Later checks and File.Exists calls treat an
            // empty path as "not found".
            string thisAssemblypath = "";
            string standardDirectoryName = "Documents";
            string englishDirectoryName = "Documents";
            string arHelperPath = "";
            string labelPrintPath = "";
            string generalManualPath = "";
            string technicalManualPath = "";
            string modbusParameterListPath = "";
            string iec9870510110104ParameterListPath = "";
            string dNPParameterListPath = "";

            // Takes the folder holding this assembly.
            thisAssemblypath = System.IO.Path.GetDirectoryName(this.GetType().Assembly.Location);
            // Moves up two folders from the assembly folder: Root\A\B\x.dll gives Root\A\B, its
            // parent Root\A, then Root. The Documents tree is looked up under that result.
            thisAssemblypath = System.IO.Directory.GetParent(thisAssemblypath).Parent.FullName; //checking directory 3 levels above
 
            //Just in case, now also check if the the language is something not known, to allow client to use the english documents also
            englishDirectoryName = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(thisAssemblypath, standardDirectoryName),"EN"), "IEC");
            // Preferred folder is Documents\<language>\<standard> taken from the node, for example
            // Documents\<lang>\<std>.
            standardDirectoryName = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(thisAssemblypath, standardDirectoryName), Tiger.ConPackUtilities.ConPackUtilities.GetLanguage(nso)), Tiger.ConPackUtilities.ConPackUtilities.GetStandard(nso));
            // Fallback chain: Documents\<lang>\<std>, then Documents\<lang>\IEC, then
            // Documents\EN\IEC. The English folder is not checked for existence. If it is also
            // missing, GetFiles below throws and the catch handles it.
            if (!Directory.Exists(standardDirectoryName))
            {
                standardDirectoryName = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(thisAssemblypath, "Documents"), Tiger.ConPackUtilities.ConPackUtilities.GetLanguage(nso)), "IEC");
                if (!Directory.Exists(standardDirectoryName))
                {
                    standardDirectoryName = englishDirectoryName;
                }
            }
            //before there was hard-coded "Documents" and "EN" in path, based on tool used. Now, it is based on the device.

            try
            {
                // Scans only the top level of the chosen folder for executables whose name starts
                // with the given prefix. The extension is compared case-insensitively. If several
                // files match, the last one enumerated wins.
                string[] filesInDirectory = Directory.GetFiles(standardDirectoryName);
                foreach (string file in filesInDirectory)
                {
                    if (Path.GetFileName(file).StartsWith("AutoReclosingHelp") && String.Compare(Path.GetExtension(file), ".exe", StringComparison.InvariantCultureIgnoreCase) == 0)
                        arHelperPath = file;
                    if (Path.GetFileName(file).StartsWith("LabelPrint") && String.Compare(Path.GetExtension(file), ".exe", StringComparison.InvariantCultureIgnoreCase) == 0)
                        labelPrintPath = file;
                }
                // A helper not found in the chosen folder is searched for again in the English
                // folder. When the chosen folder already is the English one, this rescans the same
                // folder without effect.
                if (arHelperPath == "")
                {
                    filesInDirectory = Directory.GetFiles(englishDirectoryName);
                    foreach (string file in filesInDirectory)
                    {
                        if (Path.GetFileName(file).StartsWith("AutoReclosingHelp") && String.Compare(Path.GetExtension(file), ".exe", StringComparison.InvariantCultureIgnoreCase) == 0)
                            arHelperPath = file;
                    }
                }
                // Same English fallback for the label printing executable, done separately so one
                // helper can come from the localized folder and the other from English.
                if (labelPrintPath == "")
                {
                    filesInDirectory = Directory.GetFiles(englishDirectoryName);
                    foreach (string file in filesInDirectory)
                    {
                        if (Path.GetFileName(file).StartsWith("LabelPrint") && String.Compare(Path.GetExtension(file), ".exe", StringComparison.InvariantCultureIgnoreCase) == 0)
                            labelPrintPath = file;
                    }
                }
            }
            catch (Exception e)
            {
                // Any I/O failure while searching is reported as a debug-category message and the
                // method continues. Helper paths not yet found stay empty, so their verbs are
                // skipped later.
                new PCMToolMessage("Getting AR Helper path failed. " + e.Message, Category.Debug);
            }

            // Each manual is looked up in the chosen folder first and in the English folder
            // second, adding at most one verb per manual and none if both are missing. An
            // exception stops further additions, but verbs already added are kept because the
            // catch is empty.
            try
            {
               
                if (File.Exists(System.IO.Path.Combine(standardDirectoryName, "RER615 Product Guide.pdf")))
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("productGuide"), System.IO.Path.Combine(standardDirectoryName, "RER615 Product Guide.pdf")));
                else if (File.Exists(System.IO.Path.Combine(englishDirectoryName, "RER615 Product Guide.pdf")))
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("productGuide"), System.IO.Path.Combine(englishDirectoryName, "RER615 Product Guide.pdf")));

                if (File.Exists(System.IO.Path.Combine(standardDirectoryName, "RER615 Installation Manual.pdf")))
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("installationManual"), System.IO.Path.Combine(standardDirectoryName, "RER615 Installation Manual.pdf")));
                else if (File.Exists(System.IO.Path.Combine(englishDirectoryName, "RER615 Installation Manual.pdf")))
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("installationManual"), System.IO.Path.Combine(englishDirectoryName, "RER615 Installation Manual.pdf")));

                if (File.Exists(System.IO.Path.Combine(standardDirectoryName, "RER615 Operation Manual.pdf")))
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("operationManual"), System.IO.Path.Combine(standardDirectoryName, "RER615 Operation Manual.pdf")));
                else if (File.Exists(System.IO.Path.Combine(englishDirectoryName, "RER615 Operation Manual.pdf")))
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("operationManual"), System.IO.Path.Combine(englishDirectoryName, "RER615 Operation Manual.pdf")));

                if (File.Exists(System.IO.Path.Combine(standardDirectoryName, "RER615 Application Manual.pdf")))
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("applicationManual"), System.IO.Path.Combine(standardDirectoryName, "RER615 Application Manual.pdf")));
                else if (File.Exists(System.IO.Path.Combine(englishDirectoryName, "RER615 Application Manual.pdf")))
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("applicationManual"), System.IO.Path.Combine(englishDirectoryName, "RER615 Application Manual.pdf")));

                // The technical manual path is also kept in a variable because the auto-reclosing
                // helper verb passes it as an argument.
                if (File.Exists(System.IO.Path.Combine(standardDirectoryName, "RER615 Technical Manual.pdf")))
                {
                    technicalManualPath = System.IO.Path.Combine(standardDirectoryName, "RER615 Technical Manual.pdf");
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("technicalManual"), technicalManualPath));
                }
                else if (File.Exists(System.IO.Path.Combine(englishDirectoryName, "RER615 Technical Manual.pdf")))
                {
                    technicalManualPath = System.IO.Path.Combine(englishDirectoryName, "RER615 Technical Manual.pdf");
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("technicalManual"), technicalManualPath));
                }

                if (File.Exists(System.IO.Path.Combine(standardDirectoryName, "RER615 Engineering Manual.pdf")))
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("iecEngineeringManual"), System.IO.Path.Combine(standardDirectoryName, "RER615 Engineering Manual.pdf")));
                else if (File.Exists(System.IO.Path.Combine(englishDirectoryName, "RER615 Engineering Manual.pdf")))
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("iecEngineeringManual"), System.IO.Path.Combine(englishDirectoryName, "RER615 Engineering Manual.pdf")));

                // The engineering guide path is stored in generalManualPath as well as being added
                // as a verb.
                if (File.Exists(System.IO.Path.Combine(standardDirectoryName, "RER615 IEC 61850 Engineering Guide.pdf")))
                {
                    generalManualPath = System.IO.Path.Combine(standardDirectoryName, "RER615 IEC 61850 Engineering Guide.pdf");
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("iec61850EngineeringGuide"), generalManualPath));
                }
                else if (File.Exists(System.IO.Path.Combine(englishDirectoryName, "RER615 IEC 61850 Engineering Guide.pdf")))
                {
                    generalManualPath = System.IO.Path.Combine(englishDirectoryName, "RER615 IEC 61850 Engineering Guide.pdf");
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("iec61850EngineeringGuide"), generalManualPath));
                }

                if (File.Exists(System.IO.Path.Combine(standardDirectoryName, "RER615 Modbus Communication Protocol Manual.pdf")))
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("modbusManual"), System.IO.Path.Combine(standardDirectoryName, "RER615 Modbus Communication Protocol Manual.pdf")));
                else if (File.Exists(System.IO.Path.Combine(englishDirectoryName, "RER615 Modbus Communication Protocol Manual.pdf")))
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("modbusManual"), System.IO.Path.Combine(englishDirectoryName, "RER615 Modbus Communication Protocol Manual.pdf")));

                // The point list paths for Modbus, IEC 60870-5-101/104 and DNP3 are stored in
                // their variables the same way as the other manuals.
                if (File.Exists(System.IO.Path.Combine(standardDirectoryName, "RER615 Modbus Point List Manual.pdf")))
                {
                    modbusParameterListPath = System.IO.Path.Combine(standardDirectoryName, "RER615 Modbus Point List Manual.pdf");
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("modbusPointList"), modbusParameterListPath));
                }
                else if (File.Exists(System.IO.Path.Combine(englishDirectoryName, "RER615 Modbus Point List Manual.pdf")))
                {
                    modbusParameterListPath = System.IO.Path.Combine(englishDirectoryName, "RER615 Modbus Point List Manual.pdf");
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("modbusPointList"), modbusParameterListPath));
                }

                if (File.Exists(System.IO.Path.Combine(standardDirectoryName, "RER615 IEC 60870-5-101_104 Communication Protocol Manual.pdf")))
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("iec104Manual"), System.IO.Path.Combine(standardDirectoryName, "RER615 IEC 60870-5-101_104 Communication Protocol Manual.pdf")));
                else if (File.Exists(System.IO.Path.Combine(englishDirectoryName, "RER615 IEC 60870-5-101_104 Communication Protocol Manual.pdf")))
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("iec104Manual"), System.IO.Path.Combine(englishDirectoryName, "RER615 IEC 60870-5-101_104 Communication Protocol Manual.pdf")));

                if (File.Exists(System.IO.Path.Combine(standardDirectoryName, "RER615 IEC 60870-5-101_104 Point List Manual.pdf")))
                {
                    iec9870510110104ParameterListPath = System.IO.Path.Combine(standardDirectoryName, "RER615 IEC 60870-5-101_104 Point List Manual.pdf");
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("iec104PointList"), iec9870510110104ParameterListPath));
                }
                else if (File.Exists(System.IO.Path.Combine(englishDirectoryName, "RER615 IEC 60870-5-101_104 Point List Manual.pdf")))
                {
                    iec9870510110104ParameterListPath = System.IO.Path.Combine(englishDirectoryName, "RER615 IEC 60870-5-101_104 Point List Manual.pdf");
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("iec104PointList"), iec9870510110104ParameterListPath));
                }

                if (File.Exists(System.IO.Path.Combine(standardDirectoryName, "RER615 DNP3 Communication Protocol Manual.pdf")))
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("dnpManual"), System.IO.Path.Combine(standardDirectoryName, "RER615 DNP3 Communication Protocol Manual.pdf")));
                else if (File.Exists(System.IO.Path.Combine(englishDirectoryName, "RER615 DNP3 Communication Protocol Manual.pdf")))
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("dnpManual"), System.IO.Path.Combine(englishDirectoryName, "RER615 DNP3 Communication Protocol Manual.pdf")));

                if (File.Exists(System.IO.Path.Combine(standardDirectoryName, "RER615 DNP3 Point List Manual.pdf")))
                {
                    dNPParameterListPath = System.IO.Path.Combine(standardDirectoryName, "RER615 DNP3 Point List Manual.pdf");
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("dnpPointList"), dNPParameterListPath));
                }
                else if (File.Exists(System.IO.Path.Combine(englishDirectoryName, "RER615 DNP3 Point List Manual.pdf")))
                {
                    dNPParameterListPath = System.IO.Path.Combine(englishDirectoryName, "RER615 DNP3 Point List Manual.pdf");
                    pdvc.Add(new PCMDocumentVerb(resourceManager.GetString("dnpPointList"), dNPParameterListPath));
                }
            }
            catch
            {
            }
 
            // File.Exists on the empty default returns false, so no helper verb is added when the
            // search found nothing.
            if (File.Exists(arHelperPath))
            {
                PCMDocumentVerb pdv = new PCMDocumentVerb(resourceManager.GetString("arHelper"), arHelperPath);
                // With a technical manual found, the target becomes exe?"<manual path>" 154;
                // otherwise it is the bare executable path.
                if (!string.IsNullOrEmpty(technicalManualPath))
                    pdv = new PCMDocumentVerb(resourceManager.GetString("arHelper"), arHelperPath + "?\"" + technicalManualPath + "\" " + "154"); // Logical index in PDF
                pdvc.Add(pdv);
            }

            // The label printing verb gets an argument that names a subfolder next to the
            // executable. The subfolder depends on the node's order code.
            if (File.Exists(labelPrintPath))
            {
                string innerPath = null;
                string options="";

                try
                {
                    // Order code present and non-null: only codes of 15 or more characters add an
                    // argument. Shorter codes leave options empty, so the verb points at the bare
                    // executable.
                    if (nso.Dso.HasProperty("OrderCode") && nso.Dso.GetPropertyValue("OrderCode") != null)
                    {
                        innerPath = nso.Dso.GetPropertyValue("OrderCode").ToString();
                        if (innerPath.Length > 14)
                        {
                            options += "?\"";
                            options += Path.GetDirectoryName(labelPrintPath) + System.IO.Path.DirectorySeparatorChar;
                            // Uses the fourth character of the order code as the subfolder name:
                            // for ABCDEFGHIJKLMNO the argument is ?"<exe folder>\D".
                            options += innerPath.Substring(3, 1);
                            options += "\"";
                        }
                    }
                    else
                    {
                        // Without an order code the argument points at a subfolder named default
                        // next to the executable.
                        options += "?\"";
                        options += Path.GetDirectoryName(labelPrintPath) + System.IO.Path.DirectorySeparatorChar;
                        options += "default";
                        options += "\"";
                    }
                }
                catch
                {
                    // Any exception while reading the order code falls back to the same default
                    // subfolder argument.
                    options += "?\"";
                    options += Path.GetDirectoryName(labelPrintPath) + System.IO.Path.DirectorySeparatorChar;
                    options += "default";
                    options += "\"";
                }

                // The verb target is the executable path with the options string appended
                // directly, so an empty options string leaves the plain path.
                PCMDocumentVerb pdv = new PCMDocumentVerb(resourceManager.GetString("labelPrinting"), labelPrintPath + options);
                pdvc.Add(pdv);
            }
            // The collection holds the manual verbs in the fixed order above, then the
            // auto-reclosing helper, then label printing.
            return pdvc;
        }

        #endregion          
    }
}
