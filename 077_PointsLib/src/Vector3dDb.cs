/*
 * Stores a 3D vector whose X, Y and Z properties are marked as database fields; code outside the
 * class creates instances through CreateNew.
 */
using MathsLib;
using UtilitiesLib.DatabaseManager;

namespace PointsLib
{
    public class Vector3dDb : DatabaseObject<Vector3dDb>
    {
        private double m_X;
        private double m_Y;
        private double m_Z;

        /// <summary>
        /// Each property is virtual and tagged [DatabaseField], so derived types can override it
        /// while it stays marked for persistence.
        /// </summary>
        [DatabaseField]
        public virtual double X
        {
            get { return m_X; }
            set
            {
                m_X = value;
            }
        }
        [DatabaseField]
        public virtual double Y
        {
            get { return m_Y; }
            set
            {
                m_Y = value;

            }
        }
        [DatabaseField]
        public virtual double Z
        {
            get { return m_Z; }
            set
            {
                m_Z = value;
            }
        }

        /// <summary>
        /// The protected parameterless constructor lets derived types build an instance without
        /// values.
        /// </summary>
        protected Vector3dDb() { }

        private Vector3dDb(double x, double y, double z)
        {
            m_X = x;
            m_Y = y;
            m_Z = z;
        }

        /// <summary>
        /// The only public way to create an instance from outside the class hierarchy.
        /// </summary>
        public static Vector3dDb CreateNew(double x, double y, double z) { return new Vector3dDb(x, y, z); }
    }
}
