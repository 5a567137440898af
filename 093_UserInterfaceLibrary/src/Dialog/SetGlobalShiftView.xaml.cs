/*
 * Code-behind for the global shift window, which only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows;

namespace UserInterfaceLibrary.Dialog
{
    /// <summary>
    /// Interaction logic for SetGlobalShiftView.xaml
    /// </summary>
    public partial class SetGlobalShiftView : Window
    {
        #region CONSTRUCTORS

        public SetGlobalShiftView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
