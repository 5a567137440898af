/*
 * Holds a fitted plane's center point, normal vector, two-sigma spread and maximum error as
 * mutable properties backed by plain fields. Values are stored as assigned, with no validation or
 * normalization.
 */
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    internal class PlaneInfoImplementer : IPlaneInfo
    {
        VelnonorPoint3D center;
        VelnonorVector3D normal;
        /// <summary>
        /// Both error figures stay 0 until set, since the constructor assigns nothing.
        /// </summary>
        double twoSigma;
        double maxError;

        internal PlaneInfoImplementer() {}

        // IPlaneInfo's Public Implementation
        public virtual VelnonorPoint3D PlaneCenter 
        {
            get { return this.center; }
            set { this.center = value; }
        }
        public virtual VelnonorVector3D PlaneNormal
        {
            get { return this.normal; }
            set { this.normal = value; }
        }
        public virtual double TwoSigma
        {
            get { return this.twoSigma; }
            set { this.twoSigma = value; }
        }
        public virtual double MaxError
        {
            get { return this.maxError; }
            set { this.maxError = value; }
        }
    }
}
