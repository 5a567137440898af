/*
 * Holds sphere compensation validation figures as four settable doubles: an angle and a spin angle
 * delta, each paired with its own graph value. The four values are stored independently, so
 * setting one never changes its partner.
 */
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    internal class SphereCompensationValidationImplementer : ISphereCompensationValidation
    {
        double angle;
        double spin_angle_delta;
        /// <summary>
        /// All four values stay 0 until set, because the constructor leaves them unassigned.
        /// </summary>
        double angle_graph_value;
        double spin_angle_delta_graph_value;

        internal SphereCompensationValidationImplementer() {}

        // ISphereCompensationValidation's Public Implementation
        public virtual double Angle { 
            get { return this.angle; }
            set { this.angle = value; }
        }
        public virtual double SpinAngleDelta {
            get { return this.spin_angle_delta; }
            set { this.spin_angle_delta = value; }
        }
        public virtual double AngleGraphValue {
            get { return this.angle_graph_value; }
            set { this.angle_graph_value = value; }
        }
        public virtual double SpinAngleDeltaGraphValue {
            get { return this.spin_angle_delta_graph_value; }
            set { this.spin_angle_delta_graph_value = value; }
        }
    }
}
