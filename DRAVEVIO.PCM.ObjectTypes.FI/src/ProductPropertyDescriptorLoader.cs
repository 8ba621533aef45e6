/*
 * Looks up the property descriptor for the fixed IED type string through
 * PropertyDescriptorFactory, and returns that descriptor or its default revision as text.
 */
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;

namespace DRAVEVIO.PCM.ObjectTypes.FI
{
    public class ProductPropertyDescriptorLoader
    {
        public const string Name = "RER615";
        public const string IedType = "RER615";
        public static IPropertyDescriptor GetPropertyDescriptor()
        {
            return PropertyDescriptorFactory.GetPropertyDescriptor(IedType);
        }
        public static string DefaultRevision()
        {
            // Asks the factory again through GetPropertyDescriptor on each call, so the revision
            // comes from the IedType descriptor.
            return GetPropertyDescriptor().GetDefaultRevision().ToString();
        }
    }
}
