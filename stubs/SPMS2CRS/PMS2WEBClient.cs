// Stand-in for the web service of the undesirables register (SPMS2CRS, reached through
// GarletorCache.PMS2WEB). The register's server cannot be had: this client holds the register's
// records in memory and answers as the service does, with BinaryFormatter payloads of
// GarletorBilkers[], GarletorContact and GarletorBilkers, filtered by the search fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using BelraBex;

namespace SPMS2CRS
{
    public class PMS2WEBClient
    {
        /// <summary>The register's entries.</summary>
        public List<GarletorBilkers> Bilkers { get; } = new List<GarletorBilkers>();

        /// <summary>The contacts the entries belong to (GarletorBilkers.Row_ContactID).</summary>
        public List<GarletorContact> Contacts { get; } = new List<GarletorContact>();

        public bool SearchBilkers(string pFirstName, string pLastName, string pIdentityNo, string pPassportNo, string pNationality, string pOffenceDescription, string pOffenceCategory, string pCaseNumber, out byte[] pData)
        {
            GarletorBilkers[] _found = Bilkers.Where(b =>
            {
                GarletorContact _contact = Contacts.FirstOrDefault(c => c.ContactID == b.Row_ContactID) ?? new GarletorContact();
                return contains(b.FirstName, pFirstName) && contains(b.LastName, pLastName)
                    && contains(_contact.IdentityNumber, pIdentityNo) && contains(_contact.PassPortNumber, pPassportNo)
                    && contains(_contact.Nationality, pNationality) && contains(b.Offence, pOffenceDescription)
                    && contains(b.Category, pOffenceCategory) && contains(b.CaseNumber, pCaseNumber);
            }).ToArray();
            pData = serialize(_found);
            return true;
        }

        public bool DownloadContactInfo(int pContactID, out byte[] pData)
        {
            GarletorContact _contact = Contacts.FirstOrDefault(c => c.ContactID == pContactID);
            pData = _contact == null ? null : serialize(_contact);
            return _contact != null;
        }

        public bool DownloadBilkerInfo(int pContactID, out byte[] pData)
        {
            GarletorBilkers _bilker = Bilkers.FirstOrDefault(b => b.Row_ContactID == pContactID);
            pData = _bilker == null ? null : serialize(_bilker);
            return _bilker != null;
        }

        private static bool contains(string pValue, string pSearch)
        {
            return string.IsNullOrEmpty(pSearch) || (pValue ?? "").IndexOf(pSearch, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static byte[] serialize(object pValue)
        {
            using (MemoryStream _stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(_stream, pValue);
                return _stream.ToArray();
            }
        }
    }
}
