using System;
using System.Collections.Generic;

namespace SdlBase.SemperWCF
{
    /// <summary>A parameter of SQL sent to the service.</summary>
    public class DBParam
    {
        public string Name { get; set; }
        public System.Data.DbType DBType { get; set; }
        public object Value { get; set; }
    }
}
