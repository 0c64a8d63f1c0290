using System;
using System.Collections.Generic;
using System.Linq;
using BelraBex;
using BelraBex.Structs;
using StandalonePOS;
using TorteBex;
using TorteBex.POS_And_Stock;

namespace Examples
{
    /// <summary>One short command per library, each calling its real classes on a little input.</summary>
    class Program
    {
        static readonly Dictionary<string, Action> mCommands = new Dictionary<string, Action>
        {
            { "belrabex", BelraBexExample },
            { "dorravan", DorraVanExample },
            { "standalonepos", StandalonePOSExample },
            { "tortebex", TorteBexExample },
        };

        static int Main(string[] args)
        {
            if (args.Length != 1 || !mCommands.ContainsKey(args[0]))
            {
                Console.WriteLine("usage: Examples.exe " + string.Join("|", mCommands.Keys));
                return 1;
            }
            mCommands[args[0]]();
            return 0;
        }

        /// <summary>A recipe lock taken by one user and seen by another; a selling option saved.</summary>
        static void BelraBexExample()
        {
            GarletorOpenRecipes.RemoveAllRecipes();
            GarletorOpenRecipes.RecipeExist(42, -1, false, 1);
            int vHolder = GarletorOpenRecipes.GetUserID(42, 2);
            Console.WriteLine("Recipe 42 is open by user " + vHolder + "; locked for user 2: " + GarletorOpenRecipes.RecipeExist(42, vHolder, false, 2));

            SellingOptions vOption = new SellingOptions { Comment = "No ice", IsActive = true, Price = 1.5m, Quantity = 1 };
            vOption.Save();
            Console.WriteLine("Selling option " + vOption.CommentID + " saved; options in the cache: " + GarletorCache.SellingOptions.Count);
        }

        /// <summary>A small report built with DorraVan's Excel wrapper, saved, and a cell read back.</summary>
        static void DorraVanExample()
        {
            DorraVan.ClosedXML vReport = new DorraVan.ClosedXML("Bar sales");
            int vRow = vReport.setHeader("Bar sales", DateTime.Today.ToString("dd/MM/yyyy"));
            vReport.setCellValue(vRow, 1, "Beer");
            vReport.setCellValue(vRow, 2, 12);
            vReport.setCellValue(vRow + 1, 1, "Wine");
            vReport.setCellValue(vRow + 1, 2, 30);
            vReport.setCellSumFormula(vRow + 2, 2, vRow, 2, vRow + 1, 2);
            vReport.setRowFontBold(vRow + 2);
            Console.WriteLine("Report saved as " + vReport.SaveExcel() + "; cell B" + vRow + " holds " + vReport.getCellText(vRow, 2));
        }

        /// <summary>Two coffees charged to POS tab 1, paid in cash with change, and the tab listed.</summary>
        static void StandalonePOSExample()
        {
            Transactions.ChargePOSTransactionProduct(new Transactions.POSProductChargeStruct { ProductID = 10, Qty = 2, Price = 7, PosTabID = 1, Product = new SdhProduct { Description = "Coffee" },
                TranComment = "*Oat milk\n", ModifierList = new List<Transactions.ModifierDetailsStruct>(), Terminal = new Terminal.POSTerminal { TerminalNo = "T1" }, ActiveUserID = 1 });
            Transactions.AddPOSPayment(new POSPaymentStruct { Tendered = 10, Change = 3, PaymentTypeID = 1, PosTabID = 1, PosTerminalID = "T1" }, 1);
            foreach (Transactions.Transaction vLine in Transactions.GetTransactions(1, false, null))
                Console.WriteLine(vLine.Description.PadRight(12) + (vLine.TransactionID > 0 ? vLine.Quantity + " x " + vLine.UnitPrice.ToString("0.00") + " = " + vLine.Total.ToString("0.00") : ""));
        }

        /// <summary>Three burgers sold today under a rate rule at 2.50 off each, and today's promotional loss report.</summary>
        static void TorteBexExample()
        {
            using (DatabaseHandlers.DatabaseInterface.IDatabase vDatabase = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                vDatabase.CreateCommand("REPLACE INTO SdlProductTypes (ProductTypeID,Name) VALUES (901,'Food'); REPLACE INTO SdlProducts (ProductID,Name,Description,ProductTypeID) VALUES (901,'Burger','Beef burger',901);" +
                    " REPLACE INTO SdTransactions (TransactionID,DateEffective,ProductID,CategoryID,POSRateRuleID,POSTerminalIDs,Quantity,PromotionalValue) VALUES (901,NOW(),901,901,1,'T1',3,2.5)");
                vDatabase.ExecuteNonQuery();
            }
            Report vReport = new PromotionalLoss().PromotionalLossReport(DateTime.Today, DateTime.Today.AddDays(1), -1, -1);
            Console.WriteLine(vReport.Name + ": " + string.Join(" | ", vReport.Sections[0].Columns.Select(c => c.Header)));
            foreach (Report.Row vRow in vReport.Sections[0].Rows)
                Console.WriteLine(string.Join(" | ", vRow.Cells.Select(c => c.Text.Trim())).Trim(' ', '|'));
        }
    }
}
