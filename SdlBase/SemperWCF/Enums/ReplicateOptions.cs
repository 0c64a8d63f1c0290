using System;

namespace SdlBase.SemperWCF.Enums
{
    /// <summary>The options a user may be given the right to (SdlCache.MayExecuteOption).</summary>
    public enum ReplicateOptions { ReservationsChange }
}
