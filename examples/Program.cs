using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelraBex;

namespace Examples
{
    /// <summary>One short command per library, each calling its real classes on a little input.</summary>
    class Program
    {
        static readonly Dictionary<string, Action> mCommands = new Dictionary<string, Action>
        {
            { "belrabex", BelraBexExample },
            { "dorravan", DorraVanExample },
            { "html", HtmlExample },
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

        /// <summary>A pro forma for a two-night stay, written as HTML and shown through iexplore.exe.</summary>
        static void HtmlExample()
        {
            SdlBase.SemperWCF.SemperServiceClient vServer = SdlBase.SdlDB.DBServer;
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
            new DorraVan.SulHTMLDocumentClass(SdlBase.LordaliaWCF.Enums.HTMLDocType.ProForma, -1, vRes, null, vTrans, null, null, false, true);
            string vFile = Directory.GetFiles(SdlBase.SdlCache.GetReportPath() + "Temp", "*.html").OrderBy(File.GetLastWriteTime).Last();
            Console.WriteLine("Pro forma written to " + vFile + " (" + new FileInfo(vFile).Length + " bytes) and shown through iexplore.exe");
        }
    }
}
