// Stand-in for the PayBay card payment terminals and their drivers: a terminal on a serial port
// (PayBayInterface) or on the network (SuhPayBayInterface, over the socket the suite keeps open).
// The terminals are devices that cannot be had here; this stand-in answers in-process. A charge
// is approved with a new card reference and kept in Charges, unless the card presented is
// declined (DeclineCards), which gives an empty reference. A tip the cardholder keys in on a
// socket terminal is DeviceTip. Whether a device is serial or socket is its row in SdlPaymentDevices.
using System.Collections.Generic;
using System.Net.Sockets;
using BelraBex;
using BelraBex.Enums;

namespace StandalonePOS
{
    public struct PayBayCharge
    {
        public int DeviceID;
        public decimal Amount;
        public string Reference;
    }

    public static class PayBayInterface
    {
        public static List<PayBayCharge> Charges { get; } = new List<PayBayCharge>();
        public static bool DeclineCards { get; set; }
        public static decimal DeviceTip { get; set; }

        public static int GetPaymentDeviceType(int pDeviceID)
        {
            return SdlCache.GetPaymentDeviceType(pDeviceID);
        }

        /// <summary>Charges the card on the serial terminal: its reference, or "" when declined.</summary>
        public static string StartTransaction(int pDeviceID, PayBayTransactionType pType, decimal pAmount, int pActiveUserID)
        {
            return DeclineCards ? "" : Charge(pDeviceID, pAmount);
        }

        internal static string Charge(int pDeviceID, decimal pAmount)
        {
            PayBayCharge charge = new PayBayCharge { DeviceID = pDeviceID, Amount = pAmount, Reference = "PB" + pDeviceID.ToString() + "-" + (Charges.Count + 1).ToString("000000") };
            Charges.Add(charge);
            return charge.Reference;
        }
    }

    public class SuhPayBayInterface
    {
        public Socket Handler { get; private set; }

        public SuhPayBayInterface(Socket pHandler)
        {
            Handler = pHandler;
        }

        /// <summary>
        /// Charges the transaction's amount on the socket terminal. Approved: the card reference,
        /// the amount paid (in the transaction's sign) and the tip keyed in. Declined: false and the
        /// terminal's message.
        /// </summary>
        public bool startTransaction(PayBayTransactionType pType, SdhTransaction pTran, out string pReference, out decimal pPaidAmount, out decimal pGratuityAmount)
        {
            pPaidAmount = pGratuityAmount = 0;
            if (PayBayInterface.DeclineCards)
            {
                pReference = "Card declined";
                return false;
            }
            pReference = PayBayInterface.Charge(pTran.PaymentDeviceID, System.Math.Abs(pTran.Amount) + PayBayInterface.DeviceTip);
            pPaidAmount = pTran.Amount;
            pGratuityAmount = PayBayInterface.DeviceTip;
            return true;
        }
    }
}
