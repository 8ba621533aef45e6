/*
 * Reports, for debugging, the type data work of this object and what its type data holds. It first
 * sends the session totals kept in TigerObject's tick and loop counter fields as tool messages. It
 * then subscribes to the configuration data server's resync event, whose handler empties the
 * cached type data documents. Next it builds the type data through GetCDSTypeData and asks whether
 * to show the results. On yes it walks housings, hardware modules, channels, function blocks and
 * signals into text, checking their TypeObjectIds for duplicates. It shows that text with three
 * bitmaps in a modal window.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Resources;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Utility.Logging;
using DictionaryGUIDVerb = System.Collections.Generic.Dictionary<System.Guid, DRAVEVIO.PCM.PCMInterfaces.PCMVerb>;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

using DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.GDEInterfaces.GDECapability;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling;
using DRAVEVIO.PCM.Tools.ICMInterfaces;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.Tools.LCT;

using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS;


namespace DRAVEVIO.PCM.ObjectTypes.FI
{
    public partial class TigerObject : GlobalizedObject, DRAVEVIO.PCM.ObjectTypes.FI.Tiger.IPropertyDescriptorBroker,
        IPCMObjectType_v3, 
        IPCMCDSDispatcherBroker,
        IPCMCDSTypeDataBroker, ICMBroker,
        IPCMSignalMonitoringDispatcherBroker, IPCMDRDispatcherBroker,
        IPCMConfigurationWizardBroker,
        IPCMParameterForCommunicationBroker,
        IPCMParameterTypeDataBroker,
        IPCMTransactionDispatcherBroker,
        IPCMCommunicationMode_v2,
        ICMTBrokers,
        IPCMParameterDispatcherBrokerWithIedNso,
        IPCMParameterDispatcherInterfaceVersionBroker,
        ISCLDispatcherBroker,
        ISCLTypeDataBroker,
        IPCMParameterTypeDataInterfaceVersionBroker,
        IPCMLanguageMappingBroker,
        ILCTDispatcherBroker,
        IPCMGetLanguageMappedParameterDataBroker,
        IPCMMenuForCommunicationBroker,
        IIEDUMDispatcherBroker,
        IPCMProjectHooks,
        DRAVEVIO.PCM.PCMInterfaces.Tools.IPCMDocumentViewer,
        IPCMACTDispatcherBroker,
        IPCMSMTCapabilityBroker,
        IPCMPaDSMemoryHandling,
        IPCMEventListDispatcherBroker,
        IPCMGDECapabilityBroker,
        IPCMCDSMemoryHandling 
    {
        /// <remarks>
        /// This verb shows not localized information. It is enumerated, for testing and debugging purposes.
        /// </remarks>
        private void getProps_Click(object sender, PCMVerbEventArgs e)
        {
            // Dividing by 10000 turns a 100-nanosecond tick count into whole milliseconds,
            // truncating the remainder; for example, 123456789 ticks becomes 12345 ms. The stored
            // totals stay in ticks, so each run reports all the time collected so far.
            long extraMenuBuildingMs = extraMenuBuilding / 10000;
            long fileReadTimeMs = fileReadTime / 10000;
            long parameterTypeDataReadingMs = parameterTypeDataReading / 10000;
            long menuTypeDataReadingMs = menuTypeDataReading / 10000;
            long parameterReaderReadingMs = parameterReaderReading / 10000;
            long menubuilderMs = menubuilder / 10000;

            // The server is looked up through the kernel on each run. The direct cast throws if
            // the returned tool does not implement IPCMConfigurationDataServer; this line is
            // outside the try below, so that error is not caught here.
            IPCMConfigurationDataServer cds = (IPCMConfigurationDataServer)e.Nso.Kernel.GetServiceTool("ConfigurationDataServer");
            // The handler is added on every run of this verb. When the event is raised, it sets
            // every cached type data document to null, so the next GetCDSTypeData call loads the
            // XML file again.
            cds.CDSResyncControlsEvent += new CDSResyncControlsEventHandler(cds_CDSResyncControlsEvent);

            // Only this heading message carries the object type name and the object's caption; the
            // lines after it are sent without a source.
            new PCMToolMessage("Times used on this PCM session for this object for collecting parameter typedata:", Category.Info, Name, e.Nso.Caption);
            new PCMToolMessage("File access took: " + fileReadTimeMs + "ms.", Category.Info);
            new PCMToolMessage("Extra menu bulding took: " + extraMenuBuildingMs + "ms.", Category.Info);
            new PCMToolMessage("Parameter type data reading took: " + parameterTypeDataReadingMs + "ms.", Category.Info);
            new PCMToolMessage("Menu type data reading took: " + menuTypeDataReadingMs + "ms.", Category.Info);
            new PCMToolMessage("Parameter reader reading took: " + parameterReaderReadingMs + "ms.", Category.Info);
            new PCMToolMessage("Menu builder took: " + menubuilderMs + "ms.", Category.Info);


            // The loop counters are raw counts, so unlike the tick totals they are printed without
            // conversion.
            new PCMToolMessage("Parameter outer loop: " + parameterLooperCount + " Parameter inner loop: " + parameterInnerLooperCount, Category.Info);
            new PCMToolMessage("Menu outer loop: " + menuLooperCount + " Menu inner loop: " + menuInnerLooperCount, Category.Info);            

            // GetCDSTypeData may load the XML file and add its time to fileReadTime. The messages
            // above were already sent, so that read is only reported on the next run. Being
            // outside the try, a load failure here is not caught by the handler below.
            DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSTypeData typeData = GetCDSTypeData(e.Nso);
            try
            {
                // The type data is initialized before the question is shown, so a failure surfaces
                // as the error box even if the user would answer no.
                typeData.InitializeTypeData(e.Nso);
                DialogResult res = System.Windows.Forms.MessageBox.Show("Want to see the results?", "Got data!", MessageBoxButtons.YesNo);

                //Checking typeguid collisions.
                Dictionary<string, string> guids = new Dictionary<string, string>();

                //Just for testing
                Bitmap bi = null;
                // These keep the input and output bitmaps of the last module seen that has both
                // bitmaps. They stay null if no module has both, and the matching picture boxes
                // then show nothing.
                Bitmap bo = null;

                // On any answer other than yes nothing more is built or shown.
                if (DialogResult.Yes == res)
                {
                    string housingsString = "TypeData incluided following housings:\n";
                    string hwModulesString = "Typedata included following HW modules:\n";
                    string faString = "Typedata included following Application functions:\n";
                    string sfString = "Typedata included following System functions:\n";
                    // This heading is always printed, even when no collision is found.
                    string collisionString = "Following guids collided:";

                    // Housings are listed but their own ids are not entered in the collision
                    // dictionary; only the module types listed under them are shown here.
                    foreach (IHousingType ht in typeData.HousingTypes.Values)
                    {
                        housingsString += "Name: " + ht.Name + ", Desc: " + ht.Description + ", NumberOfSLots: " + ht.NumberOfSlots + "\n";
                        housingsString += "\tModuleTypes:\n";
                        foreach(IHardwareModuleType hwt in ht.ModuleTypes)
                        {
                            // The empty catch drops any module whose properties throw, so its line
                            // is just missing from the housing list. For example, a module with a
                            // null FunctionType fails on FunctionType.Name here, unlike the null
                            // check used further down.
                            try
                            {
                                if (hwt.HwModuleBitmapBinaryInputs != null && hwt.HwModuleBitmapBinaryOutputs != null)
                                {
                                    housingsString += "\tName: " + hwt.Name + ", Desc: " + hwt.Description + ", FunctionType: " + hwt.FunctionType.Name + ", VariantName: " + hwt.VariantName + ", Type: " + hwt.Type + ", BIPath: found something\n";


                                    // Later modules overwrite earlier ones, so only the final
                                    // qualifying module's bitmaps are displayed.
                                    bi = hwt.HwModuleBitmapBinaryInputs;
                                    bo = hwt.HwModuleBitmapBinaryOutputs;
                                }
                                else
                                {
                                    housingsString += "\tName: " + hwt.Name + ", Desc: " + hwt.Description + ", FunctionType: " + hwt.FunctionType.Name + ", VariantName: " + hwt.VariantName + ", Type: " + hwt.Type + ", BIPath: null\n";
                                }
                            }
                            catch
                            {
                            }                                           
                        }
                        
                        housingsString += "\tValidHousingConfigurations:\n";
                        foreach (ISlotConfigurationDescriptor hwsc in ht.ValidHousingConfigurations)
                        {
                            housingsString += "\tHWModuleType: " + hwsc.HwModuleType + ", Position: " + hwsc.Position + "\n";
                        }
                    }

                    // All hardware modules, channels, function types and signals share one
                    // dictionary keyed by the TypeObjectId string. A duplicate is reported whether
                    // it repeats an id in the same kind of item or across kinds.
                    foreach (object ihwt in typeData.HardwareModuleTypes.Values)
                    {

                        // Values are enumerated as object and cast here. An entry that is not an
                        // IHardwareModuleType throws InvalidCastException, which ends the whole
                        // report through the outer catch.
                        IHardwareModuleType hwt = (IHardwareModuleType)ihwt;

                        string ftname = "null";
                        // A module without a function type prints the text "null" instead of
                        // failing.
                        if (hwt.FunctionType != null) ftname = hwt.FunctionType.Name;

                        hwModulesString += "Name: " + hwt.Name + ", Desc: " + hwt.Description + ", InternalTypeName: " + hwt.InternalTypeName + ", FunctionType: " + ftname + ", VariantName: " + hwt.VariantName + ", Type: " + hwt.Type + "\n";
                        hwModulesString += "\tBinaryInput Channels:\n";

                        //Collision check
                        if (guids.ContainsKey(hwt.TypeObjectId.ToString()))
                        {
                            // The first owner of an id keeps its label and later owners are only
                            // reported. For example, a channel reusing a module's id adds "Same
                            // guids in HWChannel <channel> and HWModule <module>".
                            collisionString += "\nSame guids in HWModule " + hwt.InternalTypeName + " and " + guids[hwt.TypeObjectId.ToString()];
                        }
                        else
                        {
                            guids.Add(hwt.TypeObjectId.ToString(), "HWModule " + hwt.InternalTypeName);
                        }

                        // Channels are checked against the same dictionary, so a channel type
                        // listed under two modules is reported as colliding with itself.
                        foreach (IChannelType ct in hwt.BinaryInputChannelTypeDescriptors)
                        {
                            hwModulesString += "\tChannel name: " + ct.Name + ", Desc: " + ct.Description + ", InternalTypeName: " + ct.InternalTypeName +
                                ", Direction: " + ct.Direction.ToString() + "\n";

                            //Collision check
                            if (guids.ContainsKey(ct.TypeObjectId.ToString()))
                            {
                                collisionString += "\nSame guids in HWChannel " + ct.InternalTypeName + " and " + guids[ct.TypeObjectId.ToString()];
                            }
                            else
                            {
                                guids.Add(ct.TypeObjectId.ToString(), "HWChannel " + ct.InternalTypeName);
                            }
                        }

                        hwModulesString += "\tBinaryOutput Channels:\n";
                        foreach (IChannelType ct in hwt.BinaryOutputChannelTypeDescriptors)
                        {
                            hwModulesString += "\tChannel name: " + ct.Name + ", Desc: " + ct.Description + ", InternalTypeName: " + ct.InternalTypeName +
                                ", Direction: " + ct.Direction.ToString() + "\n";

                            //Collision check
                            if (guids.ContainsKey(ct.TypeObjectId.ToString()))
                            {
                                collisionString += "\nSame guids in HWChannel " + ct.InternalTypeName + " and " + guids[ct.TypeObjectId.ToString()];
                            }
                            else
                            {
                                guids.Add(ct.TypeObjectId.ToString(), "HWChannel " + ct.InternalTypeName);
                            }
                        }
                    }                    

                    // Each function block is listed once, in the system function text if
                    // IsSystemFunction is true and in the application function text otherwise. Its
                    // signals follow it in the same text.
                    foreach (IFunctionBlockType ft in typeData.FunctionBlockTypes.Values)
                    {
                        //Collision Check
                        if (guids.ContainsKey(ft.TypeObjectId.ToString()))
                        {
                            collisionString += "\nSame guids in FunctionType " + ft.InternalTypeName + " and " + guids[ft.TypeObjectId.ToString()];
                        }
                        else
                        {
                            guids.Add(ft.TypeObjectId.ToString(), "FunctionType " + ft.InternalTypeName);
                        }

                        if (ft.IsSystemFunction)
                        {
                            sfString += "Name: " + ft.Name + ", Desc: " + ft.Description + ", InternalTypeName: " + ft.InternalTypeName + ", Visibility: " + ft.Visibility +
                                ", StructurePath: " + ft.StructurePath + ", Category: " + ft.CategoryName + ", Rev: " + ft.Version + ", Id: " + ft.TypeObjectId + "\n";
                            foreach (ISignalType st in ft.SignalTypeDescriptors)
                            {
                                sfString += "\tSignal name: " + st.Name + ", Desc: " + st.Description + ", InternalTypeName: " + st.InternalTypeName + ", Direction: " + st.Direction.ToString() +
                                    ", Visibility: " + st.Visibility + ", Quantity: " + st.Quantity + ", Id: " + st.TypeObjectId + "\n";

                                //Collision check
                                if (guids.ContainsKey(st.TypeObjectId.ToString()))
                                {
                                    collisionString += "\nSame guids in Signal " + st.InternalTypeName + " and " + guids[st.TypeObjectId.ToString()];
                                }
                                else
                                {
                                    guids.Add(st.TypeObjectId.ToString(), "Signal " + st.InternalTypeName);
                                }
                            }
                        }
                        else
                        {
                            faString += "Name: " + ft.Name + ", Desc: " + ft.Description + ", InternalTypeName: " + ft.InternalTypeName + ", Visibility: " + ft.Visibility +
                                ", StructurePath: " + ft.StructurePath + ", Category: " + ft.CategoryName + ", Rev: " + ft.Version + ", Id: " + ft.TypeObjectId + "\n";
                            foreach (ISignalType st in ft.SignalTypeDescriptors)
                            {
                                faString += "\tSignal name: " + st.Name + ", Desc: " + st.Description + ", InternalTypeName: " + st.InternalTypeName + ", Direction: " + st.Direction.ToString() +
                                    ", Visibility: " + st.Visibility + ", Quantity: " + st.Quantity + ", Id: " + st.TypeObjectId + "\n";

                                //Collision check
                                if (guids.ContainsKey(st.TypeObjectId.ToString()))
                                {
                                    collisionString += "\nSame guids in Signal " + st.InternalTypeName + " and " + guids[st.TypeObjectId.ToString()];
                                }
                                else
                                {
                                    guids.Add(st.TypeObjectId.ToString(), "Signal " + st.InternalTypeName);
                                }
                            }
                        }
                    }
                    // missingLocalizations is a field of the object, so this heading and the names
                    // below are appended again on every run that shows results. The text therefore
                    // repeats across runs in a session.
                    missingLocalizations += "\n\nMissing FB descs:\n";

                    // This is the same version test GetCDSTypeData uses, so the cast below matches
                    // the dispatcher it created. For frame 2.3 the test is false and the first
                    // dispatcher is used; for 2.4 or 3.0 it is true. If the two tests differ, the
                    // cast throws and the error box is shown.
                    if (e.Nso.Kernel.PCMFrameVersion.Major > 2 || (e.Nso.Kernel.PCMFrameVersion.Major >= 2 && e.Nso.Kernel.PCMFrameVersion.Minor >= 4))
                    {
                        foreach (string missing in ((DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.CDSTypeDataDispatcher_v3)typeData).missingFBDescs)
                            missingLocalizations += missing + "\n";
                    }
                    else
                    {
                        foreach (string missing in ((DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.CDSTypeDataDispatcher)typeData).missingFBDescs)
                            missingLocalizations += missing + "\n";
                    }

                    // The window is built in code each time, with a rich text box filling it and
                    // three picture boxes docked along its top.
                    Form f = new Form();
                    RichTextBox t = new RichTextBox();
                    PictureBox pb1 = new PictureBox();
                    PictureBox pb2 = new PictureBox();
                    PictureBox pb3 = new PictureBox();
                    // pb1 shows the IED bitmap of the type descriptor, pb2 the binary input bitmap
                    // and pb3 the binary output bitmap kept above.
                    pb1.Image = typeData.IEDTypeDescriptor.IedBitmap;
                    pb2.Image = bi;
                    pb3.Image = bo;
                    t.ScrollBars = RichTextBoxScrollBars.Both;
                    // Sections are joined in a fixed order: housings, hardware modules,
                    // application functions, system functions, collisions, then the missing
                    // localizations text.
                    t.AppendText("Type data getting results: \n" + housingsString + "\n" + hwModulesString + "\n" + faString + "\n" + sfString + "\n" + collisionString + missingLocalizations);
                    t.Dock = DockStyle.Fill;
                    pb1.Dock = DockStyle.Top;
                    pb2.Dock = DockStyle.Top;
                    pb3.Dock = DockStyle.Top;
                    // The filling text box is added first, so the top-docked picture boxes added
                    // after it are laid out before it. It then takes only the space they leave,
                    // and the last added box, pb3, sits at the very top.
                    f.Controls.Add(t);
                    f.Controls.Add(pb1);
                    f.Controls.Add(pb2);
                    f.Controls.Add(pb3);
                    // ShowDialog blocks until the window is closed; the form is disposed then.
                    f.ShowDialog();
                    f.Dispose();
                }
                
            }
            catch (Exception ex)
            {
                // Any exception from initializing, walking or casting the type data, or from
                // building the window, ends here with only its message shown. The timing messages
                // sent earlier remain.
                System.Windows.Forms.MessageBox.Show("Getting CDS typedata failed.\n" + ex.Message);
            }
        }
    }
}
