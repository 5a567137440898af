/*
 * The view model side of point selection and picking. Screen-space input comes in as four 2D
 * corners, a single point or polygon vertices. Some calls turn that input into a selection of
 * points, others into a position report or a 3D coordinate. Planar and polygonal selectors are
 * created here, and a polygonal selector is later handed back to FinalisePolygonalSelection.
 */
using PointsLib;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer
{
    public interface I3DSelectableViewModel : IViewModel
    {
        /// <summary>
        /// The four corners are 2D, but the camera position is given in 3D.
        /// </summary>
        PlanarSelector CreatePlanarSelector(I2DCoordinate topLeft, I2DCoordinate topRight, I2DCoordinate bottomLeft, I2DCoordinate bottomRight, I3DCoordinate camera_position);
        PolygonalSelector CreatePolygonalSelector();

        /// <summary>
        /// reportPointsOnly defaults to false when it is omitted.
        /// </summary>
        void FinalisePolygonalSelection(PolygonalSelector poly, bool reportPointsOnly = false);

        void SelectPointsFrom2D(I2DCoordinate top_left, I2DCoordinate top_right, I2DCoordinate bottom_left, I2DCoordinate bottom_right);
        /// <summary>
        /// These orthographic variants mirror SelectPointsFrom2D for the orthographic projection.
        /// </summary>
        void SelectOrthographicPointsFrom2D(I2DCoordinate top_left, I2DCoordinate top_right, I2DCoordinate bottom_left, I2DCoordinate bottom_right);
        void SelectOrthographicPointsFrom2DPoint(I2DCoordinate point);
        void DisplayOrthographicPolygonalSelection(System.Collections.Generic.IEnumerable<I3DCoordinate> vertices);
        /// <summary>
        /// SelectionPoint and ReportPosition each have one overload for 2D screen input and one for
        /// 3D points. maintainCurrentSelection states whether an existing selection is kept.
        /// </summary>
        void SelectionPoint(I2DCoordinate point, bool maintainCurrentSelection);
        void SelectionPoint(I3DCoordinate point, bool maintainCurrentSelection);
        /// <summary>
        /// Generic over the concrete coordinate type. Following the Try pattern, the bool result
        /// tells whether that specific point was selected.
        /// </summary>
        bool TrySelectSpecificPoint<T>(T point, bool maintainCurrentSelection) where T : I3DCoordinate;
        void ReportPosition(I2DCoordinate point);
        void ReportPosition(I3DCoordinate point);

        I3DCoordinate Transformation2DTo3D(I2DCoordinate point2d);

        /// <summary>
        /// Takes a distance from a click to a candidate selection and answers with a bool.
        /// </summary>
        bool CheckAcceptableClickDistanceTolerance(double distanceToSelection);
    }
}
