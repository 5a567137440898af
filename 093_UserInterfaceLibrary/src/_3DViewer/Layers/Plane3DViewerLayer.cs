/*
 * Draws a semi-transparent white quad lying on the plane through three points, bounded in XY by
 * TopLeft and BottomRight. Paint takes the rectangle's four corners and finds each corner's height
 * by crossing a Z-direction line through it with the plane. It then lifts all four by a fixed Z
 * offset and pushes them as one triangle VAO. The three points live in a point provider, and
 * UpdateBehaviour rebuilds the plane from its first three points; changes only mark the buffers
 * stale for the next Paint.
 */
using System;
using MathsLib;
using PointsLib;
using PointsLib.Maths;
using PointsLib.Rendering;
using System.Drawing;
using UserInterfaceLibrary._3DViewer.Layers;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.Layers
{
    //Class that can create a planar VAO from a given selection
    public class Plane3DViewerLayer<T> : BasicPointViewLayer<T>, IPlanarViewLayer where T : IColourable3DPoint
    {
        private Plane m_Plane;
        /// <summary>
        /// Alpha 75 out of 255 makes the white face mostly transparent.
        /// </summary>
        private static readonly System.Drawing.Color s_PlaneColor = System.Drawing.Color.FromArgb(75, 255, 255, 255);
        /// <summary>
        /// Added to every corner after its plane height is found; for zOffset 0.5, a corner on the
        /// plane at Z 2 is drawn at Z 2.5.
        /// </summary>
        private readonly Vector3d m_zOffset;
        private I2DCoordinate m_TopLeft = default;
        private I2DCoordinate m_BottomRight = default;
        private ITriangleStripVAO? m_VAO;

        /// <summary>
        /// Passing default as the update behaviour makes the base fall back to
        /// ClearSelectionOnUpdate; the base constructor's visibility change reaches
        /// VisibilityChanged while m_VAO is still null.
        /// </summary>
        public Plane3DViewerLayer(string layerName, T point1, T point2, T point3, float zOffset) : base(layerName, default)
        {
            m_zOffset = new Vector3d(0, 0, zOffset);
            // The plane is built from the three points here and rebuilt from the provider's points
            // on each layer update.
            m_Plane = new Plane((I3DCoordinate)point1, (I3DCoordinate)point2, (I3DCoordinate)point3);
            //construct a provider to store the points that make up the selection (just helps to move each vertex around on screen with the mouse)
            var provider = GenericPointProviderFactory.CreateGenericPointProvider(new[] { point1, point2, point3 }.AsI3DPointSet());
            SetProvider(provider);
            UpdatePointSource();
        }

        public I2DCoordinate TopLeft
        {
            get => m_TopLeft;
            set
            {
                // Compared by reference: a new coordinate object with the same X and Y still marks
                // the buffers stale, while reassigning the same instance does not.
                if (!ReferenceEquals(m_TopLeft, value))
                {
                    m_TopLeft = value;
                    m_RefreshBuffers = true;
                }
            }
        }

        public I2DCoordinate BottomRight
        {
            get => m_BottomRight;
            set
            {
                if (!ReferenceEquals(m_BottomRight, value))
                {
                    m_BottomRight = value;
                    m_RefreshBuffers = true;
                }
            }
        }

        public override long PointCount => PointProvider.PointSource.Count;

        public override void Paint(IGraphics context)
        {
            context = context ?? throw new ArgumentNullException(nameof(context));

            // Both corners must be set before any Paint, even one that would not rebuild, because
            // these checks come before the m_RefreshBuffers test.
            if (m_TopLeft is null)
            {
                throw new ArgumentNullException(nameof(m_TopLeft));
            }
            if (m_BottomRight is null)
            {
                throw new ArgumentNullException(nameof(m_BottomRight));
            }

            if (m_RefreshBuffers)
            {
                DisposeBuffers();
                context.CleanUpBuffers(force: true);
                // The corners mix the two inputs: with TopLeft (0, 10) and BottomRight (5, 0), tl
                // is (0, 10), tr is (5, 10), bl is (0, 0) and br is (5, 0).
                var tl = CoordinateFactory.Create3DCartesian(m_TopLeft.X, m_TopLeft.Y, 0d);
                var tr = CoordinateFactory.Create3DCartesian(m_BottomRight.X, m_TopLeft.Y, 0d);
                var bl = CoordinateFactory.Create3DCartesian(m_TopLeft.X, m_BottomRight.Y, 0d);
                var br = CoordinateFactory.Create3DCartesian(m_BottomRight.X, m_BottomRight.Y, 0d);

                //use the plane model to get the Z coordinate at the given X,Y
                var norm = Vector3d.Zhat;
                // Only the Z of each crossing point is kept; X and Y stay those of the rectangle
                // corner.
                var tlXYZ = new PointXYZ(tl.X, tl.Y, m_Plane.CrossingPoint<I3DCoordinate>(tl, norm).Z);
                var trXYZ = new PointXYZ(tr.X, tr.Y, m_Plane.CrossingPoint<I3DCoordinate>(tr, norm).Z);
                var blXYZ = new PointXYZ(bl.X, bl.Y, m_Plane.CrossingPoint<I3DCoordinate>(bl, norm).Z);
                var brXYZ = new PointXYZ(br.X, br.Y, m_Plane.CrossingPoint<I3DCoordinate>(br, norm).Z);

                //now draw the planar face at the correct Z position
                m_VAO = DrawPlane(context, tlXYZ, trXYZ, blXYZ, brXYZ, m_zOffset);
                m_RefreshBuffers = false;
            }
        }

        protected override void VisibilityChanged()
        {
            if (m_VAO != null)
            {
                m_VAO.IsVisible = this.IsVisible;
            }
        }

        protected override void DisposeBuffers()
        {
            if (m_VAO != null)
            {
                m_VAO.MarkForDisposal = true;
                m_VAO = null;
            }
            m_RefreshBuffers = true;
        }

        //Draws a face(2d quad) between 4 coordinates

        private static ITriangleStripVAO DrawPlane(IGraphics context, I3DCoordinate topLeft, I3DCoordinate topRight, I3DCoordinate bottomLeft, I3DCoordinate bottomRight, Vector3d zOffset)
        {
            // The zig-zag order top-left, top-right, bottom-left, bottom-right lets two strip
            // triangles cover the quad rather than tracing its outline.
            var points = new[]
            {
                topLeft.AddVector(zOffset),
                topRight.AddVector(zOffset),
                bottomLeft.AddVector(zOffset),
                bottomRight.AddVector(zOffset)
            };
            return context.PushTriangles(points, s_PlaneColor);
        }

        protected override void UpdateBehaviour(ILayerUpdateBehaviour behaviour)
        {
            // Requires at least three provider points; only the first three define the plane, so
            // moving any of them through the provider changes the drawn face.
            var points = PointProvider.PointSource.ToList();
            m_Plane = new Plane((I3DCoordinate)points[0], (I3DCoordinate)points[1], (I3DCoordinate)points[2]);
            UpdatePointSource();
        }

        private void UpdatePointSource()
        {
            m_RefreshBuffers = true;
            NotifyViewLayerChanged();
        }
    }
}
