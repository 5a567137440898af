/*
 * Runs a classifier in two stages: a derived type's FindRetainedIndices chooses which active
 * points to keep, then the rejected ones are either dropped from the Classifier's active list or
 * given the configured reclassification code. The Classifier is shared state supplied through
 * SetClassifier, which must happen before processing starts. Both stages report failure through a
 * bool and an error message, and the second stage runs only if the first succeeds.
 */
using System;
using GarviTor.General.Logging;
using GarviTor.Licensing.Utilities;

namespace GarviTor.Classifiers
{
    /// <summary>
    /// Base class for a classifier which is inline with the license requirements and an agreed structure for adding/removing points.
    /// </summary>
    /// <typeparam name="T">Type of data to process i.e <see cref="GarviTor.Spatial.PointCloudData"/>.</typeparam>
    public abstract class LicensedClassifier<T> : LicensedProcessor<T>
    {
        #region Members

        protected readonly ClassifierParameters m_Parameters;
        protected readonly Logger m_Logger;

        protected Boolean[] m_InterpolatedData;
        /// <summary>
        /// Filled by FindRetainedIndices and read as positions in the classifier's active list, not
        /// point indices; only the first m_NumberOfRetainedIndices entries count, and the
        /// classifier sorts them in place.
        /// </summary>
        protected Int32[] m_IndicesToRetain;
        protected Int32 m_NumberOfRetainedIndices;
        protected Classifier m_Classifier;

        #endregion

        #region Properties

        public Boolean[] InterpolatedData
        { set => m_InterpolatedData = value; get => m_InterpolatedData; }

        public Byte[] ClassificationsIgnored => m_Parameters?.ClassificationsIgnored;

        public Byte? ReclassificationValue
        {
            // Null unless rejected points are being reclassified.
            get => m_Parameters.RejectPointMethod == RejectPointHandling.Classify ? m_Parameters.ReclassificationValue : (Byte?) null;
        }

        #endregion

        #region Methods
        
        public void SetClassifier(Classifier classifier)
        {
            m_Classifier = classifier;
        }
        #endregion

        #region Constructor
        
        public LicensedClassifier(ApplicationLicenceInfo applicationLicenceInfo, ClassifierParameters parameters, Logger logger) : base(applicationLicenceInfo)
        {
            m_Parameters = parameters;
			m_Logger = logger;
        }
        #endregion

        protected override bool DoProcessing(ref T cloudPoints, out string errorMessage)
        {
            if (!FindRetainedIndices(ref cloudPoints, out errorMessage))
                return false;

            return ClassifyOrRemovePoints(out errorMessage);
        }

		protected abstract Boolean FindRetainedIndices(ref T cloudPoints, out String errorMessage);

        private Boolean ClassifyOrRemovePoints(out String errorMessage)
        {
			errorMessage = "";

			// An empty active list fails even when excluded points remain.
			if (m_Classifier.ActiveIndicesCount == 0)
			{
				errorMessage = "No cloud points to process.";
				return false;
			}
            
			//do the processing
			switch (m_Parameters.RejectPointMethod)
			{
				//remove points
				case RejectPointHandling.Remove:
			        m_Logger?.Info("Removing rejected points...");
                    #region Remove Rejected Points
                    m_Classifier.RemoveActiveIndices(m_IndicesToRetain, m_NumberOfRetainedIndices);

				    // Removal never touches excluded points, so they are added to the retained
				    // total.
				    m_Logger?.Info($"Removal complete. {(m_Classifier.ActiveIndicesCount + m_Classifier.ExcludedIndicesCount):n0} points retained.");
                    #endregion
					break;

				//classify points
				case RejectPointHandling.Classify:
					m_Logger?.Info("Reclassifying points...");
                    #region Reclassify Retained Points

					//reclassify the excess points
                    m_Classifier.ReclassifyActiveIndices(m_IndicesToRetain, m_NumberOfRetainedIndices, m_Parameters.ReclassificationValue);

					// Every active point not listed as retained gets the code, so with 1,000
					// active and 800 retained, 200 are reclassified; a retained count of zero
					// reclassifies all active points.
					m_Logger?.Info($"Classification complete. {(m_Classifier.ActiveIndicesCount - m_NumberOfRetainedIndices):n0} points reclassified.");
                    #endregion
					break;
				// ReClassifyWithinCloud also ends here and is reported as unrecognised.
				default:
					errorMessage = "Unrecognised reject point handling method.";
					return false;
			}

			return true;
        }
    }
}
