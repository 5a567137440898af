using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Velnonor.Ux.Controls
{
    /// <summary>
    ///  The BreadCrumb is a navigation component. This particular one makes the links in the following way:
    ///  FirstPage > SecondPage > CurrentPage
    ///
    ///     The `FirstPage` and `SecondPage` are links sending you to a different context
    ///     The `CurrendPage` is label only showing you the context
    ///
    ///  In other words it will show some hierarchy in the navigation.
    /// </summary>
    public class BreadCrumbControl : ItemsControl
    {
        /// <summary>
        /// Bound by the control's template to decide whether the back button is shown. The template
        /// must supply that behaviour; this class adds no logic.
        /// </summary>
        public static readonly DependencyProperty IsBackBtnAvailableProperty = DependencyProperty.Register(nameof(IsBackBtnAvailable),
                                                          typeof(bool), typeof(BreadCrumbControl), new UIPropertyMetadata(false));

        /// <summary>
        /// The command that the template's back button runs.
        /// </summary>
        public static readonly DependencyProperty BackBtnCommandProperty = DependencyProperty.Register(nameof(BackBtnCommand), typeof(ICommand),
                                                          typeof(BreadCrumbControl), new UIPropertyMetadata(null));

        /// <summary>
        /// The tooltip for the back button.
        /// </summary>
        public static readonly DependencyProperty BackBtnToolTipTextProperty = DependencyProperty.Register(nameof(BackBtnToolTipText),
                                                          typeof(string), typeof(BreadCrumbControl), new UIPropertyMetadata(null));

        /// <summary>
        /// Extra content that the template places beside the crumbs. It is typed as object, so any
        /// element or data can go here.
        /// </summary>
        public static readonly DependencyProperty ButtonsContentProperty = DependencyProperty.Register(nameof(ButtonsContent), typeof(object),
                    typeof(BreadCrumbControl), new PropertyMetadata());

        static BreadCrumbControl()
        {
            // The crumbs themselves are the ItemsControl items. Their layout comes from the style
            // keyed by this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BreadCrumbControl), new FrameworkPropertyMetadata(typeof(BreadCrumbControl)));
        }

        public bool IsBackBtnAvailable
        {
            get => (bool)GetValue(IsBackBtnAvailableProperty);
            set => SetValue(IsBackBtnAvailableProperty, value);
        }

        public ICommand BackBtnCommand
        {
            get => (ICommand)GetValue(BackBtnCommandProperty);
            set => SetValue(BackBtnCommandProperty, value);
        }

        public string BackBtnToolTipText
        {
            get => (string)GetValue(BackBtnToolTipTextProperty);
            set => SetValue(BackBtnToolTipTextProperty, value);
        }

        public object ButtonsContent
        {
            get => GetValue(ButtonsContentProperty);
            set => SetValue(ButtonsContentProperty, value);
        }
    }
}
