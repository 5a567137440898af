/*
 * A view model for one point: an ID, its coordinates and flags that mark whether the point is used
 * in processing.
 */
using GarviTor.Spatial;
using GarviTor.WPF.MVVMComponents;
using System;

namespace GarviTor.A2CViewer.CommonWPF.DataObjects;

public class PointProcessingInformation(string iD, GeoXYZDataPoint xyz, Action onInteraction = null) : ViewModel
{  
    public string ID { get; set; } = iD;
    public GeoXYZDataPoint XYZ { get; set; } = xyz;
    public bool Ignore { get; set; }

    public bool Include
    {
        get => m_Include;
        // The callback runs before the change notification, on every assignment, even when the
        // value is unchanged.
        set
        {
            m_Include = value;
            onInteraction?.Invoke();
            NotifyPropertyChanged(nameof(Include));
        }
    }
    bool m_Include = true;
}
