/*
 * Icon element that draws one glyph from a symbol font by wrapping an inner FontIcon. The glyph
 * follows the Symbol property through its change callback; font size, style, weight, foreground,
 * line height and padding are copied to the inner icon once loaded, and font and foreground
 * changes after loading are copied again. When Rotate is set, the inner icon spins about its
 * centre once per second without end.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

using VELNONOR.Presentation.Controls.Symbols;

namespace InTouch.Bootstrap.Controls.Icons
{
    public sealed class SymbolIcon : IconElement
    {
        public static readonly DependencyProperty SymbolProperty = DependencyProperty.Register(
            nameof(Symbol),
            typeof(Symbol),
            typeof(SymbolIcon),
            new PropertyMetadata(Symbol.Home, OnSymbolChanged));

        public static readonly DependencyProperty LineHeightProperty = DependencyProperty.Register(
            nameof(LineHeight),
            typeof(double),
            typeof(SymbolIcon),
            new PropertyMetadata(10d, OnLineHeightChanged));

        public static readonly DependencyProperty RotateProperty = DependencyProperty.Register(
            nameof(Rotate),
            typeof(bool),
            typeof(SymbolIcon),
            new PropertyMetadata(false, OnRotateChanged));

        private readonly FontIcon _icon;

        public SymbolIcon()
        {
            _icon = new FontIcon();
            // The glyph is the single character whose code is the Symbol value; it is set here
            // because the default Home never fires the change callback.
            _icon.Glyph = new string((char)Symbol, 1);

            Loaded += OnLoaded;

            AddIconElementView(_icon);
        }

        public SymbolIcon(Symbol symbol) : this()
        {
            // Setting a different symbol fires OnSymbolChanged, which replaces the glyph; Home
            // keeps the glyph set by the default constructor.
            Symbol = symbol;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Before loading nothing is copied, since OnLoaded copies every property at once.
            if (!IsLoaded)
            {
                return;
            }

            if (e.Property == FontSizeProperty ||
                e.Property == FontStyleProperty ||
                e.Property == FontWeightProperty ||
                e.Property == ForegroundProperty)
                SynchronizeProperties();
        }

        private void OnLoaded(object sender, RoutedEventArgs e) => SynchronizeProperties();

        private void SynchronizeProperties()
        {
            _icon.FontSize = FontSize;
            _icon.FontStyle = FontStyle;
            _icon.FontWeight = FontWeight;
            _icon.LineHeight = LineHeight;
            _icon.Foreground = Foreground;
            _icon.Margin = Padding;
            SetRotationPropertiesOnSymbol(this);
        }

        public Symbol Symbol
        {
            get => (Symbol)GetValue(SymbolProperty);
            set => SetValue(SymbolProperty, value);
        }

        public double LineHeight
        {
            get => (double)GetValue(LineHeightProperty);
            set => SetValue(LineHeightProperty, value);
        }

        public bool Rotate
        {
            get => (bool)GetValue(RotateProperty);
            set => SetValue(RotateProperty, value);
        }

        private static void OnSymbolChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            if (dependencyObject is SymbolIcon symbolIcon)
            {
                symbolIcon._icon.Glyph = new string((char)symbolIcon.Symbol, 1);
            }
        }

        /// <summary>
        /// LineHeight changes reach the inner icon even before loading, unlike the font properties.
        /// </summary>
        private static void OnLineHeightChanged(
            DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            if (dependencyObject is SymbolIcon icon)
            {
                icon._icon.LineHeight = icon.LineHeight;
            }
        }

        private static void OnRotateChanged(
            DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            if (dependencyObject is SymbolIcon symbolIcon)
            {
                SetRotationPropertiesOnSymbol(symbolIcon);
            }
        }

        /// <summary>
        /// Each call with Rotate set builds a new RotateTransform and a repeating 0 to 360 degree
        /// animation over one second, centred by the 0.5, 0.5 origin; it runs from OnRotateChanged
        /// and from each property synchronisation, replacing the previous transform.
        /// </summary>
        private static void SetRotationPropertiesOnSymbol(SymbolIcon symbol)
        {
            if (symbol.Rotate)
            {
                var spinAnimation =
                    new DoubleAnimation(0, 360, new Duration(System.TimeSpan.FromSeconds(1)));
                var rotationTransform = new RotateTransform();
                symbol._icon.RenderTransform = rotationTransform;
                symbol._icon.RenderTransformOrigin = new Point(0.5, 0.5);
                spinAnimation.RepeatBehavior = RepeatBehavior.Forever;
                rotationTransform.BeginAnimation(RotateTransform.AngleProperty, spinAnimation);
            }
            else
            {
                // The identity transform replaces the spinning one, so the glyph is drawn upright
                // and still.
                symbol._icon.RenderTransform = Transform.Identity;
            }
        }
    }
}
