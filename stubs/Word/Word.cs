// Stand-in for Microsoft.Office.Interop.Word: Word is a host program that cannot run here. Only the
// members that DorraVan's BookmarkClass calls are kept, with what a test needs to lay out a template
// and read the result: the document's body text and tables of cells, with bookmarks at places in
// either, and one selection, where InsertAfter writes and which grows over what it wrote. As in
// Word, moving right by a cell goes to the next cell (from the last cell of a row to the first of
// the next, and past the end of the table into a new row), and InsertRowsBelow selects the rows it
// inserts, so that the next move lands in the first cell of the first of them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    public enum WdUnits { wdCell = 12 }

    public enum WdMovementType { wdMove = 0 }

    public class Application
    {
        public Document ActiveDocument { get; set; } = new Document("");

        public Selection Selection { get { return ActiveDocument.Selection; } }
    }

    public class Document
    {
        internal readonly StringBuilder mText;

        public Document(string pText)
        {
            mText = new StringBuilder(pText);
            Bookmarks = new Bookmarks(this);
            Selection = new Selection(this);
        }

        /// <summary>The body text; paragraphs end in "\r".</summary>
        public string Text { get { return mText.ToString(); } }

        public Bookmarks Bookmarks { get; }
        internal Selection Selection { get; }
    }

    public class Table
    {
        internal readonly List<StringBuilder[]> mRows = new List<StringBuilder[]>();

        public Table(int pRows, int pColumns)
        {
            Columns = pColumns;
            InsertRows(0, pRows);
        }

        public int Columns { get; }
        public int Rows { get { return mRows.Count; } }

        /// <summary>The text of a cell, counted from 1 as in Word.</summary>
        public string Cell(int pRow, int pColumn)
        {
            return mRows[pRow - 1][pColumn - 1].ToString();
        }

        internal void InsertRows(int pIndex, int pCount)
        {
            for (int i = 0; i < pCount; i++)
            {
                mRows.Insert(pIndex, Enumerable.Range(0, Columns).Select(c => new StringBuilder()).ToArray());
            }
        }
    }

    /// <summary>A named place: an offset in the body text, or in a cell of a table.</summary>
    public class Bookmark
    {
        private readonly Document mDocument;

        internal Bookmark(Document pDocument, string pName, int pStart, Table pTable, int pRow, int pColumn)
        {
            mDocument = pDocument;
            Name = pName;
            Start = pStart;
            Table = pTable;
            Row = pRow;
            Column = pColumn;
        }

        public string Name { get; }
        internal int Start { get; set; }
        internal Table Table { get; }
        internal int Row { get; }
        internal int Column { get; }

        public void Select()
        {
            mDocument.Selection.moveTo(this);
        }
    }

    public class Bookmarks : IEnumerable<Bookmark>
    {
        private readonly Document mDocument;
        private readonly List<Bookmark> mList = new List<Bookmark>();

        internal Bookmarks(Document pDocument)
        {
            mDocument = pDocument;
        }

        /// <summary>A bookmark at an offset of the body text.</summary>
        public Bookmark Add(string pName, int pStart)
        {
            return add(new Bookmark(mDocument, pName, pStart, null, 0, 0));
        }

        /// <summary>A bookmark at the start of a cell (row and column counted from 1).</summary>
        public Bookmark Add(string pName, Table pTable, int pRow, int pColumn)
        {
            return add(new Bookmark(mDocument, pName, 0, pTable, pRow, pColumn));
        }

        private Bookmark add(Bookmark pBookmark)
        {
            mList.Add(pBookmark);
            return pBookmark;
        }

        public IEnumerator<Bookmark> GetEnumerator()
        {
            return mList.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Selection
    {
        private readonly Document mDocument;
        private Bookmark mBookmark;
        private Table mTable;
        private int mRow, mColumn, mEnd;
        private bool mRowSelected;

        internal Selection(Document pDocument)
        {
            mDocument = pDocument;
        }

        internal void moveTo(Bookmark pBookmark)
        {
            mBookmark = pBookmark;
            mTable = pBookmark.Table;
            mRow = pBookmark.Row;
            mColumn = pBookmark.Column;
            mEnd = pBookmark.Start;
            mRowSelected = false;
        }

        /// <summary>Writes the text at the end of the selection, which then takes it in.</summary>
        public void InsertAfter(string Text)
        {
            if (mTable == null)
            {
                mDocument.mText.Insert(mEnd, Text);
                foreach (Bookmark lBookmark in mDocument.Bookmarks)
                {
                    if (lBookmark != mBookmark && lBookmark.Table == null && lBookmark.Start >= mEnd)
                    {
                        lBookmark.Start += Text.Length;
                    }
                }
            }
            else
            {
                mRowSelected = false;
                mTable.mRows[mRow - 1][mColumn - 1].Insert(mEnd, Text);
            }
            mEnd += Text.Length;
        }

        /// <summary>Moves Count cells to the right (Unit wdCell, Extend wdMove); gives the cells moved.</summary>
        public int MoveRight(ref object Unit, ref object Count, ref object Extend)
        {
            if (!(Unit is WdUnits) || (WdUnits)Unit != WdUnits.wdCell || mTable == null)
            {
                throw new InvalidOperationException("Only a move by cell inside a table is kept");
            }
            int lCount = Convert.ToInt32(Count);
            for (int i = 0; i < lCount; i++)
            {
                if (mRowSelected)
                {
                    mColumn = 1;
                    mRowSelected = false;
                    continue;
                }
                if (++mColumn > mTable.Columns)
                {
                    mColumn = 1;
                    if (++mRow > mTable.Rows) { mTable.InsertRows(mTable.Rows, 1); }
                }
            }
            mEnd = mTable.mRows[mRow - 1][mColumn - 1].Length;
            return lCount;
        }

        /// <summary>Inserts rows below the selected row and selects the first of them.</summary>
        public void InsertRowsBelow(ref object NumRows)
        {
            if (mTable == null)
            {
                throw new InvalidOperationException("The selection is not in a table");
            }
            mTable.InsertRows(mRow, Convert.ToInt32(NumRows));
            mRow++;
            mColumn = 1;
            mEnd = 0;
            mRowSelected = true;
        }
    }
}
