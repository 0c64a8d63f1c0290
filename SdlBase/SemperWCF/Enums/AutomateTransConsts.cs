using System;

namespace SdlBase.SemperWCF.Enums
{
    /// <summary>When a venue makes the stay's charges: not by itself, or whenever a reservation is saved.</summary>
    public enum AutomateTransConsts { None, AutomateWhenSaving }
}
