/*
 * Code-behind for the data folder window, which only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows;

namespace UserInterfaceLibrary.Dialog
{
    /// <summary>
    /// Interaction logic for SetDataFolderView.xaml
    /// </summary>
    public partial class SetDataFolderView : Window
    {
        #region CONSTRUCTORS

        public SetDataFolderView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
