using System;
using System.Collections.Generic;
using System.IO;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
    /// <summary>Hands out the property descriptor of the object type's product.</summary>
    public interface IPropertyDescriptorBroker
    {
        IPropertyDescriptor GetPropertyDescriptor();
    }

    /// <summary>A product's revisions: the default one, and the connpack version of each.</summary>
    public interface IPropertyDescriptor
    {
        string GetDefaultRevision();
        string GetConnPackVersion(string revision);
    }

    /// <summary>
    /// Reads the product descriptors from ProductDescriptors.txt beside the plug-in: one line for
    /// each revision, "&lt;IED type&gt; &lt;revision&gt; &lt;connpack version&gt;", with "default" after the
    /// default revision; '#' starts a comment.
    /// </summary>
    public static class PropertyDescriptorFactory
    {
        /// <summary>Returns null when the file names no revision of the IED type.</summary>
        public static IPropertyDescriptor GetPropertyDescriptor(string iedType)
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(PropertyDescriptorFactory).Assembly.Location), "ProductDescriptors.txt");
            PropertyDescriptor descriptor = null;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] fields = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length < 3 || fields[0].StartsWith("#") || fields[0] != iedType)
                    continue;
                if (descriptor == null)
                    descriptor = new PropertyDescriptor();
                descriptor.connPackVersions[fields[1]] = fields[2];
                if (fields.Length > 3 && fields[3] == "default")
                    descriptor.defaultRevision = fields[1];
            }
            return descriptor;
        }

        private class PropertyDescriptor : IPropertyDescriptor
        {
            public Dictionary<string, string> connPackVersions = new Dictionary<string, string>();
            public string defaultRevision;

            public string GetDefaultRevision()
            {
                return defaultRevision;
            }

            public string GetConnPackVersion(string revision)
            {
                return connPackVersions[revision];
            }
        }
    }
}
