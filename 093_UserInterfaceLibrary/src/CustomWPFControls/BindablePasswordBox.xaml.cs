/*
 * Wraps a PasswordBox so its SecurePassword can be bound: each PasswordChanged event copies the
 * inner box's SecureString into the Password dependency property. Updates flow one way, so
 * assigning Password does not change what the box shows.
 */
using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace UserInterfaceLibrary.CustomWPFControls
{
    public partial class BindablePasswordBox : UserControl
    {
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof(SecureString),
              typeof(BindablePasswordBox), new PropertyMetadata(null));

        public SecureString Password
        {
            get => (SecureString)GetValue(PasswordProperty);
            set => SetValue(PasswordProperty, value);
        }
        public BindablePasswordBox()
        {
            InitializeComponent();
            PasswordBox.PasswordChanged += (object sender, RoutedEventArgs args) =>
            {
                Password = ((PasswordBox)sender).SecurePassword;
            };
        }
    }

}
