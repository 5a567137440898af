/*
 * Attribute carrying a name that is set once at construction and read-only afterwards.
 */
using System;

namespace PointsLib.Monitoring
{
    public class SlopeChangeDetectionMethodoloyAttribute : Attribute
    {
        private readonly string _name;
        public string Name { get { return _name; } }
        public SlopeChangeDetectionMethodoloyAttribute(string name)
        {
            _name = name;
        }
    }
}
