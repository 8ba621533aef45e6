/*
 * Reads installation facts for one connectivity package from the local-machine registry and
 * exposes that package's property descriptor. GetPropertyDescriptor looks the descriptor up in
 * PropertyDescriptorFactory by the Name constant, and DefaultRevision and DefaultConnPackVersion
 * chain through it, so each call repeats that lookup. The production-status and document-path
 * readers both go through ReadRegistryValueForConnpack. They try the 32-bit registry view before
 * the 64-bit one and cache what they find in static fields shared by all callers. Failed reads are
 * reported through PCMToolMessage and come back as null rather than as exceptions.
 */
using System;
using Microsoft.Win32;
using DRAVEVIO.PCM.Utility.Logging;



namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ObjectType
{
    public class ProductPropertyDescriptorLoader
    {
        #region Installation related fields

        // Equivalent to IDS_Prd_RegPath
        private const string ConnpackInstallRegistryPath =
            @"SOFTWARE\DRAVEVIO\Products\SA Connectivity Packages\RET615A\5.1.2";
        /// <summary>
        /// Key under HKEY_LOCAL_MACHINE that holds the installed documentation's DocumentPath
        /// value; only its product-family segment differs from the install key above.
        /// </summary>
        private const string ConnpackDocumentInstallRegistryPath =
        @"SOFTWARE\DRAVEVIO\Products\Connpack Documentation\RET615A\5.1.2";
        private const string DocumentPathKeyName = "DocumentPath";



        // Equivalent to IDS_Prd_ReadKeyForBackendFile
        private const string ProductStatusRegistryKeyName = "ProductStatus";

        /// <summary>
        /// Cache for GetConnpackDocumentInstallPath, where empty or whitespace means not yet read,
        /// so a failed or blank registry read is tried again on the next call.
        /// </summary>
        private static string DocumentPathKeyValue = string.Empty;

        // Cached product status of the installed connpack read from the registry
        private static bool? ProductionStatusKeyValue;
        #endregion

        #region Misc. fields

        /// <summary>
        /// Key passed to PropertyDescriptorFactory and the tag written into every log message in
        /// this class.
        /// </summary>
        public const string Name = "RET615A";

        public const string IedType = "RET615A";

        // LD Function Tool (LDT) is included in the connpack
        public static bool HasLDTool = true;
        #endregion

        #region Methods

        /// <summary>
        /// Returns the property descriptor of this product.
        /// </summary>
        /// <returns>RET615A PropertyDefinition</returns>
        public static IPropertyDescriptor GetPropertyDescriptor()
        {
            return PropertyDescriptorFactory.GetPropertyDescriptor(Name);
        }


        /// <summary>
        /// This method returns the default revision
        /// </summary>
        /// <returns>The default revision from the property descriptor</returns>
        public static string DefaultRevision()
        {
            // The returned string is also the key that DefaultConnPackVersion passes back to
            // GetConnPackVersion on the same descriptor.
            return GetPropertyDescriptor().GetDefaultRevision().ToString();
        }

        public static string DefaultConnPackVersion()
        {
            return GetPropertyDescriptor().GetConnPackVersion(DefaultRevision());
        }



        /// <summary>
        /// Returns true when the registry ProductStatus value equals PRODUCTION ignoring case, and
        /// false for any other value. It also returns true when neither view yields a value, and in
        /// that case nothing is cached, so the registry is read again on every call.
        /// </summary>
        public static bool IsConnpackInstalledProductionStatus()
        {
            // Default used when no value is read, so a missing key counts as production status.
            bool isPRcondition = true;

            if (!ProductionStatusKeyValue.HasValue)
            {
                // First check for 32 bit machine
                object productStatus = ReadRegistryValueForConnpack(ConnpackInstallRegistryPath, ProductStatusRegistryKeyName, RegistryView.Registry32);
                // Null here covers both an absent key and an exception caught by the reader, so
                // either case falls through to the 64-bit view.
                if (productStatus == null)
                {
                    // If not found now check for 64 bit machine, value is stored in a different location [WOW6432NODE]
                    productStatus = ReadRegistryValueForConnpack(ConnpackInstallRegistryPath, ProductStatusRegistryKeyName, RegistryView.Registry64);
                }
                if (productStatus != null)
                {
                    string registrypd = productStatus.ToString();
                    new PCMToolMessage(
                        string.Format(
                            "[{0}], Product status [{1}]",
                            Name,
                            registrypd), 
                            Category.Trace);
                    // The comparison is ordinal and case-insensitive: "Production" gives true,
                    // while "PRODUCTION " with a trailing space, or "Released", gives false.
                    if (registrypd.Equals("PRODUCTION", StringComparison.OrdinalIgnoreCase))
                    {
                        ProductionStatusKeyValue = true;
                    }
                    else
                    {
                        ProductionStatusKeyValue = false;
                    }
                    isPRcondition = (bool)ProductionStatusKeyValue;
                }
                else
                {
                    // isPRcondition keeps its true default and the cache stays null.
                    new PCMToolMessage(
                        string.Format(
                            "Error reading installed connpack Product status for {0}",
                            Name),
                            Category.Warning);
                }
            }
            else
            {
                isPRcondition = (bool)ProductionStatusKeyValue;
            }
            return isPRcondition;
        }
        public static string GetConnpackDocumentInstallPath()
        {
            // A stored value made only of spaces is never treated as cached, so it is read from
            // the registry again on each call.
            if (String.IsNullOrWhiteSpace(DocumentPathKeyValue))
            {
                // First check for 32 bit machine
                object documentpath = ReadRegistryValueForConnpack(ConnpackDocumentInstallRegistryPath, DocumentPathKeyName,
                                                                   RegistryView.Registry32);
                if (documentpath == null)
                {
                    // If not found now check for 64 bit machine, value is stored in a different location [WOW6432NODE]
                    documentpath = ReadRegistryValueForConnpack(ConnpackDocumentInstallRegistryPath, DocumentPathKeyName,
                                                                RegistryView.Registry64);
                }
                if (documentpath != null)
                {
                    // ToString of a string registry value is the path itself; other value kinds
                    // yield their default text.
                    DocumentPathKeyValue = documentpath.ToString();
                    new PCMToolMessage(
                        string.Format(
                            "[{0}], Installed Document Path [{1}]",
                            Name,
                            DocumentPathKeyValue),
                            Category.Trace);
                }
                else
                {
                    // Nothing is cached on failure, so the empty string is returned and the next
                    // call tries again.
                    new PCMToolMessage(
                        string.Format(
                            "Error reading installed connpack document path for {0}",
                            Name),
                            Category.Trace);
                }
            }
            return DocumentPathKeyValue;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Opens the requested view of HKEY_LOCAL_MACHINE, then opens the subkey read-only, and
        /// returns the named value. It returns null when the subkey or value is absent or when one
        /// of the five listed exceptions is caught; any other exception reaches the caller.
        /// </summary>
        private static object ReadRegistryValueForConnpack(string KeyPath, string KeyName, RegistryView readRegistryView)
        {
            object val = null;
            try
            {
                RegistryKey regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, readRegistryView);
                if (regKey != null)
                {
                    
                    // OpenSubKey returns null for a missing key, and the check below turns that
                    // into a null result.
                    RegistryKey subKey = regKey.OpenSubKey(KeyPath);
                    
                    if (subKey != null)
                    {
                        val = subKey.GetValue(KeyName);
                        subKey.Close();
                    }
                    regKey.Close();
                }
            }
            catch (ArgumentException argEx)
            {
                // Each handler logs only the exception's stack trace, not its message, at warning
                // level, and then makes sure the result is null.
                new PCMToolMessage(string.Format(
                    "[{0}] ReadRegistryValueForConpack ArgumentException {1}",
                    Name, argEx.StackTrace), Category.Warning);
                val = null;
            }
            catch (ObjectDisposedException objEx)
            {
                new PCMToolMessage(string.Format(
                    "[{0}] ReadRegistryValueForConpack ObjectDisposedException {1}",
                    Name, objEx.StackTrace), Category.Warning);
                val = null;
            }
            catch (System.Security.SecurityException secEx)
            {
                new PCMToolMessage(string.Format(
                    "[{0}] ReadRegistryValueForConpack SecurityException {1}",
                    Name, secEx.StackTrace), Category.Warning);
                val = null;
            }
            catch (UnauthorizedAccessException uaEx)
            {
                new PCMToolMessage(string.Format(
                    "[{0}] ReadRegistryValueForConpack UnauthorizedAccessException {1}",
                    Name,uaEx.StackTrace), Category.Warning);
                val = null;
            }
            catch (System.IO.IOException ioEx)
            {
                new PCMToolMessage(string.Format(
                    "[{0}] ReadRegistryValueForConpack IOException {1}",
                    Name,ioEx.StackTrace), Category.Warning);
                val = null;
            }
            return val;
        }
        #endregion
    }
}
