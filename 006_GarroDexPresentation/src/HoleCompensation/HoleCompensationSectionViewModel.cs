using Caliburn.Micro;

namespace GarroDex.Presentation.HoleCompensation
{
    /// <summary>
    /// One angular section of the hole being compensated: its span, its rotation on the circle and
    /// how far its points goal is reached (0 to 1).
    /// </summary>
    public class HoleCompensationSectionViewModel : PropertyChangedBase
    {
        private double _angle;
        private double _rotationAngle;
        private double _goalAchievement;

        public double Angle
        {
            get => _angle;
            set => Set(ref _angle, value);
        }

        public double RotationAngle
        {
            get => _rotationAngle;
            set => Set(ref _rotationAngle, value);
        }

        public double GoalAchievement
        {
            get => _goalAchievement;
            set => Set(ref _goalAchievement, value);
        }
    }
}
