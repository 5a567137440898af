using MathsLib;

namespace PointsLib.Maths
{
    // The constructor of RigidTransform (its members are in RigidTransform.cs).
    public partial class RigidTransform
    {
        /// <summary>
        /// The transform v ↦ rotation·v·rotation⁻¹ + translation.
        /// </summary>
        public RigidTransform(Quaternion rotation, Vector3d translation)
        {
            this.rotation = rotation;
            this.translation = translation;
        }
    }
}
