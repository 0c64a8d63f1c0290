using System.Collections.Generic;

namespace BelraBex.SdlAttachment
{
    /// <summary>A file uploaded to the suite: its name and its bytes.</summary>
    public class PostedFile
    {
        public string FileName { get; set; }
        public byte[] Data { get; set; }
    }
}

namespace BelraBex.Enums
{
    /// <summary>What an uploaded spreadsheet holds.</summary>
    public enum ImportedDocTypes { Contact, Company }
}

namespace BelraBex.Structs
{
    /// <summary>The products a product import saved, and those it found by name already.</summary>
    public struct ImportedProductsStruct
    {
        public List<SdhProduct> AddedProducts;
        public List<SdhProduct> ExistingProducts;
    }

    public class Structs
    {
        /// <summary>An account found by name; an ID of zero or below when there is none.</summary>
        public struct AccountsStruct
        {
            public int mAccountID;
            public string mName;
        }

        /// <summary>A levy (SdlLevies); mTransExist when transactions carry it.</summary>
        public struct LevyInfo
        {
            public int mLevyID;
            public string mName;
            public bool mIsActive;
            public bool mTransExist;
        }
    }
}
