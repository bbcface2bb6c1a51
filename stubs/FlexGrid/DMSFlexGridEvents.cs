// Stand-in for the MSFlexGrid ActiveX control's event arguments (AxMSFlexGridLib), which cannot be had
// here.

namespace AxMSFlexGridLib
{
    public delegate void DMSFlexGridEvents_KeyPressEventHandler(object sender, DMSFlexGridEvents_KeyPressEvent e);

    public delegate void DMSFlexGridEvents_MouseUpEventHandler(object sender, DMSFlexGridEvents_MouseUpEvent e);

    /// <summary>
    /// A character typed in the grid.
    /// </summary>
    public class DMSFlexGridEvents_KeyPressEvent
    {
        public short keyAscii;

        public DMSFlexGridEvents_KeyPressEvent(short keyAscii)
        {
            this.keyAscii = keyAscii;
        }
    }

    /// <summary>
    /// A mouse button released over the grid: 1 left, 2 right, 4 middle.
    /// </summary>
    public class DMSFlexGridEvents_MouseUpEvent
    {
        public short button;

        public DMSFlexGridEvents_MouseUpEvent(short button)
        {
            this.button = button;
        }
    }
}
