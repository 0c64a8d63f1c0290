/*
 * Loads one POS tab's closed flag and separator positions from SdPosTabs into the instance. Load
 * returns false without changing anything when the id has no row. Otherwise it parses the stored
 * comma list of row indexes into SeparatorIndexes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>A POS table or tab (SdPosTabs).</summary>
    public class SdhPosTab
    {
        /// <summary>
        /// This stays -1 until a successful Load sets the real id.
        /// </summary>
        public int PosTabID { get; set; } = -1;
        public bool Closed { get; set; }
        /// <summary>The display rows after which a separator is shown (a comma list in SdPosTabs).</summary>
        public List<int> SeparatorIndexes { get; set; } = new List<int>();

        public bool Load(int pPosTabID)
        {
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand("SELECT IsClosed,SeparatorIndexes FROM SdPosTabs WHERE PosTabID=@PosTabID", null);
                    database.AddParameter("@PosTabID", DbType.Int32, pPosTabID, ParameterDirection.Input);
                    using (DbDataReader _reader = database.ExecuteReader())
                    {
                        // A missing row is reported as false, not as an error, and the properties
                        // keep their earlier values.
                        if (!_reader.Read())
                            return false;
                        PosTabID = pPosTabID;
                        Closed = database.SQLGetBoolean(_reader, 0);
                        // "3,7" becomes [3, 7]. Empty entries are dropped, so an empty string or
                        // "3,,7" parses, but a non-numeric entry makes int.Parse throw, which the
                        // catch wraps with the tab id.
                        SeparatorIndexes = database.SQLGetString(_reader, 1).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not load POS tab " + pPosTabID.ToString(), e);
            }
        }
    }
}
