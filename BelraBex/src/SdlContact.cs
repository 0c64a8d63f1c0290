using System.Data;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>The contact under the name the imports use.</summary>
    public class SdlContact : GarletorContact
    {
        public SdlContact()
        {
        }

        public SdlContact(int pContactID) : base(pContactID)
        {
        }

        /// <summary>
        /// The active contact (other than pContactID) with these first and last names, and with the
        /// ID number and e-mail address when they are given (the newest if several match); a new
        /// contact (ID -1) when none matches, null when both names are blank.
        /// </summary>
        public static SdlContact GuestExists(int pContactID, string pFirstname, string pLastname, string pIDNumber, string pEmailAddress)
        {
            if (string.IsNullOrEmpty(pFirstname) && string.IsNullOrEmpty(pLastname))
                return null;
            using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                database.CreateCommand("SELECT TOP 1 ContactID FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) +
                    " AND ISNULL(Firstname,'')=@Firstname AND ISNULL(Lastname,'')=@Lastname AND ContactID<>@ContactID" + (string.IsNullOrEmpty(pIDNumber) ? "" : " AND IDNo=@IDNo") +
                    (string.IsNullOrEmpty(pEmailAddress) ? "" : " AND EmailAddress=@EmailAddress") + " ORDER BY ContactID DESC", null);
                database.AddParameter("@Firstname", DbType.String, pFirstname ?? "", ParameterDirection.Input);
                database.AddParameter("@Lastname", DbType.String, pLastname ?? "", ParameterDirection.Input);
                database.AddParameter("@ContactID", DbType.Int32, pContactID, ParameterDirection.Input);
                database.AddParameter("@IDNo", DbType.String, pIDNumber, ParameterDirection.Input);
                database.AddParameter("@EmailAddress", DbType.String, pEmailAddress, ParameterDirection.Input);
                using (DbDataReader _reader = database.ExecuteReader())
                {
                    return new SdlContact(_reader.Read() ? database.SQLGetId(_reader, 0) : -1);
                }
            }
        }
    }
}
