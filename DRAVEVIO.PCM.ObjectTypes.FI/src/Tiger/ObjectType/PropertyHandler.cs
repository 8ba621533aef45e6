/*
 * Holds the hardware and order-code values shown for a device object in a property grid, with
 * category and label text taken from an embedded resource table. Each instance starts with the IED
 * type and default revision from ProductPropertyDescriptorLoader, while the order-code fields
 * start empty and are set through their setters. Attributes decide what the grid shows: OrderCode
 * is the only browsable property, and it is read-only there.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ObjectType;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ObjectType
{
    /// <summary>
    /// This class defines the format of the Tiger object type properties in the object browser
    /// </summary>
    public class PropertyHandler
    {
        /// <summary>
        /// Lets a category name act as a resource key: CategoryAttribute calls GetLocalizedString
        /// when its Category text is first read, and falls back to the key itself when null comes
        /// back.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        internal class LocalizableCategoryAttribute : CategoryAttribute
        {
            public LocalizableCategoryAttribute(string name)
                : base(name)
            { }

            protected override string GetLocalizedString(string val)
            {
                return ResMngr.GetString(val);
            }
        }
        #region Fields

        string tigType = ProductPropertyDescriptorLoader.IedType;
		/// <summary>
		/// Evaluated for every new instance, so each construction repeats the property descriptor
		/// lookup through the loader.
		/// </summary>
		string revisionTig = ProductPropertyDescriptorLoader.DefaultRevision();
        string orderCodeTiger = "";
        string productTypeCodeTiger = "";

        /// <summary>
        /// Static, so one resource manager serves every instance and every category attribute;
        /// resources are looked up in the executing assembly under this base name.
        /// </summary>
        static readonly ResourceManager ResMngr =
            new ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.Dyn_TigerObject", Assembly.GetExecutingAssembly());

        #endregion

        #region Properties

        [Browsable(false)]
        [LocalizableCategory("CaLbl_Hardware")]
        [GlobalizedPropertyAttribute
         ("PrLbl_IEDType",
          Table = "Dyn_TigerObject.resx")]
        public string IEDType
        {
            get { return tigType; }
            set { tigType = value; }
        }

        [Browsable(false)]
        [LocalizableCategory("CaLbl_Hardware")]
        [GlobalizedPropertyAttribute
         ("PrLbl_Revision",
          Table = "Dyn_TigerObject.resx")]
        public string RevisionTiger
        {
            get { return revisionTig; }
            set { revisionTig = value; }
        }

        [ReadOnly(true)]
        [LocalizableCategory("CaLbl_OrderCode")]
        [GlobalizedPropertyAttribute
         ("PrLbl_OrderCode",
          Table = "Dyn_TigerObject.resx")]
        public string OrderCode
        {
            get { return orderCodeTiger; }
            set { orderCodeTiger = value; }
        }

        [Browsable(false)]
        [LocalizableCategory("CaLbl_OrderCode")]
        [GlobalizedPropertyAttribute
            ("PrLbl_ProductTypeCode",
             Table = "Dyn_TigerObject.resx")]
        [ReadOnly(true)]
        public string ProductTypeCode
        {
            get { return productTypeCodeTiger; }
            set { productTypeCodeTiger = value; }
        }

        [Browsable(false)]
        public string ConPackRevision
        {
            get
            {
                // Fixed text that does not depend on the revision read from the loader.
                return "6.1";
            }
        }

        [Browsable(false)]
        public string ConPackBuild
        {
            get
            {
                //Getting the parent folder of the PST to build number extraction
                string path = System.IO.Path.GetDirectoryName(GetType().Assembly.Location);
                // Takes the folder holding the assembly and returns the name of that folder's
                // grandparent: for root\B\C\D\x.dll the folder is root\B\C\D, GetParent gives
                // root\B\C, Parent gives root\B, and the result is "B".
                return System.IO.Directory.GetParent(path).Parent.Name;
            }
        }


        #endregion

    }
}
