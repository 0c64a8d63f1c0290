using System.Net.Sockets;
using BelraBex.Structs;

namespace BelraBex
{
    /// <summary>The open network connection to a card payment terminal that works over a socket.</summary>
    public class SocketConnection
    {
        private readonly PaymentDevice mDevice;

        public int DeviceID { get { return mDevice.DeviceID; } }
        public Socket Handler { get; private set; }

        public SocketConnection(PaymentDevice pDevice)
        {
            mDevice = pDevice;
            Connect();
        }

        /// <summary>Opens the connection anew; a terminal that does not answer leaves Handler unconnected.</summary>
        public void Connect()
        {
            if (Handler != null)
                Handler.Close();
            Handler = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                Handler.Connect(mDevice.IPAddress, mDevice.Port);
            }
            catch (SocketException e)
            {
                SBase.Utils.WriteLog("Payment device " + mDevice.DeviceID.ToString() + ": " + e.Message, SBase.Utils.LogType.EFT);
            }
        }
    }
}
