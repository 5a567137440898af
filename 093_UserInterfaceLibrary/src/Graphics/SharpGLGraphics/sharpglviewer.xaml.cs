/*
 * Hosts a SharpGL OpenGLControl in a WPF control and forwards its input, resize and paint events
 * to the bound view's handlers on the UI dispatcher. The constructor binds the control to the
 * graphics context and switches it to framebuffer-object rendering. Wheel input and mouse-down set
 * a pressed flag that is passed to Paint. A one-shot 400 ms timer clears the flag after the last
 * wheel tick and requests a settled redraw. A held mouse button blocks that timer until mouse-up,
 * and the last button seen is kept so mouse-up can report it.
 */
using Microsoft.Win32;
using PointsInterfaceLibrary;
using PointsLib;
using SharpGL;
using System;
using System.CodeDom.Compiler;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using UserInterfaceLibrary.Graphics.OpenTKGraphics;
using UserInterfaceLibrary.Graphics.SharpGLGraphics;
using UserInterfaceLibrary.Model;
using UserInterfaceLibrary.StartUp.VM;
using UserInterfaceLibrary.Viewer3D;
using Application = System.Windows.Application;
using Timer = System.Timers.Timer;
using UserControl = System.Windows.Controls.UserControl;

namespace UserInterfaceLibrary.Graphics.SharpGLGraphics
{
    /// <summary>
    /// Interaction logic for SharpGLViewer.xaml
    /// </summary>
    public partial class SharpGLViewer : ViewPortControl
    {
        /// <summary>
        /// Raised after each paint, once the view has painted.
        /// </summary>
        public event EventHandler ViewerRedraw;
        /// <summary>
        /// Passed to Paint; it is true from a wheel tick or mouse-down until the timer fires or the
        /// button is released.
        /// </summary>
        private bool m_IsMousePressed;
        private MouseButtons m_LastPressed;
        private Timer m_DrawTimer;
        /// <summary>
        /// While set, wheel ticks stop the timer without restarting it, so a drag is not
        /// interrupted by a delayed redraw.
        /// </summary>
        private bool m_DrawTimerBlocked;

        private OpenGLControl GlControl => glControl;

        internal SharpGLViewer(SharpGLGraphicsContext context) : base(context)
        {
            InitializeComponent();
            context.SetViewerControl(GlControl);
            GlControl.RenderContextType = RenderContextType.FBO;
            // AutoReset is false, so each Start yields one firing 400 ms later.
            m_DrawTimer = new Timer(400);
            m_DrawTimer.Elapsed += TimerElapsed;
            m_DrawTimer.AutoReset = false;
            m_DrawTimerBlocked = false;
            GlControl.ApplyTemplate();
        }

        public override void RefreshView()
        {
            GlControl.DoRender();
            GlControl.InvalidateVisual();
        }

        /// <summary>
        /// System.Timers raises this on a pool thread, so the render is sent to the UI thread. The
        /// flag is cleared first so the resulting paint passes false.
        /// </summary>
        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            m_IsMousePressed = false;
            Application.Current.Dispatcher.Invoke(delegate
            {
                glControl.DoRender();
            });
        }

        private void OpenGLControlResize(object sender, SharpGL.SceneGraph.OpenGLEventArgs args)
        {
            DoViewModelAction(_ => Graphics.SetupViewport());
            DoViewModelAction(vm => vm.Paint(false));
        }

        /// <summary>
        /// Runs the action synchronously on the UI thread and skips it when no view is bound, even
        /// for actions that ignore their argument.
        /// </summary>
        private void DoViewModelAction(Action<IViewable> action)
        {
            Dispatcher.Invoke(() =>
            {
                if (View != null)
                {
                    action.Invoke(View);
                }
            });
        }

        private void UserControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DoViewModelAction(_ => Graphics.SetupViewport());
        }

        /// <summary>
        /// Each tick stops and restarts the timer: ticks 100 ms apart keep postponing it, and the
        /// redraw comes 400 ms after the last tick. A zero delta goes to the scroll-down handler.
        /// </summary>
        private void OpenGLControlMouseWheel(object sender, MouseWheelEventArgs e)
        {
            m_IsMousePressed = true;
            if (e.Delta > 0)
            {
                DoViewModelAction(vm => vm.UIHandlers.HandleScrollUp(e.Delta));
            }
            else
            {
                DoViewModelAction(vm => vm.UIHandlers.HandleScrollDown(e.Delta));
            }

            m_DrawTimer.Stop();
            if (!m_DrawTimerBlocked)
            {
                m_DrawTimer.Start();
            }
        }

        private void OpenGLControlMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Point point = e.GetPosition(glControl);

            // Buttons are checked left, then right, then middle, so with left and right both held
            // the drag is reported as left.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                m_LastPressed = MouseButtons.Left;
            }
            else if (e.RightButton == MouseButtonState.Pressed)
            {
                m_LastPressed = MouseButtons.Right;
            }
            else if (e.MiddleButton == MouseButtonState.Pressed)
            {
                m_LastPressed = MouseButtons.Middle;
            }
            else
            {
                m_LastPressed = MouseButtons.None;
                DoViewModelAction(vm => vm.UIHandlers.HandleMouseMoved(CoordinateFactory.Create2DCartesian(point.X, point.Y), m_LastPressed, (int)glControl.ActualWidth, (int)glControl.ActualHeight));
                // Leaving here keeps a plain move from also being sent as a drag.
                return;
            }

            DoViewModelAction(vm => vm.UIHandlers.HandleMouseDragged(CoordinateFactory.Create2DCartesian(point.X, point.Y), m_LastPressed, (int)glControl.ActualWidth, (int)glControl.ActualHeight));
        }

        private void OpenGLControlMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Blocking first means no pending timer can clear the pressed flag during the click or
            // drag.
            BlockTimer();
            m_IsMousePressed = true;
            Point point = e.GetPosition(glControl);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                m_LastPressed = MouseButtons.Left;
            }
            else if (e.RightButton == MouseButtonState.Pressed)
            {
                m_LastPressed = MouseButtons.Right;
            }
            else if (e.MiddleButton == MouseButtonState.Pressed)
            {
                m_LastPressed = MouseButtons.Middle;
            }
            else
            {
                m_LastPressed = MouseButtons.None;
            }
            DoViewModelAction(vm => vm.UIHandlers.HandleMouseDown(CoordinateFactory.Create2DCartesian(point.X, point.Y), m_LastPressed, e.ClickCount, (int)glControl.ActualWidth, (int)glControl.ActualHeight));
        }

        private void OpenGLControlMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only lifts the block; the timer is not restarted, so the next wheel tick starts it
            // again.
            UnblockTimer();
            m_IsMousePressed = false;
            Point point = e.GetPosition(glControl);
            DoViewModelAction(vm => vm.UIHandlers.HandleMouseUp(CoordinateFactory.Create2DCartesian(point.X, point.Y), m_LastPressed, e.ClickCount, (int)glControl.ActualWidth, (int)glControl.ActualHeight));
            // Reset after reporting, so mouse-up still sees the button recorded during the press
            // or drag.
            m_LastPressed = MouseButtons.None;
        }

        private void OpenGLControlKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The WPF key is converted to a Win32 virtual-key code and cast to the WinForms Keys
            // value the handlers take, and the view is rendered at once.
            DoViewModelAction(vm => vm.UIHandlers.HandleKeyDown((Keys)System.Windows.Input.KeyInterop.VirtualKeyFromKey(e.Key)));
            glControl.DoRender();
        }

        private void OpenGLControlKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            DoViewModelAction(vm => vm.UIHandlers.HandleKeyUp((Keys)System.Windows.Input.KeyInterop.VirtualKeyFromKey(e.Key)));
            glControl.DoRender();
        }

        private void OpenGLControlPaint(object sender, SharpGL.SceneGraph.OpenGLEventArgs args)
        {
            // The view paints first, with the pressed flag, and only then is ViewerRedraw raised.
            DoViewModelAction(vm => vm.Paint(m_IsMousePressed));
            ViewerRedraw?.Invoke(this, new EventArgs());
        }

        private void BlockTimer()
        {
            // Guards against the timer not yet existing, and the block flag is set only when there
            // is a timer to stop.
            if (m_DrawTimer is not null)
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
            DoViewModelAction(vm => Graphics.SetupViewport());
        }
    }
}
