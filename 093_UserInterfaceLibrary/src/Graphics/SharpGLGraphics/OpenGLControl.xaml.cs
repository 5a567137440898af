using SharpGL;
using SharpGL.RenderContextProviders;
using SharpGL.SceneGraph;
using SharpGL.Version;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace UserInterfaceLibrary.Graphics.SharpGLGraphics
{
    /// <summary>
    /// Interaction logic for OpenGLControl.xaml
    /// </summary>
    public partial class OpenGLControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The OpenGL instance.
        /// </summary>
        private OpenGL gl = new OpenGL();

        /// <summary>
        /// The render context type dependency property.
        /// </summary>
        private static readonly DependencyProperty RenderContextTypeProperty =
            DependencyProperty.Register("RenderContextType", typeof(RenderContextType), typeof(OpenGLControl), new PropertyMetadata(RenderContextType.DIBSection, OnRenderContextTypeChanged));

        private static void OnRenderContextTypeChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {

        }

        /// <summary>
        /// The OpenGL version dependency property.
        /// </summary>
        private static readonly DependencyProperty OpenGLVersionProperty =
            DependencyProperty.Register("OpenGLVersion", typeof(OpenGLVersion), typeof(OpenGLControl), new PropertyMetadata(OpenGLVersion.OpenGL2_1));

        /// <summary>
        /// Gets or sets the type of the render context.
        /// </summary>
        /// <value>
        /// The type of the render context.
        /// </value>
        public RenderContextType RenderContextType
        {
            get { return (RenderContextType)GetValue(RenderContextTypeProperty); }
            set { SetValue(RenderContextTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OpenGL version.
        /// </summary>
        /// <value>
        /// The OpenGL version.
        /// </value>
        public OpenGLVersion OpenGLVersion
        {
            get { return (OpenGLVersion)GetValue(OpenGLVersionProperty); }
            set { SetValue(OpenGLVersionProperty, value); }
        }

        /// <summary>
        /// Gets the OpenGL instance.
        /// </summary>
        public OpenGL OpenGL
        {
            get { return gl; }
        }

        /// <summary>
        /// The field of view, in degrees, in the Y direction.
        /// </summary>
        private const float s_FieldOfViewY = 45.0f;

        /// <summary>
        /// The near clipping plane distance.
        /// </summary>
        private const float s_ZNear = 0.1f;

        /// <summary>
        /// The far clipping plane distance.
        /// </summary>
        private const float s_ZFar = 100.0f;

        private const int s_DefaultWidth = 1;
        private const int s_DefaultHeight = 1;
        private const int s_DefaultBitDepth = 32;

        /// <summary>
        /// Called when OpenGL has been initialised.
        /// </summary>
        [Description("Called when OpenGL has been initialized."), Category("SharpGL")]
        public event OpenGLEventHandler OpenGLInitialized;

        /// <summary>
        /// Called when the OpenGL control needs to draw.
        /// </summary>
        [Description("Called whenever OpenGL drawing can should occur."), Category("SharpGL")]
        public event OpenGLEventHandler OpenGLDraw;

        /// <summary>
        /// Called when the OpenGL control is resized - you can use this to 
        /// do your own custom viev transformations, etc.
        /// </summary>
        [Description("Called when the control is resized - you can use this to do custom viewport projections."), Category("SharpGL")]
        public event OpenGLEventHandler Resized;

        /// <summary>
        /// Created once in OnApplyTemplate and reused for every Resized, OpenGLInitialized and
        /// OpenGLDraw call, to avoid an allocation per event. It is null until the template is
        /// applied.
        /// </summary>
        OpenGLEventArgs eventArgsFast = null;

        public OpenGLControl()
        {
            InitializeComponent();
            Unloaded += new RoutedEventHandler(OpenGLControl_Unloaded);
            Loaded += new RoutedEventHandler(OpenGLControl_Loaded);
        }
        void OpenGLControl_Loaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Subscribed on Loaded and removed on Unloaded, so a control that has left the visual
            // tree does no GL work on resize.
            SizeChanged += new SizeChangedEventHandler(OpenGLControl_SizeChanged);
            // Applies the current size, which may predate the subscription. The int casts
            // truncate, e.g. 300.7 becomes 300.
            UpdateOpenGLControl((int)RenderSize.Width, (int)RenderSize.Height);
        }

        void OpenGLControl_Unloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // de-register event handler
            SizeChanged -= new SizeChangedEventHandler(OpenGLControl_SizeChanged);
        }

        /// <summary>
        /// Handles the SizeChanged event of the OpenGLControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SizeChangedEventArgs"/> instance containing the event data.</param>
        private void OpenGLControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            int width = (int)e.NewSize.Width;
            int height = (int)e.NewSize.Height;

            // Let's update OpenGL and the control.
            if (gl != null) UpdateOpenGLControl(width, height);
        }

        /// <summary>
        /// Updates the OpenGL control.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        private void UpdateOpenGLControl(int width, int height)
        {
            // Locks on gl to serialise resizing with rendering and context creation.
            lock (gl)
            {
                //  Set the OpenGL dimensions.
                gl.SetDimensions(width, height);

                //  Set the OpenGL viewport.
                gl.Viewport(0, 0, width, height);

                //  Make sure we're not minimised.
                if (width != -1 && height != -1)
                {
                    // If we have a custom resize event handler, call it.
                    var handlerFast = Resized;
                    // A Resized subscriber fully owns the projection, and the default setup is
                    // skipped. Otherwise a 45 degree perspective with near 0.1 and far 100 is
                    // loaded, with aspect width/height, e.g. 800x600 gives 1.333.
                    if (handlerFast != null)
                    {
                        handlerFast(this, eventArgsFast);
                    }
                    else
                    {
                        //  Set the projection matrix.
                        gl.MatrixMode(OpenGL.GL_PROJECTION);

                        //  Load the identity.
                        gl.LoadIdentity();

                        //  Create a perspective transformation.
                        gl.Perspective(s_FieldOfViewY, ((float)width) / ((float)height), s_ZNear, s_ZFar);

                        //  Set the modelview matrix.
                        gl.MatrixMode(OpenGL.GL_MODELVIEW);

                        //  Load the identity.
                        gl.LoadIdentity();
                    }
                }
            }
        }

        /// <summary>
        /// The GL context is created here rather than in the constructor, at 1x1 and 32 bits. The
        /// real size is applied later by UpdateOpenGLControl.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // lock to synchronize the OpenGL calls between rendering thread and resize thread.
            lock (gl)
            {
                // OpenGLVersion and RenderContextType are read at this point, so their values must
                // be set before the template is applied.
                gl.Create(OpenGLVersion, RenderContextType, s_DefaultWidth, s_DefaultHeight, s_DefaultBitDepth, null);
            }

            // to avoid allocation at every resizing, alloc event args object here and reuse it.
            eventArgsFast = new OpenGLEventArgs(gl);

            //  Configure OpenGL.
            gl.ShadeModel(OpenGL.GL_SMOOTH);
            // Clears to transparent black, with depth cleared to the far value 1.0.
            gl.ClearColor(0, 0, 0, 0);
            gl.ClearDepth(1.0f);
            gl.Enable(OpenGL.GL_DEPTH_TEST);
            // LEQUAL lets a fragment at equal depth pass, so geometry redrawn at the same depth
            // still shows.
            gl.DepthFunc(OpenGL.GL_LEQUAL);
            gl.Hint(OpenGL.GL_PERSPECTIVE_CORRECTION_HINT, OpenGL.GL_NICEST);

            //  Initialise the event handler.
            var handler = OpenGLInitialized;
            // Handlers must be attached before the template is applied to receive this.
            if (handler != null)
            {
                handler(this, eventArgsFast);
            }
        }

        /// <summary>
        /// Makes the context current on the calling thread under the lock. With no OpenGLDraw
        /// handler, only the colour buffer is cleared.
        /// </summary>
        public void DoRender()
        {
            lock (gl)
            {
                gl.MakeCurrent();

                var handler = OpenGLDraw;
                if (handler != null)
                {
                    handler(this, eventArgsFast);
                }
                else
                {
                    gl.Clear(OpenGL.GL_COLOR_BUFFER_BIT);
                    return;
                }
            }
        }

        /// <summary>
        /// Copies the frame into the Image. Only the FBO and DIBSection providers produce a bitmap
        /// here; the window-based types leave the Image unchanged. A zero bitmap handle also keeps
        /// the previous source.
        /// </summary>
        public void Render()
        {
            lock (gl)
            {
                gl.Blit(IntPtr.Zero);

                switch (RenderContextType)
                {
                    case RenderContextType.NativeWindow:
                        break;

                    case RenderContextType.HiddenWindow:
                        break;

                    case RenderContextType.FBO:
                        IntPtr mHBitmapFBO = ((gl.RenderContextProvider) as FBORenderContextProvider).InternalDIBSection.HBitmap;
                        if (mHBitmapFBO == IntPtr.Zero) break;

                        FormatConvertedBitmap bmpFBO = GetFormatedBitmapSource(mHBitmapFBO);

                        image.Source = bmpFBO;
                        break;

                    case RenderContextType.DIBSection:
                        IntPtr mHBitmap = ((gl.RenderContextProvider) as DIBSectionRenderContextProvider).DIBSection.HBitmap;
                        if (mHBitmap == IntPtr.Zero) break;

                        FormatConvertedBitmap bmp = GetFormatedBitmapSource(mHBitmap);

                        image.Source = bmp;
                        break;
                }
            }
        }

        /// <summary>
        /// Rgb24 has no alpha channel, so the Image always receives opaque pixels.
        /// </summary>
        private static FormatConvertedBitmap GetFormatedBitmapSource(IntPtr hBitmap)
        {
            FormatConvertedBitmap bmpSource = new FormatConvertedBitmap();
            bmpSource.BeginInit();
            bmpSource.Source = BitmapConversion.HBitmapToBitmapSource(hBitmap);
            bmpSource.DestinationFormat = PixelFormats.Rgb24;
            bmpSource.EndInit();

            return bmpSource;
        }
    }
}
