using Caliburn.Micro;

namespace GarroDex.Presentation.DataModels
{
    /// <summary>
    /// Settings shared by all screens while the application runs: the length unit values are
    /// shown in (millimetres unless chosen otherwise).
    /// </summary>
    public class AppGlobalSettings : PropertyChangedBase
    {
        private LengthUnitEnum _selectedLengthUnit = LengthUnitEnum.Millimeter;

        public static AppGlobalSettings Instance { get; } = new AppGlobalSettings();

        public LengthUnitEnum SelectedLengthUnit
        {
            get { return _selectedLengthUnit; }
            set { Set(ref _selectedLengthUnit, value); }
        }
    }
}
