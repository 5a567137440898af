/*
 * Builds OpenGL vertex array and buffer objects for two vertex layouts and serializes work on a
 * GLControl's context. One CreateBuffers overload uploads interleaved seven-float vertices into a
 * single buffer, and the other uploads separate position and colour arrays into two buffers. Both
 * map attribute 0 to three position floats and attribute 1 to four colour floats, need a current
 * context and leave the new VAO bound. LockGLContext moves onto the control's UI thread if needed,
 * then takes one static lock, makes the context current and runs the delegate.
 */
using UserInterfaceLibrary._3DViewer;
using OpenTK.Graphics.OpenGL4;
using OpenTK.WinForms;
using System;

namespace UserInterfaceLibrary.Graphics.CommonGL
{
    public static class GraphicsFunctions
    {
        /// <summary>
        /// Static, so one lock covers every GLControl and only one context is made current and used
        /// at a time.
        /// </summary>
        private static readonly object m_GraphicsContextLock = new();

        public static void CreateBuffers(PointDataContainer[] vertices, out int vertexArrayObject, out int vertexBufferObject)
        {
            // Seven floats per vertex, position then colour, so 10 vertices upload 10 * 4 * 7 =
            // 280 bytes; this assumes each PointDataContainer is exactly those seven floats.
            var totalUsage = 3 + 4;

            vertexArrayObject = GL.GenVertexArray();
            GL.BindVertexArray(vertexArrayObject);

            vertexBufferObject = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ArrayBuffer, vertexBufferObject);
            GL.BufferData(BufferTarget.ArrayBuffer, vertices.Length * sizeof(float) * totalUsage, vertices, BufferUsageHint.StaticDraw);

            //Position attribute, 3 floats, stride of size of 7 floats, no offset
            GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, totalUsage * sizeof(float), 0);
            GL.EnableVertexAttribArray(0);

            //Colour attributes, 4 floats, stride of size of 7 floats, offset of size of 3 floats
            GL.VertexAttribPointer(1, 4, VertexAttribPointerType.Float, false, totalUsage * sizeof(float), 3 * sizeof(float));
            GL.EnableVertexAttribArray(1);
        }

        public static void CreateBuffers(float[] vertices, float[] rGBA, out int vertexArrayObject, out int vertexBufferObject, out int colourBufferObject)
        {
            vertexArrayObject = GL.GenVertexArray();
            GL.BindVertexArray(vertexArrayObject);

            vertexBufferObject = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ArrayBuffer, vertexBufferObject);
            // Sizes are in floats, with positions packed three per vertex and colours four, so
            // both arrays must describe the same vertex count.
            GL.BufferData(BufferTarget.ArrayBuffer, vertices.Length * sizeof(float), vertices, BufferUsageHint.StaticDraw);
            GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 3 * sizeof(float), 0);
            GL.EnableVertexAttribArray(0);

            colourBufferObject = GL.GenBuffer();
            GL.BindBuffer(BufferTarget.ArrayBuffer, colourBufferObject);
            GL.BufferData(BufferTarget.ArrayBuffer, rGBA.Length * sizeof(float), rGBA, BufferUsageHint.StaticDraw);
            GL.VertexAttribPointer(1, 4, VertexAttribPointerType.Float, false, 4 * sizeof(float), 0);
            GL.EnableVertexAttribArray(1);
        }

        public static void LockGLContext(this GLControl glControl, Action method)
        {
            if (glControl.InvokeRequired)
            {
                // Invoke blocks until the UI thread re-enters this method with InvokeRequired
                // false, so the lock and the delegate run on the control's thread.
                glControl.Invoke((Action<GLControl, Action>)LockGLContext, glControl, method);
            }
            else
            {
                lock (m_GraphicsContextLock)
                {
                    // Nothing releases the context after the delegate returns; it stays current on
                    // this thread.
                    MakeCurrent(glControl);

                    method();
                }
            }
        }

        public static T LockGLContext<T>(this GLControl glControl, Func<T> method)
        {
            if (glControl.InvokeRequired)
            {
                return (T)glControl.Invoke((Func<GLControl, Func<T>, T>)LockGLContext<T>, glControl, method);
            }
            else
            {
                lock (m_GraphicsContextLock)
                {
                    MakeCurrent(glControl);

                    return method();
                }
            }
        }

        /// <summary>
        /// Retries once on GLFWException; a failure that repeats is passed on to the caller.
        /// </summary>
        private static void MakeCurrent(GLControl glControl)
        {
            try
            {
                glControl.MakeCurrent();
            }
            catch (OpenTK.Windowing.GraphicsLibraryFramework.GLFWException)
            {
                // resolution for wglMakeCurrent timing problem
                glControl.MakeCurrent();
            }
        }
    }
}
