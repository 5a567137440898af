/*
 * Holds the bindable state of one arm encoder. Its referenced flag, end-stop and stress warnings
 * and angle raise PropertyChanged when they change. Its image keys and size are plain properties
 * without notification. The constructor seeds the id, the referenced state and the angle, and both
 * warnings start false.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GarroDex.Presentation.Server.ViewModels
{
    /// <summary>
    /// One encoder of the arm in the referencing dialog: its state, angle and the image keys for
    /// each state.
    /// </summary>
    public class EncoderViewModel : INotifyPropertyChanged
    {
        private bool _encoderIsReferenced;
        private bool _encoderHasEndStopWarning;
        private bool _encoderHasStressWarning;
        private int _encoderAngle;

        public EncoderViewModel(int encoderId, bool encoderIsReferenced, int encoderAngle)
        {
            EncoderId = encoderId;
            // The fields are written directly so that no PropertyChanged is raised during
            // construction.
            _encoderIsReferenced = encoderIsReferenced;
            _encoderAngle = encoderAngle;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This is the zero-based id, fixed at construction. EncoderNumber derives the displayed
        /// number from it, so id 0 shows as 1.
        /// </summary>
        public int EncoderId { get; }

        /// <summary>
        /// The one-based number shown to the user.
        /// </summary>
        public int EncoderNumber => EncoderId + 1;

        /// <summary>
        /// These are plain auto-properties. Changing them after the view has bound does not update
        /// the view, so set them before the model is displayed.
        /// </summary>
        public string EncoderImage { get; set; }
        public string EncoderReferencedImage { get; set; }
        public string EncoderEndStopWarningImage { get; set; }
        public string EncoderStressWarningImage { get; set; }
        public int EncoderWidth { get; set; }
        public int EncoderHeight { get; set; }

        public bool EncoderIsReferenced
        {
            get { return _encoderIsReferenced; }
            set { Set(ref _encoderIsReferenced, value); }
        }

        public bool EncoderHasEndStopWarning
        {
            get { return _encoderHasEndStopWarning; }
            set { Set(ref _encoderHasEndStopWarning, value); }
        }

        public bool EncoderHasStressWarning
        {
            get { return _encoderHasStressWarning; }
            set { Set(ref _encoderHasStressWarning, value); }
        }

        public int EncoderAngle
        {
            get { return _encoderAngle; }
            set { Set(ref _encoderAngle, value); }
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equals boxes the values and compares them. Setting the same angle or flag again
            // raises nothing.
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            // CallerMemberName supplies the property name, so setting EncoderAngle raises
            // PropertyChanged for "EncoderAngle".
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
