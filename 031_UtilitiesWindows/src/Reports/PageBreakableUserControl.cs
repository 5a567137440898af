/*
 * Pairs a report control with a flag that tells the report renderers to start a new page at that
 * control.
 */
using System.Windows.Controls;

namespace UtilitiesWindows.Reports
{
    public class PageBreakableUserControl
    {
        public UserControl Control { get; }
        public bool PageBreakBefore { get; }

        public PageBreakableUserControl(UserControl userControl, bool pageBreakBefore)
        {
            Control = userControl;
            PageBreakBefore = pageBreakBefore;
        }
    }
}
