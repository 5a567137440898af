/*
 * Base attribute whose subclasses must supply a localised type name.
 */
using System;

namespace PointsLib.PointCloudManipulation
{
    public abstract class BaseScanToScanMethodologyAttribute : Attribute
    {
        public abstract string LocalisedTypeName { get; }
    }
}
