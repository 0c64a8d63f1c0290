/*
 * Builds the Promotional Loss spreadsheet report for a date range. It writes a bold header row of
 * seven columns, then runs one SQL batch with two SELECT statements. Each returned table becomes
 * its own titled section with a section total, followed by a grand total across both. The first
 * table holds product sales made under a POS rate rule, and the second holds rate-rule
 * transactions with no product, shown as general discounts. mRow and mCol act as a shared write
 * cursor that every step moves, so each block depends on where the previous one left it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data;

using DatabaseHandlers;
using Newtonsoft.Json;

using BelraBex.Structs;
using SBase;

namespace TorteBex.POS_And_Stock
{
    /// <summary>
    /// Loss Through Promotion
    /// </summary>
    public class PromotionalLoss
    {
        /// <summary>
        /// Sheet created anew on each report call; every header, data and total write goes through
        /// it before it is handed to ReportConverter.
        /// </summary>
        private ClosedXML excelView;

        /// <summary>
        /// Column and row write cursor, both starting at 1; reset to 1,1 before the header row is
        /// written.
        /// </summary>
        private int mCol;
        private int mRow;

        /// <summary>
        /// Loss Through Promotion
        /// </summary>
        public Report PromotionalLossReport(DateTime pStartDate, DateTime pEndDate, int pCategoryID, int pProductID)
        {
            String reportName;
            List<String> reportDescriptions = new List<string>();
            List<String> reportParameters = new List<string>();

            reportName = "Promotional Loss";
            reportDescriptions.Add("This report displays the promotional loss of each product sold under a POS rate rule, and the loss through general discounts, with their totals.");
            reportParameters.Add("Generated for " + pStartDate.ToString("dd/MM/yyyy HH:mm ") + "to " + pEndDate.ToString("dd/MM/yyyy HH:mm"));

            this.excelView = new ClosedXML(reportName);

            // The header occupies row 1, with its seven titles written to columns 1 to 7 in the
            // order below.
            this.mCol = 1; this.mRow = 1;

            // ##### Banner
            this.excelView.addRowToColumnHeadersRange(this.mRow);
            this.excelView.setRowFontBold(this.mRow);

            this.excelView.setCellValue(this.mRow, this.mCol, "Effective Date");
            this.excelView.setColAlignment(this.mCol, HorizontalAlignment.Left);
            this.excelView.setColFormat(this.mCol, "dd/MM/yyyy HH:mm:ss"); this.excelView.setColWidth(this.mCol, 15); this.mCol++;

            this.excelView.setCellValue(this.mRow, this.mCol, "Product Code");
            this.excelView.setColAlignment(this.mCol, HorizontalAlignment.Left); this.excelView.setColWidth(this.mCol, 15); this.mCol++;

            this.excelView.setCellValue(this.mRow, this.mCol, "Description");
            this.excelView.setColAlignment(this.mCol, HorizontalAlignment.Left); this.excelView.setColWidth(this.mCol, 15); this.mCol++;
            
            this.excelView.setCellValue(this.mRow, this.mCol, "Category");
            this.excelView.setColAlignment(this.mCol, HorizontalAlignment.Left); this.excelView.setColWidth(this.mCol, 15); this.mCol++;
            
            this.excelView.setCellValue(this.mRow, this.mCol, "Terminal");
            this.excelView.setColAlignment(this.mCol, HorizontalAlignment.Left); this.excelView.setColWidth(this.mCol, 15); this.mCol++;
            
            this.excelView.setCellValue(this.mRow, this.mCol, "Quantity");
            this.excelView.setColAlignment(this.mCol, HorizontalAlignment.Center); this.excelView.setColWidth(this.mCol, 15); this.mCol++;
            
            this.excelView.setCellValue(this.mRow, this.mCol, "Promotional Value");
            // Column 7 is first given the "@" format; each data row later sets this column to the
            // currency format before writing its value.
            this.excelView.setColAlignment(this.mCol, HorizontalAlignment.Right); this.excelView.setColFormat(this.mCol, "@"); this.excelView.setColWidth(this.mCol, 15); this.mCol++;

            List<DBParam> parameters = new List<DBParam>();
            // Both SELECTs return columns in the same order, and the loop reads them by index: 0
            // date, 1 product name, 2 description, 3 category, 4 terminals, 7 promotional value, 8
            // quantity. When no SxPOSRateRules row matches, ReplaceValue2 comes back as 1.
            String query = "SELECT T.DateEffective,P.Name,P.Description,(SELECT PT.Name FROM GarletorProductTypes PT (NOLOCK) WHERE PT.ProductTypeID = T.CategoryID) AS Category,T.POSTerminalIDs,ISNULL((SELECT SXP.ReplaceValue2 FROM SxPOSRateRules SXP WHERE SXP.LinkID = T.POSRateRuleLinkID), 1) AS ReplaceValue2,T.Amount,T.PromotionalValue,T.Quantity FROM SdTransactions T (NOLOCK) INNER JOIN GarletorProducts P (NOLOCK) ON P.ProductID = T.ProductID WHERE T.POSRateRuleID IS NOT NULL AND T.Cancel_TransactionID IS NULL AND DateEffective>= @StartDate AND DateEffective <= @EndDate";
            if (pCategoryID > 0)
            {
                // The category filter applies only when the ID is positive; 0 or less keeps every
                // category.
                query = query + " AND T.CategoryID=" + pCategoryID.ToString();
            }
            if (pProductID > 0)
            {
                // The product filter likewise applies only for a positive ID.
                query = query + " AND T.ProductID=" + pProductID.ToString();
            }

            query += " ORDER BY P.Name,T.PosRuleCategoryID DESC,T.CategoryID,T.DateEffective,POSTerminalIDs,T.PromotionalValue,ReplaceValue2,T.Amount,T.Quantity ";

            // Second statement in the same batch, so the DataSet receives a second table. It takes
            // rate-rule transactions with no product, returns NULL for name and description, 0 for
            // amount and 1 for quantity, and takes its category from PosRuleCategoryID.
            query += " SELECT T.DateEffective,NULL AS ProductName,NULL AS ProductDescription,(SELECT PT.Name FROM GarletorProductTypes PT (NOLOCK) WHERE PT.ProductTypeID = T.PosRuleCategoryID) AS Category,T.POSTerminalIDs,ISNULL((SELECT SXP.ReplaceValue2 FROM SxPOSRateRules SXP WHERE SXP.LinkID = T.POSRateRuleLinkID), 1) AS ReplaceValue2,0,T.PromotionalValue,1 FROM SdTransactions T (NOLOCK) WHERE T.POSRateRuleID IS NOT NULL AND T.ProductID IS NULL AND T.Cancel_TransactionID IS NULL AND DateEffective>= @StartDate AND DateEffective <= @EndDate";
            if (pCategoryID > 0)
            {
                // Only the category filter reaches this statement, so pProductID has no effect on
                // the general-discount section.
                query = query + " AND T.PosRuleCategoryID=" + pCategoryID.ToString();
            }

            query += " ORDER BY T.PosRuleCategoryID DESC,T.DateEffective,POSTerminalIDs,T.PromotionalValue,ReplaceValue2,T.Amount";
            
            // Both statements share these two parameters, and the date range includes both ends.
            parameters.Add(new DBParam() { Name = "@StartDate", DBType = DbType.DateTime, Value = pStartDate });
            parameters.Add(new DBParam() { Name = "@EndDate", DBType = DbType.DateTime, Value = pEndDate });

            DataSet ds = HelperClass.GetDataSet2(query, parameters);
            Decimal gTotal = new Decimal();
            Decimal lTotal = new Decimal();

            this.mCol = 1;
            // With no DataSet or no tables, only the header row is written and no totals appear.
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
            {
                // Leaves row 2 blank; the per-table increment below then puts the first section
                // title on row 3.
                this.mRow++;

                for (Int32 i = 0; i < ds.Tables.Count; i++)
                {
                    // lTotal restarts for each section, while gTotal runs across all of them.
                    lTotal = new Decimal();
                    DataTable tmpTbl = ds.Tables[i];

                    this.mCol = 1;
                    this.mRow++;
                    this.excelView.setCellFontBold(this.mRow, this.mCol);
                    // The section title spans columns 1 and 2. Table 0 is labelled by product, and
                    // any later table by general discount.
                    this.excelView.mergeAndAlign(this.mRow, 1, this.mRow, 2, HorizontalAlignment.Left, VerticalAlignment.Center);
                    this.excelView.setCellValue(this.mRow, this.mCol, (i == 0 ? "Promotional Loss By Product" : "Promotional Loss By General Discount"));
                    this.mRow++;

                    foreach (DataRow row in tmpTbl.Rows)
                    {
                        this.mCol = 1;
                        this.excelView.setCellValue(this.mRow, this.mCol++, Utils.SQLObjectGetDateTime(row[0]));
                        this.excelView.setCellValue(this.mRow, this.mCol++, Utils.SQLObjectGetString(row[1]));
                        this.excelView.setCellValue(this.mRow, this.mCol++, Utils.SQLObjectGetString(row[2]));
                        this.excelView.setCellValue(this.mRow, this.mCol++, Utils.SQLObjectGetString(row[3]));
                        this.excelView.setCellValue(this.mRow, this.mCol++, Utils.SQLObjectGetString(row[4]));

                        Decimal quantity = 0;

                        // Only the product section shows a quantity. General-discount rows leave
                        // the cell blank and keep quantity at 0, ignoring the 1 their SELECT
                        // returns.
                        if (i == 0)
                        {
                            quantity = Utils.SQLObjectGetDecimal(row[8]);
                            this.excelView.setCellValue(this.mRow, this.mCol++, quantity);
                        }
                        else
                        {
                            this.excelView.setCellValue(this.mRow, this.mCol++, "");
                        }

                        // The line value is quantity times promotional value when quantity is
                        // positive, otherwise the promotional value alone. For example, quantity 3
                        // at 2.50 gives 7.50, while a general-discount row of 4.00 gives 4.00.
                        Decimal tmpTotal = (quantity > 0 ? (quantity * Utils.SQLObjectGetDecimal(row[7])) : Utils.SQLObjectGetDecimal(row[7]));

                        this.excelView.setColFormat(this.mCol, this.excelView.getCurrencyFormat());
                        this.excelView.setCellValue(this.mRow, this.mCol++, tmpTotal);

                        gTotal += tmpTotal;
                        lTotal += tmpTotal;

                        this.mRow++;
                    }

                    // The section total goes on the row after the last data row, with the label in
                    // column 6 under Quantity and the sum in column 7 under Promotional Value.
                    this.mCol = 6;
                    this.excelView.setRowFontBold(this.mRow);
                    this.excelView.setCellValue(this.mRow, this.mCol++, "Total:");
                    this.excelView.setCellValue(this.mRow, this.mCol++, lTotal);
                    
                    this.mRow++;
                }

                // One blank row separates the last section total from the grand total, which is
                // written in the same two columns.
                this.mRow++;
                this.mCol = 6;
                this.excelView.setRowFontBold(this.mRow);
                this.excelView.setCellValue(this.mRow, this.mCol++, "Grand Totals:");
                this.excelView.setCellValue(this.mRow, this.mCol++, gTotal);

                this.mRow++;
            }

            return ReportConverter.Converter.ConvertFromExcel(this.excelView, reportName, reportParameters, reportDescriptions, pStartDate, pEndDate, true);
        }
    }
}
