/*
 * Draws an open polyline as vertical walls. The constructor turns each consecutive pair of
 * provider points into a 2D line, and Paint extrudes every line into a rectangle spanning MinZ to
 * MaxZ. Changing MinZ or MaxZ, or disposing the buffers, sets m_RefreshBuffers so the next Paint
 * rebuilds the vertex array objects; otherwise Paint does nothing.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PointsLib;
using PointsLib.Shapes;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.Layers
{
    public class ExtrudedPolyLine3DLayer<T> : BasicPointViewLayer<T>, IBoundingBoxViewLayer where T : PointsLib.Rendering.IColourable3DPoint
    {
        private const float s_LineWidth = 1f;
        private readonly System.Drawing.Color s_LineColour = System.Drawing.Color.FromArgb(0, 255, 0);
        /// <summary>
        /// Filled only by the constructor, so later changes to the provider's points do not alter
        /// the drawn lines.
        /// </summary>
        private List<Line2D> m_lines = new List<Line2D>();

        private float m_MaxZ = 10f;
        private float m_MinZ = 0f;

        private List<UserInterfaceLibrary.Graphics.ILinesVAO> m_VAOs = new List<UserInterfaceLibrary.Graphics.ILinesVAO>();

        public ExtrudedPolyLine3DLayer(I3DViewerPointProvider<T> points, string layerName,
            ILayerUpdateBehaviour updateBehaviour = default) : base(layerName, updateBehaviour)
        {
            SetProvider(points); //to trigger point updates

            // N points give N - 1 segments with no closing segment back to the first point, so 4
            // points make 3 lines; with zero or one point the loop does not run and nothing is
            // drawn.
            for (int i = 0; i < PointProvider.PointSource.Count - 1; i++)
            {
                var point = (I3DCoordinate)points.PointSource.ElementAt(i);
                var nextPoint = (I3DCoordinate)points.PointSource.ElementAt(i + 1);

                // Z is dropped here; the wall height comes only from MinZ and MaxZ at paint time.
                var p1 = CoordinateFactory2D.make2DCoordinate(point.X, point.Y);
                var p2 = CoordinateFactory2D.make2DCoordinate(nextPoint.X, nextPoint.Y);
                m_lines.Add(new Line2D(p1, p2));
            }
        }

        public float MaxZ
        {
            get
            {
                return m_MaxZ;
            }
            set
            {
                if (m_MaxZ != value)
                {
                    m_MaxZ = value;
                    m_RefreshBuffers = true;
                }
            }
        }

        public float MinZ
        {
            get
            {
                return m_MinZ;
            }
            set
            {
                if (m_MinZ != value)
                {
                    m_MinZ = value;
                    m_RefreshBuffers = true;
                }
            }
        }

        public override void Paint(IGraphics context)
        {
            if (m_RefreshBuffers)
            {
                // Old VAOs are marked for disposal and the list emptied before the forced
                // clean-up, so each rebuild leaves one VAO per line.
                DisposeBuffers();
                context.CleanUpBuffers(force: true);

                var lineColour = m_IsColourised ? m_ColouriseColour : s_LineColour;
                //draw each line (make a cuboid in Z)
                foreach (var line in m_lines)
                {
                    var l = DrawingFunctions.DrawSquareOnZAxis(context, lineColour, line, MaxZ, MinZ);
                    l.LineWidth =  s_LineWidth;
                    m_VAOs.Add(l);
                }
                m_RefreshBuffers = false;
            }
        }

        protected override void VisibilityChanged()
        {
            //make each vertex visible or not
            foreach (var vao in m_VAOs)
            {
                vao.IsVisible = this.IsVisible;
            }
        }

        protected override void DisposeBuffers()
        {
            foreach (var vao in m_VAOs)
            {
                vao.MarkForDisposal = true;
            }
            m_VAOs.Clear();

            m_RefreshBuffers = true;
        }
    }
}
