/*
 * Drives a dialog that shows one entry per arm encoder with its referenced, end-stop and stress
 * state, plus probe, turner and working-volume warnings. InitializeModel must run before any other
 * method, since it creates EncodersList and Iprobe, which the rest read. Derived classes supply
 * the arm image, the encoder cap and the factories for the probe and each encoder.
 * ReferenceEncoder raises EncodersAllReferenced with the serial number whenever a call leaves
 * every encoder referenced. SetEncoderWarnings keeps the two dialog-wide warning flags in step
 * with the encoders.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GarroDex.Presentation.Server.Interfaces;

namespace GarroDex.Presentation.Server.ViewModels.Arm
{
    public abstract class ReferenceEncodersBaseViewModel : DialogViewModel, IReferenceEncodersDialog, INotifyPropertyChanged
    {
        private bool _showEndStopWarning;
        private bool _showStressWarning;
        private bool _showProbeNotCompensatedWarning;
        private bool _showTurnerImage;
        private bool _showTurnerEncoderImage;
        private bool _showTurnerStressWarningImage;
        private TurnerStatus _turnerStatus;
        private bool _showWorkingVolumeLimitWarning;

        public string ArmSerialNumber { get; private set; }
        public int NumberOfEncoders { get; private set; }
        public abstract string ArmImage { get; }
        /// <summary>
        /// These sizes are copied into each encoder when it is created, so later changes do not
        /// reach existing encoders.
        /// </summary>
        public virtual int ArmImageWidth { get; set; } = 600;
        public virtual int ArmImageHeight { get; set; } = 400;
        public ObservableCollection<EncoderViewModel> EncodersList { get; private set; }
        public IntelligentProbeViewModel Iprobe { get; private set; }

        /// <summary>
        /// Fixed image keys for the turner overlays; SetTurnerStatus decides which of them are
        /// visible.
        /// </summary>
        public string TurnerImage { get { return "Turner"; } }
        public bool ShowTurnerImage
        {
            get { return _showTurnerImage; }
            private set { Set(ref _showTurnerImage, value); }
        }
        public string TurnerEncoderImage { get { return "TurnerEncoder"; } }
        public bool ShowTurnerEncoderImage
        {
            get { return _showTurnerEncoderImage; }
            private set { Set(ref _showTurnerEncoderImage, value); }
        }
        public string TurnerStressWarningImage { get { return "TurnerStressWarning"; } }
        public bool ShowTurnerStressWarningImage
        {
            get { return _showTurnerStressWarningImage; }
            private set { Set(ref _showTurnerStressWarningImage, value); }
        }

        public bool ShowEndStopWarning
        {
            get { return _showEndStopWarning; }
            private set {Set(ref _showEndStopWarning, value); }
        }

        public bool ShowStressWarning
        {
            get { return _showStressWarning; }
            private set { Set(ref _showStressWarning, value); }
        }

        public bool ShowProbeNotCompensatedWarning
        {
            get { return _showProbeNotCompensatedWarning; }
            private set { Set(ref _showProbeNotCompensatedWarning, value); }
        }

        public bool ShowWorkingVolumeLimitWarning
        {
            get { return _showWorkingVolumeLimitWarning; }
            private set { Set(ref _showWorkingVolumeLimitWarning, value); }
        }

        public event EventHandler<string> EncodersAllReferenced;

        protected abstract int MaxNumberOfEncoders { get; }

        protected ReferenceEncodersBaseViewModel()
        { }

        public void InitializeModel(string armSerialNumber, int numberOfEncoders, bool[] referenceData, bool[] endStopWarningData, bool[] stressWarningData)
        {
            // NumberOfEncoders is stored before CreateIProbe and the cap are read, because derived
            // classes choose their images and cap from it.
            ArmSerialNumber = armSerialNumber;
            NumberOfEncoders = numberOfEncoders;
            Title = armSerialNumber;
            Iprobe = CreateIProbe();

            EncodersList = new ObservableCollection<EncoderViewModel>();

            // The count is clamped to the subclass cap: 8 requested with a cap of 7 creates 7
            // encoders, and zero or a negative count creates none.
            var numberOfEncodersToCreate = numberOfEncoders > MaxNumberOfEncoders 
                ? MaxNumberOfEncoders
                : numberOfEncoders;

            for (var i = 0; i < numberOfEncodersToCreate; i++)
            {
                EncodersList.Add(CreateEncoderViewModel(i));
            }

            // Each array is indexed by encoder position and must hold at least as many entries as
            // encoders were created. Extra entries are ignored, and a null array leaves that flag
            // untouched. These writes do not update ShowEndStopWarning or ShowStressWarning, and
            // they do not raise EncodersAllReferenced.
            UpdateEncodersReferenceData(referenceData);

            UpdateEndStopWarningData(endStopWarningData);

            UpdateStressWarningData(stressWarningData);
        }

        private void UpdateEncodersReferenceData(bool[] referenceData)
        {
            if (referenceData == null)
                return;

            for (var i = 0; i < EncodersList.Count; i++)
            {
                EncodersList[i].EncoderIsReferenced = referenceData[i];
            }
        }

        private void UpdateEndStopWarningData(bool[] endStopWarningData)
        {
            if (endStopWarningData == null)
                return;

            for (var i = 0; i < EncodersList.Count; i++)
            {
                EncodersList[i].EncoderHasEndStopWarning = endStopWarningData[i];
            }
        }

        private void UpdateStressWarningData(bool[] stressWarningData)
        {
            if (stressWarningData == null)
                return;

            for (var i = 0; i < EncodersList.Count; i++)
            {
                EncodersList[i].EncoderHasStressWarning = stressWarningData[i];
            }
        }

        protected abstract IntelligentProbeViewModel CreateIProbe();

        protected abstract EncoderViewModel CreateEncoderViewModel(int encoderId);

        public void ReferenceEncoder(int encoderId, bool isEncoderReferenced = true)
        {
            // Single throws unless exactly one encoder has the id. The event fires on every call
            // that ends with all encoders referenced, including repeat calls, and never after
            // passing false.
            EncodersList.ToList().Single(x=>x.EncoderId == encoderId).EncoderIsReferenced = isEncoderReferenced;
            if (!AreAllEncodersReferenced()) return;
            EncodersAllReferenced?.Invoke(this, ArmSerialNumber);
        }

        public void SetEncoderWarnings(int encoderId, bool hasEndStopWarning = false, bool hasStressWarning = false)
        {
            // Both flags are overwritten, so omitted arguments clear them. The dialog-wide flags
            // are then recomputed over all encoders, so a warning on any one encoder keeps them
            // on.
            var encoder = EncodersList.ToList().Single(x => x.EncoderId == encoderId);
            encoder.EncoderHasEndStopWarning = hasEndStopWarning;

            encoder.EncoderHasStressWarning = hasStressWarning;
            
            ShowEndStopWarning = EncodersList.ToList().Any(x => x.EncoderHasEndStopWarning);
            
            ShowStressWarning = EncodersList.ToList().Any(x => x.EncoderHasStressWarning);
        }

        public void UpdateEncodersAngles(int[] encodersAngles)
        {
            // Angles map to encoders by position. A shorter array leaves the remaining encoders
            // unchanged, and a longer one throws once it passes the encoder count.
            var encoders = EncodersList.ToArray();

            for (var i = 0; i < encodersAngles.Length; i++)
            {
                encoders[i].EncoderAngle = encodersAngles[i];
            }
        }

        public void SetIProbeStatus(ProbeStatus status)
        {
            Iprobe.Status = status;
            // Only FlashNotInitialized shows the not-compensated warning; every other status hides
            // it.
            ShowProbeNotCompensatedWarning = Iprobe.Status == ProbeStatus.FlashNotInitialized;
        }

        public void SetWorkingVolumeLimitWarning(bool enabled)
        {
            ShowWorkingVolumeLimitWarning = enabled;
        }

        public void SetProbeDiameter(double diameter)
        {
            // A negative diameter shows only the serial. Otherwise the diameter is appended with
            // four decimals, e.g. 6.35 gives "<serial> / 6.3500mm".
            Title = diameter < 0
                ? ArmSerialNumber
                : $"{ArmSerialNumber} / {diameter:0.0000}mm";
        }

        public bool AreAllEncodersReferenced()
        {
            // An empty list counts as all referenced, so an arm initialized with no encoders
            // reports true.
            return EncodersList.ToList().All(x => x.EncoderIsReferenced);
        }

        public virtual void SetTurnerStatus(TurnerStatus status)
        {
            _turnerStatus = status;
            // The four named states always show the turner image. The encoder overlay marks the
            // not-referenced states and the stress overlay marks the at-stress states. Any other
            // value hides all three.
            switch (_turnerStatus)
            {
                case TurnerStatus.Referenced:
                    ShowTurnerImage = true;
                    ShowTurnerEncoderImage = false;
                    ShowTurnerStressWarningImage = false;
                    break;
                case TurnerStatus.NotReferenced:
                    ShowTurnerImage = true;
                    ShowTurnerEncoderImage = true;
                    ShowTurnerStressWarningImage = false;
                    break;
                case TurnerStatus.ReferencedAtStress:
                    ShowTurnerImage = true;
                    ShowTurnerEncoderImage = false;
                    ShowTurnerStressWarningImage = true;
                    break;
                case TurnerStatus.NotReferencedAtStress:
                    ShowTurnerImage = true;
                    ShowTurnerEncoderImage = true;
                    ShowTurnerStressWarningImage = true;
                    break;
                default:
                    ShowTurnerImage = false;
                    ShowTurnerEncoderImage = false;
                    ShowTurnerStressWarningImage = false;
                    break;
            }
        }
    }
}
