/*
 * A console program that runs one example per library, chosen by name on the command line. Main
 * looks the argument up in a table of names and actions and runs the one action found. Each
 * example builds a small input with hard-coded values, calls the library and prints what came
 * back. Several examples change the shared DBServer object or the database before calling into the
 * library.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelraBex;
using BelraBex.Structs;
using StandalonePOS;
using TorteBex;
using TorteBex.POS_And_Stock;
using Semper = SdlBase.SemperWCF;

namespace Examples
{
    /// <summary>One short command per library, each calling its real classes on a little input.</summary>
    class Program
    {
        /// <summary>
        /// Keys are the command names. Their order is the order shown in the usage line.
        /// </summary>
        static readonly Dictionary<string, Action> mCommands = new Dictionary<string, Action>
        {
            { "belrabex", BelraBexExample },
            { "dorravan", DorraVanExample },
            { "standalonepos", StandalonePOSExample },
            { "dorravan-word", DorraVanWordExample },
            { "html", HtmlExample },
            { "shskins", ShSkinsExample },
            { "tortebex", TorteBexExample },
        };

        static int Main(string[] args)
        {
            // Exactly one argument naming a known command is needed. Anything else prints the
            // usage and returns exit code 1.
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
            // All recipe locks are cleared first, so the result depends only on the calls below.
            GarletorOpenRecipes.RemoveAllRecipes();
            GarletorOpenRecipes.RecipeExist(42, -1, false, 1);
            // Asks, as user 2, which user holds recipe 42. That ID is then passed back to
            // RecipeExist to see whether the recipe is locked for user 2.
            int vHolder = GarletorOpenRecipes.GetUserID(42, 2);
            Console.WriteLine("Recipe 42 is open by user " + vHolder + "; locked for user 2: " + GarletorOpenRecipes.RecipeExist(42, vHolder, false, 2));

            SellingOptions vOption = new SellingOptions { Comment = "No ice", IsActive = true, Price = 1.5m, Quantity = 1 };
            // Save gives the option its CommentID. The count printed next is read from
            // GarletorCache after the save.
            vOption.Save();
            Console.WriteLine("Selling option " + vOption.CommentID + " saved; options in the cache: " + GarletorCache.SellingOptions.Count);
        }

        /// <summary>A small report built with DorraVan's Excel wrapper, saved, and a cell read back.</summary>
        static void DorraVanExample()
        {
            DorraVan.ClosedXML vReport = new DorraVan.ClosedXML("Bar sales");
            // setHeader returns the first row free for data. The two products go into that row and
            // the one below, with the quantity in column 2.
            int vRow = vReport.setHeader("Bar sales", DateTime.Today.ToString("dd/MM/yyyy"));
            vReport.setCellValue(vRow, 1, "Beer");
            vReport.setCellValue(vRow, 2, 12);
            vReport.setCellValue(vRow + 1, 1, "Wine");
            vReport.setCellValue(vRow + 1, 2, 30);
            // Places in column 2, two rows below the first data row, the sum of column 2 over both
            // data rows, so 12 + 30 = 42. That row is then made bold.
            vReport.setCellSumFormula(vRow + 2, 2, vRow, 2, vRow + 1, 2);
            vReport.setRowFontBold(vRow + 2);
            // getCellText reads the Beer quantity back, so it should print 12.
            Console.WriteLine("Report saved as " + vReport.SaveExcel() + "; cell B" + vRow + " holds " + vReport.getCellText(vRow, 2));
        }

        /// <summary>Two coffees charged to POS tab 1, paid in cash with change, and the tab listed.</summary>
        static void StandalonePOSExample()
        {
            // Charges 2 coffees at 7 each, 14 in total, to tab 1 on terminal T1 as user 1. The
            // comment starts with "*" and ends with a newline, and there are no modifiers.
            Transactions.ChargePOSTransactionProduct(new Transactions.POSProductChargeStruct { ProductID = 10, Qty = 2, Price = 7, PosTabID = 1, Product = new SdhProduct { Description = "Coffee" },
                TranComment = "*Oat milk\n", ModifierList = new List<Transactions.ModifierDetailsStruct>(), Terminal = new Terminal.POSTerminal { TerminalNo = "T1" }, ActiveUserID = 1 });
            // Tendered 10 with change 3 means 7 is paid against the 14 charged.
            Transactions.AddPOSPayment(new POSPaymentStruct { Tendered = 10, Change = 3, PaymentTypeID = 1, PosTabID = 1, PosTerminalID = "T1" }, 1);
            foreach (Transactions.Transaction vLine in Transactions.GetTransactions(1, false, null))
                Console.WriteLine(vLine.Description.PadRight(12) + (vLine.TransactionID > 0 ? vLine.Quantity + " x " + vLine.UnitPrice.ToString("0.00") + " = " + vLine.Total.ToString("0.00") : ""));
        }

        /// <summary>An invoice template (in the Word stand-in) filled with two transactions, and its text printed.</summary>
        static void DorraVanWordExample()
        {
            // The venue's tax name is set before the invoice is filled.
            SdlBase.SdlDB.DBServer.GetActiveVenue().DefaultTaxName = "VAT";
            // The text is "Invoice" followed by three paragraph marks. Positions 8 and 9 fall on
            // the empty paragraphs after the title, where the header bookmark TR_Hd and the first
            // line bookmark TR_001 are placed.
            Microsoft.Office.Interop.Word.Document vDocument = new Microsoft.Office.Interop.Word.Document("Invoice\r\r\r");
            vDocument.Bookmarks.Add("TR_Hd", 8);
            vDocument.Bookmarks.Add("TR_001", 9);
            // One product line carrying 13.04 of tax on 100, and one levy line of 1 with no tax.
            List<SdlBase.SemperWCF.SdhTransaction.sTransDispInfo> vTrans = new List<SdlBase.SemperWCF.SdhTransaction.sTransDispInfo>
            {
                new SdlBase.SemperWCF.SdhTransaction.sTransDispInfo { mProductID = 1, mDateEffectiveShort = "01/03/24", mDescription = "Room 1", mTax = 13.04m, mAmount = 100 },
                new SdlBase.SemperWCF.SdhTransaction.sTransDispInfo { mLevyID = 2, mDateEffectiveShort = "01/03/24", mDescription = "Tourism levy", mAmount = 1 },
            };
            new DorraVan.BookmarkClass().LoadWordInvoiceBookMarks(new Microsoft.Office.Interop.Word.Application { ActiveDocument = vDocument }, vTrans, null);
            // Word paragraph marks are "\r", so they are turned into console line breaks.
            Console.WriteLine(vDocument.Text.Replace("\r", Environment.NewLine));
        }

        /// <summary>A pro forma for a two-night stay, written as HTML and shown through iexplore.exe.</summary>
        static void HtmlExample()
        {
            SdlBase.SemperWCF.SemperServiceClient vServer = SdlBase.SdlDB.DBServer;
            // Country 1 is added so the venue's AddressWorkCntryID of 1 refers to a country that
            // exists.
            vServer.Countries.Add(new SdlBase.SemperWCF.SdlCountry { ID = 1, Name = "South Africa" });
            vServer.ActiveVenue.Name = "Harbour Lodge";
            vServer.ActiveVenue.CurrencySymbol = "R";
            vServer.ActiveVenue.AddressWorkAddress = "1 Quay Rd";
            vServer.ActiveVenue.AddressWorkCntryID = 1;
            vServer.ActiveVenue.ProFormaHeader = "Pro Forma Invoice";
            SdlBase.LordaliaWCF.SdhReservation vRes = new SdlBase.LordaliaWCF.SdhReservation { ReservationID = 1, Adults = 2, DateArrival = DateTime.Today, DateDeparture = DateTime.Today.AddDays(2) };
            List<SdlBase.LordaliaWCF.SdhTransaction> vTrans = new List<SdlBase.LordaliaWCF.SdhTransaction>
            {
                new SdlBase.LordaliaWCF.SdhTransaction { ProductID = 1, Description = "Sea room", Quantity = 2, Amount = 1800, DateEffective = DateTime.Today }
            };
            // The object is not kept. Its constructor writes the HTML document.
            new DorraVan.SulHTMLDocumentClass(SdlBase.LordaliaWCF.Enums.HTMLDocType.ProForma, -1, vRes, null, vTrans, null, null, false, true);
            // Picks the most recently written .html file in the report Temp folder, taken as the
            // file the constructor just wrote.
            string vFile = Directory.GetFiles(SdlBase.SdlCache.GetReportPath() + "Temp", "*.html").OrderBy(File.GetLastWriteTime).Last();
            Console.WriteLine("Pro forma written to " + vFile + " (" + new FileInfo(vFile).Length + " bytes) and shown through iexplore.exe");
        }

        /// <summary>The reservation form opened on a reservation: a night is added and OK pressed, as a user would.</summary>
        static void ShSkinsExample()
        {
            Semper.SemperServiceClient vServer = SdlBase.SdlDB.DBServer;
            // User 1 becomes the active user and is given the ReservationsChange option before the
            // reservation is saved and the form opened.
            SdlBase.SdlCache.ActiveUserID = 1;
            vServer.UserOptions[1] = new List<Semper.Enums.ReplicateOptions> { Semper.Enums.ReplicateOptions.ReservationsChange };
            Semper.SdlContact vGuest = new Semper.SdlContact { Firstname = "Ann", Lastname = "Smith", Comment = "" };
            // SaveContact fills vGuest.ContactID through ref, and the reservation below uses it.
            vServer.SaveContact(ref vGuest, 1);
            Semper.SdhReservation vRes = new Semper.SdhReservation { ProductID = 1, ContactID = vGuest.ContactID, DateArrival = DateTime.Today, DateDeparture = DateTime.Today.AddDays(2), Adults = 2, Remarks = "" };
            vRes.Contacts.Add(vGuest);
            vServer.SaveReservation(ref vRes, 1);

            // The form gets a freshly loaded copy of the reservation. The callback prints when the
            // form asks for the debtors to be refreshed.
            ShSkins.SuhReserSkin1 vForm = new ShSkins.SuhReserSkin1(vServer.LoadReservation(vRes.ReservationID), null, () => Console.WriteLine("Debtors refreshed"), "Calendar");
            // Runs once the form is visible. It moves departure to today plus 3 and clicks OK the
            // way a user would, so the form handles the change through its usual path.
            vForm.Shown += (s, e) =>
            {
                ((DateTimePicker)vForm.Controls.Find("DepartDatePicker", true)[0]).Value = DateTime.Today.AddDays(3);
                ((Button)vForm.Controls.Find("OKButton", true)[0]).PerformClick();
            };
            // Blocks until the form closes. Only then is the reservation reloaded.
            Application.Run(vForm);
            Semper.SdhReservation vSaved = vServer.LoadReservation(vRes.ReservationID);
            // Arrival today and departure today plus 3 should give 3 nights.
            Console.WriteLine("Reservation " + vSaved.ReservationID + " saved for " + (vSaved.DateDeparture.Date - vSaved.DateArrival.Date).Days + " nights; logged: " + vServer.Activities[0].Text);
        }

        /// <summary>Three burgers sold today under a rate rule at 2.50 off each, and today's promotional loss report.</summary>
        static void TorteBexExample()
        {
            using (DatabaseHandlers.DatabaseInterface.IDatabase vDatabase = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                // REPLACE INTO keeps IDs 901 fixed, so running the example again overwrites its
                // own rows and adds no new ones. The sale is 3 burgers on rate rule 1 at terminal
                // T1, with a PromotionalValue of 2.5.
                vDatabase.CreateCommand("REPLACE INTO SdlProductTypes (ProductTypeID,Name) VALUES (901,'Food'); REPLACE INTO SdlProducts (ProductID,Name,Description,ProductTypeID) VALUES (901,'Burger','Beef burger',901);" +
                    " REPLACE INTO SdTransactions (TransactionID,DateEffective,ProductID,CategoryID,POSRateRuleID,POSTerminalIDs,Quantity,PromotionalValue) VALUES (901,NOW(),901,901,1,'T1',3,2.5)");
                vDatabase.ExecuteNonQuery();
            }
            // The period runs from today to tomorrow, so it covers the sale dated NOW().
            Report vReport = new PromotionalLoss().PromotionalLossReport(DateTime.Today, DateTime.Today.AddDays(1), -1, -1);
            Console.WriteLine(vReport.Name + ": " + string.Join(" | ", vReport.Sections[0].Columns.Select(c => c.Header)));
            foreach (Report.Row vRow in vReport.Sections[0].Rows)
                Console.WriteLine(string.Join(" | ", vRow.Cells.Select(c => c.Text.Trim())).Trim(' ', '|'));
        }
    }
}
