/*
 * Window code-behind with two constructors: one for a normal run that loads points, and one that
 * only reports a launcher error; each passes its arguments to the matching view-model constructor.
 */
using GarviTor.PointPicker.App.ViewModels;

namespace GarviTor.PointPicker.App.Views;

public partial class PointPickerView
{
    public PointPickerView(string pointsFile, string outputPath)
    {
        InitializeComponent();

        //  Populate the view model
        DataContext = new PointPickerViewModel(pointsFile, outputPath, this);
    }

    public PointPickerView(string errorMessage)
    {
        InitializeComponent();

        //  Populate the view model
        DataContext = new PointPickerViewModel(errorMessage);
    }
}
