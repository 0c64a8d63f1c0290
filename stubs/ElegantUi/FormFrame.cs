// Stand-in for Elegant.Ui, a commercial control library that is not served: only the parts of its
// skinned form frame that the suite names, as plain controls.
using System;
using System.Windows.Forms;

namespace Elegant.Ui
{
    public class FormFrame : Control { }
    public class FormFrameCaption : Control { }
    public class FormFrameCaptionButtonStrip : Control { }
    public class FormFrameCaptionCloseButton : Control { }
    public class FormFrameCaptionMaximizeButton : Control { }
    public class FormFrameCaptionMinimizeButton : Control { }
}
