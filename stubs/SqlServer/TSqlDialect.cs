// Stand-in for Microsoft SQL Server. The project's SQL is written in SQL Server's dialect (T-SQL);
// MariaDB stands in for the server, and this class rewrites the T-SQL forms that MariaDB lacks
// before a command runs, so that the project's SQL strings stay as they are written:
// (NOLOCK) hints, TOP n / DELETE TOP(n), ISNULL(a,b), several statements in one batch with no ';',
// and UPDATE alias SET ... FROM table alias JOIN ...
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace DatabaseHandlers
{
    internal static class TSqlDialect
    {
        private const RegexOptions cIgnore = RegexOptions.IgnoreCase;
        private static readonly string[] mStatementWords = { "SELECT", "INSERT", "UPDATE", "DELETE" };

        public static string Translate(string pSQL)
        {
            // String literals are set aside so that no rewrite touches their text.
            List<string> vLiterals = new List<string>();
            string vSQL = Regex.Replace(pSQL, @"'(?:[^']|'')*'", m => { vLiterals.Add(m.Value); return "\u0001" + (vLiterals.Count - 1) + "\u0001"; });

            vSQL = Regex.Replace(vSQL, @"\s*(WITH\s*)?\(\s*NOLOCK\s*\)", " ", cIgnore);
            vSQL = Regex.Replace(vSQL, @"\bISNULL\s*\(", "IFNULL(", cIgnore);

            List<string> vStatements = new List<string>();
            foreach (string vStatement in split(vSQL))
                vStatements.Add(updateFrom(top(vStatement)));
            vSQL = string.Join(";\n", vStatements);

            return Regex.Replace(vSQL, "\u0001(\\d+)\u0001", m => vLiterals[int.Parse(m.Groups[1].Value)]);
        }

        /// <summary>
        /// The statements of a batch: a new one starts at ';' or at a SELECT, INSERT, UPDATE or
        /// DELETE outside brackets, except a SELECT that feeds an INSERT or follows UNION.
        /// </summary>
        private static List<string> split(string pSQL)
        {
            List<string> vResult = new List<string>();
            int vDepth = 0, vStart = 0;
            string vFirst = null, vPrevious = null;
            bool vInsertSelect = false;
            for (int i = 0; i < pSQL.Length; i++)
            {
                char c = pSQL[i];
                if (c == '(') vDepth++;
                else if (c == ')') vDepth--;
                else if (c == ';' && vDepth == 0)
                {
                    add(vResult, pSQL.Substring(vStart, i - vStart));
                    vStart = i + 1; vFirst = null; vPrevious = null; vInsertSelect = false;
                }
                else if (char.IsLetter(c) && (i == 0 || !isWordChar(pSQL[i - 1])))
                {
                    int j = i;
                    while (j < pSQL.Length && isWordChar(pSQL[j])) j++;
                    string vWord = pSQL.Substring(i, j - i).ToUpperInvariant();
                    if (vDepth == 0)
                    {
                        if (System.Array.IndexOf(mStatementWords, vWord) >= 0 && vFirst != null)
                        {
                            bool vFeeds = vWord == "SELECT" && ((vFirst == "INSERT" && !vInsertSelect) || vPrevious == "UNION" || vPrevious == "ALL");
                            if (vFeeds)
                                vInsertSelect = true;
                            else
                            {
                                add(vResult, pSQL.Substring(vStart, i - vStart));
                                vStart = i; vFirst = null; vInsertSelect = false;
                            }
                        }
                        if (vFirst == null) vFirst = vWord;
                        vPrevious = vWord;
                    }
                    i = j - 1;
                }
            }
            add(vResult, pSQL.Substring(vStart));
            return vResult;
        }

        private static void add(List<string> pList, string pStatement)
        {
            if (pStatement.Trim().Length > 0)
                pList.Add(pStatement.Trim());
        }

        private static bool isWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '@';
        }

        /// <summary>TOP n becomes LIMIT n at the end of the query that holds it.</summary>
        private static string top(string pSQL)
        {
            Match vMatch;
            while ((vMatch = Regex.Match(pSQL, @"\b(SELECT|DELETE|UPDATE)(\s+)TOP\s*\(?\s*(\d+)\s*\)?\s*", cIgnore)).Success)
            {
                int vEnd = vMatch.Index + vMatch.Length, vDepth = 0;
                while (vEnd < pSQL.Length && vDepth >= 0)
                {
                    if (pSQL[vEnd] == '(') vDepth++;
                    else if (pSQL[vEnd] == ')') vDepth--;
                    if (vDepth >= 0) vEnd++;
                }
                pSQL = pSQL.Substring(0, vEnd).TrimEnd() + " LIMIT " + vMatch.Groups[3].Value + pSQL.Substring(vEnd);
                pSQL = pSQL.Substring(0, vMatch.Index) + vMatch.Groups[1].Value + " " + pSQL.Substring(vMatch.Index + vMatch.Length);
            }
            return pSQL;
        }

        /// <summary>
        /// UPDATE alias SET a=b FROM table alias JOIN ... WHERE ... becomes
        /// UPDATE table alias JOIN ... SET alias.a=b WHERE ...
        /// </summary>
        private static string updateFrom(string pSQL)
        {
            Match vHead = Regex.Match(pSQL, @"^UPDATE\s+(\w+)\s+SET\s+", cIgnore);
            if (!vHead.Success)
                return pSQL;
            int vFrom = findWord(pSQL, "FROM", vHead.Length);
            if (vFrom < 0)
                return pSQL;
            int vWhere = findWord(pSQL, "WHERE", vFrom);
            string vAlias = vHead.Groups[1].Value;
            string vSet = pSQL.Substring(vHead.Length, vFrom - vHead.Length);
            string vTables = vWhere < 0 ? pSQL.Substring(vFrom + 4) : pSQL.Substring(vFrom + 4, vWhere - vFrom - 4);
            StringBuilder vAssignments = new StringBuilder();
            foreach (string vAssignment in splitTopLevel(vSet, ','))
            {
                if (vAssignments.Length > 0) vAssignments.Append(", ");
                string vText = vAssignment.Trim();
                vAssignments.Append(vText.Substring(0, vText.IndexOf('=')).Contains(".") ? vText : vAlias + "." + vText);
            }
            return "UPDATE " + vTables.Trim() + " SET " + vAssignments + (vWhere < 0 ? "" : " " + pSQL.Substring(vWhere));
        }

        private static int findWord(string pSQL, string pWord, int pStart)
        {
            int vDepth = 0;
            for (int i = pStart; i < pSQL.Length; i++)
            {
                if (pSQL[i] == '(') vDepth++;
                else if (pSQL[i] == ')') vDepth--;
                else if (vDepth == 0 && string.Compare(pSQL, i, pWord, 0, pWord.Length, true) == 0
                    && (i == 0 || !isWordChar(pSQL[i - 1])) && (i + pWord.Length >= pSQL.Length || !isWordChar(pSQL[i + pWord.Length])))
                    return i;
            }
            return -1;
        }

        private static List<string> splitTopLevel(string pText, char pSeparator)
        {
            List<string> vParts = new List<string>();
            int vDepth = 0, vStart = 0;
            for (int i = 0; i < pText.Length; i++)
            {
                if (pText[i] == '(') vDepth++;
                else if (pText[i] == ')') vDepth--;
                else if (pText[i] == pSeparator && vDepth == 0)
                {
                    vParts.Add(pText.Substring(vStart, i - vStart));
                    vStart = i + 1;
                }
            }
            vParts.Add(pText.Substring(vStart));
            return vParts;
        }
    }
}
