/*
 * Shows the application-wide wait cursor while this control is Visible and clears it when the
 * control stops being visible, unless DisableOverrideCursor is set. A Visibility listener drives
 * the cursor; it is attached in the constructor, re-attached on Loaded and removed on Unloaded.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Velnonor.Ux.Controls
{
    public class LoadingWaitControl : Control
    {
        static LoadingWaitControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LoadingWaitControl), new FrameworkPropertyMetadata(typeof(LoadingWaitControl)));
        }

        /// <summary>
        /// Plain property checked at each visibility change; turning it on does not reset a cursor
        /// that is already set.
        /// </summary>
        public bool DisableOverrideCursor { get; set; }

        public LoadingWaitControl()
        {
            DependencyPropertyDescriptor.FromProperty(
                VisibilityProperty,
                typeof(LoadingWaitControl)).AddValueChanged(this, OnVisibilityChanged);
            Loaded += LoadingWaitControl_Loaded;
            Unloaded += LoadingWaitControl_Unloaded;
        }

        private void LoadingWaitControl_Loaded(object sender, RoutedEventArgs e)
        {
            var descriptor = DependencyPropertyDescriptor.FromProperty(VisibilityProperty, typeof(LoadingWaitControl));
            // Removing before adding keeps a single subscription, since the constructor already
            // attached one. The direct call then applies the current visibility after a reload.
            descriptor.RemoveValueChanged(this, OnVisibilityChanged);
            descriptor.AddValueChanged(this, OnVisibilityChanged);
            OnVisibilityChanged(this, EventArgs.Empty);
        }

        private void LoadingWaitControl_Unloaded(object sender, RoutedEventArgs e)
        {
            DependencyPropertyDescriptor.FromProperty(
                VisibilityProperty,
                typeof(LoadingWaitControl)).RemoveValueChanged(this, OnVisibilityChanged);

            // Clears the cursor that an unloaded, visible control would otherwise leave stuck,
            // since no later change reaches the removed listener.
            if (!DisableOverrideCursor && Visibility == Visibility.Visible)
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void OnVisibilityChanged(object sender, EventArgs eventArgs)
        {
            if (DisableOverrideCursor)
            {
                return;
            }

            Mouse.OverrideCursor = Visibility == Visibility.Visible ? Cursors.Wait : null;
        }
    }
}
