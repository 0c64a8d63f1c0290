/*
 * Builds a terminal's category-to-storage-area map from SxTerminalCategories. Load is a static
 * factory: it creates the instance, fills CategoryStoragePrinterList with one entry per linked row
 * in the order the database returns them, and hands the instance back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using BelraBex.Structs;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>A POS terminal's settings: which storage area serves each product category.</summary>
    public class SdhTerminals
    {
        public List<CategoryStoragePrinter> CategoryStoragePrinterList { get; set; } = new List<CategoryStoragePrinter>();

        /// <summary>
        /// Returns a new instance, never null; a terminal without rows gives an empty list. Only
        /// CategoryID and StorageAreaID are set on each entry, and a database failure is rethrown
        /// with the terminal id.
        /// </summary>
        public static SdhTerminals Load(int pTerminalID)
        {
            SdhTerminals _terminal = new SdhTerminals();
            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand("SELECT CategoryID,StorageAreaID FROM SxTerminalCategories WHERE TerminalID=@TerminalID", null);
                    database.AddParameter("@TerminalID", DbType.Int32, pTerminalID, ParameterDirection.Input);
                    using (DbDataReader _reader = database.ExecuteReader())
                    {
                        while (_reader.Read())
                            _terminal.CategoryStoragePrinterList.Add(new CategoryStoragePrinter { CategoryID = database.SQLGetId(_reader, 0), StorageAreaID = database.SQLGetId(_reader, 1) });
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not load terminal " + pTerminalID.ToString(), e);
            }
            return _terminal;
        }
    }
}
