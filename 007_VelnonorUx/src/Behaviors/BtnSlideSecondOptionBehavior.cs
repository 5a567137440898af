/*
 * An attached behavior that slides a secondary part of a Button into view on mouse over and back
 * out on mouse leave. The Button's template must contain parts named PART_SecondaryBtnBorder and
 * PART_SecondaryBtnColumn. Changing OnMouseOverShowSecondOption on a Button only subscribes to
 * SizeChanged. The first size change measures the button, builds an enter storyboard and a leave
 * storyboard, and stores them on the button through two private attached properties; only then are
 * MouseEnter and MouseLeave subscribed. The mouse handlers just start the stored storyboard, so
 * the slide distance is fixed by the width seen at that first size change.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Velnonor.Ux.Animations;

namespace Velnonor.Ux.Behaviors
{
    [ExcludeFromCodeCoverage]
    public class BtnSlideSecondOptionBehavior
    {
        /// <summary>
        /// Any change of this value on a Button, to true or to false, runs
        /// OnOnMouseOverShowSecondOption; that callback does not look at the new value.
        /// </summary>
        public static readonly DependencyProperty OnMouseOverShowSecondOptionProperty =
            DependencyProperty.RegisterAttached("OnMouseOverShowSecondOption", typeof(bool), typeof(BtnSlideSecondOptionBehavior), new PropertyMetadata(false, OnOnMouseOverShowSecondOption));

        public static bool GetOnMouseOverShowSecondOption(DependencyObject obj) => (bool)obj.GetValue(OnMouseOverShowSecondOptionProperty);

        public static void SetOnMouseOverShowSecondOption(DependencyObject obj, bool value) => obj.SetValue(OnMouseOverShowSecondOptionProperty, value);

        /// <summary>
        /// Per-button cache of the storyboard built in control_SizeChanged and started by
        /// control_MouseEnter; it stays null until the template parts have been found.
        /// </summary>
        private static readonly DependencyProperty MouseEnterStoryBoardProperty =
            DependencyProperty.RegisterAttached("MouseEnterStoryBoard", typeof(Storyboard), typeof(BtnSlideSecondOptionBehavior), new PropertyMetadata(null));

        private static Storyboard GetMouseEnterStoryBoard(DependencyObject obj) => (Storyboard)obj.GetValue(MouseEnterStoryBoardProperty);

        private static void SetMouseEnterStoryBoard(DependencyObject obj, Storyboard value) => obj.SetValue(MouseEnterStoryBoardProperty, value);

        /// <summary>
        /// Per-button cache of the reverse storyboard, started by DoubleButton_MouseLeave.
        /// </summary>
        private static readonly DependencyProperty MouseLeaveStoryBoardProperty =
            DependencyProperty.RegisterAttached("MouseLeaveStoryBoard", typeof(Storyboard), typeof(BtnSlideSecondOptionBehavior), new PropertyMetadata(null));

        private static Storyboard GetMouseLeaveStoryBoard(DependencyObject obj) => (Storyboard)obj.GetValue(MouseLeaveStoryBoardProperty);

        private static void SetMouseLeaveStoryBoard(DependencyObject obj, Storyboard value) => obj.SetValue(MouseLeaveStoryBoardProperty, value);

        private static void OnOnMouseOverShowSecondOption(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is Button dualityButton)
            {
                // Waits for a size change so that ActualWidth and the applied template can be read
                // before the animations are sized.
                WeakEventManager<Button, SizeChangedEventArgs>.AddHandler(dualityButton, "SizeChanged", control_SizeChanged);
            }
        }

        private static void control_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var dualityButton = sender as Button;
            // Unsubscribes at once, so the storyboards come from the first size change only, and
            // later resizes neither rebuild them nor add more mouse handlers.
            WeakEventManager<Button, SizeChangedEventArgs>.RemoveHandler(dualityButton, "SizeChanged", control_SizeChanged);
            var borderReduced = dualityButton.BorderThickness.Left + dualityButton.BorderThickness.Right;
            // Usable inner width, e.g. ActualWidth 120 with left and right borders of 1 each gives
            // 118: on enter the secondary border moves from X 0 to -118 and the column grows to
            // 118 in 0.2 s; leave runs the reverse.
            var newValue = dualityButton.ActualWidth - borderReduced;
            var duration = TimeSpan.FromSeconds(0.2);

            // If either part is missing, the method returns after the SizeChanged handler was
            // already removed, so this button never gets hover handlers.
            if (!(dualityButton.Template.FindName("PART_SecondaryBtnBorder", dualityButton) is DependencyObject part_SecondaryBtnBorder) ||
                !(dualityButton.Template.FindName("PART_SecondaryBtnColumn", dualityButton) is DependencyObject part_SecondaryBtnColumn))
            {
                return;
            }

            var translateTransformAnimation = new DoubleAnimation(0, -newValue, duration);
            Storyboard.SetTarget(translateTransformAnimation, part_SecondaryBtnBorder);
            // This path only resolves if the part's RenderTransform is a TranslateTransform.
            Storyboard.SetTargetProperty(translateTransformAnimation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));

            // No From is set, so the widening starts from whatever width the column has when the
            // storyboard begins.
            var colWidthAnimation = new GridLengthAnimation() { Duration = duration, To = new GridLength(dualityButton.ActualWidth - borderReduced) };
            Storyboard.SetTarget(colWidthAnimation, part_SecondaryBtnColumn);
            Storyboard.SetTargetProperty(colWidthAnimation, new PropertyPath("Width"));
            // Creating the storyboard
            var mouseEnterStoryBoard = new Storyboard();
            mouseEnterStoryBoard.Children.Add(translateTransformAnimation);
            mouseEnterStoryBoard.Children.Add(colWidthAnimation);

            SetMouseEnterStoryBoard(dualityButton, mouseEnterStoryBoard);

            var leaveTranslateTransformAnimation = new DoubleAnimation(-newValue, 0, duration);
            Storyboard.SetTarget(leaveTranslateTransformAnimation, part_SecondaryBtnBorder);
            Storyboard.SetTargetProperty(leaveTranslateTransformAnimation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));

            var leaveColWidthAnimation = new GridLengthAnimation()
            {
                Duration = duration,
                To = new GridLength(0),
                From = new GridLength(dualityButton.ActualWidth - borderReduced)
            };
            Storyboard.SetTarget(leaveColWidthAnimation, part_SecondaryBtnColumn);
            Storyboard.SetTargetProperty(leaveColWidthAnimation, new PropertyPath("Width"));

            var mouseLeaveStoryBoard = new Storyboard();
            mouseLeaveStoryBoard.Children.Add(leaveTranslateTransformAnimation);
            mouseLeaveStoryBoard.Children.Add(leaveColWidthAnimation);

            SetMouseLeaveStoryBoard(dualityButton, mouseLeaveStoryBoard);

            // The mouse handlers are subscribed only after both storyboards are stored, so their
            // Get calls find a storyboard.
            WeakEventManager<Button, MouseEventArgs>.AddHandler(dualityButton, "MouseEnter", control_MouseEnter);
            WeakEventManager<Button, MouseEventArgs>.AddHandler(dualityButton, "MouseLeave", DoubleButton_MouseLeave);
        }

        /// <summary>
        /// Replays the cached storyboard; its values are not recomputed on each hover.
        /// </summary>
        private static void control_MouseEnter(object sender, MouseEventArgs e) => GetMouseEnterStoryBoard(sender as Button).Begin();

        private static void DoubleButton_MouseLeave(object sender, MouseEventArgs e) => GetMouseLeaveStoryBoard(sender as Button).Begin();
    }
}
