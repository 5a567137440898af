using PointsLib.Rendering;
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace UserInterfaceLibrary.ColourMaps.Controls
{
    /// <summary>
    /// The viewmodel associated to the UserControl ColourMapRenderer.
    /// </summary>
    public class ColourMapRendererViewModel : MVVMComponents.ViewModel, IDisposable
    {
        /// <summary>
        /// When this is null, no renderer is created and WPFColourMapRenderer stays null.
        /// </summary>
        IColourMap m_ColourMap;
        readonly double m_ScaleFactor;
        readonly string m_ScaleName;
        readonly int? m_NumberOfLabels;
        public WPFColourMapRenderer WPFColourMapRenderer
        {
            get => m_ColourMapRenderer;
            private set
            {
                m_ColourMapRenderer = value;
                notifyPropertyChanged();
            }
        }
        WPFColourMapRenderer m_ColourMapRenderer;

        /// <summary>
        /// This is anti pattern and should be avoided where possible.
        /// </summary>
        public ICommand ColourMapImageSizeChanged { get => null; }

        /// <summary>
        /// The defaults give a scale factor of 1000 with an "mm" label.
        /// </summary>
        public ColourMapRendererViewModel(IColourMap colourMap) : this(colourMap, 1000d, "mm") { }
        public ColourMapRendererViewModel(IColourMap colourMap, double scaleFactor, string scaleName, int? numberOfLabels = null)
        {
            m_ColourMap = colourMap;
            m_ScaleFactor = scaleFactor;
            m_ScaleName = scaleName;
            m_NumberOfLabels = numberOfLabels;
            if (m_ColourMap is not null)
            {
                var cmrenderer = new ColourMapRenderer(m_ColourMap, 150, 1000, scaleFactor, scaleName, System.Drawing.Color.White);
                if (numberOfLabels != null)
                    cmrenderer.NumberOfIntermediateLabels = numberOfLabels.Value;
                m_ColourMapRenderer = new WPFColourMapRenderer(cmrenderer);
                ((INotifyPropertyChanged)m_ColourMap).PropertyChanged += OnColourMapChanged;
            }
        }

        /// <summary>
        /// Reacts only to a property named "m_ColourMap". The rebuild uses the scale factor,
        /// scale name and label count given to the constructor.
        /// </summary>
        private void OnColourMapChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(m_ColourMap))
            {
                if (m_ColourMap is not null)
                {
                    var cmrenderer = new ColourMapRenderer(m_ColourMap, 150, 1000, m_ScaleFactor, m_ScaleName, System.Drawing.Color.White);
                    if (m_NumberOfLabels != null)
                        cmrenderer.NumberOfIntermediateLabels = m_NumberOfLabels.Value;
                    WPFColourMapRenderer = new WPFColourMapRenderer(cmrenderer);
                }
            }
        }

        /// <summary>
        ///  This is anti pattern - I should be ashamed to be writing this but alas I am here.
        /// </summary>
        void UpdateSize(Image img)
        {
            // Scales the image height by 500/300; for example, 300 pixels becomes 500.
            WPFColourMapRenderer.Height = img.ActualHeight * 500d/300d;
        }

        #region IDisposable Pattern
        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Unsubscribing stops the colour map from keeping this view model alive.
                    if (m_ColourMap is not null)
                    {
                        ((INotifyPropertyChanged)m_ColourMap).PropertyChanged -= OnColourMapChanged;
                        m_ColourMap = null!;
                        // Raises PropertyChanged with a null renderer so that bound views release
                        // it.
                        WPFColourMapRenderer = null!;
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
