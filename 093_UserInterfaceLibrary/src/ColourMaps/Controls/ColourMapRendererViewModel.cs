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
        /// Reacts only to a property named "m_ColourMap". The rebuild uses a fixed scale of 1000
        /// and "mm" and default labels, so custom scale settings from the constructor are lost.
        /// </summary>
        private void OnColourMapChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(m_ColourMap))
            {
                if (m_ColourMap is not null)
                {
                    var cmrenderer = new ColourMapRenderer(m_ColourMap, 150, 1000, 1000, "mm", System.Drawing.Color.White);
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
