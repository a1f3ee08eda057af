using System.Drawing;
using System.Windows.Forms;

namespace Syvara.Browser.Framework
{
    // The host of a strip being dragged: begin (grab point in strip coordinates), each move, drop.
    internal interface IDockPanelDragClient
    {
        void BeginDrag(Control control, Point startLocation);
        void UpdateDrag();
        void EndDrag();
    }
}
