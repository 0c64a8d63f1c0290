using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BelraBex;
using Semper = SdlBase.SemperWCF;

namespace Examples
{
    /// <summary>One short command per library, each calling its real classes on a little input.</summary>
    class Program
    {
        static readonly Dictionary<string, Action> mCommands = new Dictionary<string, Action>
        {
            { "belrabex", BelraBexExample },
            { "dorravan", DorraVanExample },
            { "shskins", ShSkinsExample },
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

        /// <summary>The reservation form opened on a reservation: a night is added and OK pressed, as a user would.</summary>
        static void ShSkinsExample()
        {
            Semper.SemperServiceClient vServer = SdlBase.SdlDB.DBServer;
            SdlBase.SdlCache.ActiveUserID = 1;
            vServer.UserOptions[1] = new List<Semper.Enums.ReplicateOptions> { Semper.Enums.ReplicateOptions.ReservationsChange };
            Semper.SdlContact vGuest = new Semper.SdlContact { Firstname = "Ann", Lastname = "Smith", Comment = "" };
            vServer.SaveContact(ref vGuest, 1);
            Semper.SdhReservation vRes = new Semper.SdhReservation { ProductID = 1, ContactID = vGuest.ContactID, DateArrival = DateTime.Today, DateDeparture = DateTime.Today.AddDays(2), Adults = 2, Remarks = "" };
            vRes.Contacts.Add(vGuest);
            vServer.SaveReservation(ref vRes, 1);

            ShSkins.SuhReserSkin1 vForm = new ShSkins.SuhReserSkin1(vServer.LoadReservation(vRes.ReservationID), null, () => Console.WriteLine("Debtors refreshed"), "Calendar");
            vForm.Shown += (s, e) =>
            {
                ((DateTimePicker)vForm.Controls.Find("DepartDatePicker", true)[0]).Value = DateTime.Today.AddDays(3);
                ((Button)vForm.Controls.Find("OKButton", true)[0]).PerformClick();
            };
            Application.Run(vForm);
            Semper.SdhReservation vSaved = vServer.LoadReservation(vRes.ReservationID);
            Console.WriteLine("Reservation " + vSaved.ReservationID + " saved for " + (vSaved.DateDeparture.Date - vSaved.DateArrival.Date).Days + " nights; logged: " + vServer.Activities[0].Text);
        }
    }
}
