/*
 * Draws into an OpenGLControl's context for a camera-driven frame: Start records the camera and
 * clears the buffers, draw calls such as PushTriangles load the camera's projection and look-at
 * matrices once per frame, and Render flushes and asks the control to copy the image to screen.
 * The matrices loaded into OpenGL are also read back into arrays so callers can get them as
 * transforms. A lock makes sure only one Start is active until End clears the camera. Calls need a
 * control from SetViewerControl, and the matrix setup needs a camera from Start.
 */
using PointsLib;
using PointsLib.Maths;
using SharpGL;
using SharpGL.Version;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows;
using UserInterfaceLibrary._3DViewer;
using UtilitiesLib;
using UtilitiesLib.Extensions;
using UtilitiesWindows;

namespace UserInterfaceLibrary.Graphics.SharpGLGraphics
{
    [Obsolete("This class is out dated, the opengl contained with in should be updated to use the buffer orientated module if required in the future")]
    internal class SharpGLGraphicsContext : IGraphics
    {
        private const int s_Matrix4ArraySize = 16;

        /// <summary>
        /// Stays null until SetViewerControl, so Width, Height, GetAspect and GetScreenWidth fall
        /// back to 0 or 1 rather than touching OpenGL.
        /// </summary>
        private OpenGLControl m_OpenGLControl;
        private OpenGL OpenGL { get { return m_OpenGLControl.OpenGL; } }

        public int Width { get { return (int)(m_OpenGLControl?.ActualWidth ?? 0d); } }

        public int ScreenWidth { get { return GetScreenWidth(); } }

        public int Height { get { return (int)(m_OpenGLControl?.ActualHeight ?? 0d); } }

        /// <summary>
        /// Built from the 16 doubles last read back from GL_PROJECTION_MATRIX by SetProjection.
        /// </summary>
        public RigidTransform ProjectionMatrix
        {
            get
            {
                return m_ProjectionMatrix.DoubleArrayTo4x4RealMatrix().ToRigidTransform();
            }
        }

        public RigidTransform ModelViewMatrix
        {
            get
            {
                return m_ModelViewMatrix.DoubleArrayTo4x4RealMatrix().ToRigidTransform();
            }
        }

        #region "Init"

        internal void SetViewerControl(OpenGLControl control)
        {
            // The first non-null control wins: later calls keep the existing control, and the call
            // throws only when no control was set before and the argument is null.
            m_OpenGLControl = m_OpenGLControl ?? control ?? throw new ArgumentNullException(nameof(control)); ;
        }

        public SharpGLGraphicsContext()
        {
            m_ModelViewMatrix = new double[s_Matrix4ArraySize];
            m_ProjectionMatrix = new double[s_Matrix4ArraySize];
        }

        #endregion

        #region
        private readonly object m_lock = new object();
        private ICamera m_currentCamera;
        private static readonly System.Drawing.Color s_DefaultBackgroundColour = System.Drawing.Color.Black;

        /// <summary>
        /// Records which projection is loaded in the current frame, so repeated 3D or 2D draws skip
        /// reloading the matrices.
        /// </summary>
        private enum DimensionType
        {
            NotSet = 0,
            TwoDimensional,
            ThreeDimensional
        }

        private DimensionType m_DimensionType;

        #endregion

        #region Frame

        /// <summary>
        /// Begins a frame. The lock makes the null check and store of the camera one step, so a
        /// second Start before End throws instead of replacing the camera.
        /// </summary>
        public void Start(ICamera camera)
        {
            camera= camera ?? throw new ArgumentNullException(nameof(camera));

            lock (m_lock)
            {
                if (m_currentCamera != null)
                {
                    throw new InvalidOperationException("Cannot start multiple times");
                }

                m_currentCamera = camera;
            }

            OpenGL.MakeCurrent();
            OpenGL.Clear(OpenGL.GL_COLOR_BUFFER_BIT | OpenGL.GL_DEPTH_BUFFER_BIT);
            // Resetting to NotSet makes the next draw reload the projection and modelview from
            // this frame's camera.
            m_DimensionType = DimensionType.NotSet;
        }

        public void End()
        {
            // Clearing the camera is what allows the next Start.
            m_currentCamera = null;
        }

        public void CleanUpBuffers(bool force = false)
        {
            throw new NotImplementedException();
        }

        #region Utility
        public double GetAspect()
        {
            if (m_OpenGLControl == null)
            {
                return 1.0;
            }

            // With an 800x600 control this gives 1.333; a Height of 0 makes the double division
            // return infinity, or NaN when Width is also 0.
            return ((double)Width) / ((double)Height);
        }
        #endregion
        #endregion

        #region VAOs
        public ILinesVAO PushLines(PointDataContainer[] vertices)
        {
            throw new NotImplementedException();
        }

        public ILinesVAO PushLineStrips(IEnumerable<I3DCoordinate> vertices, Color lineColor)
        {
            throw new NotImplementedException();
        }
        public ILinesVAO PushLineStrips(IEnumerable<I2DCoordinate> vertices, Color lineColor)
        {
            throw new NotImplementedException();
        }


        public IPointsVAO PushPoints(PointDataContainer[] points)
        {
            throw new NotImplementedException();
        }

        public ITriangleStripVAO PushTriangles(IEnumerable<I3DCoordinate> vertices, Color color)
        {
            OpenGL.MakeCurrent();

            // Loads the camera matrices only on the first 3D draw after Start.
            this.Set3DProjection();

            // Blending is enabled only for translucent colours and disabled again after the strip,
            // so later draws are not blended.
            var needsBlending = color.A < 255;

            if (needsBlending)
            {
                OpenGL.BlendFunc(OpenGL.GL_SRC_ALPHA, OpenGL.GL_ONE_MINUS_SRC_ALPHA);
                OpenGL.Enable(OpenGL.GL_BLEND);
            }

            OpenGL.Color(color.R, color.G, color.B, color.A);
            // Vertices are sent in immediate mode as one strip, so each vertex after the first two
            // forms a triangle with the two before it.
            OpenGL.Begin(OpenGL.GL_TRIANGLE_STRIP);
            vertices.Iterate(x =>
            {
                OpenGL.Vertex(x.X, x.Y, x.Z);
            });
            OpenGL.End();

            if (needsBlending)
            {
                OpenGL.Disable(OpenGL.GL_BLEND);
            }

            // No VAO object is built for this draw, so callers get null.
            return null;
        }

        #endregion

        public void Render(ICamera camera)
        {
            OpenGL.MakeCurrent();
            OpenGL.Flush();

            // The control's copy to the screen runs only once a render context exists.
            if (OpenGL.RenderContextProvider != null)
            {
                m_OpenGLControl.Render();
            }
        }

        #region Projection and Modelview Matrices
        private double[] m_ModelViewMatrix;
        private double[] m_ProjectionMatrix;

        /// <summary>
        /// Needs a camera stored by Start. The look-at result is read back into a fresh array and
        /// then swapped in, so ModelViewMatrix never sees a half-filled array.
        /// </summary>
        public void SetModelView()
        {
            OpenGL.MakeCurrent();

            double[] temp = new double[s_Matrix4ArraySize];

            OpenGL.MatrixMode(OpenGL.GL_MODELVIEW);
            OpenGL.LoadIdentity();

            OpenGL.LookAt(
              m_currentCamera.CameraPosition.X,
              m_currentCamera.CameraPosition.Y,
              m_currentCamera.CameraPosition.Z,
              m_currentCamera.Target.X,
              m_currentCamera.Target.Y,
              m_currentCamera.Target.Z,
              m_currentCamera.WorldUp.X,
              m_currentCamera.WorldUp.Y,
              m_currentCamera.WorldUp.Z);

            OpenGL.GetDouble(OpenGL.GL_MODELVIEW_MATRIX, temp);

            m_ModelViewMatrix = temp;
        }

        private void SetProjection()
        {
            double[] temp = new double[s_Matrix4ArraySize];

            OpenGL.MatrixMode(OpenGL.GL_PROJECTION);
            OpenGL.LoadIdentity();

            switch (m_currentCamera.ProjectionMode)
            {
                case ProjectionType.Perspective:
                    OpenGL.Perspective(m_currentCamera.FieldOfViewY.InDegrees360, GetAspect(), m_currentCamera.NearClipDistance,
                        m_currentCamera.FarClipDistance);
                    break;
                case ProjectionType.Othographic:
                    {
                        // Scales the box so its width equals FieldOfViewWidthAtTarget while
                        // keeping the control's aspect: a width at target of 10 on an 800x600
                        // control gives scale 0.0125, so the box spans -5 to 5 across and -3.75 to
                        // 3.75 up.
                        var scale = (m_currentCamera.FieldOfViewWidthAtTarget) / Width;
                        var width = (float)(Width * scale);
                        var height = (float)(Height * scale);
                        OpenGL.Ortho(-width / 2, width / 2, -height / 2, height / 2,
                            m_currentCamera.NearClipDistance, m_currentCamera.FarClipDistance);
                        break;
                    }
                default:
                    throw new NotImplementedException($"Projection type is not recognised: {m_currentCamera.ProjectionMode}");
            }


            OpenGL.GetDouble(OpenGL.GL_PROJECTION_MATRIX, temp);

            m_ProjectionMatrix = temp;
        }



        #endregion

        #region Specifics
        /// <summary>
        /// Resets the clear colour, viewport and depth test to the control's current size and
        /// default background.
        /// </summary>
        public void SetupViewport()
        {
            OpenGL.MakeCurrent();


            // Set the clear colour to the default background colour.
            OpenGL.ClearColor(
              s_DefaultBackgroundColour.R / 255f,
              s_DefaultBackgroundColour.G / 255f,
              s_DefaultBackgroundColour.B / 255f,
              s_DefaultBackgroundColour.A / 255f);
            OpenGL.Viewport(0, 0, Width, Height);

            // reinstate depth testing
            OpenGL.Enable(OpenGL.GL_DEPTH_TEST);
        }


        #endregion

        #region Misc

        public Bitmap TakeScreenShot()
        {
            throw new NotImplementedException();
        }


        #region Projection
        private void Set3DProjection()
        {
            // set projection matrix if needed
            if (m_DimensionType != DimensionType.ThreeDimensional)
            {
                SetProjection();
                SetModelView();

                m_DimensionType = DimensionType.ThreeDimensional;
            }
        }

        private void Set2DProjection()
        {
            // set projection matrix if needed
            if (m_DimensionType != DimensionType.TwoDimensional)
            {
                OpenGL.MatrixMode(OpenGL.GL_PROJECTION);
                OpenGL.LoadIdentity();

                // Maps one unit to one pixel with the origin at the bottom-left corner and y
                // pointing up.
                OpenGL.Ortho(0, Width, 0, Height, -1, 1);

                OpenGL.MatrixMode(OpenGL.GL_MODELVIEW);
                OpenGL.LoadIdentity();

                m_DimensionType = DimensionType.TwoDimensional;
            }
        }

        #endregion

        private int GetScreenWidth()
        {
            if (m_OpenGLControl == null)
            {
                return 0;
            }

            OpenGL.MakeCurrent();

            WpfScreen currentScreen = null;
            // Window.GetWindow and the screen lookup run through the application dispatcher,
            // because WPF objects may only be read on their owning thread; Invoke blocks until
            // that runs.
            Application.Current.Dispatcher.Invoke(() => currentScreen = WpfScreen.GetScreenFrom(Window.GetWindow(m_OpenGLControl)));

            // Returns 0 when no screen is found for the window.
            return currentScreen == null ? 0 : (int)currentScreen.WorkingArea.Width;
        }


        #endregion

        #region IDisposable Support
        private bool m_DisposedValue = false;

        /// <summary>
        /// Only drops the references to the control and camera, the same on both the finalizer and
        /// Dispose paths; the flag makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_DisposedValue)
            {
                m_OpenGLControl = null;
                m_currentCamera = null;

                m_DisposedValue = true;
            }
        }

        ~SharpGLGraphicsContext()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    } // clas

} // ns
