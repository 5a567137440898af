using System;

namespace PointsLib
{
    // The constructors of the camera projections (their members are in Camera.cs).
    public partial class Orthographic
    {
        /// <summary>
        /// A parallel projection of a width × height view; Project scales the view onto -1..1.
        /// </summary>
        public Orthographic(double width, double height, IComparable nearPlaneDistance, IComparable farPlaneDistance)
        {
            this.width = width;
            this.height = height;
            this.nearPlaneDistance = nearPlaneDistance;
            this.farPlaneDistance = farPlaneDistance;
            this.m_ScaledWidth = 2.0 / width;
            this.m_ScaledHeight = 2.0 / height;
        }
    }

    public partial class Perspective
    {
        public Perspective(double nearPlaneDistance, double farPlaneDistance, double aspect, MathsLib.Angle fieldOfView)
        {
            this.nearPlaneDistance = nearPlaneDistance;
            this.farPlaneDistance = farPlaneDistance;
            this.aspect = aspect;
            this.fieldOfView = fieldOfView;
        }
    }
}
