/*
 * UserControl whose only state is the State dependency property, a SuccessState value that
 * defaults to SuccessState.Fail. AffectsRender makes the control redraw whenever State changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace UserInterfaceLibrary.CustomWPFControls
{
    /// <summary>
    /// SuccessWithLoadingControl.xaml 的交互逻辑
    /// </summary>
    public partial class SuccessWithLoadingControl : UserControl
    {
        public SuccessState State
        {
            get => (SuccessState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }
        public SuccessWithLoadingControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Declared after the wrapper, which only reads it once an instance exists.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State", typeof(SuccessState), typeof(SuccessWithLoadingControl),
            new FrameworkPropertyMetadata(SuccessState.Fail, FrameworkPropertyMetadataOptions.AffectsRender));
    }
}
