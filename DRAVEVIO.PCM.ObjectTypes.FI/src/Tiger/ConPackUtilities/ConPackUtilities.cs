using System.Collections.Generic;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    public static class ConPackUtilities
    {
        /// <summary>
        /// Every object below nso, at any depth, folders and their contents alike.
        /// </summary>
        public static List<IPCMNavigatorStructureObject> GetChildNsos(IPCMNavigatorStructureObject nso, DataStructureObjectType type)
        {
            List<IPCMNavigatorStructureObject> nsos = new List<IPCMNavigatorStructureObject>();
            foreach (IPCMNavigatorStructureObject child in nso.Children)
            {
                nsos.Add(child);
                nsos.AddRange(GetChildNsos(child, type));
            }
            return nsos;
        }

        /// <summary>Sets whether a configuration read or write of the object is going on.</summary>
        public static void SetCRWOngoing(IPCMNavigatorStructureObject nso, bool ongoing)
        {
            nso.Dso.SetPropertyValue("CRWOngoing", ongoing);
        }

        /// <summary>The object's document language, EN when it has none.</summary>
        public static string GetLanguage(IPCMNavigatorStructureObject nso)
        {
            object language = nso.Dso.GetPropertyValue("Language");
            return language == null ? "EN" : language.ToString();
        }

        /// <summary>The object's standard, IEC when it has none.</summary>
        public static string GetStandard(IPCMNavigatorStructureObject nso)
        {
            object standard = nso.Dso.GetPropertyValue("Standard");
            return standard == null ? "IEC" : standard.ToString();
        }
    }
}
