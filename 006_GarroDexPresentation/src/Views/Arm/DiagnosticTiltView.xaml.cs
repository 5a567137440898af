/*
 * Pushes the arm image in from the right and bottom by fixed fractions of its own rendered width
 * and height. The constructor subscribes a handler that runs once on the first size change and
 * then unsubscribes itself.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarroDex.Presentation.Views.Arm;

/// <summary>
/// Interaction logic for DiagnosticTiltView.xaml
/// </summary>
public partial class DiagnosticTiltView
{
    public DiagnosticTiltView()
    {
        InitializeComponent();
        ArmImage.SizeChanged += OnArmImageFirstSizeChanged;
    }

    [ExcludeFromCodeCoverage]
    private void OnArmImageFirstSizeChanged(object sender, SizeChangedEventArgs e)
    {
        ArmImage.SizeChanged -= OnArmImageFirstSizeChanged;
        // Nulls are passed because the margin calculation reads only the image's actual size.
        OnArmImageParentSizeChanged(null,null);
    }

    [ExcludeFromCodeCoverage]
    private void OnArmImageParentSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Example: a 600×400 image gets a right margin of 15.084 and a bottom margin of 16.316.
        ArmImage.Margin = new Thickness(0, 0, ArmImage.ActualWidth * 0.02514, ArmImage.ActualHeight * 0.04079);
    }
}
