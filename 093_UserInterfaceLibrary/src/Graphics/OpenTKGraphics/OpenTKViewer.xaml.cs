/*
 * Hosts a WinForms GLControl inside a WPF view and forwards its paint, resize, load, mouse and
 * keyboard events to the current IViewable. Each paint passes m_IsMousePressed to Paint.
 * Mouse-down and the wheel set that flag and mouse-up clears it; a 400 ms one-shot timer also
 * clears it and calls Paint(false) once scrolling stops. A held button stops that timer and blocks
 * it from restarting until release. Clone builds a second viewer with a cloned graphics context
 * and camera, and Dispose unhooks the timer and detaches the hosted control.
 */
using OpenTK.WinForms;
using PointsLib;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using WinFormsHost = System.Windows.Forms.Integration.WindowsFormsHost;

namespace UserInterfaceLibrary.Graphics.OpenTKGraphics
{
    /// <summary>
    /// Interaction logic for OpenTKViewer.xaml
    /// </summary>
    [SuppressMessage("Style", "IDE0044:Add readonly modifier", Justification = "<Pending>")]
    public partial class OpenTKViewer : ViewPortControl
    {
        private bool m_DisposedValue;

        private bool m_IsMousePressed;

        private System.Timers.Timer m_DrawTimer;

        private bool m_DrawTimerBlocked;

        private GLControl GlControl;

        public event EventHandler ViewerRedraw;


        internal OpenTKViewer(OpenTKGraphicsContext context) : base(context)
        {
            InitializeComponent();

            GlControl = openGLHost.Child as GLControl;

            context.SetViewerControl(GlControl);

            m_DrawTimer = new System.Timers.Timer(400);

            m_DrawTimer.Elapsed += TimerElapsed;

            // With AutoReset off, each Start yields at most one Elapsed.
            m_DrawTimer.AutoReset = false;

            m_DrawTimerBlocked = false;
        }

        public override void RefreshView()
        {
            GlControl.Invalidate();
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises this on a thread-pool thread, so Paint(false) here does
            // not run on the UI thread.
            m_IsMousePressed = false;

            DoViewModelAction((vm) =>
            {
                vm.Paint(false);
            });
        }

        private void DoViewModelAction(Action<IViewable> action)
        {
            // With no view attached, every input and paint event is ignored.
            if (View != null)
                action.Invoke(View);
        }

        private void OpenGLControlPaint(object sender, PaintEventArgs e)
        {
            DoViewModelAction((vm) =>
            {
                vm.Paint(m_IsMousePressed);
            });

            // Raised after every paint, including when no view is attached.
            ViewerRedraw?.Invoke(this, new EventArgs());
        }

        private void OpenGLControlResize(object sender, SizeChangedEventArgs e)
        {
            Graphics.SetupViewport();
        }

        private void OpenGLControlMouseWheel(object sender, MouseEventArgs e)
        {
            m_IsMousePressed = true;

            // A positive delta scrolls up and zero falls to the down branch, so -120 and 0 both
            // reach HandleScrollDown with their own value.
            if (e.Delta > 0)
            {
                DoViewModelAction((vm) =>
                {
                    vm.UIHandlers.HandleScrollUp(e.Delta);
                });
            }
            else
            {
                DoViewModelAction((vm) =>
                {
                    vm.UIHandlers.HandleScrollDown(e.Delta);
                });
            }

            // Stop then Start restarts the countdown, so a run of wheel events yields one Elapsed
            // 400 ms after the last; while a button is held, the block flag keeps the timer
            // stopped.
            m_DrawTimer.Stop();

            if (!m_DrawTimerBlocked)
                m_DrawTimer.Start();
        }

        private void OpenGLControlMouseMove(object sender, MouseEventArgs e)
        {
            // No held button means a hover move; any held button makes it a drag.
            if (e.Button == MouseButtons.None)
            {
                DoViewModelAction((vm) =>
                {
                    vm.UIHandlers.HandleMouseMoved(CoordinateFactory.Create2DCartesian(e.X, e.Y), e.Button, GlControl.Width, GlControl.Height);
                });
            }
            else
            {
                DoViewModelAction((vm) =>
                {
                    vm.UIHandlers.HandleMouseDragged(CoordinateFactory.Create2DCartesian(e.X, e.Y), e.Button, GlControl.Width, GlControl.Height);
                });
            }
        }

        private void OpenGLControlKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            DoViewModelAction((vm) =>
            {
                vm.UIHandlers.HandleKeyDown(e.KeyCode);
            });
        }

        private void OpenGLControlKeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            DoViewModelAction((vm) =>
            {
                vm.UIHandlers.HandleKeyUp(e.KeyCode);
            });
        }

        private void OpenGLControlMouseDown(object sender, MouseEventArgs e)
        {
            // Stopping the timer first keeps a pending wheel timeout from clearing the pressed
            // flag mid-drag.
            BlockTimer();
            m_IsMousePressed = true;

            DoViewModelAction((vm) =>
            {
                vm.UIHandlers.HandleMouseDown(CoordinateFactory.Create2DCartesian(e.X, e.Y), e.Button, e.Clicks, GlControl.Width, GlControl.Height);
            });
        }

        private void OpenGLControlMouseUp(object sender, MouseEventArgs e)
        {
            // This only lifts the block; the release itself does not restart the timer or schedule
            // a delayed Paint(false).
            UnblockTimer();
            m_IsMousePressed = false;

            DoViewModelAction((vm) =>
            {
                vm.UIHandlers.HandleMouseUp(CoordinateFactory.Create2DCartesian(e.X, e.Y), e.Button, e.Clicks, GlControl.Width, GlControl.Height);
            });
        }

        private void BlockTimer()
        {
            if (m_DrawTimer != null)
            {
                m_DrawTimer.Stop();
                m_DrawTimerBlocked = true;
            }
        }

        private void UnblockTimer()
        {
            m_DrawTimerBlocked = false;
        }

        private void OpenGLControlLoaded(object sender, RoutedEventArgs e)
        {
            Graphics.SetupViewport();
        }

        public override IViewPortControl Clone()
        {
            // The camera is cloned so the copy moves independently, and changes to it refresh only
            // the clone.
            var camera = View.Camera.Clone();

            var factory = new _3DViewer.Viewer3DViewer.Factory().WithCamera(camera);

            var openGLClone = new OpenTKViewer(((OpenTKGraphicsContext)Graphics).Clone());

            openGLClone.glControl.Size = GlControl.Size;

            openGLClone.ViewerFactory = factory;

            camera.OnCameraChange = () =>
            {
                openGLClone.RefreshView();
            };

            openGLClone.ViewModel = _3DViewer.Viewer3DViewModel.Create(null);

            openGLClone.Graphics.SetupViewport();

            return openGLClone;
        }

        private void DisposeControls()
        {
            // Clears every child of the host's parent panel, not just the host.
            if ((openGLHost.Parent as System.Windows.Controls.Panel) is System.Windows.Controls.Panel parentPanel)
                parentPanel.Children.Clear();

            openGLHost.Child = null;

            openGLHost = null;

            GlControl = null;

            // Both XAML names are removed from the namescope after the elements are detached.
            UnregisterName(nameof(glControl));
            UnregisterName(nameof(openGLHost));

            UpdateLayout();
        }

        /// <summary>
        /// Only explicit disposal touches the timer and the controls; a call from the finalizer
        /// just sets the flag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!m_DisposedValue)
            {
                if (disposing)
                {
                    // With the handler removed, a pending Elapsed no longer paints into the
                    // disposed view.
                    if (m_DrawTimer != null)
                        m_DrawTimer.Elapsed -= TimerElapsed;

                    base.Dispose(true);

                    DisposeControls();
                }

                m_DisposedValue = true;
            }
        }

        ~OpenTKViewer()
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
    }
}
