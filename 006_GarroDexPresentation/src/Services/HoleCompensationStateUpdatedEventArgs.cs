using System;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Hole Compensation State Updated Event Arguments
    /// </summary>
    public class HoleCompensationStateUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the sections state
        /// </summary>
        public double[] SectionsState { get; private set; }
        
        /// <summary>
        /// Gets the total point count
        /// </summary>
        public int TotalPointCount { get; private set; }

        /// <summary>
        /// Gets a value indicating whether compensation has guidance
        /// </summary>
        public bool HasGuidance { get; private set; }

        /// <summary>
        /// Gets the non guided set percentage
        /// </summary>
        public int NonGuidedSet { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="HoleCompensationStateUpdatedEventArgs"/> class
        /// </summary>
        public HoleCompensationStateUpdatedEventArgs(int totalPointCount, double[] sectionsState, bool hasGuidance, int nonGuidedSet)
        {
            // The array reference is kept as given, so later changes by the sender show through
            // here.
            SectionsState = sectionsState;
            TotalPointCount = totalPointCount;
            HasGuidance = hasGuidance;
            NonGuidedSet = nonGuidedSet;
        }
    }
}
