// Stand-in for OpenTK.Graphics.OpenGL4 (OpenTK 4): the GL entry points and enums the 3-D viewer calls.
// There is no OpenGL behind this stand-in, so every call refuses with a NotSupportedException.
using System;
using OpenTK.Mathematics;

namespace OpenTK.Graphics.OpenGL4
{
    /// <summary>
    /// Each enum holds only the members listed, unlike OpenTK's enums, which list many more tokens;
    /// All in particular keeps just False and True.
    /// </summary>
    public enum BufferTarget { ArrayBuffer = 0x8892 }
    public enum BufferUsageHint { StaticDraw = 0x88E4 }
    public enum VertexAttribPointerType { Float = 0x1406 }
    public enum PrimitiveType { Points = 0, Lines = 1, LineStrip = 3, TriangleStrip = 5 }
    public enum EnableCap { Blend = 0x0BE2, DepthTest = 0x0B71, Multisample = 0x809D, ProgramPointSize = 0x8642 }
    public enum BlendingFactor { SrcAlpha = 0x0302, OneMinusSrcAlpha = 0x0303 }
    public enum ShaderType { FragmentShader = 0x8B30, VertexShader = 0x8B31 }
    public enum ShaderParameter { CompileStatus = 0x8B81 }
    public enum GetProgramParameterName { LinkStatus = 0x8B82, ActiveUniforms = 0x8B86 }
    public enum ActiveUniformType { FloatMat4 = 0x8B5C }
    public enum PixelFormat { Bgr = 0x80E0 }
    public enum PixelType { UnsignedByte = 0x1401 }

    public enum All { False = 0, True = 1 }

    [Flags]
    public enum ClearBufferMask { DepthBufferBit = 0x100, ColorBufferBit = 0x4000 }

    public static class GL
    {
        /// <summary>
        /// Each GL member throws this before using any of its arguments, unlike OpenTK, which
        /// passes them on to the driver. The out parameters of GetShader, GetProgram and
        /// GetActiveUniform are never assigned. The data array given to BufferData and the pixels
        /// pointer given to ReadPixels are never read or written.
        /// </summary>
        private static NotSupportedException NoOpenGL()
            => new NotSupportedException("OpenGL is not available: OpenTK is a stand-in in this build.");

        public static int GenVertexArray() => throw NoOpenGL();
        public static void BindVertexArray(int array) => throw NoOpenGL();
        public static void DeleteVertexArray(int array) => throw NoOpenGL();
        public static int GenBuffer() => throw NoOpenGL();
        public static void BindBuffer(BufferTarget target, int buffer) => throw NoOpenGL();
        public static void BufferData<T>(BufferTarget target, int size, T[] data, BufferUsageHint usage) where T : struct => throw NoOpenGL();
        public static void DeleteBuffer(int buffer) => throw NoOpenGL();
        public static void VertexAttribPointer(int index, int size, VertexAttribPointerType type, bool normalized, int stride, int offset) => throw NoOpenGL();
        public static void EnableVertexAttribArray(int index) => throw NoOpenGL();
        public static void DrawArrays(PrimitiveType mode, int first, int count) => throw NoOpenGL();
        public static void Enable(EnableCap cap) => throw NoOpenGL();
        public static void Disable(EnableCap cap) => throw NoOpenGL();
        public static void BlendFunc(BlendingFactor sfactor, BlendingFactor dfactor) => throw NoOpenGL();
        public static void LineWidth(float width) => throw NoOpenGL();
        public static void PointSize(float size) => throw NoOpenGL();
        public static int CreateShader(ShaderType type) => throw NoOpenGL();
        public static void ShaderSource(int shader, string source) => throw NoOpenGL();
        public static void CompileShader(int shader) => throw NoOpenGL();
        public static void GetShader(int shader, ShaderParameter pname, out int @params) => throw NoOpenGL();
        public static string GetShaderInfoLog(int shader) => throw NoOpenGL();
        public static void DeleteShader(int shader) => throw NoOpenGL();
        public static int CreateProgram() => throw NoOpenGL();
        public static void AttachShader(int program, int shader) => throw NoOpenGL();
        public static void DetachShader(int program, int shader) => throw NoOpenGL();
        public static void LinkProgram(int program) => throw NoOpenGL();
        public static void GetProgram(int program, GetProgramParameterName pname, out int @params) => throw NoOpenGL();
        public static string GetProgramInfoLog(int program) => throw NoOpenGL();
        public static string GetActiveUniform(int program, int uniformIndex, out int size, out ActiveUniformType type) => throw NoOpenGL();
        public static int GetUniformLocation(int program, string name) => throw NoOpenGL();
        public static void UseProgram(int program) => throw NoOpenGL();
        public static void UniformMatrix4(int location, bool transpose, ref Matrix4 matrix) => throw NoOpenGL();
        public static void DeleteProgram(int program) => throw NoOpenGL();
        public static void ClearColor(System.Drawing.Color color) => throw NoOpenGL();
        public static void Clear(ClearBufferMask mask) => throw NoOpenGL();
        public static void Viewport(int x, int y, int width, int height) => throw NoOpenGL();
        public static void ReadPixels(int x, int y, int width, int height, PixelFormat format, PixelType type, IntPtr pixels) => throw NoOpenGL();
    }
}
