/*
 * Builds configuration type data from an XML document and exposes it through IPCMCDSTypeData. The
 * constructor only stores the document; the dictionaries stay empty until InitializeTypeData, and
 * each call of it clears them and reads the document again. A call reads the root's bitmap, then
 * every HardwareModule with its channels, then every Housing with its slots, then every
 * FunctionBlock with its signals. Modules come first because slots look up their module types in
 * the module table already filled. Modules and blocks are keyed by internal type name, housings by
 * name, and private data classes carry the values behind the public interfaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    /// <summary>
    /// The relay type's configuration type data, read from the type data document shipped with
    /// the plug-in: housings with their module types and slots, hardware modules with their binary
    /// input and output channels, function blocks with their signals, and the relay bitmap.
    /// Bitmap attributes name files in the document's folder.
    /// </summary>
    public class CDSTypeDataDispatcher : IPCMCDSTypeData
    {
        /// <summary>
        /// Its root holds HardwareModule, Housing and FunctionBlock elements as direct children;
        /// its BaseURI also locates the bitmap files.
        /// </summary>
        private XmlDocument typeData;
        /// <summary>
        /// Keyed by housing Name.
        /// </summary>
        private Dictionary<string, IHousingType> housingTypes = new Dictionary<string, IHousingType>();
        /// <summary>
        /// Keyed by module InternalTypeName. As a Hashtable it gives null for a missing key instead
        /// of throwing, which the slot loop relies on.
        /// </summary>
        private Hashtable hardwareModuleTypes = new Hashtable();
        /// <summary>
        /// Keyed by function block InternalTypeName.
        /// </summary>
        private Dictionary<string, IFunctionBlockType> functionBlockTypes = new Dictionary<string, IFunctionBlockType>();
        /// <summary>
        /// Created once; each InitializeTypeData call replaces its bitmap.
        /// </summary>
        private IEDTypeDescriptorData iedTypeDescriptor = new IEDTypeDescriptorData();

        // Internal names of the function blocks that have no description.
        public List<string> missingFBDescs = new List<string>();

        public CDSTypeDataDispatcher(XmlDocument typeData)
        {
            this.typeData = typeData;
        }

        /// <summary>
        /// Each property returns the collection object itself, so it shows what the latest
        /// InitializeTypeData left in it.
        /// </summary>
        public IDictionary<string, IHousingType> HousingTypes { get { return housingTypes; } }
        public IDictionary HardwareModuleTypes { get { return hardwareModuleTypes; } }
        public IDictionary<string, IFunctionBlockType> FunctionBlockTypes { get { return functionBlockTypes; } }
        public IIEDTypeDescriptor IEDTypeDescriptor { get { return iedTypeDescriptor; } }

        public void InitializeTypeData(IPCMNavigatorStructureObject iedNso)
        {
            // Clearing first lets repeated calls rebuild the data without duplicates or entries
            // left from an earlier read.
            housingTypes.Clear();
            hardwareModuleTypes.Clear();
            functionBlockTypes.Clear();
            missingFBDescs.Clear();
            XmlElement root = typeData.DocumentElement;
            // A root without a Bitmap attribute leaves the IED bitmap null.
            iedTypeDescriptor.IedBitmap = ReadBitmap(root, "Bitmap");

            // A bare element name matches only direct children of the root, not nested elements.
            foreach (XmlElement module in root.SelectNodes("HardwareModule"))
            {
                HardwareModuleTypeData moduleType = new HardwareModuleTypeData();
                ReadNames(moduleType, module);
                string functionType = module.GetAttribute("FunctionType");
                // An empty or absent FunctionType attribute gives null rather than a function type
                // with an empty name.
                moduleType.FunctionType = functionType.Length == 0 ? null : new FunctionTypeData(functionType);
                moduleType.VariantName = module.GetAttribute("VariantName");
                moduleType.Type = module.GetAttribute("Type");
                moduleType.HwModuleBitmapBinaryInputs = ReadBitmap(module, "BIBitmap");
                moduleType.HwModuleBitmapBinaryOutputs = ReadBitmap(module, "BOBitmap");
                foreach (XmlElement channel in module.SelectNodes("Channel"))
                {
                    ChannelTypeData channelType = new ChannelTypeData();
                    ReadNames(channelType, channel);
                    // Enum.Parse reads the attribute as a member name, case-sensitive; an absent
                    // or unknown Direction throws and ends the whole read.
                    channelType.Direction = (Direction)Enum.Parse(typeof(Direction), channel.GetAttribute("Direction"));
                    // Every direction other than Input is filed with the output channels.
                    if (channelType.Direction == Direction.Input)
                        moduleType.BinaryInputChannelTypeDescriptors.Add(channelType);
                    else
                        moduleType.BinaryOutputChannelTypeDescriptors.Add(channelType);
                }
                // A later module with the same internal type name replaces the earlier one.
                hardwareModuleTypes[moduleType.InternalTypeName] = moduleType;
            }

            foreach (XmlElement housing in root.SelectNodes("Housing"))
            {
                HousingTypeData housingType = new HousingTypeData();
                housingType.Name = housing.GetAttribute("Name");
                housingType.Description = housing.GetAttribute("Description");
                // int.Parse throws when Slots is absent or not a whole number.
                housingType.NumberOfSlots = int.Parse(housing.GetAttribute("Slots"));
                foreach (XmlElement slot in housing.SelectNodes("Slot"))
                {
                    SlotConfigurationData slotConfiguration = new SlotConfigurationData();
                    slotConfiguration.HwModuleType = slot.GetAttribute("HwModuleType");
                    slotConfiguration.Position = slot.GetAttribute("Position");
                    // Every slot is kept as a valid configuration, even when its module type is
                    // not known.
                    housingType.ValidHousingConfigurations.Add(slotConfiguration);
                    // Needs the modules read above; an unknown HwModuleType gives null, and the
                    // slot then adds no module type.
                    IHardwareModuleType moduleType = (IHardwareModuleType)hardwareModuleTypes[slotConfiguration.HwModuleType];
                    // Keeps each module type once per housing: slots naming A, A and B give module
                    // types A and B but three configurations.
                    if (moduleType != null && !housingType.ModuleTypes.Contains(moduleType))
                        housingType.ModuleTypes.Add(moduleType);
                }
                // A later housing with the same name replaces the earlier one.
                housingTypes[housingType.Name] = housingType;
            }

            foreach (XmlElement block in root.SelectNodes("FunctionBlock"))
            {
                FunctionBlockTypeData blockType = new FunctionBlockTypeData();
                ReadNames(blockType, block);
                // Only the exact text "true" marks a system function; "True" or "1" do not.
                blockType.IsSystemFunction = block.GetAttribute("System") == "true";
                blockType.Visibility = block.GetAttribute("Visibility");
                blockType.StructurePath = block.GetAttribute("StructurePath");
                blockType.CategoryName = block.GetAttribute("Category");
                blockType.Version = block.GetAttribute("Version");
                // An absent Description attribute also reads as empty, so such blocks are listed
                // too.
                if (blockType.Description.Length == 0)
                    missingFBDescs.Add(blockType.InternalTypeName);
                foreach (XmlElement signal in block.SelectNodes("Signal"))
                {
                    SignalTypeData signalType = new SignalTypeData();
                    ReadNames(signalType, signal);
                    // Parsed as for channels; an unknown direction throws here as well.
                    signalType.Direction = (Direction)Enum.Parse(typeof(Direction), signal.GetAttribute("Direction"));
                    signalType.Visibility = signal.GetAttribute("Visibility");
                    signalType.Quantity = signal.GetAttribute("Quantity");
                    blockType.SignalTypeDescriptors.Add(signalType);
                }
                // A later block with the same internal type name replaces the earlier one.
                functionBlockTypes[blockType.InternalTypeName] = blockType;
            }
        }

        /// <summary>
        /// Fills the shared fields of modules, channels, blocks and signals from the Name,
        /// Description, InternalTypeName and Id attributes; new Guid throws on an absent or
        /// malformed Id.
        /// </summary>
        private static void ReadNames(TypeObjectData data, XmlElement element)
        {
            data.Name = element.GetAttribute("Name");
            data.Description = element.GetAttribute("Description");
            data.InternalTypeName = element.GetAttribute("InternalTypeName");
            data.TypeObjectId = new Guid(element.GetAttribute("Id"));
        }

        /// <summary>
        /// Returns null when the attribute is absent or empty; otherwise loads the named file
        /// relative to the document's folder, so a document in folder D with BIBitmap "bi.png"
        /// loads D\bi.png.
        /// </summary>
        private Bitmap ReadBitmap(XmlElement element, string attribute)
        {
            if (element.GetAttribute(attribute).Length == 0)
                return null;
            // BaseURI is where the document was loaded from and LocalPath turns a file URI into a
            // path, so the document must have been loaded from a file.
            string folder = Path.GetDirectoryName(new Uri(typeData.BaseURI).LocalPath);
            // new Bitmap throws when the file is missing or not an image.
            return new Bitmap(Path.Combine(folder, element.GetAttribute(attribute)));
        }

        /// <summary>
        /// Base for the items that have a name, description, internal type name and id: modules,
        /// channels, blocks and signals.
        /// </summary>
        private class TypeObjectData
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public string InternalTypeName { get; set; }
            public Guid TypeObjectId { get; set; }
        }

        private class FunctionTypeData : IFunctionType
        {
            public FunctionTypeData(string name) { Name = name; }
            public string Name { get; private set; }
        }

        private class IEDTypeDescriptorData : IIEDTypeDescriptor
        {
            public Bitmap IedBitmap { get; set; }
        }

        private class SlotConfigurationData : ISlotConfigurationDescriptor
        {
            /// <summary>
            /// The module's internal type name as text, matched against the module table.
            /// </summary>
            public string HwModuleType { get; set; }
            public string Position { get; set; }
        }

        private class ChannelTypeData : TypeObjectData, IChannelType
        {
            public Direction Direction { get; set; }
        }

        private class HardwareModuleTypeData : TypeObjectData, IHardwareModuleType
        {
            public IFunctionType FunctionType { get; set; }
            public string VariantName { get; set; }
            public string Type { get; set; }
            public Bitmap HwModuleBitmapBinaryInputs { get; set; }
            public Bitmap HwModuleBitmapBinaryOutputs { get; set; }
            /// <summary>
            /// Get-only lists created with the object; the reader adds to them rather than
            /// assigning new ones.
            /// </summary>
            public IList<IChannelType> BinaryInputChannelTypeDescriptors { get; } = new List<IChannelType>();
            public IList<IChannelType> BinaryOutputChannelTypeDescriptors { get; } = new List<IChannelType>();
        }

        private class HousingTypeData : IHousingType
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public int NumberOfSlots { get; set; }
            /// <summary>
            /// Holds each distinct known module type named by the housing's slots, while
            /// ValidHousingConfigurations holds every slot as read.
            /// </summary>
            public IList<IHardwareModuleType> ModuleTypes { get; } = new List<IHardwareModuleType>();
            public IList<ISlotConfigurationDescriptor> ValidHousingConfigurations { get; } = new List<ISlotConfigurationDescriptor>();
        }

        private class SignalTypeData : TypeObjectData, ISignalType
        {
            public Direction Direction { get; set; }
            public string Visibility { get; set; }
            public string Quantity { get; set; }
        }

        private class FunctionBlockTypeData : TypeObjectData, IFunctionBlockType
        {
            public bool IsSystemFunction { get; set; }
            public string Visibility { get; set; }
            public string StructurePath { get; set; }
            public string CategoryName { get; set; }
            public string Version { get; set; }
            public IList<ISignalType> SignalTypeDescriptors { get; } = new List<ISignalType>();
        }
    }

    /// <summary>
    /// The type data dispatcher handed to host frames 2.4 and later; it reads the same type data.
    /// </summary>
    public class CDSTypeDataDispatcher_v3 : CDSTypeDataDispatcher
    {
        /// <summary>
        /// Hands the document to the base constructor and adds no members of its own.
        /// </summary>
        public CDSTypeDataDispatcher_v3(XmlDocument typeData) : base(typeData)
        {
        }
    }
}
