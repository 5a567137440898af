/*
 * Owns the GPU objects for a set of independent line segments, taking vertices two at a time. The
 * constructors build the VAO and buffers through GraphicsFunctions.CreateBuffers while the caller
 * holds a current context. They keep every buffer handle for deletion and the vertex count for
 * drawing. Draw relies on a shader program already being active, and Dispose releases the buffers
 * and VAO under LockGLContext on the control's thread.
 */
using UserInterfaceLibrary._3DViewer;
using OpenTK.Graphics.OpenGL4;
using OpenTK.WinForms;
using System.Collections.Generic;

namespace UserInterfaceLibrary.Graphics.CommonGL
{
    public class LinesVAO : ILinesVAO
    {
        private bool m_DisposedValue;

        private int m_VertexCount;

        private GLControl m_GLControl;

        private int m_VAO;

        public int VAO => m_VAO;

        public bool IsVisible { get; set; } = true;

        public float LineWidth { get; set; } = 1f;

        public bool MarkForDisposal { get; set; }

        public DimensionType CameraProjectionType { get; set; } = DimensionType.ThreeDimensional;


        /// <summary>
        /// Holds one buffer for interleaved input or two for separate positions and colours; all
        /// are deleted on disposal.
        /// </summary>
        private List<int> m_BufferIndices = new();


        public LinesVAO(PointDataContainer[] vertices, GLControl gLControl)
        {
            m_GLControl = gLControl;

            GraphicsFunctions.CreateBuffers(vertices, out int vao, out int vbo);

            m_VAO = vao;

            m_BufferIndices.Add(vbo);

            m_VertexCount = vertices.Length;
        }

        public LinesVAO(float[] vertices, float[] rGBA, GLControl gLControl)
        {
            m_GLControl = gLControl;

            GraphicsFunctions.CreateBuffers(vertices, rGBA, out int vao, out int vbo, out int colBufferObject);

            m_VAO = vao;

            m_BufferIndices.Add(vbo);
            m_BufferIndices.Add(colBufferObject);

            // Position data is three floats per vertex, so 12 floats give 4 vertices, which draw
            // as 2 segments.
            m_VertexCount = vertices.Length / 3;
        }

        public void Draw()
        {
            if (m_VertexCount == 0)
                return;

            GL.BindVertexArray(m_VAO);

            GL.LineWidth(LineWidth);

            // Each consecutive pair is a separate segment, so with 5 vertices the last one has no
            // partner and is not drawn.
            GL.DrawArrays(PrimitiveType.Lines, 0, m_VertexCount);

            // Unbinding the VAO keeps later GL calls from changing this object's state.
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

                foreach (var b in m_BufferIndices)
                {
                    GL.DeleteBuffer(b);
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
                m_GLControl = null;
                m_DisposedValue = true;
            }
        }

        ~LinesVAO()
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
