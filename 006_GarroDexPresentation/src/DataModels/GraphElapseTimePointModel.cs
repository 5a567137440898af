/*
 * Holds one timestamped sample for a graph, with an optional value to assess that defaults to 0;
 * the setters are private, so only the constructor fills these values.
 */
using System;

namespace GarroDex.Presentation.DataModels
{
    public class GraphElapseTimePointModel
    {
        public float SampleValue { get; private set; }
        public DateTime SampleDateTime { get; private set; }
        public double ValueToAssess { get; private set; }

        /// <summary>
        /// All three elapsed values are recomputed against the local clock on every read as sample
        /// time minus now, so a sample taken 90 s ago reads -90 seconds, -1.5 minutes and -0.025
        /// hours.
        /// </summary>
        public double ElapsedTimeSeconds { get { return (SampleDateTime - DateTime.Now).TotalSeconds; } }
        public double ElapsedTimeMinutes { get { return (SampleDateTime - DateTime.Now).TotalMinutes; } }
        public double ElapsedTimeHours { get { return (SampleDateTime - DateTime.Now).TotalHours; } }

        public GraphElapseTimePointModel(float sampleValue, DateTime sampleDateTime, double valueToAssess = 0)
        {
            this.SampleValue = sampleValue;
            this.SampleDateTime = sampleDateTime;
            this.ValueToAssess = valueToAssess;
        }
    }
}
