/*
 * Collects control-point time associations and fits a calibration that maps their calculated
 * positions onto their true positions. Both fitting methods project the same list, in list order,
 * into parallel lists of true and calculated positions, so the i-th entries of each come from the
 * same association. Calibrate runs a non-linear least-squares fit seeded by the guessed scale
 * factor and three angles, limited by the tolerance and iteration cap. CalibateViaHillClimb runs a
 * hill climb with fixed step settings and does not read the guesses. Set guesses and limits before
 * calling either method, which replaces the stored calibration.
 */
using MathsLib;
using System.Collections.Generic;
using System.Linq;

using PointsLib.ControlPoints.TimeAssociation;

namespace PointsLib.Targets
{
    public class CalibrationSet :IEnumerable<IControlPointTimeAssociation>
    {
        /// <summary>
        /// Enumeration, TimeAssociations and both fitting methods read this one list, and
        /// TimeAssociations returns it directly, so changes made through it are seen by the next
        /// fit.
        /// </summary>
        private List<IControlPointTimeAssociation> _set;
        private double _guess_rcf = 1;
        private Angle _guess_theta = (Angle)0.0;
        private Angle _guess_phi = (Angle)0.0;
        private Angle _guess_psi = (Angle)0.0;
        /// <summary>
        /// Tolerance and iteration cap are used only by Calibrate; the hill climb passes its own
        /// fixed tolerance.
        /// </summary>
        private double _tollerance = 1E-9;
        private int _max_iterations = 100;

        private bool _calibration_valid = false;
        private MatchingCalibration _calibration;

        public List<IControlPointTimeAssociation> TimeAssociations { get { return _set; } }

        public bool CalibatrionValid { get { return _calibration_valid; } }

        public double GuessRCF { get { return _guess_rcf; } set { _guess_rcf = value; } }

        /// <summary>
        /// The angles are held as Angle and converted to and from double through casts on each
        /// access.
        /// </summary>
        public double GuessTheta { get { return (double)_guess_theta; } set { _guess_theta = (Angle)value; } }

        public double GuessPhi { get { return (double)_guess_phi; } set { _guess_phi = (Angle)value; } }

        public double GuessPsi { get { return (double)_guess_psi; } set { _guess_psi = (Angle)value; } }

        public double Tollerance { get { return _tollerance; } set { _tollerance = value; } }

        public int MaxIterations { get { return _max_iterations; } set { _max_iterations = value; } }

        public MatchingCalibration Calibration { get { return _calibration; } }

        public CalibrationSet()
        {
            _set = new List<IControlPointTimeAssociation>();
        }

        public IEnumerator<IControlPointTimeAssociation> GetEnumerator()
        {
            return _set.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void AddTimeAssociation(IControlPointTimeAssociation control_point_time_association)
        {
            _set.Add(control_point_time_association);
        }

        public void Calibrate()
        {
            // Both position lists come from the same list in the same order, so their indices pair
            // up.
            var lsqr_calibrator = new ControlPointNonLinearLeastSquares(
                true_positions: _set.Select(tg => tg.TruePosition).ToList(), 
                calculated_positions: _set.Select(tg=>tg.CalculatedPosition).ToList(), 
                guess_rcf: _guess_rcf, 
                guess_theta: _guess_theta, 
                guess_phi: _guess_phi, 
                guess_psi: _guess_psi,
                tollerance: _tollerance);
            // Runs at most _max_iterations rounds; RCF and Tilt are read only after this call
            // returns.
            lsqr_calibrator.Match(_max_iterations);
            _calibration = new MatchingCalibration(lsqr_calibrator.RCF, lsqr_calibrator.Tilt, true);
        }

        public void CalibateViaHillClimb()
        {            
            var hill_climber = new ControlPointMatchingBasicHillClimb(
                true_positions: _set.Select(tg => tg.TruePosition).ToList(),
                calculated_positions: _set.Select(tg => tg.CalculatedPosition).ToList(),
                translate_only: true, 
                guessed_translations: 1);
            hill_climber.CalculateTilt(
                maximum_step_size: (Angle)0.01, 
                minimum_step_size: (Angle)0.0001, 
                step_change: 0.001, 
                tollerance: 0.00000001);
            // The scale factor is fixed at 1, and only the hill climber's tilt matrix is fitted.
            _calibration = new MatchingCalibration(1, hill_climber.TiltMatrix, true);

        }
        /// <summary>
        /// Invalidates the calibration.
        /// </summary>
        public void InvalidateCalibration() => _calibration_valid = false;
    }
}
