/*
 * Holds the bindable state of one region: its start and rotation angles, and whether it is filled
 * or selected. Caliburn.Micro's Set raises PropertyChanged only when a value really changes.
 */
using Caliburn.Micro;
using System.Windows;

namespace GarroDex.Presentation.HoleCompensation
{
    public class RegionViewModel : PropertyChangedBase
    {
        private double _startAngle;
        private bool _filled;
        private double _rotationAngle;
        private bool _selected;

        public double StartAngle 
        { 
            get => _startAngle;
            set => Set(ref _startAngle, value);
        } 

        public double RotationAngle 
        { 
            get => _rotationAngle;
            set => Set(ref _rotationAngle, value);
        }

        public bool Filled
        {
            get => _filled;
            set => Set(ref _filled, value);
        }

        public bool Selected
        {
            get => _selected;
            set => Set(ref _selected, value);
        }
    }
}
