using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer
{
    /// <summary>
    /// Simple data container that can be used for VertexBuffer Objects
    /// </summary>
    public struct PointDataContainer : IPointData
    {
        /// <summary>
        /// Coordinates are fixed at construction; only the colour can change later, so a point can
        /// be recoloured without moving.
        /// </summary>
        private readonly float _x;
        private readonly float _y;
        private readonly float _z;
        /// <summary>
        /// The colour fields are mutable, but this is a struct, so a setter called on a copy taken
        /// from an array or list element changes only that copy.
        /// </summary>
        private float _r;
        private float _g;
        private float _b;
        private float _a;

        /// <summary>
        /// X Coordinate
        /// </summary>
        public float X => _x;
        /// <summary>
        /// Y Coordinate
        /// </summary>
        public float Y => _y;
        /// <summary>
        /// Z Coordinate
        /// </summary>
        public float Z => _z;
        /// <summary>
        /// Red colour component [0-255]
        /// </summary>
        public float Red {get => _r; set => _r = value;}

        /// <summary>
        /// Green colour component [0-255]
        /// </summary>
        public float Green { get => _g; set => _g = value; }

        /// <summary>
        /// Blue colour component [0-255]
        /// </summary>
        public float Blue { get => _b; set => _b = value; }

        /// <summary>
        /// Alpha colour component [0-255]
        /// </summary>
        public float Alpha { get => _a; set => _a = value; }

        /// <summary>
        /// Create an instance with the specified coordinate, and black colour.
        /// </summary>
        /// <param name="x">The x-coordinate.</param>
        /// <param name="y">The y-coordinate.</param>
        /// <param name="z">The z-coordinate.</param>
        public PointDataContainer(float x, float y, float z) : this(x, y, z, 0f, 0f, 0f) { }

        /// <summary>
        /// Create an instance with the specified coordinate and colour, and max (255) alpha.
        /// </summary>
        /// <param name="x">The x-coordinate.</param>
        /// <param name="y">The y-coordinate.</param>
        /// <param name="z">The z-coordinate.</param>
        /// <param name="r">The colour component.</param>
        /// <param name="g">The colour component.</param>
        /// <param name="b">The colour component.</param>
        public PointDataContainer(float x, float y, float z, float r, float g, float b) : this(x, y, z, r, g, b, 255) { }

        /// <summary>
        /// Create an instance with the specified coordinate and colour.
        /// </summary>
        /// <param name="x">The x-coordinate.</param>
        /// <param name="y">The y-coordinate.</param>
        /// <param name="z">The z-coordinate.</param>
        /// <param name="r">The colour component.</param>
        /// <param name="g">The colour component.</param>
        /// <param name="b">The colour component.</param>
        /// <param name="a">The alpha component.</param>
        public PointDataContainer(float x, float y, float z, float r, float g, float b, float a)
        {
            // The DEBUG-only drawing in the viewer passes colour components of 0 or 1 rather than
            // 0-255, so the range depends on what the caller and renderer expect.
            _x = x;
            _y = y;
            _z = z;
            _r = r;
            _g = g;
            _b = b;
            _a = a;
        }
    }
}
