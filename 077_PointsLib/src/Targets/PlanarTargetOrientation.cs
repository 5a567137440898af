/*
 * Holds a planar target's orientation in two linked forms. One is three vectors: the direction to
 * the origin, the in-plane axis and the facing normal. The other is three angles: the pole angle,
 * the angle in the XY plane and the rotation about the normal. Setting any vector recomputes the
 * angles from the vectors. Setting any angle recomputes the vectors from the origin direction and
 * the angles. The vector getters always return normalised copies.
 */
using PointsLib.DataStructures;

using MathsLib;

namespace PointsLib.Targets
{
    public class PlanarTargetOrientation
    {
        private Vector3d _origin_direction;
        private Vector3d _axis;
        private Vector3d _facing;

        private Angle _pole_angle;
        private Angle _XYplane_angle;
        private Angle _rotation_about_normal;

        public Vector3d OriginDirection
        {
            get { return _origin_direction.Normalised; }
            set
            {
                _origin_direction = value;
                computeAngles();
            }
        }

        public Vector3d Axis
        {
            get { return _axis.Normalised; }
            set
            {
                _axis = value;
                computeAngles();
            }
        }

        public Vector3d Facing
        {
            get { return _facing.Normalised; }
            set
            {
                _facing = value;
                computeAngles();
            }
        }


        public Angle PoleAngle
        {
            get { return _pole_angle; }
            set
            {
                _pole_angle = value;
                computeVectors();
            }
        }

        public Angle XYplaneAngle
        {
            get { return _XYplane_angle; }
            set
            {
                _XYplane_angle = value;
                computeVectors();
            }
        }

        public Angle RotationAboutNormal
        {
            get { return _rotation_about_normal; }
            set
            {
                _rotation_about_normal = value;
                computeVectors();
            }
        }


        public PlanarTargetOrientation(I3DCoordinate origin, Vector3d axis, Vector3d facing)
        {
            _origin_direction = origin.AsVector3d().Normalised;
            _axis = axis.Normalised;
            _facing = facing.Normalised;
            computeAngles();
        }

        /// <summary>
        /// Unlike the vector constructor, this stores the origin direction unnormalised and does
        /// not call computeVectors.
        /// </summary>
        public PlanarTargetOrientation(I3DCoordinate origin, Angle pole_angle, Angle xyplane_angle,Angle central_rotation)
        {
            _origin_direction = origin.AsVector3d();
            _pole_angle = pole_angle;
            _XYplane_angle = xyplane_angle;
            _rotation_about_normal = central_rotation;

        }


        private void computeAngles()
        {
            // Subtracting 90° makes a facing that lies in the XY plane give 0; a facing of (0,0,1)
            // gives -90°.
            _pole_angle = (Angle)(new Vector3d(0, 0, 1).AngleBetween(Facing)-(Angle.Pi/2));
            // Compares only the horizontal projections of the origin direction and the facing.
            _XYplane_angle = new Vector3d(OriginDirection.X, OriginDirection.Y, 0).AngleBetween(new Vector3d(Facing.X, Facing.Y, 0)); 
            // Measured against z × facing, the horizontal line in the target plane, offset by 90°.
            _rotation_about_normal = (Angle)(new Vector3d(0, 0, 1).Cross(Facing).AngleBetween(Axis) - (Angle.Pi / 2));
        }

        /// <summary>
        /// Rotates the origin direction about z by the XY angle, then tilts it by the pole angle
        /// about the horizontal line z × facing. The axis starts from z and gets the same tilt. The
        /// facing is flipped if it points away from the origin direction, and finally the axis is
        /// spun about the facing.
        /// </summary>
        private void computeVectors()
        {
            _facing = _origin_direction.Normalised.RotateAboutAxisByAngle(Vector3d.Zhat, XYplaneAngle);

            var central_je_ne_sais_quois = Vector3d.Zhat.Cross(Facing.Normalised);

            _facing = _facing.RotateAboutAxisByAngle(central_je_ne_sais_quois, _pole_angle);

            _axis = Vector3d.Zhat.RotateAboutAxisByAngle(central_je_ne_sais_quois, _pole_angle);

            // Keeps the facing on the same side as the origin direction; the axis is turned after
            // the flip so that it uses the final facing.
            if(Facing.Dot(OriginDirection)<0)
            {
                _facing *= -1;
            }

            _axis =_axis.RotateAboutAxisByAngle(Facing, RotationAboutNormal);

        }




    }
}
