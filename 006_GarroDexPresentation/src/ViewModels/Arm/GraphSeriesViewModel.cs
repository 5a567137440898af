using System.Windows.Media;
using Caliburn.Micro;
using GarroDex.Presentation.Core.Collections;
using GarroDex.Presentation.DataModels;

namespace GarroDex.Presentation.ViewModels.Arm
{
    /// <summary>
    /// One line of a diagnostics graph: its name, colour, whether it is shown, and its samples.
    /// </summary>
    public class GraphSeriesViewModel : PropertyChangedBase
    {
        private string _description;
        private bool _isActive = true;

        public string Id { get; set; }

        public Color Color { get; set; }

        public string Description
        {
            get { return _description; }
            set { Set(ref _description, value); }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set { Set(ref _isActive, value); }
        }

        public RangeObservableCollection<GraphElapseTimePointModel> Samples { get; } = new RangeObservableCollection<GraphElapseTimePointModel>();
    }
}
