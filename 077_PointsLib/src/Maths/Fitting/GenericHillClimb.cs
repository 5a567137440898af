using System;
using System.Collections.Generic;
using System.Linq;
using MathsLib;

namespace PointsLib.Maths.Fitting
{
    /// <summary>
    /// Generic hill climber over any value type T. Mutate produces neighbours one step away, and
    /// the residual delegate scores them, where lower is better.
    /// </summary>
    public class GenericHillClimb<T>
    {
        private Func<T, double, IEnumerable<T>> _mutate;
        private Func<T, double> _compute_residual;

        /// <summary>
        /// The mutate operation to use when perturbing the current value
        /// </summary>
        public Func<T, double, IEnumerable<T>> Mutate
        {
            get => _mutate;
            set => _mutate = value;
        }

        /// <summary>
        /// The current value being perturbed
        /// </summary>
        public T CurrentValue { get; set; }

        /// <summary>
        /// The residual for the current value
        /// </summary>
        public double CurrentValueResdiual { get; set; }

        /// <summary>Creates a new GenericHillClimb object</summary>
        /// <param name="mutate">A lambda operation that takes a value, and a step size, and creates an array of perturbed values each one step_size away from the original</param>
        /// <param name="compute_resdiual">A lambda operation that takes a value and computes a residual metric for the fit</param>
        public GenericHillClimb(Func<T, double, IEnumerable<T>> mutate, Func<T, double> compute_resdiual)
        {
            _mutate = mutate;
            _compute_residual = compute_resdiual;
        }

        /// <summary>Attempts to maximise the fit by perturbing the current value repeatedly until max_iteration is reached, the fit has not improved within the threhold, or the perturbation step has become too small</summary>
        /// <param name="starting_value">The inital value from which to kick off the HillClimb</param>
        /// <param name="inital_step_size">The starting step to take, if no improvements are made fromthis step then the step size is reduced by half</param>
        /// <param name="max_iteration">The maximum iterations to perform</param>
        /// <param name="threshold">Attempts to stop once the fit improvement baelow the threshold. Currently unused</param>
        /// <param name="epsilon">The minumum step size before the hillclimb should stop</param>
        public void HillClimb(T starting_value, double inital_step_size, Func<T, bool> has_converged, int max_iteration, double threshold, double epsilon)
        {
            CurrentValue = starting_value;
            CurrentValueResdiual = _compute_residual(CurrentValue);
            var step_size = inital_step_size;
            // The first pass runs outside the loop, so the climb starts at inital_step_size before
            // any halving.
            var itr = iterate(step_size, CurrentValueResdiual, epsilon);
            // Together with the call above, this gives max_iteration passes in all. Range(2,
            // max_iteration - 1) throws for max_iteration below 1.
            foreach (var i in Enumerable.Range(2, max_iteration - 1))
            {
                var new_valid = iterate(step_size, CurrentValueResdiual, epsilon);

                if (!new_valid)
                {
                    //If the set of mutations doesnt generate any new points we didnt get any iomprovements so decrease the step size
                    step_size = step_size / 2;
                    // The step halves only after a pass with no accepted move. Starting at 1 with
                    // epsilon 0.1, it stops after four failed passes (0.0625).
                    if (step_size < epsilon)
                    {
                        // The angle is printed only when T is Quaternion. For a unit quaternion,
                        // 2*acos(W) is its rotation angle; W = 0.7071 gives 90 degrees.
                        if (CurrentValue is Quaternion quaternion)
                        {
                            Angle angle = 2.0 * Math.Acos(quaternion.W);

                            System.Console.WriteLine("Angle = " + angle.InDegrees + Environment.NewLine);
                        }
                        return;
                    }
                }
            }

            if (CurrentValue is Quaternion quaternion2)
            {
                Angle angle2 = 2.0 * Math.Acos(quaternion2.W);

                System.Console.WriteLine("Angle = " + angle2.InDegrees + Environment.NewLine);
            }

        }

        private bool iterate(double step_size, double old_residual, double epsilon = 0.0000001)
        {
            //Get a set of perturbed estimates, and try all of them
            var new_valid = false;
            foreach (var new_rot in Mutate(CurrentValue, step_size))
            {
                var new_residual = _compute_residual(new_rot);
                // A candidate must beat the residual from the start of this pass by more than
                // epsilon. Every candidate is checked against that same old_residual, so the last
                // one that passes is kept, which is not always the lowest.
                if (new_residual + epsilon < old_residual)
                {
                    CurrentValue = new_rot;
                    CurrentValueResdiual = new_residual;
                    new_valid = true;
                }

            }

            return new_valid;
        }

        /// <summary>Attempts to maximise the fit by perturbing the current value repeatedly until max_iteration is reached, the fit has not improved within the threhold, or the perturbation step has become too small</summary>
        /// <param name="starting_value">The inital value from which to kick off the HillClimb</param>
        /// <param name="inital_step_size">The starting step to take, if no improvements are made fromthis step then the step size is reduced by half</param>
        /// <param name="max_iteration">The maximum iterations to perform</param>
        /// <param name="threshold">Attempts to stop once the fit improvement baelow the threshold</param>
        /// <param name="epsilon">The minimum improvement of the residual for a perturbation to be accepted</param>
        /// <returns>True if the improvements to the fit is now insignificant, i.e. below the threshold OR the initial step size gave no improvement</returns>
        public bool HillClimbWithDifferentialChangeConvergence(T starting_value, double inital_step_size, int max_iteration, double threshold, double epsilon)
        {
            CurrentValue = starting_value;
            CurrentValueResdiual = _compute_residual(CurrentValue);
            var step_size = inital_step_size;
            // Range(1, max_iteration - 1) yields max_iteration - 1 refinement passes after the
            // initial probe.
            var iterations = Enumerable.Range(1, max_iteration - 1);
            var lastResidual = CurrentValueResdiual;


            // perturb the value with the initial step size, and replace the current value if it is better than the starting value
            foreach (var new_rot in Mutate(CurrentValue, step_size))
            {
                var new_residual = _compute_residual(new_rot);
                if (new_residual < lastResidual)
                {
                    CurrentValue = new_rot;
                    CurrentValueResdiual = new_residual;
                }
            }
            // Exact equality holds only when no neighbour was strictly lower. The value then sits
            // at a local minimum for this step size.
            if (CurrentValueResdiual == lastResidual)
            {
                //We are at a local minima withb this stepsize! Cant iprove so return
                return true;
            }


            var diffResidual = Math.Abs(lastResidual - CurrentValueResdiual);

            //Now proceed as with normal HillClimb
            foreach (var i in iterations)
            {

                // Continue, attempting perturbations. If inprovements are not made then reduce the step size
                var new_valid = false;
                var lastDiffResidual = diffResidual;
                foreach (var new_rot in Mutate(CurrentValue, step_size))
                {
                    var new_residual = _compute_residual(new_rot);
                    // Candidates are compared with the current residual, which is updated as moves
                    // are accepted inside this pass.
                    if (new_residual + epsilon < CurrentValueResdiual)
                    {
                        lastResidual = CurrentValueResdiual;
                        CurrentValueResdiual = new_residual;
                        CurrentValue = new_rot;
                        new_valid = true;
                    }
                }

                if (!new_valid)
                {
                    step_size = step_size / 2;
                    System.Console.WriteLine("Reducing step size");
                }


                diffResidual = Math.Abs(lastResidual - CurrentValueResdiual);
                // This is the relative drop in the size of the improvement. A change falling from
                // 0.4 to 0.1 gives 0.75. If lastDiffResidual is 0, the double division gives NaN
                // or infinity.
                var diffdiffResidual = (lastDiffResidual - diffResidual) / lastDiffResidual;


                System.Console.WriteLine("Current residual (at " + i + "): " + CurrentValueResdiual.ToString());
                System.Console.WriteLine("Residual change: " + diffResidual.ToString());
                System.Console.WriteLine("Residual change metric: " + diffdiffResidual.ToString() + "(Threshold: " + threshold.ToString() + ")" + Environment.NewLine);

                if (CurrentValue is Quaternion quaternion)
                {
                    Angle angle2 = 2.0 * Math.Acos(quaternion.W);
                    System.Console.WriteLine("Angle = " + angle2.InDegrees + Environment.NewLine);
                }

                // If theres no change then we are done
                if (diffdiffResidual < threshold && new_valid)
                {
                    return true;
                }
            }


            return false;
        }
    }
}
