// Stand-in for the remote reservation service and its client (RemoteReservations): the remote
// system is reached over the network and cannot be had here. This stand-in keeps what it is
// given: whether the remote system is active (Active) and its debtor accounts (Accounts, number
// to name), and hands them out as the client would.
using System.Collections.Generic;
using System.Linq;
using BelraBex.Enums;
using BelraBex.Structs;

namespace RemoteReservations
{
    public interface IRemoteReservations
    {
        RemoteResSystem SystemType { get; }
        bool IsActive();
    }

    public class RemoteReservationsWrapper
    {
        /// <summary>The remote reservation system the venue works with.</summary>
        public static IRemoteReservations GetRemoteReservations()
        {
            return new SemperRemoteReservations();
        }
    }

    public class SemperRemoteReservations : IRemoteReservations
    {
        public static bool Active { get; set; }
        public static Dictionary<string, string> Accounts { get; } = new Dictionary<string, string>();

        public RemoteResSystem SystemType { get { return RemoteResSystem.Semper; } }

        public bool IsActive()
        {
            return Active;
        }

        /// <summary>The remote debtor accounts, each as a POSRemoteResAccount (the one T the POS asks for).</summary>
        public List<T> GetRemoteAccounts<T>()
        {
            return Accounts.Select(a => (T)(object)new POSRemoteResAccount { AccountNumber = a.Key, AccountName = a.Value }).ToList();
        }
    }
}
