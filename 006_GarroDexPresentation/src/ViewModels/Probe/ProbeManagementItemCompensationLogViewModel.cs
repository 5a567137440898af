namespace GarroDex.Presentation.ViewModels.Probe
{
    using System;

    /// <summary>
    /// A plain data holder for one compensation entry, with the date, validity and two-sigma value.
    /// </summary>
    public class ProbeManagementItemCompensationLogViewModel
    {

        #region Properties

        /// <summary>
        /// Gets or sets the compensation date
        /// </summary>
        public DateTime CompensationDate { get; set; }

        /// <summary>
        /// Gets or sets the isCompensationValid
        /// </summary>
        public bool IsCompensationValid { get; set; }

        /// <summary>
        /// Gets or sets the probe two sigma value
        /// </summary>
        public double CompensationTwoSigma { get; set; }

        #endregion
    }
}
