using System;

namespace SdlBase.SemperWCF.Structs
{
    /// <summary>The service's answer to a check: Result, and the reason to show the user.</summary>
    public struct ResponseStruct
    {
        public bool Result;
        public string MessageText;
    }
}
