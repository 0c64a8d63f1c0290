using System;
using System.Drawing;

namespace SdlBase.LordaliaWCF
{
    /// <summary>A stored image, such as the venue's logo.</summary>
    public class SdlImage
    {
        public int ImageID { get; set; }
        public Bitmap Image { get; set; }
    }
}
