using System;

namespace BelraBex
{
    [Serializable]
    public partial class GarletorContact
    {
        public int ContactID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Nationality { get; set; }
        public string IdentityNumber { get; set; }
        public string PassPortNumber { get; set; }
    }
}
