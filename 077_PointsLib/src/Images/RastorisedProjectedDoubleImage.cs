using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using PointsLib;
using PointsLib.Maths;
using PointsLib.Localisation;
using PointsLib.Rendering;

namespace PointsLib.Images
{
    /// <summary>
    /// Averages a per-point value into a grid on the image plane; cells with no points stay at 0.
    /// </summary>
    public class RastorisedProjectedDoubleImage<T> : DoubleImage where T : I3DCoordinate
    {

        #region "Fields"
        protected I3DCoordinate _origin;
        protected OrientedPlane _image_plane;
        #endregion

        #region Properties
        public I3DCoordinate Origin { get { return _origin; } }

        public OrientedPlane ImagePlane { get { return _image_plane; } }
        #endregion

        #region Contructors
        /// <summary>
        /// Rastorise points from a pointset onto a given plane
        /// </summary>
        /// <param name="cloud_to_rastorise"></param>
        /// <param name="image_plane"></param>
        /// <param name="intensity_mapping"></param>
        /// <param name="horizontal_pixel_size"></param>
        /// <param name="vertical_pixel_size"></param>
        public RastorisedProjectedDoubleImage(I3DPointSet<T> cloud_to_rastorise, OrientedPlane image_plane, Func<T,double> intensity_mapping, double horizontal_pixel_size, double vertical_pixel_size)
        {
            #region Pre Checking
            if (cloud_to_rastorise == null) { throw new ArgumentNullException("cloud_to_rastorise"); }

            // An empty set has to be rejected here, because the later Min and Max over the cell
            // keys would throw on an empty collection.
            if (cloud_to_rastorise.Count == 0) { throw new ArgumentException(locals.SET_EMPTY, "cloud_to_rastorise"); }

            if (image_plane == null) { throw new ArgumentNullException("image_plane"); }

            if (intensity_mapping == null) { throw new ArgumentNullException("intensity_mapping"); }

            if (horizontal_pixel_size <= 0) { throw new ArgumentException(locals.PIXEL_SIZE_MUST_BE_GREATER_THAN_0, "horizontal_pixel_size"); }

            if (vertical_pixel_size <= 0)    {throw new ArgumentException(locals.PIXEL_SIZE_MUST_BE_GREATER_THAN_0, "vertical_pixel_size"); }
            #endregion

            m_HorizontalPixelSize = horizontal_pixel_size;
            m_VerticalPixelSize = vertical_pixel_size;

            _image_plane = image_plane;

            IProjection<I2DCoordinate, T> projection_to_plane =
                Projection2DFactory.CreateCustomOrthographicProjection(cloud_to_rastorise,
                                                                        (double x,double y) => { return CoordinateFactory.Create2DCartesian(x, y); },
                                                                        _image_plane);

            IDictionary<Tuple<int, int>, ICollection<T>> elements = new Dictionary<Tuple<int, int>, ICollection<T>>();

            //Lets Access THROUGH REAL WORLD POSITION (ONCE WE HAVE PROJECTED ON TO PLANE). DO NOT USE INDEXER WHICH CAN DI STRANGE THINGS.

            foreach (T p in cloud_to_rastorise)
            {
                I2DCoordinate corresponding_point = projection_to_plane.Corresponding2DPoint(p);

                //Given a horizontal pixel size of 0.01 it is possilbe to have points -0.01 < x <0.01
                //So that 2 unique indices exist for slightly differing x of the same order; index1=x/0.01 = 0, index2=x/0.01 -1 = -1.
                //Thus bind to rounded down integer
                //If x/0.0099 then we have -1 <=x/0.0099 < 0
                Tuple<int, int> this_index_uv = new Tuple<int, int>((int)Math.Floor(corresponding_point.X / m_HorizontalPixelSize),
                                                                     (int)Math.Floor(corresponding_point.Y / m_VerticalPixelSize));
                
                if (elements.Keys.Contains(this_index_uv))
                {
                    elements[this_index_uv].Add(p);
                }
                else
                {
                    // A HashSet is used, so points that compare equal under T's equality are
                    // counted once in the cell average.
                    elements.Add(new KeyValuePair<Tuple<int, int>, ICollection<T>>(this_index_uv, new HashSet<T>()));
                    elements[this_index_uv].Add(p);
                }
            }

            //Create image array based on range of indices
            int min_u_index = elements.Keys.Min(tp => tp.Item1);
            int max_u_index = elements.Keys.Max(tp => tp.Item1);
            int min_v_index = elements.Keys.Min(tp => tp.Item2);
            int max_v_index = elements.Keys.Max(tp => tp.Item2);

            // The array spans the full index range, including empty cells; for example, u indices
            // from -2 to 3 give 6 columns.
            int u_elements = (Math.Abs(max_u_index - min_u_index)) + 1;
            int v_elements = (Math.Abs(max_v_index - min_v_index)) + 1;

            m_ImageArray = new double[u_elements, v_elements];

            //Box Centre is element 0.
            //This is the absolute position of the first Box Pixel, not the box pixel reference (that is on the centre of a box.)
            _origin = CoordinateFactory.Create3DCartesian(image_plane.PointOnPlane.AsVector3d() + (min_u_index * m_HorizontalPixelSize * image_plane.U_UnitVector +
                 max_v_index * m_VerticalPixelSize * image_plane.V_UnitVector));

            elements.Iterate(kvp =>
            {
                // Each v index is mirrored, so with v from 0 to 4, v = 4 is stored in row 0 and v
                // = 0 in row 4; u is only shifted so that its minimum is at 0.
                m_ImageArray[kvp.Key.Item1 - min_u_index, v_elements - 1 - (kvp.Key.Item2 - min_v_index)] = kvp.Value.Average((pt) => { return intensity_mapping(pt); });
            });
        }

        #endregion
    }
}
