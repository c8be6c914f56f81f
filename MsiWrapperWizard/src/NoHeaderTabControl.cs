using System;
using System.Windows.Forms;

internal sealed class NoHeaderTabControl : TabControl
{
    protected override void WndProc(ref Message m)
    {
        // Hide the tab headers at run time (TCM_ADJUSTRECT)
        if (m.Msg == 0x1328 && !this.DesignMode)
        {
            m.Result = new IntPtr(1);
            return;
        }
        
        base.WndProc(ref m);
    }
}
