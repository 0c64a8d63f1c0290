/*
 * Carries one register entry between the undesirables web service and this program. The
 * [Serializable] attribute lets BinaryFormatter rebuild it from the service's bytes, and
 * SearchUndesirables copies its fields into display rows.
 */
using System;
using System.Drawing;

namespace BelraBex
{
    /// <summary>An entry of the undesirables register, as its web service sends it.</summary>
    [Serializable]
    public class GarletorBilkers
    {
        public int BilkerID { get; set; }
        /// <summary>
        /// SearchUndesirablesTable copies this into UndersiablesTable.Tag, so a chosen row keeps
        /// this id.
        /// </summary>
        public int Row_ContactID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Alias1 { get; set; }
        public string Alias2 { get; set; }
        public string Alias3 { get; set; }
        public string Alias4 { get; set; }
        public string Alias5 { get; set; }
        public string Category { get; set; }
        public string Offence { get; set; }
        public string VenueName { get; set; }
        public string CaseNumber { get; set; }
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// UndesirableMoreInfoLoad turns these into bitmap data URIs for display; Bitmap is one of
        /// the types RegisterBinder admits.
        /// </summary>
        public Bitmap Photo1 { get; set; }
        public Bitmap Photo2 { get; set; }
    }
}
