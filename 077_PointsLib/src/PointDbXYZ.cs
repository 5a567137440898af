/*
 * Persisted XYZ point whose three coordinates are marked with DatabaseField for the database
 * layer. Code creates new instances through CreateNew, while the protected parameterless
 * constructor serves the database layer. UpdatePoint changes all three values at once.
 */
using UtilitiesLib.DatabaseManager;

namespace PointsLib
{
    public class PointDbXYZ : DatabaseObject<PointDbXYZ>
    {
        #region fields
        private double m_X;
        private double m_Y;
        private double m_Z;

        #endregion
        #region properties

        /// <summary>
        /// The properties are virtual and read and write the backing fields directly, with no
        /// checks.
        /// </summary>
        [DatabaseField]
        public virtual double X
        {
            get { return m_X; }
            set { m_X = value; }
        }

        [DatabaseField]
        public virtual double Y
        {
            get { return m_Y; }
            set { m_Y = value; }
        }

        [DatabaseField]
        public virtual double Z
        {
            get { return m_Z; }
            set { m_Z = value; }
        }

        #endregion
        #region constructor and destructors
        ///<summary>
        ///Needed to create a parameterless constructor for the DB
        /// </summary>
        protected PointDbXYZ() { }




        /// <summary>
        /// Private, so outside callers build instances through CreateNew.
        /// </summary>
        private PointDbXYZ(double x, double y, double z)
        {
            m_X = x;
            m_Y = y;
            m_Z = z;
        }

        #endregion

        /// <summary>
        /// Writes the fields directly rather than through the setters, so overridden X, Y or Z
        /// setters are not called here.
        /// </summary>
        public virtual void UpdatePoint(double x, double y, double z)
        {
            m_X = x;
            m_Y = y;
            m_Z = z;
        }

        public static PointDbXYZ CreateNew(double x, double y, double z) => new PointDbXYZ(x, y, z);
    }
}
