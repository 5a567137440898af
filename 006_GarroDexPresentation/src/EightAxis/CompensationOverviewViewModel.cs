/*
 * Opening screen of the compensation wizard. Start is enabled only while a hard probe is active,
 * and the half-rotation choice is saved to the application settings. Start hands control to the
 * parent CompensationWizardViewModel, so this screen must be hosted by one.
 */
using Caliburn.Micro;
using GarroDex.Presentation.Properties;

namespace GarroDex.Presentation.EightAxis
{
    public class CompensationOverviewViewModel : Screen
    {
        private bool _isHalfRotation;
        private bool _isHardProbeActive;

        public CompensationOverviewViewModel()
        {
            _isHalfRotation = Settings.Default.EighthAxisIsHalfRotation;
        }

        public bool IsHardProbeActive
        {
            get => _isHardProbeActive;
            set
            {
                // Set returns true only when the value changed, and only then is CanStart
                // re-raised so the Start button updates.
                if (Set(ref _isHardProbeActive, value))
                {
                    NotifyOfPropertyChange(nameof(CanStart));
                }
            }
        }

        public bool IsHalfRotation
        {
            get => _isHalfRotation;
            set
            {
                // The setting is saved only when the value actually changes.
                if (!Set(ref _isHalfRotation, value)) { return; }
                Settings.Default.EighthAxisIsHalfRotation = _isHalfRotation;
                Settings.Default.Save();
            }
        }

        public bool CanStart => IsHardProbeActive;

        public void Start()
        {
            ((CompensationWizardViewModel) Parent).Start();
        }

        public void Cancel() { TryClose(); }
    }
}
