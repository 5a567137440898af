/*
 * A WPF control that clamps its X and Y inputs into the Minimum to Maximum range, publishing the
 * results as read-only CalculatedX and CalculatedY, and keeps a read-only Ratio of rendered width
 * per unit of range. The constructor attaches per-instance value-changed handlers through
 * DependencyPropertyDescriptor. X and Y each drive their own clamping handler, while ActualWidth,
 * Minimum, Maximum and ThumbSize all drive the single handler that recomputes Ratio. Unloading
 * detaches every one of these handlers.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace GarroDex.Presentation.Controls
{
	public class LevelGraphic : Control
	{
		#region Properties

		public double X
		{
			get { return (double) GetValue(XProperty); }
			set
            {
                SetValue(XProperty, value);
            }
		}

        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set { SetValue(YProperty, value);  }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
		{
			get { return (double) GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}

		public double ThumbSize
		{
			get { return (double) GetValue(ThumbSizeProperty); }
			set { SetValue(ThumbSizeProperty, value); }
        }
        /// <summary>
        /// Width per unit of range, computed only by Handler_UpdateSettings. It stays at its
        /// default of 1.0 until one of the watched properties first changes.
        /// </summary>
        public double Ratio
		{
			get { return (double) GetValue(RatioProperty); }
			private set { SetValue(RatioPropertyKey, value); }
		}

		/// <summary>
		/// X clamped into Minimum..Maximum. It stays at 0.0 until X first changes, and it is not
		/// recomputed when only the bounds change.
		/// </summary>
		public double CalculatedX
		{
			get { return (double) GetValue(CalculatedXProperty); }
			private set { SetValue(CalculatedXPropertyKey, value); }
		}

		public double CalculatedY
		{
			get { return (double) GetValue(CalculatedYProperty); }
			private set { SetValue(CalculatedYPropertyKey, value); }
		}
                                  
		#endregion

		#region Dependency Properties

		public static readonly DependencyProperty XProperty = DependencyProperty.Register("X",
			typeof(double), typeof(LevelGraphic), new UIPropertyMetadata(null));

		public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y",
			typeof(double), typeof(LevelGraphic), new UIPropertyMetadata(null));

		public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum",
			typeof(double), typeof(LevelGraphic));

		public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum",
			typeof(double), typeof(LevelGraphic), null);

        public static readonly DependencyProperty ThumbSizeProperty = DependencyProperty.Register("ThumbSize",
			typeof(double), typeof(LevelGraphic), null);

        /// <summary>
        /// Keeping the key private means only this class can set Ratio, through the private setter.
        /// The public RatioProperty below still lets XAML bind to and read it.
        /// </summary>
        private static readonly DependencyPropertyKey RatioPropertyKey = DependencyProperty.RegisterReadOnly("Ratio",
			typeof(double), typeof(LevelGraphic), new UIPropertyMetadata(1.0, null));
		public static readonly DependencyProperty RatioProperty = RatioPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey CalculatedXPropertyKey = DependencyProperty.RegisterReadOnly("CalculatedX",
			typeof(double), typeof(LevelGraphic), new UIPropertyMetadata(0.0, null));
		public static readonly DependencyProperty CalculatedXProperty = CalculatedXPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey CalculatedYPropertyKey = DependencyProperty.RegisterReadOnly("CalculatedY",
			typeof (double), typeof (LevelGraphic), new UIPropertyMetadata(0.0, null));
		public static readonly DependencyProperty CalculatedYProperty = CalculatedYPropertyKey.DependencyProperty;

		#endregion

		/// <summary>
		/// DependencyPropertyDescriptor keeps strong references to this instance for each
		/// AddValueChanged. The matching removals in LevelGraphic_Unloaded are what release them.
		/// </summary>
		public LevelGraphic()
		{
			Unloaded += LevelGraphic_Unloaded;
			DependencyPropertyDescriptor.FromProperty(XProperty, typeof(LevelGraphic)).
				AddValueChanged(this, HandlerX);
			DependencyPropertyDescriptor.FromProperty(YProperty, typeof(LevelGraphic)).
				AddValueChanged(this, HandlerY);
			DependencyPropertyDescriptor.FromProperty(ActualWidthProperty, typeof(LevelGraphic)).
				AddValueChanged(this, Handler_UpdateSettings);
			DependencyPropertyDescriptor.FromProperty(MinimumProperty, typeof(LevelGraphic)).
				AddValueChanged(this, Handler_UpdateSettings);
			DependencyPropertyDescriptor.FromProperty(MaximumProperty, typeof(LevelGraphic)).
				AddValueChanged(this, Handler_UpdateSettings);
			DependencyPropertyDescriptor.FromProperty(ThumbSizeProperty, typeof(LevelGraphic)).
				AddValueChanged(this, Handler_UpdateSettings);
		}

		/// <summary>
		/// The denominator adds the magnitudes of the bounds. For example, an ActualWidth of 200
		/// with Minimum -10 and Maximum 10 gives 200 / 20 = 10. Minimum 2 and Maximum 8 gives 200 /
		/// 10 = 20. If both bounds are 0, the double division yields infinity, or NaN when the
		/// width is also 0.
		/// </summary>
		private void Handler_UpdateSettings(object sender, EventArgs e)
		{
			Ratio = ActualWidth / (Math.Abs(Maximum) + Math.Abs(Minimum));
		}

		/// <summary>
		/// Minimum is tested before Maximum. With Minimum 0 and Maximum 100, X = 150 gives 100, X =
		/// -5 gives 0, and X = 40 passes through unchanged. If Minimum exceeds Maximum, a low value
		/// still ends up at Minimum.
		/// </summary>
		private void HandlerX(object sender, EventArgs eventArgs)
		{
            if(X < Minimum)
            {
                CalculatedX = Minimum;
                return;
            }

            if(X > Maximum)
            {
                CalculatedX = Maximum;
                return;
            }

            CalculatedX = X;
		}

		/// <summary>
		/// Uses the same clamping as HandlerX, reading the bounds at the moment Y changes.
		/// </summary>
		private void HandlerY(object sender, EventArgs eventArgs)
		{
			if(Y < Minimum)
			{
				CalculatedY = Minimum;
				return;
			}

			if(Y > Maximum)
			{
				CalculatedY = Maximum;
				return;
			}

			CalculatedY = Y;
		}

		/// <summary>
		/// Each removal must name the same property and handler as its AddValueChanged in the
		/// constructor. After this runs, nothing re-adds the subscriptions, so a reloaded instance
		/// no longer updates Ratio or the calculated values.
		/// </summary>
		private void LevelGraphic_Unloaded(object sender, RoutedEventArgs e)
		{
			Unloaded -= LevelGraphic_Unloaded;
			DependencyPropertyDescriptor.FromProperty(XProperty, typeof(LevelGraphic)).
				RemoveValueChanged(this, HandlerX);
			DependencyPropertyDescriptor.FromProperty(YProperty, typeof(LevelGraphic)).
				RemoveValueChanged(this, HandlerY);
			DependencyPropertyDescriptor.FromProperty(ActualWidthProperty, typeof(LevelGraphic)).
				RemoveValueChanged(this, Handler_UpdateSettings);
			DependencyPropertyDescriptor.FromProperty(MinimumProperty, typeof(LevelGraphic)).
				RemoveValueChanged(this, Handler_UpdateSettings);
			DependencyPropertyDescriptor.FromProperty(MaximumProperty, typeof(LevelGraphic)).
				RemoveValueChanged(this, Handler_UpdateSettings);
			DependencyPropertyDescriptor.FromProperty(ThumbSizeProperty, typeof(LevelGraphic)).
				RemoveValueChanged(this, Handler_UpdateSettings);
		}
	}
}
