/*
 * Implements the graphics and viewport interfaces on top of an OpenTK WinForms GLControl.
 * SetViewerControl must be called first: it binds the control, builds the shader and sets up the
 * viewport, and Render and TakeScreenShot throw without a control. The push methods flatten
 * coordinates into float arrays, build a vertex array object through
 * GraphicsFunctions.LockGLContext and keep it in a shared list. Render later walks that list each
 * frame. Render first drops objects marked for disposal, then gives each visible object a 3D
 * camera matrix or a 2D pixel matrix, draws it and swaps buffers.
 */
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL4;
using OpenTK.Mathematics;
using OpenTK.WinForms;
using PointsLib;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using UserInterfaceLibrary._3DViewer;
using UserInterfaceLibrary.Graphics.CommonGL;

namespace UserInterfaceLibrary.Graphics.OpenTKGraphics
{
    internal class OpenTKGraphicsContext : IGraphics, IDisposable, IViewPort
    {
        /// <summary>
        /// Set by the first Dispose(bool) call, so later calls do nothing.
        /// </summary>
        private bool m_DisposedValue;

        /// <summary>
        /// Built in SetViewerControl from the bound control; Render binds it once per frame and
        /// sets the matrix for each object before drawing it.
        /// </summary>
        private Shader m_Shader;
        private readonly System.Drawing.Color s_DefaultBackgroundColour = System.Drawing.Color.Black;
        private GLControl m_OpenGLControl;
        /// <summary>
        /// Holds every object returned by the push methods until CleanUpBuffers removes it, so
        /// callers can hide or mark the objects they get back.
        /// </summary>
        private List<IVertexArrayObject> m_VOAs = new List<IVertexArrayObject>();

        /// <summary>
        /// Working-area width of the screen that holds the control, or 0 before a control is set.
        /// </summary>
        public int ScreenWidth
        {
            get
            {
                return GetScreenWidth();
            }
        }

        /// <summary>
        /// Reads 0 until a control is bound, and the viewport, the 2D projection and the screenshot
        /// size all use it.
        /// </summary>
        public int Height
        {
            get
            {
                return m_OpenGLControl?.Height ?? 0;
            }
        }

        public int Width
        {
            get
            {
                return m_OpenGLControl?.Width ?? 0;
            }
        }

        public OpenTKGraphicsContext()
        {
        }

        internal void SetViewerControl(GLControl control)
        {
            // The first non-null control stays bound: a later call keeps it but still builds a new
            // shader and reapplies the viewport, and the call throws only when no control was ever
            // set and null is passed.
            m_OpenGLControl = m_OpenGLControl ?? control ?? throw new ArgumentNullException(nameof(control));
            m_Shader = new Shader(m_OpenGLControl);
            SetupViewport();
        }

        /// <summary>
        /// Each vertex adds three position floats and four colour floats, so n vertices give 3n and
        /// 4n values. The channels stay 0–255 rather than 0–1, so opaque red becomes 255,0,0,255.
        /// An empty sequence returns null and stores nothing.
        /// </summary>
        public ILinesVAO PushLineStrips(IEnumerable<I3DCoordinate> vertices, System.Drawing.Color lineColor)
        {
            List<float> tempVertices = new List<float>();
            List<float> colours = new List<float>();
            int count = 0;

            foreach (I3DCoordinate vertex in vertices)
            {
                tempVertices.Add((float)vertex.X);
                tempVertices.Add((float)vertex.Y);
                tempVertices.Add((float)vertex.Z);
                colours.Add(lineColor.R);
                colours.Add(lineColor.G);
                colours.Add(lineColor.B);
                colours.Add(lineColor.A);
                count++;
            }

            if (count > 0)
            {
                LineStripVAO vao = GraphicsFunctions.LockGLContext(m_OpenGLControl, () => new LineStripVAO(tempVertices.ToArray(), colours.ToArray(), m_OpenGLControl));
                m_VOAs.Add(vao);
                return vao;
            }

            return null;
        }

        /// <summary>
        /// An empty array returns null; unlike the enumerable overloads, the points are handed to
        /// LinesVAO as they are.
        /// </summary>
        public ILinesVAO PushLines(PointDataContainer[] vertices)
        {
            if (vertices.Length == 0)
            {
                return null;
            }

            LinesVAO vao = GraphicsFunctions.LockGLContext(m_OpenGLControl, () => new LinesVAO(vertices, m_OpenGLControl));
            m_VOAs.Add(vao);
            return vao;
        }

        /// <summary>
        /// The 2D overload fixes z at 0 and tags the object as two-dimensional, so Render draws it
        /// in control pixels rather than through the camera.
        /// </summary>
        public ILinesVAO PushLineStrips(IEnumerable<I2DCoordinate> vertices, System.Drawing.Color lineColor)
        {
            List<float> tempVertices = new List<float>();
            List<float> colours = new List<float>();
            int count = 0;

            foreach (I2DCoordinate vertex in vertices)
            {
                tempVertices.Add((float)vertex.X);
                tempVertices.Add((float)vertex.Y);
                tempVertices.Add(0);
                colours.Add(lineColor.R);
                colours.Add(lineColor.G);
                colours.Add(lineColor.B);
                colours.Add(lineColor.A);
                count++;
            }

            if (count > 0)
            {
                LineStripVAO vao = GraphicsFunctions.LockGLContext(m_OpenGLControl, () => new LineStripVAO(tempVertices.ToArray(), colours.ToArray(), m_OpenGLControl) { CameraProjectionType = DimensionType.TwoDimensional });
                m_VOAs.Add(vao);
                return vao;
            }

            return null;
        }

        public IPointsVAO PushPoints(PointDataContainer[] points)
        {
            if (points.Length == 0)
            {
                return null;
            }

            PointsVAO vao = GraphicsFunctions.LockGLContext(m_OpenGLControl, () => new PointsVAO(points, m_OpenGLControl));
            m_VOAs.Add(vao);
            return vao;
        }

        /// <summary>
        /// Blending is switched on only for translucent colours: alpha 128 enables it, and alpha
        /// 255 leaves it off.
        /// </summary>
        public ITriangleStripVAO PushTriangles(IEnumerable<I3DCoordinate> vertices, System.Drawing.Color color)
        {
            List<float> tempVertices = new List<float>();
            List<float> colours = new List<float>();
            int count = 0;

            foreach (I3DCoordinate vertex in vertices)
            {
                tempVertices.Add((float)vertex.X);
                tempVertices.Add((float)vertex.Y);
                tempVertices.Add((float)vertex.Z);
                colours.Add(color.R);
                colours.Add(color.G);
                colours.Add(color.B);
                colours.Add(color.A);
                count++;
            }

            if (count > 0)
            {
                TriangleStripVAO vao = GraphicsFunctions.LockGLContext(m_OpenGLControl, () => new TriangleStripVAO(tempVertices.ToArray(), colours.ToArray(), m_OpenGLControl) { Blend = color.A < 255 });
                m_VOAs.Add(vao);
                return vao;
            }

            return null;
        }

        public void Render(ICamera camera)
        {
            if (m_OpenGLControl is null)
            {
                throw new NullReferenceException("GLControl not set");
            }
            camera = camera ?? throw new ArgumentNullException(nameof(camera));

            // Both camera matrices are computed once per frame, before the context lock, and
            // shared by every 3D object.
            Matrix4 projectionMatrix = CalculateProjection(camera);
            Matrix4 modelViewMatrix = CalculateModelView(camera);

            GraphicsFunctions.LockGLContext(m_OpenGLControl, () =>
            {
                // Marked objects are removed under the same context lock before drawing, so an
                // object marked since the last frame is never drawn again.
                CleanUpBuffers();

                GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
                // With no objects the shader is not bound, but the frame is still cleared and
                // swapped, so the background colour shows.
                if (m_VOAs.Count != 0)
                {
                    m_Shader.Use();

                    // Hidden objects are skipped but stay in the list, so they can be shown again
                    // later without being rebuilt.
                    foreach (IVertexArrayObject vao in m_VOAs.Where(x => x.IsVisible))
                    {
                        Matrix4 mvp;
                        if (vao.CameraProjectionType == DimensionType.ThreeDimensional)
                        {
                            mvp = Calculate3DMVP(modelViewMatrix, projectionMatrix);
                        }
                        else
                        {
                            // The 2D matrix depends on the control's current size, so it follows
                            // resizes without any camera change.
                            mvp = Calculate2DMVP(camera);
                        }

                        m_Shader.SetMVPMatrix(mvp, vao.CameraProjectionType);
                        vao.Draw();
                    }
                }

                m_OpenGLControl.SwapBuffers();
                // Unbinds the vertex array after the swap so no object stays bound between frames.
                GL.BindVertexArray(0);
            });
        }

        /// <summary>
        /// With force set every object is dropped whether or not it is marked; the dropped objects
        /// free their GPU resources here.
        /// </summary>
        public void CleanUpBuffers(bool force = false)
        {
            if (force)
            {
                m_VOAs.ForEach(vao => vao.Dispose());
                m_VOAs.Clear();
                return;
            }
            // Snapshotting with ToList is needed because removing from m_VOAs while Where is still
            // enumerating it would throw.
            foreach (IVertexArrayObject vao in m_VOAs.Where(x => x.MarkForDisposal).ToList())
            {
                m_VOAs.Remove(vao);
                vao.Dispose();
            }
        }

        /// <summary>
        /// Width and Height are read when this runs, so it has to run again after the control is
        /// resized for the viewport to match.
        /// </summary>
        public void SetupViewport()
        {
            GraphicsFunctions.LockGLContext(m_OpenGLControl, () =>
            {
                GL.ClearColor(s_DefaultBackgroundColour);
                GL.Viewport(0, 0, Width, Height);
                GL.Enable(EnableCap.DepthTest);
                GL.Enable(EnableCap.Multisample);
            });
        }

        public System.Drawing.Bitmap TakeScreenShot()
        {
            if (m_OpenGLControl is null)
            {
                throw new NullReferenceException("GLControl not set");
            }

            return GraphicsFunctions.LockGLContext(m_OpenGLControl, () =>
            {
                var bmp = new System.Drawing.Bitmap(Width, Height);
                // The bitmap is locked as 24-bit and filled straight from the framebuffer as BGR
                // bytes, which is the byte order Format24bppRgb uses in memory.
                System.Drawing.Imaging.BitmapData bmp_data = bmp.LockBits(m_OpenGLControl.ClientRectangle, System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                GL.ReadPixels(0, 0, Width, Height, OpenTK.Graphics.OpenGL4.PixelFormat.Bgr, PixelType.UnsignedByte, bmp_data.Scan0);

                bmp.UnlockBits(bmp_data);

                // OpenGL returns rows bottom-up while bitmaps store them top-down, so a vertical
                // flip puts the image upright.
                bmp.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipY);
                return bmp;
            });
        }

        /// <summary>
        /// Delegates to CameraExtensions, passing this context as the viewport.
        /// </summary>
        public double GetAspect()
        {
            return CameraExtensions.GetAspect(this);
        }

        private Matrix4 CalculateModelView(ICamera camera)
        {
            if (camera is null)
            {
                return Matrix4.Identity;
            }

            return camera.ModelViewMatrix();
        }

        private Matrix4 CalculateProjection(ICamera camera)
        {
            if (camera is null)
            {
                return Matrix4.Identity;
            }

            return camera.ProjectionMatrix(this);
        }

        private Matrix4 Calculate3DMVP(Matrix4 modelView, Matrix4 projection)
        {
            // OpenTK matrices use row vectors, so modelView * projection applies the model-view
            // transform first and then the projection.
            return modelView * projection;
        }

        /// <summary>
        /// Maps pixel (0,0) to the bottom-left and (Width,Height) to the top-right, so on an
        /// 800×600 control the point (400,300) lands at the centre. Orthographic cameras get depth
        /// -1..1, and the other modes extend the far plane to the camera's far clip distance.
        /// </summary>
        private Matrix4 Calculate2DMVP(ICamera camera)
        {
            Matrix4 mvp;
            if (camera.ProjectionMode == ProjectionType.Orthographic)
            {
                mvp = Matrix4.CreateOrthographicOffCenter(0, Width, 0, Height, -1, 1);
            }
            else
            {
                mvp = Matrix4.CreateOrthographicOffCenter(0, Width, 0, Height, -1, (float)camera.FarClipDistance);
            }
            return mvp;
        }

        private int GetScreenWidth()
        {
            if (m_OpenGLControl is null)
            {
                return 0;
            }

            // Screen.FromControl picks the monitor that shows the control, and the call runs
            // inside the context lock.
            return GraphicsFunctions.LockGLContext(m_OpenGLControl, () => System.Windows.Forms.Screen.FromControl(m_OpenGLControl).WorkingArea.Width);
        }

        /// <summary>
        /// Clears the list and references without calling Dispose on the objects;
        /// CleanUpBuffers(true) is the path that disposes them.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_DisposedValue)
            {
                m_VOAs.Clear();
                m_OpenGLControl = null;
                m_Shader = null;

                m_DisposedValue = true;
            }
        }

        ~OpenTKGraphicsContext()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns a new, unbound context; no control, shader or objects are carried over, so
        /// SetViewerControl is needed before it can render.
        /// </summary>
        public OpenTKGraphicsContext Clone()
        {
            return new OpenTKGraphicsContext();
        }
    }
}
