using System.ComponentModel;
using GarroDex.Presentation.Server.Interfaces;

namespace GarroDex.Presentation.Server.ViewModels
{
    /// <summary>
    /// The intelligent probe in the referencing dialog: its status and the image keys for a broken
    /// and a detached probe.
    /// </summary>
    public class IntelligentProbeViewModel : INotifyPropertyChanged
    {
        private ProbeStatus _status;

        public IntelligentProbeViewModel(string brokenImage, string detachedImage, ProbeStatus status)
        {
            BrokenImage = brokenImage;
            DetachedImage = detachedImage;
            _status = status;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string BrokenImage { get; }

        public string DetachedImage { get; }

        public ProbeStatus Status
        {
            get { return _status; }
            set
            {
                if (_status == value)
                {
                    return;
                }

                _status = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
            }
        }
    }
}
