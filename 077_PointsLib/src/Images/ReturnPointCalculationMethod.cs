/*
 * Lists the ways a return point can be derived: first, mean or standard-deviation mean.
 */
namespace PointsLib.Images;

public enum ReturnPointCalculationMethod { First = 0, Mean, StandardDeviationMean }
