/*
 * Echo classification of a laser return, with fixed numeric values 0 to 3 and shorter names used
 * in XML serialisation.
 */
using System;
using System.Xml.Serialization;

namespace PointsLib
{
    [Serializable]
    public enum LaserEcho
    {
        [XmlEnum("Single")]
        SINGLE_ECHO = 0,

        [XmlEnum("First")]
        FIRST_ECHO = 1,

        [XmlEnum("Interior")]
        INTERIOR_ECHO = 2,

        [XmlEnum("Last")]
        LAST_ECHO = 3
    }
}
