/*
 * Searches the remote undesirables register and loads one entry's details, turning the service's
 * binary-serialized answers into display structures. SearchUndesirablesTable sends the search
 * criteria through GarletorCache.PMS2WEB, deserializes the returned entries and maps each to an
 * UndersiablesTable row. Its failures come back as a single row carrying the error message instead
 * of an exception. UndesirableMoreInfoLoad makes two downloads, contact details and register
 * details, and merges them into one DisplayUndesirableMoreInfo. Every deserialization goes through
 * RegisterBinder, which limits the types the bytes may name.
 */
using SBase;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using SPMS2CRS;
using System.Drawing;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO.Compression;

namespace BelraBex
{
    public class SearchUndesirables
    {
        /// <summary>
        /// Search criteria. SearchUndesirablesTable sends the names, identity and passport numbers,
        /// nationality name, offence description, category name and case number, but not CountryID
        /// or OffensiveCatID.
        /// </summary>
        public struct UndersirablesModel
        {
            public string Firstname { get; set; }
            public string Lastname { get; set; }
            public int CountryID { get; set; }
            public string NationalityName { get; set; }
            public string IdentityNo { get; set; }
            public string PassportNo { get; set; }  
            public int OffensiveCatID { get; set; }
            public string OffensiveCatName { get; set; }  
            public string CaseNumber { get; set; }
            public string OffenceDescription { get; set; }
        }

        /// <summary>
        /// The outcome attached to each result row, so a caller reads success and the message from
        /// the rows themselves.
        /// </summary>
        public struct ResponseTypeModel
        {
            public string ErrorMsg { get; set; }
            public bool Success { get; set; }
        }

        /// <summary>
        /// One display row of search results. Tag holds the entry's contact id, and DateReported is
        /// already formatted as a short date string.
        /// </summary>
        public struct UndersiablesTable
        {
            string _Name;
            string _Surname;
            string _Alias1;
            string _Alias2;
            string _Alias3;
            string _Alias4;
            string _Alias5;
            string _Category;
            string _Offence;
            string _VenueReporting;
            string _DateReported;
            string _CaseNumber;
            int _Tag;

            public SearchUndesirables.ResponseTypeModel Response;

            public string Name { get { return _Name; } set { _Name = value; } }
            public string Surname { get { return _Surname; } set { _Surname = value; } }
            public string Alias1 { get { return _Alias1; } set { _Alias1 = value; } }
            public string Alias2 { get { return _Alias2; } set { _Alias2 = value; } }
            public string Alias3 { get { return _Alias3; } set { _Alias3 = value; } }
            public string Alias4 { get { return _Alias4; } set { _Alias4 = value; } }
            public string Alias5 { get { return _Alias5; } set { _Alias5 = value; } }
            public string Category { get { return _Category; } set { _Category = value; } }
            public string Offence { get { return _Offence; } set { _Offence = value; } }
            public string VenueReporting { get { return _VenueReporting; } set { _VenueReporting = value; } }
            public string DateReported { get { return _DateReported; } set { _DateReported = value; } }
            public string CaseNumber { get { return _CaseNumber; } set { _CaseNumber = value; } }
            public int Tag { get { return _Tag; } set { _Tag = value; } }
        }

        /// <summary>
        /// Details shown for one entry. The FrontEnd photo strings are bitmap data URIs and the
        /// Changed flags mark which were filled. UndesirableMoreInfoLoad leaves the BackEnd
        /// bitmaps, ContactID, VenueID, VenueName and DateCreated unset.
        /// </summary>
        public struct DisplayUndesirableMoreInfo
        {
            // STRUCT VARIABLES
            public int BilkerID, ContactID, VenueID;
            public string CaseNumber, Offence;
            public string FirstName, LastName, IDNumber, PassPortNumber;
            public string VenueName, Alias1, Alias2, Alias3, Alias4, Alias5;
            public DateTime DateCreated;
            public string Category;
            public Bitmap Photo1BackEnd, Photo2BackEnd;
            public string Photo1FrontEnd, Photo2FrontEnd;
            public bool Photo1FrontEndChanged, Photo2FrontEndChanged;
            public string Nationality;
        }

        /// <summary>
        /// Always returns a list. It holds the matching rows, or is empty when the service call
        /// reports false or returns no entries, or holds one error row when offline or on any
        /// exception.
        /// </summary>
        public static List<UndersiablesTable> SearchUndesirablesTable(UndersirablesModel pParams)
        {
            List<UndersiablesTable> _Undesirables = new List<UndersiablesTable>();
            ResponseTypeModel response = new ResponseTypeModel();
            try
            {
                response.Success = false; // Initialize the Response

                if (Utils.IsConnectedToInternet())
                {
                    // The nationality name sent is replaced by the name of the country the cache
                    // returns for it.
                    GarletorCountry garletorCountry = GarletorCache.CountryGet(pParams.NationalityName);
                    pParams.NationalityName = garletorCountry.Name;

                    MemoryStream stream = null;
                    byte[] _bytes = null;

                    // On true, the service hands back the serialized entries in _bytes; on false,
                    // nothing is added and the empty list is returned.
                    if (GarletorCache.PMS2WEB.SearchBilkers(pParams.Firstname, pParams.Lastname, pParams.IdentityNo, pParams.PassportNo, pParams.NationalityName, pParams.OffenceDescription, pParams.OffensiveCatName, pParams.CaseNumber, out _bytes))
                    {
                        GarletorBilkers[] Bilkers = null;
                        stream = new MemoryStream(_bytes);
                        BinaryFormatter serializer = new BinaryFormatter();
                        serializer.Binder = new RegisterBinder();
                        // The bytes must hold a GarletorBilkers array; any other type named in
                        // them stops here with an exception from RegisterBinder.
                        Bilkers = (GarletorBilkers[])serializer.Deserialize(stream);
                        stream.Close();

                        if (Bilkers != null)
                        {
                            foreach (GarletorBilkers bilker in Bilkers)
                            {
                                UndersiablesTable table;
                                table = new UndersiablesTable();

                                table.Name = bilker.FirstName;
                                table.Surname = bilker.LastName;
                                table.Alias1 = bilker.Alias1;
                                table.Alias2 = bilker.Alias2;
                                table.Alias3 = bilker.Alias3;
                                table.Alias4 = bilker.Alias4;
                                table.Alias5 = bilker.Alias5;
                                table.Category = bilker.Category;
                                table.Offence = bilker.Offence;
                                table.VenueReporting = bilker.VenueName;
                                table.DateReported = bilker.DateCreated.ToShortDateString();
                                table.CaseNumber = bilker.CaseNumber;
                                table.Tag = bilker.Row_ContactID;
                                table.Response.ErrorMsg = "";
                                // Success is set once a row exists; the local response only feeds
                                // each row's copy.
                                response.Success = true;
                                table.Response.Success = response.Success;
                                _Undesirables.Add(table);
                            }
                        }
                    }
                }
                else
                {
                    // When offline, the list holds just this row, with Success false and the
                    // message to show.
                    UndersiablesTable table;
                    table = new UndersiablesTable();
                    table.Response.Success = false;
                    table.Response.ErrorMsg = "The server computer must be connected to the internet to use this functionality";
                    _Undesirables.Add(table);
                }
                return _Undesirables;
            }
            catch
            {
                // Any exception, such as a failed service call, a rejected type or a bad cast,
                // becomes this one error row. The exception itself is dropped, and any rows
                // already added stay ahead of it.
                UndersiablesTable table;
                table = new UndersiablesTable();
                table.Response.Success = false;
                table.Response.ErrorMsg = "Error communicating to server. If the problem persists, please contact Lordalia support"; 
                _Undesirables.Add(table);
            }
            return _Undesirables;
        }

        /// <summary>
        /// Fills what the two downloads provide. A download that reports false leaves its fields at
        /// their defaults, and any exception is rethrown wrapped.
        /// </summary>
        public static DisplayUndesirableMoreInfo UndesirableMoreInfoLoad(int pContactID)
        {
            try
            {
                MemoryStream stream = null;
                GarletorContact contact = null;
                GarletorBilkers bilker = null;

                DisplayUndesirableMoreInfo undesirableMoreInfo = new DisplayUndesirableMoreInfo();
                byte[] _bytes = null;

                if (GarletorCache.PMS2WEB.DownloadContactInfo(pContactID, out _bytes))
                {
                    stream = new MemoryStream(_bytes);
                    BinaryFormatter serializer = new BinaryFormatter();
                    serializer.Binder = new RegisterBinder();
                    contact = (GarletorContact)serializer.Deserialize(stream);
                    stream.Close();

                    // Null contact fields become empty strings so the display always gets text.
                    undesirableMoreInfo.FirstName                 = contact.FirstName == null                      ? "" : contact.FirstName;
                    undesirableMoreInfo.LastName                  = contact.LastName == null                       ? "" : contact.LastName;
                    undesirableMoreInfo.Nationality               = contact.Nationality == null                    ? "" : contact.Nationality;
                    undesirableMoreInfo.IDNumber                  = contact.IdentityNumber == null                 ? "" : contact.IdentityNumber;
                    undesirableMoreInfo.PassPortNumber            = contact.PassPortNumber == null                 ? "" : contact.PassPortNumber;
                }

                // _bytes is reused for the second download, which does not depend on the first.
                if (GarletorCache.PMS2WEB.DownloadBilkerInfo(pContactID, out _bytes))
                {
                    stream = new MemoryStream(_bytes);
                    BinaryFormatter serializer = new BinaryFormatter();
                    serializer.Binder = new RegisterBinder();
                    bilker = (GarletorBilkers)serializer.Deserialize(stream);
                    stream.Close();

                    // A null entry discards everything by returning a blank struct, including the
                    // contact fields already filled.
                    if (bilker == null )
                        return new DisplayUndesirableMoreInfo();

                    if (bilker.Photo1 != null)
                    {
                        // The bitmap is saved as BMP and base-64 encoded, then prefixed into a
                        // data URI that a page can show directly.
                        undesirableMoreInfo.Photo1FrontEnd = bilker.Photo1 == null ? "" : bilker.Photo1.ToBase64String();

                        undesirableMoreInfo.Photo1FrontEnd = string.IsNullOrEmpty(undesirableMoreInfo.Photo1FrontEnd) ? "" : "data:image/bmp;base64," + undesirableMoreInfo.Photo1FrontEnd;
                            // The flag is set whenever the photo exists, marking the string as
                            // filled.
                            undesirableMoreInfo.Photo1FrontEndChanged  = true;
                    }
                    if (bilker.Photo2 != null)
                    {
                        undesirableMoreInfo.Photo2FrontEnd = bilker.Photo2 == null ? "" : bilker.Photo2.ToBase64String();

                        undesirableMoreInfo.Photo2FrontEnd = string.IsNullOrEmpty(undesirableMoreInfo.Photo2FrontEnd) ? "" : "data:image/bmp;base64," + undesirableMoreInfo.Photo2FrontEnd;
                            undesirableMoreInfo.Photo2FrontEndChanged  = true;
                    }

                    // Alias and entry fields are copied as they come, so unlike the contact fields
                    // they may be null.
                    undesirableMoreInfo.Alias1 = bilker.Alias1;
                    undesirableMoreInfo.Alias2 = bilker.Alias2;
                    undesirableMoreInfo.Alias3 = bilker.Alias3;
                    undesirableMoreInfo.Alias4 = bilker.Alias4;
                    undesirableMoreInfo.Alias5 = bilker.Alias5;
                    undesirableMoreInfo.CaseNumber = bilker.CaseNumber;
                    undesirableMoreInfo.Category = bilker.Category;
                    undesirableMoreInfo.Offence = bilker.Offence;
                    undesirableMoreInfo.BilkerID = bilker.BilkerID;
                }
                return undesirableMoreInfo;
            }
            catch(Exception e)
            {
                // The message carries the full text of the cause, stack trace included, after the
                // support notice.
                throw new Exception("Error communicating to server. If the problem persists, please contact Lordalia support. \r\n\r\n" + e.ToString(), e);

            }

        }

        /// <summary>Lets the register's answers hold only the register's own types, so no other
        /// type named in the bytes is made.</summary>
        private sealed class RegisterBinder : SerializationBinder
        {
            /// <summary>
            /// The only types the answers may hold: entries, entry arrays, contacts and bitmaps.
            /// </summary>
            private static readonly Type[] mTypes = { typeof(GarletorBilkers), typeof(GarletorBilkers[]), typeof(GarletorContact), typeof(Bitmap) };

            public override Type BindToType(string pAssemblyName, string pTypeName)
            {
                foreach (Type _type in mTypes)
                {
                    // A type matches on its full name and the simple name of its assembly, so the
                    // assembly version and culture named in the stream do not matter.
                    if (_type.FullName == pTypeName && _type.Assembly.GetName().Name == new AssemblyName(pAssemblyName).Name)
                        return _type;
                }
                // Anything else throws, which aborts Deserialize. The search turns that into its
                // error row, and the details load rethrows it wrapped.
                throw new SerializationException("The register sent an unexpected type: " + pTypeName);
            }
        }
    }
}
