/*
 * Loads and saves selling options held in GarletorPOSComments, each row pairing a comment text
 * with a price, quantity, group, product and online description. LoadAll reads every row, active
 * or not, ordered by GroupID. Save inserts or updates one option and then replaces
 * GarletorCache.SellingOptions with a fresh LoadAll, so the cache reflects the write.
 */
using DatabaseHandlers.DatabaseInterface;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;

namespace BelraBex
{
    public class SellingOptions
    {
        int mCommentID;
        string mComment;
        bool mIsActive;
        decimal mPrice;
        /// <summary>
        /// Stored as decimal although LoadAll reads the column as an int.
        /// </summary>
        decimal mQuantity;
        int mGroupID;
        int mProductID;
        string mOnlineModifierDescription;

        public int CommentID { get { return mCommentID; } set { mCommentID = value; } }
        public string Comment { get { return mComment; } set { mComment = value; } }
        public bool IsActive { get { return mIsActive; } set { mIsActive = value; } }
        public decimal Price { get { return mPrice; } set { mPrice = value; } }
        public decimal Quantity { get { return mQuantity; } set { mQuantity = value; } }
        public int GroupID { get { return mGroupID; } set { mGroupID = value; } }
        public int ProductID { get { return mProductID; } set { mProductID = value; } }
        public string OnlineModifierDescription { get { return mOnlineModifierDescription; } set { mOnlineModifierDescription = value; } }

        public static List<SellingOptions> LoadAll()
        {
            string _sql;
            List<SellingOptions> _options = new List<SellingOptions>();
            try
            {
                // The column order here fixes the reader indexes 0 to 7 used below.
                _sql = "SELECT POSCommentID,POSComment,IsActive,Price,Quantity,GroupID ,ProductID,OnlineModifierDescription FROM GarletorPOSComments ORDER BY GroupID";
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand(_sql, null);
                    using (DbDataReader _reader = database.ExecuteReader())
                    {
                        while (_reader.Read())
                        {
                            SellingOptions _option = new SellingOptions();
                            _option.CommentID = database.SQLGetId(_reader, 0);
                            _option.Comment = database.SQLGetString(_reader, 1);
                            // IsActive and Quantity are read straight from the reader instead of
                            // through the database helpers, so they rely on the columns being a
                            // boolean and an int; the int converts implicitly to the decimal
                            // property.
                            _option.IsActive = _reader.GetBoolean(2);
                            _option.Price = database.SQLGetDecimal(_reader, 3);
                            _option.Quantity = _reader.GetInt32(4);
                            _option.GroupID = database.SQLGetId(_reader, 5);
                            _option.ProductID = database.SQLGetId(_reader, 6);
                            _option.OnlineModifierDescription = database.SQLGetString(_reader, 7);
                            _options.Add(_option);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("Could not load Modifiers!", e);
            }
            return _options;
        }

        public bool Save()
        {
            bool _saved = false;
            string _sql;
            // A non-positive ID marks an unsaved option: it gets the next GarletorPOSComments
            // sequence value, stored in the field before the insert so the object carries its key
            // afterwards.
            if (mCommentID <= 0)
            {
                mCommentID = GarletorSequence.GetNextValue("GarletorPOSComments");
                // Price and Quantity use the invariant culture so the decimal separator is always
                // a dot; under a comma culture, 2.5 would otherwise render as 2,5 and split into
                // two SQL values.
                _sql = "INSERT INTO GarletorPOSComments (POSCommentID,POSComment,IsActive,Price,Quantity,GroupID,ProductID,OnlineModifierDescription) VALUES (" + SBase.Utils.SQLSetIdStr(mCommentID) + "," + SBase.Utils.SQLString(mComment, false) + "," + DatabaseHandlers.DatabaseHandler.SQLBoolean(mIsActive) + "," + mPrice.ToString(CultureInfo.InvariantCulture) + "," + mQuantity.ToString(CultureInfo.InvariantCulture) + "," + SBase.Utils.SQLSetIdStr(mGroupID) + "," + SBase.Utils.SQLSetIdStr(mProductID) + "," + SBase.Utils.SQLString(mOnlineModifierDescription, false) +")";
            }
            else
            {
                _sql = "UPDATE GarletorPOSComments SET POSComment=" + SBase.Utils.SQLString(mComment,false) + ",IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mIsActive) + ",Price=" + mPrice.ToString(CultureInfo.InvariantCulture) + 
                    ",Quantity=" + mQuantity.ToString(CultureInfo.InvariantCulture) + ",GroupID=" + SBase.Utils.SQLSetIdStr(mGroupID) + ",ProductID=" + SBase.Utils.SQLSetIdStr(mProductID) + ",OnlineModifierDescription=" + SBase.Utils.SQLString(mOnlineModifierDescription, false) + 
                    " WHERE POSCommentID=" + mCommentID.ToString();
            }

            try
            {
                using (IDatabase database = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    database.CreateCommand(_sql, null);
                    // True when at least one row was affected; an UPDATE for an ID with no
                    // matching row returns false.
                    _saved = (database.ExecuteNonQuery() > 0);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Error saving Modifier!", e);
            }
            // The cache is reloaded whether or not a row changed, but not when the write threw; a
            // LoadAll failure here also reaches the caller.
            GarletorCache.SellingOptions = SellingOptions.LoadAll();
            return _saved;
        }
    }
}
