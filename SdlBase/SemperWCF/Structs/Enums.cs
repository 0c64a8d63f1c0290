using System;

namespace SdlBase.SemperWCF.Structs
{
    /// <summary>The contract's enumerations under the name the SemperWCF code uses.</summary>
    public class Enums : SdlBase.Enums.SdlEnums
    {
    }
}
