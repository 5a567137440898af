/*
 * Slides the wizard's pages sideways whenever the bound wizard's CurrentPageIndex changes, by
 * animating each page's TranslateTransform X over 200 ms. The page elements are found by walking
 * the visual tree under WizardItems, and each page gets its own cloned transform. A semaphore
 * serialises updates, while PreviousIndex and PreviousTranslation carry the offset from one move
 * to the next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using InTouch.Bootstrap.Services.Arguments;

namespace InTouch.Bootstrap.Components.Wizard;

public partial class WizardView : UserControl
{
    private IEnumerable<FrameworkElement>? _pages;

    public WizardView()
    {
        AnimationSemaphore = new Semaphore(1, 1);

        InitializeComponent();

        // Subscription to wizard property changes is wired only when the main window is to be
        // shown; a quiet run never shows it, so its pages are never laid out to be animated.
        if (RunArguments.Quiet)
        {
            return;
        }
        DataContextChanged += (sender, args) =>
        {
            if (args.OldValue is IWizard oldWizard)
            {
                oldWizard.PropertyChanged -= OnPropertyChanged;
            }

            // A new wizard brings new page containers, so they are dug out of the tree again.
            _pages = null;

            if (args.NewValue is IWizard newWizard)
            {
                newWizard.PropertyChanged += OnPropertyChanged;
            }
        };
    }

    private IWizard Wizard => (IWizard)DataContext;

    /// <summary>
    /// Caches the query rather than a list, so each enumeration walks the panel again and gives the
    /// pages fresh transform clones; it is reset to null when the data context changes.
    /// </summary>
    private IEnumerable<FrameworkElement> Pages => _pages ?? (_pages = DigTreeForPages());

    private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(IWizard.CurrentPageIndex))
        {
            OnCurrentPageIndexUpdated();
        }
    }

    private Semaphore AnimationSemaphore { get; }

    private void OnCurrentPageIndexUpdated()
    {
        var width = ActualWidth;

        // Serialises updates so that PreviousIndex and PreviousTranslation are read and written as
        // one step.
        AnimationSemaphore.WaitOne();

        var currentIndex = Wizard.CurrentPageIndex;
        // Moving to page 1 restarts from the origin. Example: with a width of 600 the pages slide
        // from 0 to -600; moving on to page 2 then gives a difference of -1 and a slide from -600
        // to -1200.
        if (Wizard.CurrentPageIndex == 1)
        {
            PreviousIndex = 0;
            PreviousTranslation = 0;
        }
        var indexDifference = PreviousIndex - currentIndex;

        var newPosition = width * indexDifference + PreviousTranslation;
        foreach (var page in Pages)
        {
            var animation = new DoubleAnimation(
                PreviousTranslation, newPosition,
                TimeSpan.FromMilliseconds(200),
                FillBehavior.HoldEnd);

            // HoldEnd keeps each page at its new offset once the animation ends.
            page.RenderTransform.BeginAnimation(TranslateTransform.XProperty, animation);
        }

        PreviousTranslation = newPosition;
        PreviousIndex = currentIndex;
        AnimationSemaphore.Release();
    }

    private int PreviousIndex { get; set; }

    private double PreviousTranslation { get; set; }

    private IEnumerable<FrameworkElement> DigTreeForPages()
    {
        // Relies on the items template: two single-child levels under WizardItems, then a panel
        // whose children are content presenters holding the pages.
        var items = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(WizardItems, 0), 0);
        var stackPanel = VisualTreeHelper.GetChild(items, 0);
        var numberOfChildren = VisualTreeHelper.GetChildrenCount(stackPanel);

        return Enumerable.Range(0, numberOfChildren)
            .Select(idx => idx >= VisualTreeHelper.GetChildrenCount(stackPanel) ? null : VisualTreeHelper.GetChild(stackPanel, idx))
            .Where(child => child is not null)
            .Select(contentPresenter =>
            {
                var presenter = (FrameworkElement)VisualTreeHelper.GetChild(contentPresenter!, 0);
                // Gives each page its own copy of its transform, so pages that shared one
                // transform instance are animated separately.
                presenter.RenderTransform = presenter.RenderTransform.Clone();
                return presenter;
            })!;
    }
}
