// Stand-in for the host's type data interfaces (not the real host): only the members that the
// plug-in reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData
{
    public enum Direction { Input, Output }

    public interface IFunctionType { string Name { get; } }

    public interface IIEDTypeDescriptor { Bitmap IedBitmap { get; } }

    public interface ISlotConfigurationDescriptor
    {
        string HwModuleType { get; }
        string Position { get; }
    }

    public interface IChannelType
    {
        string Name { get; }
        string Description { get; }
        string InternalTypeName { get; }
        Direction Direction { get; }
        Guid TypeObjectId { get; }
    }

    public interface IHardwareModuleType
    {
        string Name { get; }
        string Description { get; }
        string InternalTypeName { get; }
        IFunctionType FunctionType { get; }
        string VariantName { get; }
        string Type { get; }
        Guid TypeObjectId { get; }
        Bitmap HwModuleBitmapBinaryInputs { get; }
        Bitmap HwModuleBitmapBinaryOutputs { get; }
        IList<IChannelType> BinaryInputChannelTypeDescriptors { get; }
        IList<IChannelType> BinaryOutputChannelTypeDescriptors { get; }
    }

    public interface IHousingType
    {
        string Name { get; }
        string Description { get; }
        int NumberOfSlots { get; }
        IList<IHardwareModuleType> ModuleTypes { get; }
        IList<ISlotConfigurationDescriptor> ValidHousingConfigurations { get; }
    }

    public interface ISignalType
    {
        string Name { get; }
        string Description { get; }
        string InternalTypeName { get; }
        Direction Direction { get; }
        string Visibility { get; }
        string Quantity { get; }
        Guid TypeObjectId { get; }
    }

    public interface IFunctionBlockType
    {
        string Name { get; }
        string Description { get; }
        string InternalTypeName { get; }
        bool IsSystemFunction { get; }
        string Visibility { get; }
        string StructurePath { get; }
        string CategoryName { get; }
        string Version { get; }
        Guid TypeObjectId { get; }
        IList<ISignalType> SignalTypeDescriptors { get; }
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS
{
    /// <summary>The relay type's configuration type data, filled by InitializeTypeData.</summary>
    public interface IPCMCDSTypeData
    {
        void InitializeTypeData(IPCMNavigatorStructureObject iedNso);
        IDictionary<string, IHousingType> HousingTypes { get; }
        IDictionary HardwareModuleTypes { get; }
        IDictionary<string, IFunctionBlockType> FunctionBlockTypes { get; }
        IIEDTypeDescriptor IEDTypeDescriptor { get; }
    }

    public interface IPCMCDSDispatcherBroker { }

    public interface IPCMCDSTypeDataBroker
    {
        IPCMCDSTypeData GetCDSTypeData(IPCMNavigatorStructureObject iedNso);
    }
}
