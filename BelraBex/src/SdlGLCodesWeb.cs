using System;
using System.Collections.Generic;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// The mapping of the venue's products, levies, payment and expense types, categories and
    /// sub-categories to the accounts of its general ledger (SdlGLCodes), as the GL codes page
    /// shows it: one row per entity, sale and purchase mappings apart.
    /// </summary>
    public class SdlGLCodesWeb
    {
        public class GLCodesTableRow
        {
            /// <summary>1 product, 2 levy, 3 payment type, 4 expense type, 5 category, 6 sub-category.</summary>
            public int GLType { get; set; }
            /// <summary>
            /// The page's filter: 1 accommodation product, 2 other product or levy, 3 payment type,
            /// 4 expense type, 5 purchased product, 6 other category, 7 accommodation category,
            /// 8 purchased category, 9 sub-category, 10 purchased sub-category.
            /// </summary>
            public int RowFilter { get; set; }
            /// <summary>The ID of the product, levy, type, category or sub-category.</summary>
            public int ID { get; set; }
            /// <summary>Of a sub-category: its category.</summary>
            public int CategoryID { get; set; }
            public string Name { get; set; }
            public string ProductTypeName { get; set; }
            public string GLAccount { get; set; }
            public string GLAccountDescription { get; set; }
            public string GLAccountType { get; set; }
        }

        private static readonly SdlColumns mRow = new SdlColumns(typeof(GLCodesTableRow), "SdlGLCodes", false, "GLType", "RowFilter", "ID", "CategoryID", "Name",
            "ProductTypeName", "GLAccount", "GLAccountDescription", "GLAccountType");
        // The GL type of each of GetCodeInfo's IDs in turn, and the row filters of purchase mappings.
        private static readonly int[] mGLTypes = { 1, 3, 4, 2, 1, 5, 6, 5, 6 };
        private static readonly int[] mPurchaseFilters = { 5, 8, 10 };

        public List<GLCodesTableRow> TableData { get; set; }

        /// <summary>The rows as the page holds them, or the saved ones for null.</summary>
        public SdlGLCodesWeb(List<GLCodesTableRow> pTableData)
        {
            TableData = pTableData ?? DoSort(mRow.LoadAll<GLCodesTableRow>(""));
        }

        /// <summary>
        /// The row of the one entity whose ID is given (the others -1): a sale mapping of a product,
        /// payment type, expense type, levy, category or sub-category, or a purchase mapping of a
        /// product, category or sub-category. A new row when it has none yet.
        /// </summary>
        public GLCodesTableRow GetCodeInfo(int pProductID, int pPaymentTypeID, int pExpenseTypeID, int pLevyID, int pPurchaseProductID, int pProductTypeID, int pSubCategoryID, int pPurchaseProductTypeID, int pPurchaseSubCategoryID)
        {
            int[] _ids = { pProductID, pPaymentTypeID, pExpenseTypeID, pLevyID, pPurchaseProductID, pProductTypeID, pSubCategoryID, pPurchaseProductTypeID, pPurchaseSubCategoryID };
            int i = Array.FindIndex(_ids, id => id > 0);
            if (i < 0)
                return new GLCodesTableRow();
            bool _purchase = i == 4 || i >= 7;
            return TableData.FirstOrDefault(G => G.GLType == mGLTypes[i] && G.ID == _ids[i] && mPurchaseFilters.Contains(G.RowFilter) == _purchase)
                ?? new GLCodesTableRow { GLType = mGLTypes[i], ID = _ids[i] };
        }

        /// <summary>The rows in the page's order: by GL type, filter and name.</summary>
        public static List<GLCodesTableRow> DoSort(List<GLCodesTableRow> pRows)
        {
            return pRows.OrderBy(G => G.GLType).ThenBy(G => G.RowFilter).ThenBy(G => G.Name).ToList();
        }
    }
}
