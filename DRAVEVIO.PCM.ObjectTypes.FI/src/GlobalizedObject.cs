/*
 * Lets a class show localized property names to TypeDescriptor consumers such as a PropertyGrid. A
 * class derives from GlobalizedObject and marks properties with GlobalizedPropertyAttribute,
 * giving a resource key and a resource table. GetProperties wraps each property descriptor so that
 * its DisplayName looks the key up in the matching embedded resource of the class's assembly. It
 * falls back to the normal display name when the attribute, table, resource or key is missing.
 * Every other type-descriptor member gives the default TypeDescriptor answer for the object, and
 * reading, writing and resetting values go straight to the wrapped descriptors.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace DRAVEVIO.PCM.ObjectTypes.FI
{
    /// <summary>
    /// Names the resource key that gives a property its display name, and the resource table
    /// (.resx file) that holds it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class GlobalizedPropertyAttribute : Attribute
    {
        public GlobalizedPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Set as a named argument of the attribute; only its file name without extension is used,
        /// so a folder or a .resx ending makes no difference. Without it the property keeps its
        /// usual display name.
        /// </summary>
        public string Table { get; set; }
    }

    /// <summary>
    /// Shows its properties under the display names that their GlobalizedProperty attributes take
    /// from the resources of the object's assembly.
    /// </summary>
    public class GlobalizedObject : ICustomTypeDescriptor
    {
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The true argument skips this object's ICustomTypeDescriptor, so the call returns the
            // reflected properties instead of calling back into this method.
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this, attributes, true);
            // Wraps every property, also those without the attribute; these keep their own display
            // name through the fallback.
            return new PropertyDescriptorCollection(properties.Cast<PropertyDescriptor>()
                .Select(p => (PropertyDescriptor)new GlobalizedPropertyDescriptor(p)).ToArray());
        }

        public PropertyDescriptorCollection GetProperties() { return GetProperties(null); }
        /// <summary>
        /// Each member passes true for the same reason as GetProperties, giving the default answer
        /// without recursion.
        /// </summary>
        public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
        public string GetClassName() { return TypeDescriptor.GetClassName(this, true); }
        public string GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
        public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(this, true); }
        public EventDescriptor GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
        public PropertyDescriptor GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(this, true); }
        public object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
        public EventDescriptorCollection GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
        public EventDescriptorCollection GetEvents() { return TypeDescriptor.GetEvents(this, true); }
        public object GetPropertyOwner(PropertyDescriptor pd) { return this; }

        /// <summary>
        /// Changes only the display name; the base constructor takes the wrapped descriptor's name
        /// and attributes, and the members below forward the rest.
        /// </summary>
        private class GlobalizedPropertyDescriptor : PropertyDescriptor
        {
            private PropertyDescriptor basePropertyDescriptor;

            public GlobalizedPropertyDescriptor(PropertyDescriptor basePropertyDescriptor) : base(basePropertyDescriptor)
            {
                this.basePropertyDescriptor = basePropertyDescriptor;
            }

            /// <summary>
            /// The text of the attribute's key in the resource of the table's name, else the
            /// property's own display name.
            /// </summary>
            public override string DisplayName
            {
                get
                {
                    // Only the first attribute of this type counts.
                    GlobalizedPropertyAttribute attribute = basePropertyDescriptor.Attributes.OfType<GlobalizedPropertyAttribute>().FirstOrDefault();
                    if (attribute == null || attribute.Table == null)
                        return basePropertyDescriptor.DisplayName;
                    // Resources are searched in the assembly of the property's component type, not
                    // in the assembly of the calling code.
                    Assembly assembly = basePropertyDescriptor.ComponentType.Assembly;
                    // Example: Table "Strings.resx" gives ".Strings.resources", which matches a
                    // manifest name such as "Project.Strings.resources"; the leading dot keeps
                    // "OtherStrings.resources" from matching.
                    string table = "." + System.IO.Path.GetFileNameWithoutExtension(attribute.Table) + ".resources";
                    // When several names match, the first one returned wins.
                    string resource = assembly.GetManifestResourceNames().FirstOrDefault(r => r.EndsWith(table));
                    if (resource == null)
                        return basePropertyDescriptor.DisplayName;
                    // ResourceManager takes the base name without the .resources ending, so
                    // "Project.Strings.resources" becomes "Project.Strings". GetString reads the
                    // current UI culture and gives null for an unknown key, which the next line
                    // turns into the fallback.
                    string text = new ResourceManager(resource.Substring(0, resource.Length - ".resources".Length), assembly).GetString(attribute.Name);
                    return text ?? basePropertyDescriptor.DisplayName;
                }
            }

            /// <summary>
            /// These forward so that reading, writing and resetting act on the real property.
            /// </summary>
            public override Type ComponentType { get { return basePropertyDescriptor.ComponentType; } }
            public override bool IsReadOnly { get { return basePropertyDescriptor.IsReadOnly; } }
            public override Type PropertyType { get { return basePropertyDescriptor.PropertyType; } }
            public override bool CanResetValue(object component) { return basePropertyDescriptor.CanResetValue(component); }
            public override object GetValue(object component) { return basePropertyDescriptor.GetValue(component); }
            public override void ResetValue(object component) { basePropertyDescriptor.ResetValue(component); }
            public override void SetValue(object component, object value) { basePropertyDescriptor.SetValue(component, value); }
            public override bool ShouldSerializeValue(object component) { return basePropertyDescriptor.ShouldSerializeValue(component); }
        }
    }
}
