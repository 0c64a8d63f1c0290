using System;

namespace SdlBase.SemperWCF.Enums
{
    /// <summary>
    /// The activity categories under the name the SemperWCF.Enums code uses. They are the values of
    /// SdlEnums.ActivityCategory, so that AddActivity takes one type whichever name a caller uses.
    /// </summary>
    public static class ActivityCategory
    {
        public const global::SdlBase.Enums.SdlEnums.ActivityCategory Reservations = global::SdlBase.Enums.SdlEnums.ActivityCategory.Reservations;
    }
}
