/*
 * Builds the Recipe Products spreadsheet. For every recipe it lists the linked ingredient products
 * with a measurement text and cost, then writes summary rows with cost price, selling price
 * including and excluding tax, gross profit and GP%, and groups those rows under the recipe
 * heading. When asked to recalculate, each ingredient cost is first rebuilt from current prices:
 * nested recipes through getRecipeCostPrice, which walks loadedRecipes recursively; small products
 * from their master product's last price; and other products from their own last price.
 * loadedRecipes must be filled before that recalculation, and GetBytes needs a report to have
 * built excelView.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data;

using BelraBex.Enums;
using DatabaseHandlers;
using Newtonsoft.Json;

using BelraBex;
using BelraBex.Structs;
using SBase;

namespace TorteBex.POS_And_Stock
{
    public class RecipeProducts
    {
        private ClosedXML excelView;
        
        /// <summary>
        /// Write cursor shared by every block of the report; the header branch and each recipe move
        /// row forward.
        /// </summary>
        private int row = 1;
        private int col = 1;
        
        /// <summary>
        /// Recipes as loaded, before any recalculation; getRecipeCostPrice searches this list when
        /// pricing nested recipes.
        /// </summary>
        private List<RecipeStruct> loadedRecipes; 

        /// <summary>
        /// pRecalculate rebuilds ingredient costs from current prices before printing; otherwise
        /// the stored costs are shown. pPrintHeader adds the report title and description above the
        /// recipes.
        /// </summary>
        public Report RecipeProductsReport(Boolean pRecalculate, Boolean pPrintHeader = false)
        {
            // The venue's default rate name selects which monthly selling prices are read for each
            // recipe.
            Int32 rateNameId = GarletorCache.ActiveVenue.DefaultRateNameID;
            String reportName;
            List<String> reportDescriptions = new List<string>();
            
            reportName = "Recipe Products";
            reportDescriptions.Add("This report displays a list of each recipe with the Cost Price, Selling Price and GP%. \nAlong with any products linked to that recipe.");

            this.excelView = new ClosedXML(reportName);

            #region Report optimisations
            if (pPrintHeader)
            {
                this.row = this.excelView.setHeader(reportName);
                // setHeader's returned row is stepped back by one so the description is written
                // there, followed by a blank row.
                this.row--;

                this.col = 1; this.excelView.setCellValue(this.row++, this.col, reportDescriptions[0]); this.row++;
            }
            #endregion

            Int32 tmpRow;

            List<RecipeStruct> allRecipes = Recipes.LoadAll(true, DateTime.Now);
            // Stored before recalculation so that nested recipe lookups see the loaded list.
            this.loadedRecipes = allRecipes;


            if (pRecalculate)
            {
                List<RecipeStruct> recalculatedRecipes = new List<RecipeStruct>();

                foreach (RecipeStruct recipe in allRecipes)
                {
                    // RecipeStruct is copied into a local so the changed copy can be stored in a
                    // new list, leaving loadedRecipes with the loaded values.
                    RecipeStruct tmpRecipe = recipe;
                    Decimal productTotalPrice = 0;

                    List<RecipeProductDetails> products = new List<RecipeProductDetails>();

                    foreach (RecipeProductDetails tmpPDetail in recipe.Products)
                    {
                        RecipeProductDetails recipeProductDetail = tmpPDetail;

                        Decimal tmpCostPrice = 0;
                        SdhProduct tmpProduct = GarletorCache.GetProduct(recipeProductDetail.ProductId);

                        // An ingredient missing from the product cache keeps its stored cost.
                        if (tmpProduct == null) { productTotalPrice += recipeProductDetail.CostPrice; products.Add(recipeProductDetail); continue; }

                        // Nested recipes are costed recursively from loadedRecipes, small products
                        // from their master product, and everything else from the last purchase
                        // price.
                        if (tmpProduct.IsRecipe)
                        {
                            tmpCostPrice = getRecipeCostPrice(tmpProduct.ProductID);
                        }
                        else if (tmpProduct.IsSmallProduct)
                        {
                            tmpCostPrice = getSmallerUnitLastCostPrice(tmpProduct);
                        }
                        else
                        {
                            tmpCostPrice = SdhProduct.GetProductLastPrice(tmpProduct.ProductID);
                        }

                        // The stored cost is the unit price times the units used; a last price of
                        // 12.00 with 0.5 units gives 6.00.
                        recipeProductDetail.CostPrice = tmpCostPrice * recipeProductDetail.Units;
                        productTotalPrice += tmpCostPrice * recipeProductDetail.Units;
                        products.Add(recipeProductDetail);
                    }

                    // The recipe cost becomes the sum of the rebuilt ingredient costs, plus the
                    // stored costs of products missing from the cache.
                    tmpRecipe.CostPrice = productTotalPrice;
                    tmpRecipe.Products = products;
                    recalculatedRecipes.Add(tmpRecipe);
                }

                // From here the recalculated copies are printed, while loadedRecipes still holds
                // the loaded values.
                allRecipes = recalculatedRecipes;
            }

            foreach (RecipeStruct recipe in allRecipes)
            {
                this.col = 1;

                // Each recipe starts two rows below the previous content. Its heading row is bold
                // at size 10 and holds the recipe name and the Measurement and cost column titles.
                this.row++; this.row++; this.excelView.setRowFontBold(this.row); this.excelView.setRowFontSize(this.row, 10);

                this.excelView.setCellValue(this.row, this.col++, recipe.Name);
                this.excelView.setCellValue(this.row, this.col++, "Measurement");
                this.excelView.setCellAlignment(this.row, this.col, HorizontalAlignment.Right);
                this.excelView.setCellValue(this.row, this.col++, "Cost Price (Excl.) ");

                this.row++;

                // First ingredient row, kept so the ingredient and summary rows can be grouped
                // below the heading at the end.
                tmpRow = this.row;
                foreach (RecipeProductDetails product in recipe.Products)
                {
                    this.col = 1;

                    SdhProduct tmpProduct = GarletorCache.GetProduct(product.ProductId);

                    // Ingredients missing from the cache get no row here, though their CostPrice
                    // still counts in the recipe total computed below.
                    if (tmpProduct == null) { continue; }

                    String measurementText = "";
                    String measure = "";
                    // Qty is shown in the base unit below 1000 and divided by 1000 from 1000 up;
                    // 1500 liquid becomes "1.5 litre", while 250 dry stays "250 gram".
                    Decimal tmpQty = product.Qty;

                    // Any exception in the switch, such as division by a zero SalesQuantity, is
                    // swallowed and leaves measurementText empty.
                    try
                    {
                        switch (GarletorCache.GetProductMeasurementType(product.ProductId))
                        {
                            case MeasurementTypes.Liquid:
                                if (tmpQty < 1000)
                                {
                                    measure = "ml";
                                }
                                else if (tmpQty >= 1000)
                                {
                                    tmpQty = (product.Qty / 1000); measure = "litre";
                                }
                                // The Unit or Units wording follows Qty divided by the product's
                                // SalesQuantity, not the Units value printed beside it.
                                measurementText = tmpQty.ToString("0.##") + " " + measure + " - " + product.Units.ToString("0.##") + ((product.Qty / tmpProduct.SalesQuantity) > 1 ? " Units" : " Unit");
                                break;
                            case MeasurementTypes.Dry:
                                if (tmpQty < 1000)
                                {
                                    measure = "gram";
                                }
                                else if (tmpQty >= 1000)
                                {
                                    tmpQty = (product.Qty / 1000); measure = "kg";
                                }
                                measurementText = tmpQty.ToString("0.##") + " " + measure + " - " + product.Units.ToString("0.##") + ((product.Qty / tmpProduct.SalesQuantity) > 1 ? " Units" : " Unit");
                                break;
                            default:
                                // Other measurement types print the raw quantity with no unit
                                // name, and the plural follows Qty alone.
                                measurementText = tmpQty.ToString("0.##") + " - " + product.Units.ToString("0.##") + (product.Qty > 1 ? " Units" : " Unit");
                                break;
                        }
                    }
                    catch { }

                    this.excelView.setCellValue(this.row, this.col++, tmpProduct.Name);
                    this.excelView.setCellAlignment(this.row, this.col, HorizontalAlignment.Left);
                    this.excelView.setCellValue(this.row, this.col++, measurementText);
                    this.excelView.setCellAlignment(this.row, this.col, HorizontalAlignment.Right);
                    this.excelView.setCellFormat(this.row, this.col, this.excelView.getCurrencyFormat());
                    this.excelView.setCellValue(this.row, this.col++, product.CostPrice);


                    this.row++;
                }
                // One blank row separates the ingredients from the summary block.
                this.row++;

                // The selling price stays 0 and isTaxable stays false when no active month rate is
                // found for the recipe.
                Decimal tmpPrice = 0;
                {
                    Boolean isTaxable = false;

                    // Looks up the recipe's active rate for the current month and year under the
                    // default rate name; TOP 1 and the break keep only the first row.
                    foreach (DataRow rateRow in HelperClass.GetDataSetTable(HelperClass.GetDataSet1(
                                "SELECT TOP 1 SdMonthRates.Unit, GarletorProducts.IsTaxable  FROM SdMonthRates " +
                                " LEFT JOIN GarletorProducts GarletorProducts ON SdMonthRates.ProductID=GarletorProducts.ProductID " +
                                " WHERE SdMonthRates.ProductID=" + recipe.RecipeID.ToString() + " AND SdMonthRates.MonthVal=" + DateTime.Now.Month.ToString() + " AND SdMonthRates.YearVal=" + DateTime.Now.Year.ToString() +
                                " AND SdMonthRates.RateNameID="+rateNameId+" AND SdMonthRates.IsActive="+DatabaseHandler.SQLBoolean(true), "")).Rows)
                    {
                        // Unit holds one comma-separated price per day of the month, so today's
                        // price sits at index Day-1; on the 3rd, "10,10,12.5" gives 12.5.
                        tmpPrice = Convert.ToDecimal(Utils.SQLObjectGetString(rateRow[0]).Split(',')[DateTime.Now.Day-1]);
                        isTaxable = Utils.SQLGetObjectBoolean(rateRow[1]);
                        break;
                    }

                    // The cost shown is the sum of every ingredient's CostPrice rounded to two
                    // places, not the recipe's own CostPrice field.
                    Decimal recipeTotalPrice = recipeTotalCostPrice (recipe);

                    {
                        // Works back from the tax-inclusive selling price, using the category's
                        // tax percent and the product's taxable flag; its mPriceExcl and
                        // mGpPercentage fill the rows below.
                        GarletorCache.CalculationType calcType = GarletorCache.CalculateAmountsFromPriceIncl(tmpPrice, recipeTotalPrice, getTaxPercent(recipe.ProductTypeID), isTaxable);

                        this.col = 2; this.excelView.setRowFontBold(this.row);
                        // These alignment calls read the row and col fields without this.
                        this.excelView.setCellAlignment(row, col, HorizontalAlignment.Right);
                        this.excelView.setCellValue(this.row, this.col++, "Recipe Cost Price (Excl.): ");

                        this.excelView.setCellAlignment(row, col, HorizontalAlignment.Right);
                        this.excelView.setCellFormat(this.row, this.col, this.excelView.getCurrencyFormat());
                        this.excelView.setCellValue(this.row, this.col++, recipeTotalPrice);

                        this.row++;
                        this.col = 2; this.excelView.setRowFontBold(this.row);
                        this.excelView.setCellAlignment(row, col, HorizontalAlignment.Right);
                        this.excelView.setCellValue(this.row, this.col++, "Recipe Selling Price (Incl.): ");
                        this.excelView.setCellAlignment(row, col, HorizontalAlignment.Right);
                        this.excelView.setCellFormat(this.row, this.col, this.excelView.getCurrencyFormat());
                        this.excelView.setCellValue(this.row, this.col, tmpPrice);

                        this.row++;
                        this.col = 2; this.excelView.setRowFontBold(this.row);
                        this.excelView.setCellAlignment(row, col, HorizontalAlignment.Right);
                        this.excelView.setCellValue(this.row, this.col++, "Recipe Selling Price (Excl.): ");
                        this.excelView.setCellAlignment(row, col, HorizontalAlignment.Right);
                        this.excelView.setCellFormat(this.row, this.col, this.excelView.getCurrencyFormat());
                        this.excelView.setCellValue(this.row, this.col, calcType.mPriceExcl);

                        this.row++;
                        this.col = 2; this.excelView.setRowFontBold(this.row);
                        this.excelView.setCellAlignment(row, col, HorizontalAlignment.Right);
                        this.excelView.setCellValue(this.row, this.col++, "Recipe Gross Profit (Excl.): ");
                        this.excelView.setCellAlignment(row, col, HorizontalAlignment.Right);
                        this.excelView.setCellFormat(this.row, this.col, this.excelView.getCurrencyFormat());
                        // Gross profit is the selling price excluding tax minus the rounded cost;
                        // 100.00 against a cost of 40.00 gives 60.00.
                        this.excelView.setCellValue(this.row, this.col, calcType.mPriceExcl - recipeTotalPrice);

                        this.row++;
                        this.col = 2; this.excelView.setRowFontBold(this.row);
                        this.excelView.setCellAlignment(row, col, HorizontalAlignment.Right);
                        this.excelView.setCellValue(this.row, this.col++, "Recipe Gross Profit % (Excl.): ");
                        this.excelView.setCellAlignment(row, col, HorizontalAlignment.Right);
                        this.excelView.setCellValue(this.row, this.col, calcType.mGpPercentage.ToString("0.00") + "%");

                        this.row++;

                        // Groups the rows from the first ingredient row through the GP% row,
                        // leaving the heading row outside the group.
                        this.excelView.group(tmpRow, this.row - 1);
                    }
                }
            }

            for (Int32 i = 0; i < 4; i++)
            {
                this.excelView.setColWidth(i, 25);
            }
            return ReportConverter.Converter.ConvertFromExcel(this.excelView, reportName, reportDescriptions, DateTime.Now, DateTime.Now);
        }

        /// <summary>
        /// Sums the ingredients' CostPrice values and rounds to two decimals by formatting and
        /// parsing back; 3.456 plus 1.2 gives 4.656, returned as 4.66. A recipe with no products
        /// returns 0.
        /// </summary>
        private decimal recipeTotalCostPrice(RecipeStruct pRecipe)
        {
            Decimal total = new Decimal();

            if (pRecipe.Products.Count > 0)
            {
                foreach (RecipeProductDetails product in pRecipe.Products)
                {
                    total = total + product.CostPrice;
                }
            }

            return Convert.ToDecimal(total.ToString("0.00"));
        }

        /// <summary>
        /// Reads the tax percentages linked to the product type. When several rows come back the
        /// last one wins, and no row or an empty value gives 0.
        /// </summary>
        private Decimal getTaxPercent(Int32 productTypeID)
        {
            Decimal percentage = 0;

            foreach (DataRow row in HelperClass.GetDataSetTable(
                HelperClass.GetDataSet1("SELECT Percentage FROM GarletorTaxes sdt " +
                "INNER JOIN SxProductTypeTax sxt ON sdt.TaxID = sxt.TaxID WHERE " +
                "sxt.ProductTypeID = " + productTypeID.ToString(), "")).Rows)
            {
                percentage = (row[0].ToString().Length > 0 ? decimal.Parse(row[0].ToString()) : 0);
            }

            return percentage;
        }

        /// <summary>
        /// Rebuilds a nested recipe's cost from the current prices of its ingredients, ignoring
        /// their stored CostPrice, and recurses for ingredients that are themselves recipes. An ID
        /// with no match in loadedRecipes gives 0, and every matching entry adds to the total.
        /// </summary>
        private Decimal getRecipeCostPrice(Int32 pRecipeID)
        {
            Decimal tmpCostPrice = 0;

            foreach (RecipeStruct recipe in this.loadedRecipes)
            {
                if (pRecipeID == recipe.RecipeID)
                {
                    if (recipe.Products.Count > 0)
                    {
                        foreach (RecipeProductDetails product in recipe.Products)
                        {
                            SdhProduct tmpProduct = SdhProducts.GetProduct(product.ProductId);
                            Decimal productCostPrice = 0;

                            if (tmpProduct.IsRecipe)
                            {
                                productCostPrice = getRecipeCostPrice(tmpProduct.ProductID);
                            }
                            else if (tmpProduct.IsSmallProduct)
                            {
                                productCostPrice = getSmallerUnitLastCostPrice(tmpProduct);
                            }
                            else
                            {
                                productCostPrice = SdhProduct.GetProductLastPrice(tmpProduct.ProductID);
                            }

                            // Each ingredient adds its unit price times Units, as in the
                            // recalculation loop.
                            tmpCostPrice = tmpCostPrice + (productCostPrice * product.Units);
                        }
                    }
                }
            }

            return tmpCostPrice;
        }

        /// <summary>
        /// Prices a small product as its share of its master product's last price. With no master
        /// (MasterProductID 0 or less), the small product's own CostPrice is returned; a
        /// SalesQuantity of 0 or less gives 0.
        /// </summary>
        private Decimal getSmallerUnitLastCostPrice(SdhProduct pSmallerProduct)
        {
            Decimal costPrice = new Decimal();
            Decimal masterLastPrice = new Decimal();

            if (pSmallerProduct.MasterProductID > 0)
            {
                SdhProduct masterProduct = SdhProducts.GetProduct(pSmallerProduct.MasterProductID);

                masterLastPrice = SdhProduct.GetProductLastPrice(masterProduct.ProductID);
                Decimal salesQty = pSmallerProduct.SalesQuantity;

                if (salesQty > 0)
                {
                    // For a bulk master, the master price is taken per 1000 of the small product's
                    // SalesQuantity; 250 ml from a liquid master at 40.00 gives 0.25 × 40.00 =
                    // 10.00. Bulk masters of other measurement types give 0.
                    if (masterProduct.IsBulkProduct)
                    {
                        switch (masterProduct.MeasurementTypeID)
                        {
                            case (Int32)MeasurementTypes.Liquid:
                                costPrice = ((salesQty / 1000) * masterLastPrice);
                                break;
                            case (Int32)MeasurementTypes.Dry:
                                // For a bulk dry master, the last price is treated as per kg, so
                                // 500 gram costs 0.5 times that price.
                                costPrice = ((salesQty / 1000) * masterLastPrice);
                                break;
                        }
                    }
                    else
                    {
                        // For a non-bulk master, the price is split by the ratio of sales
                        // quantities; 6 out of a master of 24 at 48.00 gives 12.00. A master
                        // SalesQuantity of 0 or less leaves 0.
                        if (masterProduct.SalesQuantity > 0)
                        {
                            costPrice = ((salesQty / masterProduct.SalesQuantity) * masterLastPrice);
                        }
                    }
                }
            }
            else
            {
                return pSmallerProduct.CostPrice;
            }

            return costPrice;
        }

        /// <summary>
        /// Returns the sheet built by the last RecipeProductsReport call; before any call,
        /// excelView is null.
        /// </summary>
        public byte[] GetBytes()
        {
            return this.excelView.GetAsStreamBytes();
        }
    }
}
