using System;
using System.Collections.Generic;
using System.Drawing;
using PointsLib;
using PointsLib.CAD;
using UserInterfaceLibrary.Graphics;
using UserInterfaceLibrary.Styles;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    /// <summary>
    /// Defines a mouse behaviour for creating a line profile selection.
    /// </summary>
    /// <remarks>
    /// This is a discrete behaviour, as a profile selection is only made once.
    /// </remarks>
    internal class ProfileSelection2DMouseBehaviour : IMouseButtonBehaviour
    {
        /// <summary>
        /// The <see cref="IViewable"/> in use.
        /// </summary>
        private readonly IViewable<I3DSelectableViewModel> m_View;

        /// <summary>
        /// The start and end of the line.
        /// </summary>
        private Line2D m_LinePoints;

        /// <summary>
        /// The resultant <see cref="Line3D"/> from a selection.
        /// </summary>
        public Line3D Profile { get; private set; }

        /// <summary>
        /// Gets or sets the overall width of the line selection.
        /// </summary>
        public float SelectionWidth { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to only report selected points.
        /// </summary>
        public bool ReportPointsOnly { get; set; }

        /// <summary>
        /// The line width for drawing the curve.
        /// </summary>
        private const float s_LineWidth = 3.5f;

        /// <summary>
        /// The line width for drawing the selection box.
        /// </summary>
        private const float s_SelectionBoxLineWidth = 3.5f;

        /// <summary>
        /// The line colour in <see cref="byte"/> form.
        /// </summary>
        private byte m_LineRed; 
        /// <summary>
        /// Each of these is replaced by SetBoundaryColour, called from the constructor.
        /// </summary>
        private byte m_LineGreen = 255;
        private byte m_LineBlue;

        /// <summary>
        /// Determines whether to show the outline.
        /// </summary>
        public bool IsLineVisible { get; set; }

        /// <summary>
        /// Whether to continue highlighting the selection box.
        /// </summary>
        public bool IsSelectionAreaOutlineVisible { get; set; }

        /// <summary>
        /// Resets the line colours to something more suitable for a contrast.
        /// </summary>
        /// <param name="colour"></param>
        public void SetBoundaryColour(Color colour)
        {
            m_LineRed = colour.R;
            m_LineGreen = colour.G;
            m_LineBlue = colour.B;
        }

        /// <summary>
        /// The VAOs for the lines.
        /// </summary>
        private readonly List<ILinesVAO> m_VAOs = new();

        /// <summary>
        /// Initialises a new instance of the <see cref="ProfileSelection2DMouseBehaviour"/> class.
        /// </summary>
        /// <param name="view">The <see cref="IViewable"/>.</param>
        public ProfileSelection2DMouseBehaviour(IViewable<I3DSelectableViewModel> view)
        {
            SetBoundaryColour(StyleComponent.DefaultViewerBoundaryColor);
            m_View = view ?? throw new ArgumentNullException(nameof(view));
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="ProfileSelection2DMouseBehaviour"/> class.
        /// </summary>
        /// <param name="view">The <see cref="IViewable"/>.</param>
        /// <param name="selectionWidth">The selection width.</param>
        public ProfileSelection2DMouseBehaviour(IViewable<I3DSelectableViewModel> view, float selectionWidth) : this(view)
        {
            // The negated test also rejects NaN, which fails every comparison.
            if (!(selectionWidth > 0))
            {
                throw new ArgumentOutOfRangeException(nameof(selectionWidth));
            }
            SelectionWidth = selectionWidth;
        }

        /// <inheritdoc />
        public void HandleMouseDown(I2DCoordinate position, int clickCount, int controlWidth, int controlHeight)
        {
            if (position == null)
            {
                throw new ArgumentNullException(nameof(position));
            }

            m_Selector = null;
            // The width is captured on press, so changing SelectionWidth mid-drag does not alter
            // the box being made.
            m_SelectionWidth = SelectionWidth;
            m_DownPosition = position;
            // The control size at press is remembered so that Paint2D can spot a resize and
            // rebuild the overlay.
            m_HeightAtSelectionBoxCreation = controlHeight;
            m_WidthAtSelectionBoxCreation = controlWidth;
        }

        /// <inheritdoc />
        public void HandleMouseDragged(I2DCoordinate position, int controlWidth, int controlHeight)
        {
            if (position == null)
            {
                throw new ArgumentNullException(nameof(position));
            }
            if (m_DownPosition == null)
            {
                return;
            }

            // The line is set only for the duration of the paint, so the drag preview is drawn
            // once and then cleared.
            m_LinePoints = new Line2D(m_DownPosition, position);
            m_View.Paint(false);
            m_LinePoints = null;
        }

        /// <inheritdoc />
        public void HandleMouseUp(I2DCoordinate position, int clickCount, int controlWidth, int controlHeight)
        {
            if (position == null)
            {
                throw new ArgumentNullException(nameof(position));
            }

            if (m_DownPosition == null)
            {
                return;
            }
            if (clickCount == 1)
            {
                m_LinePoints = new Line2D(m_DownPosition, position);
                // The 3D endpoints are kept so the line can be projected again after a resize.
                Profile = new Line3D(m_View.Model.Transformation2DTo3D(m_LinePoints.Vertex1), m_View.Model.Transformation2DTo3D(m_LinePoints.Vertex2));
                    
                CreateSelectionBox(controlWidth, controlHeight, m_LinePoints);
                // The box must be built first; this call consumes m_Selector.
                m_View.Model.FinalisePolygonalSelection(m_Selector, ReportPointsOnly);
                if (!IsLineVisible)
                {
                    m_LinePoints = null;
                }

                if (ReportPointsOnly)
                {
                    m_View.Paint(false);
                }
            }
        }

        /// <inheritdoc />
        public void HandleMouseMoved(I2DCoordinate position, int controlWidth, int controlHeight)
        {
        }

        /// <inheritdoc/>
        public void Interrupt()
        {
        }

        /// <inheritdoc />
        public void Paint2D(IGraphics context, int width, int height)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            DisposeBuffers();
            // After a resize the stored pixel coordinates no longer match the view, so they are
            // recomputed from the 3D profile.
            if (width != m_WidthAtSelectionBoxCreation ||
                height != m_HeightAtSelectionBoxCreation)
            {
                if (m_LinePoints != null ||
                    m_Selector != null)
                {
                    CorrectViewerCoordinatesForResizedViewer(width, height);
                }
            }

            if (m_LinePoints != null)
            {
                var vertices = new List<I2DCoordinate>
                {
                    CoordinateFactory.Create2DCartesian(m_LinePoints.Vertex1.X, height - m_LinePoints.Vertex1.Y),
                    CoordinateFactory.Create2DCartesian(m_LinePoints.Vertex2.X, height - m_LinePoints.Vertex2.Y)
                };

                var line = context.PushLineStrips(vertices, Color.FromArgb(m_LineRed, m_LineGreen, m_LineBlue));
                line.LineWidth = s_LineWidth;
                m_VAOs.Add(line);
            }

            if (m_Selector != null)
            {
                List<I2DCoordinate> vertices = new();
                // The selector holds normalised coordinates; they are turned back into pixels with
                // y flipped for drawing.
                m_Selector.Points.Iterate(pt => vertices.Add(CoordinateFactory.Create2DCartesian(NormalisedScreenCoordinateToMouseCoordinate(pt.X, width), height - NormalisedScreenCoordinateToMouseCoordinate(pt.Y, height))));
                var line = context.PushLineStrips(vertices, Color.FromArgb(m_LineRed, m_LineGreen, m_LineBlue));
                line.LineWidth = s_LineWidth;
                m_VAOs.Add(line);
                // Unless the outline is to stay, the box is drawn on only one paint.
                if (!IsSelectionAreaOutlineVisible)
                {
                    m_Selector = null;
                }
            }
        }

        #region Selection Box
        /// <summary>
        /// The selection box to pass in to the view model.
        /// </summary>
        private PolygonalSelector m_Selector;

        /// <summary>
        /// The down position of the mouse.
        /// </summary>
        private I2DCoordinate m_DownPosition;

        /// <summary>
        /// The width for creating the selection box.
        /// </summary>
        private float m_SelectionWidth = 0.1f;

        /// <summary>
        /// The height at which the selection box has been drawn.
        /// </summary>
        private int m_HeightAtSelectionBoxCreation;

        /// <summary>
        /// Projects the stored 3D profile through the current camera and rebuilds the line and box
        /// for the new control size.
        /// </summary>
        private void CorrectViewerCoordinatesForResizedViewer(int width, int height)
        {
            Camera projectionCamera = m_View.Camera.CreateProjectionCamera(m_View);
            I2DCoordinate pt1 = projectionCamera.Project(Profile.Vertex1);
            I2DCoordinate pt2 = projectionCamera.Project(Profile.Vertex2);
            // Unlike the click input, the projected y is not flipped here.
            Line2D correctedLine = new(CoordinateFactory.Create2DCartesian(NormalisedScreenCoordinateToMouseCoordinate(pt1.X, width), NormalisedScreenCoordinateToMouseCoordinate(pt1.Y, height)), CoordinateFactory.Create2DCartesian(NormalisedScreenCoordinateToMouseCoordinate(pt2.X, width), NormalisedScreenCoordinateToMouseCoordinate(pt2.Y, height)));
            m_WidthAtSelectionBoxCreation = width;
            m_HeightAtSelectionBoxCreation = height;
            if (m_LinePoints != null)
            {
                m_LinePoints = correctedLine;
            }
            if (m_Selector != null)
            {
                CreateSelectionBox(width, height, correctedLine);
            }
        }

        /// <summary>
        /// The width at which the selection box has been drawn.
        /// </summary>
        private int m_WidthAtSelectionBoxCreation;

        /// <summary>
        /// Creates a rectangle around a line.
        /// </summary>
        /// <param name="controlWidth">The control width.</param>
        /// <param name="controlHeight">The control height.</param>
        /// <param name="line">The line.</param>
        private void CreateSelectionBox(int controlWidth, int controlHeight, Line2D line)
        {
            // The pixel half width is divided by the camera's scaling factor, so the box width
            // follows the camera scaling.
            double scalingFactor = m_View.Camera.GetScalingFactor(m_View);
            // The perpendicular of the line direction, scaled to half the width, offsets the line
            // to each side. Width 0.1 with scaling factor 1 gives 0.05 each way.
            MathsLib.Vector2d selectionDistanceUnitVectorForNormalisedCoordinatesBothWay =
                (line.Vertex1.AsVector2d() - line.Vertex2.AsVector2d()).Perp.Normalised * (m_SelectionWidth / 2 / scalingFactor);
            m_Selector = m_View.Model.CreatePolygonalSelector();
            m_Selector.AddPoint(CoordinateFactory.Create2DCartesian(NormaliseScreenCoordinate(line.Vertex1.X + selectionDistanceUnitVectorForNormalisedCoordinatesBothWay.X, controlWidth), NormaliseScreenCoordinate(line.Vertex1.Y + selectionDistanceUnitVectorForNormalisedCoordinatesBothWay.Y, controlHeight)));
            m_Selector.AddPoint(CoordinateFactory.Create2DCartesian(NormaliseScreenCoordinate(line.Vertex2.X + selectionDistanceUnitVectorForNormalisedCoordinatesBothWay.X, controlWidth), NormaliseScreenCoordinate(line.Vertex2.Y + selectionDistanceUnitVectorForNormalisedCoordinatesBothWay.Y, controlHeight)));
            m_Selector.AddPoint(CoordinateFactory.Create2DCartesian(NormaliseScreenCoordinate(line.Vertex2.X - selectionDistanceUnitVectorForNormalisedCoordinatesBothWay.X, controlWidth), NormaliseScreenCoordinate(line.Vertex2.Y - selectionDistanceUnitVectorForNormalisedCoordinatesBothWay.Y, controlHeight)));
            m_Selector.AddPoint(CoordinateFactory.Create2DCartesian(NormaliseScreenCoordinate(line.Vertex1.X - selectionDistanceUnitVectorForNormalisedCoordinatesBothWay.X, controlWidth), NormaliseScreenCoordinate(line.Vertex1.Y - selectionDistanceUnitVectorForNormalisedCoordinatesBothWay.Y, controlHeight)));
            // The first corner is repeated so the rectangle is a closed loop of five points.
            m_Selector.AddPoint(CoordinateFactory.Create2DCartesian(NormaliseScreenCoordinate(line.Vertex1.X + selectionDistanceUnitVectorForNormalisedCoordinatesBothWay.X, controlWidth), NormaliseScreenCoordinate(line.Vertex1.Y + selectionDistanceUnitVectorForNormalisedCoordinatesBothWay.Y, controlHeight)));
        }

        /// <summary>
        /// Gets a normalised coordinate from a mouse coordinate.
        /// </summary>
        private double NormaliseScreenCoordinate(double position, int controlSize)
        {
            // Maps 0 to -1 and controlSize to 1. A size of 400 and position 100 give -0.5.
            return 2.0 * position / controlSize - 1;
        }

        /// <summary>
        /// Gets a mouse coordinate from a normalised screen coordinate.
        /// </summary>
        private double NormalisedScreenCoordinateToMouseCoordinate(double normalisedCoordinate, int controlSize)
        {
            // Inverse of NormaliseScreenCoordinate: -0.5 with a size of 400 gives 100.
            return (normalisedCoordinate + 1) * controlSize / 2.0;
        }
        #endregion

        /// <summary>
        /// Disposes of buffers.
        /// </summary>
        private void DisposeBuffers()
        {
            foreach (var wireframe in m_VAOs)
            {
                wireframe.MarkForDisposal = true;
            }
            m_VAOs.Clear();
        }

        #region IDisposable Support
        /// <summary>
        /// Tracks whether the resource has been disposed of.
        /// </summary>
        private bool m_DisposedValue = false;

        /// <summary>
        /// Releases the unmanaged resources used by this object and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_DisposedValue)
            {
                DisposeBuffers();
                m_DisposedValue = true;
            }
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the <see cref="ProfileSelection2DMouseBehaviour"/> is reclaimed by garbage collection.
        /// </summary>
        ~ProfileSelection2DMouseBehaviour()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }

        /// <summary>
        /// Releases the unmanaged resources used by this object.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
