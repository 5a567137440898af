/*
 * Hosts an Image inside a Border and drives zoom and pan through a scale transform followed by a
 * translate transform, both installed when the child is set. Mouse wheel zooms around the cursor,
 * right-button drag pans, a right double-click resets, and a left click drops a crosshair adorner
 * at the clicked point in image coordinates. That point is stored so each later zoom, pan or reset
 * redraws the adorner at the new scale. Every transform helper assumes an Image child has already
 * been assigned through Child.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using GarviTor.WPF.Adorners;

namespace GarviTor.Vision.PhotoViewing.Controls
{
    public class SizeableImage : Border
    {
        private readonly bool m_DisablePanZoom;
        /// <summary>
        /// Default factor used when CentreAndZoomAroundPoint or the public ZoomAroundPoint is given
        /// no scale.
        /// </summary>
        private const double s_AutoZoomLevel = 4.0;
        private Image m_Child;
        private Point m_Origin;
        private Point m_Start;
        private readonly DispatcherTimer m_DoubleClickTimer = new();

        /// <summary>
        ///     Location in the image where the crosshairs are centred
        /// </summary>
        private Point? m_CrossHairCentre;

        private bool m_CrossHairsEnabled;
        /// <summary>
        /// In untransformed image coordinates, or null while no crosshairs are shown.
        /// </summary>
        public Point? CurrentTarget => m_CrossHairCentre;

        public override UIElement Child
        {
            get => base.Child;

            set
            {
                // Runs before base.Child changes, so adorners on the previous image are removed
                // while m_Child still refers to it.
                if (value != null && value != base.Child) Initialize(value);

                base.Child = value;
            }
        }

        public double? CurrentZoomLevel
        {
            get
            {
                // A missing child or a RenderTransform that is not a TransformGroup makes the
                // lookup throw, which the catch turns into null.
                try
                {
                    var result = GetScaleTransform(m_Child).ScaleX;
                    return result;
                }
                catch
                {
                    return null;
                }
            }
        }

        public SizeableImage(bool disablePanZoom = false)
        {
            m_DisablePanZoom = disablePanZoom;

            m_DoubleClickTimer.Interval = TimeSpan.FromSeconds(0.2);
            m_DoubleClickTimer.Tick += DoubleClickTimerElapsed;

            // With pan and zoom disabled, only the left-click crosshair handler is wired.
            if (!m_DisablePanZoom)
                SetForConnectMouseBehaviour();

            StartCrossHairs();
        }

        public void Reset()
        {
            if (m_Child != null)
            {
                // reset zoom
                var st = GetScaleTransform(m_Child);
                st.ScaleX = 1.0;
                st.ScaleY = 1.0;

                // reset pan
                var tt = GetTranslateTransform(m_Child);
                tt.X = 0.0;
                tt.Y = 0.0;

                // Redraws any crosshairs so the adorner matches the identity scale.
                UpdateCrossHairs();
            }
        }

        public void CentreAndZoomAroundPoint(Point selectedPoint, double? zoomLevel = null)
        {
            // Clearing the crosshair centre first means the reset and centring steps redraw
            // nothing.
            RemoveCrosshairs();
            Reset();
            // Forces a layout pass before the transforms are set from the image's size.
            UpdateLayout();
            CentreAroundPoint(selectedPoint);
            if (zoomLevel == null)
                ZoomAroundPoint(selectedPoint, s_AutoZoomLevel);
            else
                ZoomAroundPoint(selectedPoint, zoomLevel.Value);
        }

        public void ZoomAroundPoint(Point selectedPoint, double scale = s_AutoZoomLevel) // zooms around the clicked point
        {
            ZoomAroundPoint(selectedPoint, x => scale);
        }

        /// <summary>
        /// Holds the selected point still on screen. For point (100,50) at scale 1 with no offset,
        /// its screen spot is (100,50); at scale 4 the offset becomes 100-400=-300, and 100*4-300
        /// is again 100.
        /// </summary>
        private void ZoomAroundPoint(Point selectedPoint, Func<double, double> modifyScale) // zooms around the clicked point
        {
            var st = GetScaleTransform(m_Child);
            var tt = GetTranslateTransform(m_Child);

            var absoluteX = selectedPoint.X * st.ScaleX + tt.X;
            var absoluteY = selectedPoint.Y * st.ScaleY + tt.Y;

            var scaleX = modifyScale(st.ScaleX);
            var scaleY = modifyScale(st.ScaleY);

            // If neither axis ends above 1, the view snaps back to identity, so this path never
            // shows the image smaller than its natural size.
            if (scaleX > 1 || scaleY > 1)
            {
                st.ScaleX = scaleX;
                st.ScaleY = scaleY;

                tt.X = absoluteX - selectedPoint.X * st.ScaleX;
                tt.Y = absoluteY - selectedPoint.Y * st.ScaleY;
            }
            else
            {
                st.ScaleX = 1;
                st.ScaleY = 1;
                tt.X = 0;
                tt.Y = 0;
            }

            UpdateCrossHairs();
        }

        public void AddCrossHairs(Point target)
        {
            RemoveCrosshairs();
            m_CrossHairCentre = target;
            // An element outside any adorner layer still gets its centre recorded, but nothing is
            // drawn.
            var layer = AdornerLayer.GetAdornerLayer(Child);
            layer?.Add(new CrossHairsAdorner(Child, target,
                GetScaleTransform(Child).ScaleX));
        }

        public void StopCrossHairs()
        {
            if (m_CrossHairsEnabled)
            {
                // The method group binds to the mouse-event overload, which converts the click to
                // image coordinates.
                MouseLeftButtonDown -= AddCrossHairs;
                m_CrossHairsEnabled = false;
            }
        }

        public void StartCrossHairs()
        {
            if (!m_CrossHairsEnabled)
            {
                MouseLeftButtonDown += AddCrossHairs;
                m_CrossHairsEnabled = true;
            }
        }

        private void Initialize(UIElement element)
        {
            m_CrossHairCentre = null;
            RemoveAdorners(m_Child);
            // Only Image children receive the transform group.
            if (element is not Image image)
                return;
            m_Child = image;

            if (m_Child == null)
                return;

            // Scale comes before translate, so a point p renders at p*scale+offset, the formula
            // the zoom, drag and inverse mapping all use.
            var group = new TransformGroup();
            var st = new ScaleTransform();
            group.Children.Add(st);
            var tt = new TranslateTransform();
            group.Children.Add(tt);
            m_Child.RenderTransform = group;
            // A top-left origin keeps scaling about (0,0), which the offset arithmetic in
            // ZoomAroundPoint depends on.
            m_Child.RenderTransformOrigin = new Point(0.0, 0.0);
        }

        private void SetForConnectMouseBehaviour()
        {
            // zoom behaviours
            MouseWheel += MouseWheelZoom;
            MouseRightButtonDown += StartDrag;
            MouseRightButtonUp += StopDrag;
            MouseMove += DragImage;

            // The preview event fires before MouseRightButtonDown, so marking a double-click
            // handled keeps StartDrag from running for the second click.
            PreviewMouseRightButtonDown += ResetOnDoubleClick;
        }

        private TranslateTransform GetTranslateTransform(UIElement element)
        {
            return
                (TranslateTransform)
                ((TransformGroup)element.RenderTransform)
                .Children.First(tr => tr is TranslateTransform);
        }

        private ScaleTransform GetScaleTransform(UIElement element)
        {
            return
                (ScaleTransform)
                ((TransformGroup)element.RenderTransform)
                .Children.First(tr => tr is ScaleTransform);
        }

        private void MouseWheelZoom(object sender, MouseWheelEventArgs e)
        {
            if (m_Child != null)
            {
                var st = GetScaleTransform(m_Child);
                // Zooming out is ignored once either axis is below 0.4; zooming in is always
                // allowed.
                if (e.Delta <= 0 &&
                    (st.ScaleX < 0.4 || st.ScaleY < 0.4)) // don't let it get too small
                    return;

                // Relative to the image itself, so the position is already in untransformed image
                // coordinates.
                var position = e.GetPosition(m_Child);
                // The division is done in floating point before the 0.1 factor. A standard
                // notch of 120 over 120 gives a step of 0.1, and a partial notch a proportional step.
                var zoomSize = (double)e.Delta / System.Windows.Forms.SystemInformation.MouseWheelScrollDelta * 0.1;
                // The step adds to the current scale, so one notch up from 1.0 gives 1.1.
                ZoomAroundPoint(position, x => x + zoomSize);
            }
        }

        private void StartDrag(object sender, MouseButtonEventArgs e)
        {
            if (m_Child != null)
            {
                var tt = GetTranslateTransform(m_Child);
                // The mouse is measured in the Border's coordinates, which do not move as the
                // image is panned.
                m_Start = e.GetPosition(this);
                m_Origin = new Point(tt.X, tt.Y);
                // Capturing on the image keeps its MouseMove events, which bubble to this Border,
                // coming while the pointer leaves it.
                m_Child.CaptureMouse();
            }
        }

        private void StopDrag(object sender, MouseButtonEventArgs e)
        {
            m_Child?.ReleaseMouseCapture();
        }

        private void DragImage(object sender, MouseEventArgs e)
        {
            if (m_Child != null && m_Child.IsMouseCaptured)
            {
                var tt = GetTranslateTransform(m_Child);
                // From a start of (200,100) to (230,90), v is (-30,10), so the offset moves by
                // (+30,-10) and follows the pointer.
                var v = m_Start - e.GetPosition(this);
                tt.X = m_Origin.X - v.X;
                tt.Y = m_Origin.Y - v.Y;
                UpdateCrossHairs();
            }
        }

        private void ResetOnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The second press of a double-click resets; a single press only starts the 0.2 second
            // timer.
            if (e.ClickCount == 2)
            {
                m_DoubleClickTimer.Stop();
                Reset();
                e.Handled = true;
            }
            else
            {
                m_DoubleClickTimer.Start();
            }
        }

        private void DoubleClickTimerElapsed(object sender, EventArgs e)
        {
            m_DoubleClickTimer.Stop();
        }

        private void CentreAroundPoint(Point targetCentre)
        {
            if (m_Child != null)
            {
                // Uses the source image's width and height, so a child without a Source would
                // throw here.
                var centre = new Point(m_Child.Source.Width / 2.0, m_Child.Source.Height / 2.0);
                var tt = GetTranslateTransform(m_Child);
                // At scale 1 this moves the target to the image centre: for an 800 by 600 image
                // and target (500,400) the offset is (-100,-100), and (500,400) renders at
                // (400,300).
                tt.X = centre.X - targetCentre.X;
                tt.Y = centre.Y - targetCentre.Y;
                UpdateCrossHairs();
            }
        }

        private Point GetTransformedPoint(object sender, MouseButtonEventArgs e)
            => GetTransformedPoint(e.GetPosition(this));

        /// <summary>
        /// Inverts p*scale+offset; with scale 2 and offset (-100,0), a click at (300,50) maps to
        /// image point (200,25).
        /// </summary>
        public Point GetTransformedPoint(Point clickedPoint)
        {
            var tt = GetTranslateTransform(Child);
            var st = GetScaleTransform(Child);
            return new Point((clickedPoint.X - tt.X) / st.ScaleX,
                (clickedPoint.Y - tt.Y) / st.ScaleY);
        }

        private void AddCrossHairs(object sender, MouseButtonEventArgs e)
            => AddCrossHairs(GetTransformedPoint(e.GetPosition(this)));

        public void RemoveCrosshairs()
        {
            RemoveAdorners(Child);
            m_CrossHairCentre = null;
        }

        /// <summary>
        /// Removes every adorner on the element, not only crosshairs.
        /// </summary>
        private void RemoveAdorners(UIElement element)
        {
            if (element != null)
            {
                var layer = AdornerLayer.GetAdornerLayer(element);
                if (layer == null)
                    return;

                var adorners = layer.GetAdorners(element);
                if (adorners is null) return;
                foreach (var adorner in adorners)
                    layer.Remove(adorner);
            }
        }

        /// <summary>
        /// AddCrossHairs removes the old adorner first, so this replaces it with one built for the
        /// current scale.
        /// </summary>
        private void UpdateCrossHairs()
        {
            if (m_CrossHairCentre.HasValue)
                AddCrossHairs(m_CrossHairCentre.Value);
        }
    }
}
