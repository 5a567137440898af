/*
 * Moves the view centre to a picked 2D screen point or 3D point. It also declares click selection
 * and position reporting from a 2D point, with the same signatures as in I3DSelectableViewModel.
 */
using MathsLib;
using PointsLib;

namespace UserInterfaceLibrary._3DViewer
{
    public interface ITranslatableViewModel : Graphics.IViewModel
    {
        void SetViewCentreFrom2D(I2DCoordinate point);
        void SetViewCentreFrom3D(I3DCoordinate point);

        void SelectionPoint(I2DCoordinate point, bool maintainCurrentSelection);
        void ReportPosition(I2DCoordinate point);
    }
}
