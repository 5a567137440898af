/*
 * Extends PointXYZ with INotifyPropertyChanged. notifyPropertyChanged raises PropertyChanged, and
 * CallerMemberName supplies the calling member's name when none is passed.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using MathsLib;

namespace PointsLib
{
    public class BindablePointXYZ : PointXYZ, INotifyPropertyChanged
    {
        public BindablePointXYZ(Double x, Double y, Double z) : base(x, y, z) { }
        public BindablePointXYZ(Vector3d vector):base(vector) { }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void notifyPropertyChanged([CallerMemberName] String property_name = "")
        {
            // The null-conditional call skips raising the event when there are no subscribers.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property_name));
        }
    }
}
