using PointsLib;
using PointsLib.Rendering;
using System;
using UserInterfaceLibrary._3DViewer.Layers;

namespace UserInterfaceLibrary._3DViewer
{
    /// <summary>
    /// Static class to simplify the creation of view layers...
    /// </summary>
    public static class ViewLayerFactory
    {
        /// <summary>
        /// Creates a Point view layer
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="layer_name"></param>
        /// <param name="point_provider"></param>
        /// <returns></returns>
        public static IPointViewLayer<T> CreateViewLayerForPoints<T>(string layer_name, I3DViewerPointProvider<T> point_provider)
            where T : IColourable3DPoint
        {
            // Wraps the provider directly, with no update behaviour, and returns the generic
            // interface so callers keep the point type.
            return new Point3DViewerLayer<T>(layer_name, point_provider);
        }
        /// <summary>
        /// Creates a Point View Layer
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="layer_name"></param>
        /// <param name="point_provider"></param>
        /// <param name="layer_update_behaviour"></param>
        /// <returns></returns>
        public static IPointViewLayer CreateViewLayerForPoints<T>(string layer_name, I3DViewerPointProvider<T> point_provider, ILayerUpdateBehaviour layer_update_behaviour)
            where T : IColourable3DPoint
        {
            // Same layer as above, but the caller supplies how the layer reacts to updates; the
            // return type drops the point type parameter.
            return new Point3DViewerLayer<T>(layer_name, point_provider, layer_update_behaviour);
        }
        /// <summary>
        /// Creates a point based view layer
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="layer_name"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        public static IPointViewLayer CreateViewLayerForPoints<T>(string layer_name, I3DPointSet<T> points)
            where T : IColourable3DPoint
        {
            // A plain point set is adapted by wrapping it in a generic provider, so callers need
            // not implement a provider themselves.
            return new Point3DViewerLayer<T>(layer_name, new GenericPointProvider<T>(points));
        }
        /// <summary>
        /// Creates a point based view layer
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="layer_name"></param>
        /// <param name="points"></param>
        /// <param name="selection_action"></param>
        /// <returns></returns>
        public static IPointViewLayer CreateViewLayerForPoints<T>(string layer_name, I3DPointSet<T> points, Action<I3DPointSet<T>> selection_action)
            where T : IColourable3DPoint
        {
            // The selection action is carried by the provider wrapper, so it runs with the
            // selected subset of the same point type.
            return new Point3DViewerLayer<T>(layer_name, new GenericPointProviderWithSelectionAction<T>(points, selection_action));
        }

        /// <summary>
        /// Creates an extruded polygon layer
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="layer_name"></param>
        /// <param name="point_provider"></param>
        /// <returns></returns>
        public static IBoundingBoxViewLayer CreateViewLayerForExtrudedPolygon<T>(string layer_name, I3DViewerPointProvider<T> point_provider)
            where T : IColourable3DPoint
        {
            // Builds an extruded polygon from the provider's points; the result is exposed only
            // through its bounding box interface.
            return new ExtrudedPolygon3DViewerLayer<T>(layer_name, point_provider);
        }
        /// <summary>
        /// Creates an extruded polygon layer
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="layer_name"></param>
        /// <param name="point_provider"></param>
        /// <param name="layer_update_behaviour"></param>
        /// <returns></returns>
        public static IBoundingBoxViewLayer CreateViewLayerForExtrudedPolygon<T>(string layer_name, I3DViewerPointProvider<T> point_provider, ILayerUpdateBehaviour layer_update_behaviour)
            where T : IColourable3DPoint
        {
            // Same as above with a caller-supplied update behaviour.
            return new ExtrudedPolygon3DViewerLayer<T>(layer_name, point_provider, layer_update_behaviour);
        }
        /// <summary>
        /// Creates an extruded polygon based on a set of points
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="layer_name"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        public static IBoundingBoxViewLayer CreateViewLayerForExtrudedPolygon<T>(string layer_name, I3DPointSet<T> points)
            where T : IColourable3DPoint
        {
            // Wraps the point set in a generic provider before building the extruded polygon.
            return new ExtrudedPolygon3DViewerLayer<T>(layer_name, new GenericPointProvider<T>(points));
        }
        /// <summary>
        /// Creates an extruded polygon based on a set of points
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="layer_name"></param>
        /// <param name="points"></param>
        /// <param name="selection_action"></param>
        /// <returns></returns>
        public static IBoundingBoxViewLayer CreateViewLayerForExtrudedPolygon<T>(string layer_name, I3DPointSet<T> points, Action<I3DPointSet<T>> selection_action)
            where T : IColourable3DPoint
        {
            // The selection action travels inside the provider wrapper, as for point layers.
            return new ExtrudedPolygon3DViewerLayer<T>(layer_name, new GenericPointProviderWithSelectionAction<T>(points, selection_action));
        }

        /// <summary>
        /// Despite the parameter name this takes a point set, which is wrapped in a generic
        /// provider here.
        /// </summary>
        public static IBoundingBoxViewLayer CreateViewLayerForPolyLine<T>(string layerName, I3DPointSet<T> pointProvider)
            where T : IColourable3DPoint
        {
            // This layer's constructor takes the provider before the name, the reverse of the
            // other layers.
            return new ExtrudedPolyLine3DLayer<T>(new GenericPointProvider<T>(pointProvider), layerName);
        }

        /// <summary>
        /// The plane is defined by three points plus a vertical offset, so the three points are
        /// expected to span a plane.
        /// </summary>
        public static IPlanarViewLayer CreateViewLayerForPlane<T>(string layer_name, T point1, T point2, T point3, float zOffset)
            where T : IColourable3DPoint
        {
            return new Plane3DViewerLayer<T>(layer_name, point1, point2, point3, zOffset);
        }

    }
}
