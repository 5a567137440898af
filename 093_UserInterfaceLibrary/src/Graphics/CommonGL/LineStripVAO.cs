/*
 * Owns the GPU objects for one line strip and draws it as a chain of connected segments. Both
 * constructors call GraphicsFunctions.CreateBuffers, so they need the control's context current.
 * They record the VAO, the buffer handles to delete later and the vertex count. Draw assumes a
 * shader program is already in use, and Dispose deletes the buffers and VAO inside LockGLContext.
 */
using UserInterfaceLibrary._3DViewer;
using OpenTK.Graphics.OpenGL4;
using OpenTK.WinForms;
using System.Collections.Generic;

namespace UserInterfaceLibrary.Graphics.CommonGL
{
    public class LineStripVAO : ILinesVAO
    {
        private bool m_DisposedValue;

        private int m_VertexCount;

        private GLControl m_GLControl;

        private int m_VAO;

        public int VAO => m_VAO;

        public bool IsVisible { get; set; } = true;

        public float LineWidth { get; set; } = 1.0f;

        public bool MarkForDisposal { get; set; }

        public DimensionType CameraProjectionType { get; set; } = DimensionType.ThreeDimensional;


        /// <summary>
        /// Holds one handle from the interleaved constructor or two from the position-and-colour
        /// constructor; DisposeBuffers deletes each.
        /// </summary>
        private List<int> m_BufferIndices = new();


        public LineStripVAO(PointDataContainer[] vertices, GLControl gLControl)
        {
            m_GLControl = gLControl;

            GraphicsFunctions.CreateBuffers(vertices, out int vao, out int vbo);

            m_VAO = vao;

            m_BufferIndices.Add(vbo);

            m_VertexCount = vertices.Length;
        }

        public LineStripVAO(float[] vertices, float[] rGBA, GLControl gLControl)
        {
            m_GLControl = gLControl;

            GraphicsFunctions.CreateBuffers(vertices, rGBA, out int vao, out int vbo, out int colourBufferObject);

            m_VAO = vao;

            m_BufferIndices.Add(vbo);
            m_BufferIndices.Add(colourBufferObject);

            // Three floats per vertex, so 9 floats give 3 vertices, and a trailing 10th float is
            // dropped by the integer division.
            m_VertexCount = vertices.Length / 3;
        }

        public void Draw()
        {
            // An empty vertex set skips all GL calls.
            if (m_VertexCount == 0)
                return;

            GL.BindVertexArray(m_VAO);

            GL.LineWidth(LineWidth);

            // A strip of n vertices draws n - 1 segments, so 4 vertices give 3 joined lines.
            GL.DrawArrays(PrimitiveType.LineStrip, 0, m_VertexCount);

            GL.BindVertexArray(0);
        }

        /// <summary>
        /// Only explicit disposal reaches this; the delete is marshalled onto the UI thread.
        /// </summary>
        private void DisposeBuffers()
        {
            m_GLControl.LockGLContext(() =>
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
                GL.BindVertexArray(0);

                foreach (var i in m_BufferIndices)
                {
                    GL.DeleteBuffer(i);
                }

                GL.DeleteVertexArray(m_VAO);
            });
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!m_DisposedValue)
            {
                if (disposing)
                    DisposeBuffers();
                // The control reference is dropped on both paths, and the flag makes a second
                // Dispose a no-op.
                m_GLControl = null;
                m_DisposedValue = true;
            }
        }

        ~LineStripVAO()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            System.GC.SuppressFinalize(this);
        }
    }
}
