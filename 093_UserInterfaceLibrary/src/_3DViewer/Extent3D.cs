/*
 * Builds axis-aligned 3D bounding boxes from a viewer model's visible layers, from a point set
 * that already reports its bounds, or by scanning sequences of points. Factories alone set the six
 * bounds, since the constructor and setters are private. Centre and Radius are computed from those
 * bounds on first read and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using MathsLib;

using PointsLib;


namespace UserInterfaceLibrary._3DViewer
{
    internal class Extent3D : I3DExtent
    {
        #region Creation/Destruction

        internal static I3DExtent From(I3DViewerViewModel? model)
        {
            // Only visible layers count. A null model gives a null list, and a null list or no
            // visible layers falls back to DefaultVisible rather than Zero.
            var visibleLayerExtents = model?.Layers.Where(x => x.IsVisible).Select(x => x.Extent).ToList();
            // The merged box takes the largest max and the smallest min over all layers; for
            // example, layers spanning X -1..2 and 0..5 merge to X -1..5.
            return visibleLayerExtents is not null && visibleLayerExtents.Any()
                ? new Extent3D()
                {
                    MaxX = visibleLayerExtents.Max(x => x.MaxX),
                    MaxY = visibleLayerExtents.Max(x => x.MaxY),
                    MaxZ = visibleLayerExtents.Max(x => x.MaxZ),
                    MinX = visibleLayerExtents.Min(x => x.MinX),
                    MinY = visibleLayerExtents.Min(x => x.MinY),
                    MinZ = visibleLayerExtents.Min(x => x.MinZ)
                }
                : DefaultVisible;
        }

        internal static I3DExtent From<T>(I3DPointSet<T> model) where T : I3DCoordinate
        {
            // The bounds come from the set's own MaxX..MinZ values instead of a scan of its
            // points.
            if(model is null || (model.Any() == false))
            {
                return Zero;
            }

            var ext = new Extent3D();
            ext.MaxZ = ext.MaxY = ext.MaxX = (float)model.MaxX;
            ext.MinZ = ext.MinY = ext.MinX = (float)model.MinX;
            ext.MaxX = (float)model.MaxX;
            ext.MaxY = (float)model.MaxY;
            ext.MaxZ = (float)model.MaxZ;
            ext.MinX = (float)model.MinX;
            ext.MinY = (float)model.MinY;
            ext.MinZ = (float)model.MinZ;

            return ext;
        }

        internal static I3DExtent From(IEnumerable<PointDataContainer>? model)
        {
            if (model is null || model.Any() == false)
            {
                return Zero;
            }
            var ext = new Extent3D();
            // The infinite seeds let the first point set every bound.
            ext.MaxZ = ext.MaxY = ext.MaxX = float.NegativeInfinity;
            ext.MinZ = ext.MinY = ext.MinX = float.PositiveInfinity;
            model.Iterate(p =>
            {
                // The container coordinates are used without a cast, unlike the generic overload
                // below.
                ext.MaxX = Math.Max(ext.MaxX, p.X);
                ext.MaxY = Math.Max(ext.MaxY, p.Y);
                ext.MaxZ = Math.Max(ext.MaxZ, p.Z);
                
                ext.MinX = Math.Min(ext.MinX, p.X);
                ext.MinY = Math.Min(ext.MinY, p.Y);
                ext.MinZ = Math.Min(ext.MinZ, p.Z);
            });
            return ext;
        }

        internal static I3DExtent From<T>(IEnumerable<T>? model) where T : I3DCoordinate
        {
            if (model is null || model.Any() == false)
            {
                return Zero;
            }
            var ext = new Extent3D();
            ext.MaxZ = ext.MaxY = ext.MaxX = float.NegativeInfinity;
            ext.MinZ = ext.MinY = ext.MinX = float.PositiveInfinity;
            model.Iterate(p =>
            {
                ext.MaxX = Math.Max(ext.MaxX, (float)p.X);
                ext.MaxY = Math.Max(ext.MaxY, (float)p.Y);
                ext.MaxZ = Math.Max(ext.MaxZ, (float)p.Z);
                
                ext.MinX = Math.Min(ext.MinX, (float)p.X);
                ext.MinY = Math.Min(ext.MinY, (float)p.Y);
                ext.MinZ = Math.Min(ext.MinZ, (float)p.Z);
            });
            return ext;
        }

        private Extent3D() { }

        /// <summary>
        /// Zero has all six bounds at 0, so its Centre is the origin and its Radius is 0.
        /// </summary>
        public static readonly I3DExtent Zero = new Extent3D();

        /// <summary>
        /// This is the fallback when no layer is visible: X and Y run from -50 to 50 and Z from 0
        /// to 25, because 50 / 2 is integer division giving exactly 25.
        /// </summary>
        private static readonly I3DExtent DefaultVisible = new Extent3D() { MinX = -50, MinY = -50, MinZ = 0f, MaxX = 50, MaxY = 50, MaxZ = 50 / 2 };

        #endregion


        #region Properties

        public float MaxX { get; private set; }
        
        public float MaxY { get; private set;}
        
        public float MaxZ { get; private set; }

        public float MinX { get; private set; }

        public float MinY { get; private set; }

        public float MinZ { get; private set; }

        /// <summary>
        /// The first read computes and caches the midpoint; the bounds can't change after
        /// construction, so the cache can't go stale.
        /// </summary>
        public Vector3d Centre => m_centre ?? CalculateCentre();

        public double Radius => m_radius ?? CalculateRadius();

        #endregion


        #region Privates

        private double CalculateRadius() 
        {
            // Radius is the full length of the box diagonal, not half of it; a box measuring 3 by
            // 4 by 0 has a radius of 5.
            m_radius = System.Math.Sqrt(
                (MaxX - MinX) * (MaxX - MinX) +
                (MaxY - MinY) * (MaxY - MinY) +
                (MaxZ - MinZ) * (MaxZ - MinZ)
            );
            return m_radius.Value;
        }
         
        private Vector3d CalculateCentre()
        {
            // Each component is the midpoint of its axis; for DefaultVisible this gives (0, 0,
            // 12.5).
            m_centre = new Vector3d(
                (MinX + MaxX) / 2,
                (MinY + MaxY) / 2,
                (MinZ + MaxZ) / 2
            );
            return m_centre;
        }

        private Vector3d? m_centre = null;

        private double? m_radius = null;

        #endregion
    }
}
