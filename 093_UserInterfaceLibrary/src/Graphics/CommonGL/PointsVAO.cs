/*
 * Owns the GPU objects for a point cloud and draws each vertex as one point. Construction goes
 * through GraphicsFunctions.CreateBuffers with the context already current, storing the VAO, the
 * buffer handles to free and the vertex count. Draw needs an active shader program and sets point
 * size state on each call. Dispose frees the buffers and VAO through LockGLContext.
 */
using UserInterfaceLibrary._3DViewer;
using OpenTK.Graphics.OpenGL4;
using OpenTK.WinForms;
using System.Collections.Generic;

namespace UserInterfaceLibrary.Graphics.CommonGL
{
    public class PointsVAO : IPointsVAO
    {
        private bool m_DisposedValue;

        private int m_VertexCount;

        private GLControl m_GLControl;

        private int m_VAO;

        public int VAO => m_VAO;

        public float PointSize { get; set; } = 1.0f;

        public bool IsVisible { get; set; } = true;

        public DimensionType CameraProjectionType { get; set; } = DimensionType.ThreeDimensional;

        public bool MarkForDisposal { get; set; }


        /// <summary>
        /// Holds one buffer for interleaved point data, or two for separate positions and colours.
        /// </summary>
        private List<int> m_BufferIndices = new();


        public PointsVAO(PointDataContainer[] vertices, GLControl gLControl)
        {
            m_GLControl = gLControl;

            GraphicsFunctions.CreateBuffers(vertices, out int vao, out int vbo);

            m_VAO = vao;

            m_BufferIndices.Add(vbo);

            m_VertexCount = vertices.Length;
        }

        public PointsVAO(float[] vertices, float[] rGBA, GLControl gLControl)
        {
            m_GLControl = gLControl;

            GraphicsFunctions.CreateBuffers(vertices, rGBA, out int vao, out int vbo, out int colourBufferObject);

            m_VAO = vao;

            m_BufferIndices.Add(vbo);
            m_BufferIndices.Add(colourBufferObject);

            // Three floats make one point, so 300 floats draw 100 points.
            m_VertexCount = vertices.Length / 3;
        }

        public void Draw()
        {
            // Zero points skips binding and drawing entirely.
            if (m_VertexCount == 0)
                return;

            GL.BindVertexArray(m_VAO);

            // Program point size is enabled on every draw, and the fixed size below is set
            // alongside it.
            GL.Enable(EnableCap.ProgramPointSize);

            GL.PointSize(PointSize);

            // Unlike the line classes, this leaves the VAO bound after the call.
            GL.DrawArrays(PrimitiveType.Points, 0, m_VertexCount);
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
                // The control reference is cleared even when called from the finalizer, where no
                // GL deletion is attempted.
                m_GLControl = null;
                m_DisposedValue = true;
            }
        }

        ~PointsVAO()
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
