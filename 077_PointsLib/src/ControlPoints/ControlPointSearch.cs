/*
 * Narrows a laser point cloud to likely reflector points and then matches known control points
 * against the candidates found there. Both constructors store the cloud in _cloud_to_search and
 * _raw_cloud. Each filter replaces _cloud_to_search with a subset, or throws ControlPointException
 * and leaves the current set unchanged when too few points would survive. GroupCandidatePoints
 * clusters the remaining points into CandidateControlPoint blobs held in _candidates. The matching
 * methods then fit offsets or rotations that carry the control points onto those candidates. The
 * usual order of calls is filters, then grouping, then one matching method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathsLib;
using PointsLib.ControlPoints.ReflectorSearch;
using PointsLib.DataStructures;
using PointsLib.Maths;
using PointsLib.Maths.Fitting;
using PointsLib.Registration;
using static PointsLib.Utility.FunctionUtilities;
using static System.Math;

namespace PointsLib.ControlPoints
{
  /// <summary>
  /// Search class for control points.  Provides facilities for 
  /// pairing candidates and control points. 
  /// </summary>
  public class ControlPointSearch
  {

    #region Fields

    /// <summary>
    /// Working set narrowed by each filter and exposed as RemainingPoints; every filter reads it
    /// and reassigns it only on success.
    /// </summary>
    private I3DPointSet<ILaserPoint> _cloud_to_search;
    /// <summary>
    /// Starts as the same set as _cloud_to_search and is never reassigned, so it stays the
    /// unfiltered cloud; only the low-reflectance filter reads it.
    /// </summary>
    private I3DPointSet<ILaserPoint> _raw_cloud;
    /// <summary>
    /// Stays null until GroupCandidatePoints, the TestCandidateList setter or the rotation match
    /// assigns it.
    /// </summary>
    IEnumerable<CandidateControlPoint> _candidates = null;


    #endregion Fields

    #region Properties

    /// <summary>
    /// The getter copies the sequence with ToList, so it throws while _candidates is still null.
    /// </summary>
    public List<CandidateControlPoint> TestCandidateList
    {
      get => _candidates.ToList();
      set => _candidates = value;
    }

    /// <summary>
    /// Candidates for control point matching.
    /// </summary>
    public IEnumerable<CandidateControlPoint> Candidates => _candidates;

    /// <summary>
    /// Holds whatever subset the filters called so far have left.
    /// </summary>
    public I3DPointSet<ILaserPoint> RemainingPoints => _cloud_to_search;

    #endregion Properties

    #region Constructor

    /// <summary>
    /// Constructor for n-views search.
    /// </summary>
    public ControlPointSearch(IEnumerable<ControlPoint> lost_points, I3DPointSet<ILaserPoint> cloud_to_search)
    {

      // Null or empty clouds are rejected so every filter starts with at least one point.
      if (cloud_to_search is null)
        throw new ArgumentNullException(nameof(cloud_to_search));

      if (cloud_to_search.Count == 0)
        throw new ArgumentException(nameof(cloud_to_search));

      // Both fields start on the same set; filters reassign only _cloud_to_search.
      _cloud_to_search = cloud_to_search;
      _raw_cloud = cloud_to_search;

    }

    /// <summary>
    /// Constructor for 2-view match search.
    /// </summary>
    public ControlPointSearch(I3DPointSet<ILaserPoint> cloud_to_search, double range_correction_factor)
    {

      if (cloud_to_search is null)
        throw new ArgumentNullException(nameof(cloud_to_search));

      if (cloud_to_search.Count == 0)
        throw new ArgumentException(nameof(cloud_to_search));

      // The stored cloud is the ScaleBy result, and _raw_cloud shares it, so later reflectance
      // statistics also come from the scaled set.
      _cloud_to_search = cloud_to_search.ScaleBy(range_correction_factor).AsI3DPointSet();
      _raw_cloud = _cloud_to_search;

    }



    #endregion Constructor

    #region Methods



    #region Filtering

    /// <summary>
    /// Keeps points whose R lies within range_window of any lost range, bounds included; for ranges
    /// {10, 25} and window 0.5, R 10.4 stays and R 11 goes. An empty range list leaves nothing, so
    /// it throws.
    /// </summary>
    public void FilterByRange(IEnumerable<double> lost_control_point_ranges, double range_window)
    {
      var cloud_with_desired_ranges = _cloud_to_search.Where(lp => lost_control_point_ranges.Any(range => Abs(range - lp.R) <= range_window)).AsI3DPointSet();

      if (cloud_with_desired_ranges.Any())
        _cloud_to_search = cloud_with_desired_ranges;
      else
        throw new ControlPointException(Localisation.locals.RANGE_FILTER_REMOVED_ALL_CANDIDATES);

    }

    /// <summary>
    /// The threshold comes from the whole unfiltered cloud but is applied to the current working
    /// set, and it is inclusive.
    /// </summary>
    public void FilterOutPointsWithLowReflectances( double bottom_filter_fraction, int minimum_number_of_points)
    {
      var reflectances = _raw_cloud.Select(lp => lp.Reflectance);

      var histogram = new Histogram(reflectances);

      // Takes the first histogram entry, in the order the histogram yields them, whose normalised
      // cumulative frequency reaches the fraction; with 0.9 that is the first key at or above 90
      // percent.
      var threshold = histogram.NormaliedCumulativeFrequencies.Where(cf => cf.Value >= bottom_filter_fraction).FirstOrDefault().Key;

      var cloud_with_high_reflectances = _cloud_to_search.Where(p2f => p2f.Reflectance >= threshold).AsI3DPointSet();

      // Fewer than minimum_number_of_points survivors throws, keeping the previous working set.
      if (cloud_with_high_reflectances.Count() < minimum_number_of_points)
        throw new ControlPointException(Localisation.locals.REFLECTANCE_FILTER_REMOVED_ALL_CANDIDATES);
      else
        _cloud_to_search = cloud_with_high_reflectances;

    }

    /// <summary>
    /// Builds a reflectance window from the latest time association of each lost control point and
    /// keeps working points strictly inside it.
    /// </summary>
    public void FilterByKnownControlPointReflectance(IEnumerable<ControlPoint> lost_control_points, 
                                                     double width_in_standard_deviations,
                                                     int minimum_number_of_points)
    {

      bool found_previous_measurement = false;

      var mean_reflectance = 0.0;
      var std_reflectance = 0.0;
      var found_count = 0;

      foreach (var cp in lost_control_points)
      {
        // Control points without any association add nothing to the mean or the combined
        // deviation.
        if (cp.TimeAssocations.Any())
        {
          found_previous_measurement = true;
          found_count++;
          mean_reflectance += (cp.TimeAssocations.LastOrDefault().Value).MeanReflectance;
          var reflectance = (cp.TimeAssocations.LastOrDefault().Value).StandardDeviationReflectance;
          // Standard deviations are combined by summing their variances and taking the square
          // root. Means are summed here and averaged after the loop.
          std_reflectance += reflectance * reflectance;
        }
      }

      std_reflectance = Sqrt(std_reflectance);
      // Example: means 40 and 60 with deviations 3 and 4 give mean 50 and combined deviation 5;
      // width 2 then keeps reflectances strictly between 40 and 60. With no associations this is
      // 0.0/0, which yields NaN, but the exception below is thrown before the value is used.
      mean_reflectance /= found_count;

      I3DPointSet<ILaserPoint> cloud_with_correct_reflectance = null;

      if (found_previous_measurement)
        cloud_with_correct_reflectance = _cloud_to_search.Where(lp => System.Math.Abs(lp.Reflectance - mean_reflectance) < std_reflectance * width_in_standard_deviations).AsI3DPointSet();
      else
        throw new ControlPointException(Localisation.locals.NO_PREVIOUS_SCANS_TO_SUPPY_HISTORC_REFLECTANCE);

      // Having too few points in the window throws and leaves the working set as it was.
      if (cloud_with_correct_reflectance.Count < minimum_number_of_points)
        throw new ControlPointException(Localisation.locals.KNOWN_REFLECTANCE_FILTER_REMOVED_ALL_CANDIDATES);
      else
        _cloud_to_search = cloud_with_correct_reflectance;
    }

    /// <summary>
    /// Partitions the working set at partition_scale and keeps a point only when the tree returns
    /// exactly number_of_points neighbours within search_radius. For example, with 5 and 0.1, a
    /// point with a sparser neighbourhood is dropped.
    /// </summary>
    public void FilterPointsByNearestNeighbours(double partition_scale, double search_radius, int number_of_points)
    {
      var tree = _cloud_to_search.SpatiallyPartionAtScale(partition_scale);

      I3DPointSet<ILaserPoint> cloud_with_required_nearest_neigbourhood = _cloud_to_search.Where(pt => tree.FindKNearestNeighboursToPointWithinD(pt, number_of_points, search_radius).Count() == number_of_points).AsI3DPointSet();

      if (cloud_with_required_nearest_neigbourhood.Any())
        _cloud_to_search = cloud_with_required_nearest_neigbourhood;
      else
        throw new ControlPointException(Localisation.locals.NEAREST_NEIGHBOUR_FILTER_REMOVED_ALL_CANDIDATES);
    }

    /// <summary>
    /// Mean and deviation come from the current working set, so the result depends on which filters
    /// ran before.
    /// </summary>
    public void FilterUncharacteristicReflectances(double standard_devaition_width)
    {

      var mean = _cloud_to_search.Average(lp => lp.Reflectance);
      var std = _cloud_to_search.StandardDeviation(lp => lp.Reflectance);

      I3DPointSet<ILaserPoint> cloud_with_characteristic_reflectances = null;

      // Inclusive window: with mean 50, deviation 10 and width 1.5, reflectances from 35 to 65
      // stay.
      cloud_with_characteristic_reflectances = _cloud_to_search.Where(lp => Abs(lp.Reflectance - mean) <= standard_devaition_width * std).AsI3DPointSet();

      if (cloud_with_characteristic_reflectances.Count == 0)
        throw new ControlPointException(Localisation.locals.UNCHARACTERISTIC_RELFECTANCE_FILTER_REMOVED_ALL_CANDIDATES);
      else
        _cloud_to_search = cloud_with_characteristic_reflectances;
    }


    #endregion Filtering

    #region Blob Clustering

    /// <summary>
    /// Single-link clustering: each point joins every existing group holding a point strictly
    /// closer than grouping_radius. Groups that one point bridges are merged. Squared distances are
    /// compared, so no square root is needed.
    /// </summary>
    public void GroupCandidatePoints(double grouping_radius)
    {

      var candidate_groups = new List<List<ILaserPoint>>();


      _cloud_to_search.Iterate(cnd =>
      {
        // ToList snapshots the matching groups, because candidate_groups is changed below while
        // they are used.
        var groups_containing_candidate = candidate_groups.Where(cg => cg.Any(lp => (lp.AsVector3d() - cnd.AsVector3d()).SqMagnitude < grouping_radius * grouping_radius)).ToList();

        // No matching group starts a new one, and one matching group takes the point. Example with
        // radius 1.5: A(0,0,0) and B(2,0,0) form separate groups, then C(1,0,0) lies within 1 of
        // both and merges them into {C, A, B}.
        if (groups_containing_candidate.Count() == 0)
          candidate_groups.Add(new List<ILaserPoint>() { cnd });
        else if (groups_containing_candidate.Count() == 1)
          groups_containing_candidate.FirstOrDefault().Add(cnd);
        else //group is associted with more than one blob hense merge blobs
        {
          var merged_group = new List<ILaserPoint>() { cnd };

          groups_containing_candidate.Iterate(pg =>
          {
            merged_group.AddRange(pg.Select(pt => pt));
            // The old groups are removed so each point belongs to exactly one group afterwards.
            candidate_groups.Remove(pg);
          });

          candidate_groups.Add(merged_group);
        }
      });

      //now have collections of points representing control candidates - construct class

      var matched_candidates = candidate_groups.Select(cg => new CandidateControlPoint(cg.AsI3DPointSet()));

      // ToList materialises the candidates once, so later enumerations of Candidates reuse the
      // same objects rather than rebuilding them.
      TestCandidateList = matched_candidates.ToList();

    }

    #endregion Blob Clustering


    /// <summary>
    /// Each candidate and control pair proposes a spherical offset (theta and phi shifts plus a
    /// range ratio) that is applied to all control points. The residual is the sum of distances
    /// from each moved control point to its nearest candidate. The offset with the smallest
    /// residual is applied to every control point.
    /// </summary>
    public IDictionary<ControlPoint, I3DCoordinate> MatchControlPointsToCandidates( IEnumerable<ControlPoint> control_points_to_find)
    {
      var residual2match = new Dictionary<double, Tuple<CandidateControlPoint , ControlPoint>>();

      // Candidate positions form the cloud that each transformed control point is measured
      // against.
      var candidate_cloud = Candidates.Select(cnd => cnd.Position).AsI3DPointSet();

      Candidates.Iterate(cnd =>
      {
        control_points_to_find.Iterate(cp =>
        {

          var delta_theta = cnd.Position.Theta - cp.Position.Theta;
          var delta_phi = cnd.Position.Phi - cp.Position.Phi;

          // Example: candidate R 20 against control R 10 gives 2, so every control point's range
          // is doubled in this hypothesis.
          var scaling = cnd.Position.R / cp.Position.R;

          var transformed_cnd_points = control_points_to_find.Select(lcp => CoordinateFactory.Create3DSphericalPolar(lcp.Position.R * scaling, lcp.Position.Theta + delta_theta, lcp.Position.Phi + delta_phi)).AsI3DPointSet();

          var residual = nearestPointOnlyResidual(candidate_cloud, transformed_cnd_points);

          // Residuals are dictionary keys here too, so a pairing with exactly the same residual as
          // an earlier one replaces it.
          residual2match[residual] = new Tuple<CandidateControlPoint, ControlPoint>(cnd, cp);

        });
      });

      // The smallest key picks the winning pairing; with no candidates or control points the
      // dictionary is empty, and Min throws InvalidOperationException.
      var best_pair = residual2match[residual2match.Keys.Min()];


      // The winning offsets are recomputed from the stored pair, because only the pair, and not
      // the offsets, was kept.
      var best_delta_theta = best_pair.Item1.Position.Theta - best_pair.Item2.Position.Theta;
      var best_delta_phi = best_pair.Item1.Position.Phi - best_pair.Item2.Position.Phi;

      var best_scaling = best_pair.Item1.Position.R / best_pair.Item2.Position.R;

      return control_points_to_find.ToDictionary(cp => cp, cp => CoordinateFactory.Create3DSphericalPolar(cp.Position.R * best_scaling, cp.Position.Theta + best_delta_theta, cp.Position.Phi + best_delta_phi));

    }



    /// <summary>
    /// Same search as MatchControlPointsToCandidates, but each hypothesis is a rigid rotation that
    /// turns one control point's direction onto one candidate's direction. The chosen matrix is
    /// applied to all control points.
    /// </summary>
    public IDictionary<ControlPoint, I3DCoordinate> MatchControlPointsToCandidates2(IEnumerable<ControlPoint> control_points_to_find)
    {
      var residual2match = new Dictionary<double, Tuple<CandidateControlPoint, ControlPoint, RealMatrix>>();

      var candidate_cloud = Candidates.Select(cnd => cnd.Position).AsI3DPointSet();

      Candidates.Iterate(cnd =>
      {
        control_points_to_find.Iterate(cp =>
        {
          // The angle between the two position vectors and the axis normal to both define the
          // rotation for this pairing.
          Angle delta_theta = cp.Position.AsVector3d().AngleBetween(cnd.Position.AsVector3d());
          var delta_rotation_axis = -1.0 * (cp.Position.AsVector3d().Cross(cnd.Position.AsVector3d())).Normalised; //here the -1.0 is added as the normals to a sphere point available this way
          var delta_rotation_matrix = RotationRealMatrix.ArbitraryAxisRotationMatrix(delta_theta, delta_rotation_axis);

          var transformed_cnd_points = control_points_to_find.Select(lcp => lcp.Position).AsI3DPointSet().RotateBy(delta_rotation_matrix).AsI3DPointSet();

          var residual = nearestPointOnlyResidual(candidate_cloud, transformed_cnd_points);

          // The matrix is stored with the pair so the winner can be reused without recomputing it;
          // equal residuals overwrite earlier entries.
          residual2match[residual] = new Tuple<CandidateControlPoint, ControlPoint, RealMatrix>(cnd, cp, delta_rotation_matrix);

        });
      });

      var best_pair = residual2match[residual2match.Keys.Min()];

      // The results are Cartesian: the best matrix multiplies each control position vector.
      return control_points_to_find.ToDictionary(cp => cp, cp => CoordinateFactory.Create3DCartesian(best_pair.Item3 * cp.Position.AsVector3d()));

    }


    /// <summary>
    /// Matches by pairwise separations. Control pairs and candidate pairs with similar Difference
    /// values are matched, and three control points are anchored using two matches that share a
    /// first control point. The rotation with the lowest nearest-candidate residual is applied to
    /// every control point.
    /// </summary>
    public IDictionary<ControlPoint, I3DCoordinate> MatchControlPointsToCandidates3( IList<ControlPoint> control_points_to_find, double tollerence_fraction)
    {
      // Each unordered control pair appears once, because the inner sequence skips past the
      // current index.
      var control_pairs = control_points_to_find.SelectMany((cp1, indx) => control_points_to_find.Skip(indx + 1).Where(cp2 => cp2 != cp1).Select(cp2 => new ControlPointParing(cp1, cp2))).ToList();

      // Keeps candidate pairs whose Difference is within tollerence_fraction of some control pair;
      // with a control Difference of 10 and fraction 0.05, candidate values strictly between 9.5
      // and 10.5 pass.
      var candidate_pairs = Candidates.SelectMany((cnd1, indx) => Candidates.Skip(indx + 1).AsParallel().Select(cnd2 => new CandidateParing(cnd1, cnd2)))
                                      .Where(cndp => control_pairs.Any(cpp => Abs(cndp.Difference - cpp.Difference) < cpp.Difference * tollerence_fraction))
                                      .ToList();

      // Every control pair is crossed with every kept candidate pair, and only the 10 matches with
      // the lowest Difference go on.
      var matched_pairs = control_pairs.AsParallel().SelectMany(cpp => candidate_pairs.Select(cndp => new ParingMatch(cpp, cndp)))
                                                    .OrderBy(mp => mp.Difference)
                                                    .Take(10)
                                                    .ToList();

      var tilts_and_residuals = new List<Tuple<RealMatrix, double>>();

      // Three or more matches are required before any rotation is tried.
      if (matched_pairs.Count <= 2)
        throw new ControlPointException("Too few candidates identified");

      matched_pairs.Iterate(mp1 => 
      {
        // Partners share mp1's first control point but have a different second control point and a
        // different candidate pair, so together they name three control points.
        var other_mach_parings = matched_pairs.Where(mp2 => mp1.Paring1.ControlPoint1 == mp2.Paring1.ControlPoint1 && mp1.Paring1.ControlPoint2 != mp2.Paring1.ControlPoint2 && mp1.Paring2 != mp2.Paring2).ToList();

        if (other_mach_parings.Count != 0)
        {
          var opposing_pairing = other_mach_parings.MinElement(tpc => tpc.Difference);

          // A candidate pair does not say which candidate belongs to which control point. The four
          // dictionaries c, d, e and f cover both orders of mp1's candidates, combined with either
          // candidate of the partner for the third control point.
          var c = new Dictionary<I3DCoordinate, I3DCoordinate>() { { mp1.Paring1.ControlPoint1.Position, mp1.Paring2.Candidate1.Position}, {mp1.Paring1.ControlPoint2.Position, mp1.Paring2.Candidate2.Position }, {opposing_pairing.Paring1.ControlPoint2.Position, opposing_pairing.Paring2.Candidate2.Position }};

          var d = new Dictionary<I3DCoordinate, I3DCoordinate>() { { mp1.Paring1.ControlPoint1.Position, mp1.Paring2.Candidate1.Position }, {mp1.Paring1.ControlPoint2.Position, mp1.Paring2.Candidate2.Position }, {opposing_pairing.Paring1.ControlPoint2.Position, opposing_pairing.Paring2.Candidate1.Position }};

          var e = new Dictionary<I3DCoordinate, I3DCoordinate>() { { mp1.Paring1.ControlPoint1.Position, mp1.Paring2.Candidate2.Position }, {mp1.Paring1.ControlPoint2.Position, mp1.Paring2.Candidate1.Position}, {opposing_pairing.Paring1.ControlPoint2.Position, opposing_pairing.Paring2.Candidate2.Position }};

          var f = new Dictionary<I3DCoordinate, I3DCoordinate>() { { mp1.Paring1.ControlPoint1.Position, mp1.Paring2.Candidate2.Position }, { mp1.Paring1.ControlPoint2.Position, mp1.Paring2.Candidate1.Position }, {opposing_pairing.Paring1.ControlPoint2.Position, opposing_pairing.Paring2.Candidate1.Position }};


          var tilts_and_residuals_for_permutations = new List<Tuple<RealMatrix,double>>() { computeTiltAndResdiual(c, control_points_to_find), computeTiltAndResdiual(d, control_points_to_find), 
                                                                                           computeTiltAndResdiual(e, control_points_to_find), computeTiltAndResdiual(f, control_points_to_find), };

          // Only the best of the four assignments for this match is kept.
          tilts_and_residuals.Add( tilts_and_residuals_for_permutations.MinElement( r => r.Item2));
        }
      });

      // If no match had a partner pairing, tilts_and_residuals is empty and there is no fit to
      // choose from.
      if (tilts_and_residuals.Count == 0)
        throw new ControlPointException("Too few candidates identified");

      // The lowest residual across all matches selects the rotation that is returned.
      var best_tilt = tilts_and_residuals.MinElement(tar => tar.Item2).Item1;

      return control_points_to_find.ToDictionary( cp => cp , cp => cp.Position.RotateBy(best_tilt));

    }

    /// <summary>
    /// Turns three control-to-candidate correspondences into a rotation with
    /// FindRotationByReflectedKabsch. It then scores the rotation by summing, over all rotated
    /// control points, the distance to the nearest candidate.
    /// </summary>
    private Tuple<RealMatrix, double> computeTiltAndResdiual(Dictionary<I3DCoordinate, I3DCoordinate> control2guesses, IEnumerable<ControlPoint> control_points_to_find)
    {
      var rf = new FindRotationByReflectedKabsch(control2guesses);

      var rotation_matrix = rf.computeRotationMatrix(DeRef: false);

      var tilt_control_points = control_points_to_find.Select(cp => cp.Position).AsI3DPointSet().RotateBy(rotation_matrix).AsI3DPointSet();

      var tilt_control_residual = tilt_control_points.Sum(tp => Sqrt( Candidates.Min(cnd => (cnd.Position.AsVector3d() - tp.AsVector3d()).SqMagnitude)));

      var rtn = new Tuple<RealMatrix, double>(rotation_matrix, tilt_control_residual);

      return rtn;
    }

    /// <summary>
    /// Sums, over reference, each point's distance to its nearest member of points; nearest
    /// distances of 0.1 and 0.3 give 0.4. An empty points set makes Min throw.
    /// </summary>
    private double nearestPointOnlyResidual( I3DPointSet<I3DCoordinate> points, I3DPointSet<I3DCoordinate> reference)
    {
      return reference.Sum(r => Sqrt(points.Min(pt => (pt.AsVector3d() - r.AsVector3d()).SqMagnitude)));     
    }

    /// <summary>
    /// Uses a convergence tolerance of 0.05 and at most 10 refinement passes.
    /// </summary>
    public I3DPointSet<I3DCoordinate> MatchControlPointsToCandidateByRotation(IEnumerable<ControlPoint> control_points_to_find)
    {
      var rtn = MatchControlPointsToCandidateByRotation(control_points_to_find, 0.05, 10);

      return rtn;
    }

    /// <summary>
    /// Runs a coarse sweep of rotations about the z axis using horizontal projections, then refines
    /// by iterating closest-point pairing and Kabsch rotation until the residual's fractional
    /// change falls to the tolerance.
    /// </summary>
    public I3DPointSet<I3DCoordinate> MatchControlPointsToCandidateByRotation(IEnumerable<ControlPoint> control_points_to_find,
                                                                              double tollerance, 
                                                                              int maximum_iterations)
    {

      if (Candidates == null)
      {
        // Without grouping, each remaining laser point becomes its own single-point candidate.
        _candidates = _cloud_to_search.Select(lp => new CandidateControlPoint(new List<ILaserPoint>() { lp }.AsI3DPointSet()));
      }

      RealMatrix optimal_rotation = RealMatrix.CreateIdentity(3);

      // Projecting onto z = 0 makes the sweep compare only the horizontal layout.
      var xy_points = Candidates.Select(cnd => CoordinateFactory.Create3DCartesian(cnd.Position.X, cnd.Position.Y, 0.0)).AsI3DPointSet();

      var xy_control_points = control_points_to_find.Select(cp => CoordinateFactory.Create3DCartesian(cp.X, cp.Y, 0.0)).AsI3DPointSet();

      var delta_theta_factor = 0.1;

      var max_r = xy_control_points.Max(cp => cp.R);

      // The step is chosen so the farthest control point moves about 0.1 units per step, because
      // arc length is r times angle; max_r 20 gives 0.005 radians.
      var delta_theta = (delta_theta_factor / max_r).Radians();

      // Continuing the example: 2π/0.005 ≈ 1256.6, rounded up to 1257 steps. The step is then
      // shrunk to 2π/1257 so the sweep covers exactly one turn.
      var n_steps = (int)Ceiling((2 * PI) / (double)delta_theta);

      var angle_step = (Angle)((2.0 * PI) / n_steps);

      var sweeped_residual2rotation  = Enumerable.Range(0,n_steps)
                                          .Select(i => angle_step * (double)i)
                                          .Select(ang => 
                                          {
                                            var rot = RotationRealMatrix.ArbitraryAxisRotationMatrix(ang, Vector3d.Zhat);

                                            var rotated_points = xy_points.RotateBy(rot).AsI3DPointSet();

                                            // The score sums each rotated candidate's distance to
                                            // its nearest projected control point.
                                            return  new KeyValuePair<double,RealMatrix>( closestPointResdiual(rotated_points, xy_control_points), rot); 
                                          })
                                          .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);


      // The sweep angle with the smallest score seeds the refinement.
      optimal_rotation = sweeped_residual2rotation[sweeped_residual2rotation.Keys.Min()];

      var control_point_positions = control_points_to_find.Select(cp => cp.Position).AsI3DPointSet();

      // The baseline for the first fractional change is the residual of the unrotated candidates,
      // not the residual after the sweep.
      var position_residual = closestPointResdiual(Candidates.Select(cnd => cnd.Position).AsI3DPointSet(), control_point_positions);

      double next_residual, fractional_change;

      var rotated_cnd_positions = Candidates.Select(cnd => cnd.Position).AsI3DPointSet().RotateBy(optimal_rotation).AsI3DPointSet();

      int n_iterations = 0;
      //used closest points only until there is sufficient structure in the codiation that a feature vector may be established to trigger a tighter match.
      do
      {
        // Each rotated candidate is paired with its nearest control position; several candidates
        // may share one.
        var p1_to_p2 = rotated_cnd_positions.ToDictionary(pt => pt, pt => control_point_positions.MinElement(cpp => (cpp.AsVector3d() - pt.AsVector3d()).SqMagnitude));

        var dr = new FindRotationByReflectedKabsch(p1_to_p2);

        // The incremental rotation is left-multiplied, so it acts after everything accumulated so
        // far.
        optimal_rotation = dr.computeRotationMatrix(DeRef: false) * optimal_rotation;

        // The original positions are rotated by the total matrix each pass.
        rotated_cnd_positions = Candidates.Select(cnd => cnd.Position).AsI3DPointSet().RotateBy(optimal_rotation).AsI3DPointSet();

        next_residual = closestPointResdiual(rotated_cnd_positions, control_point_positions);

        // Change relative to the previous residual: 2.0 falling to 1.9 gives 0.05, which does not
        // exceed the default 0.05, so the loop stops.
        fractional_change = Math.Abs(position_residual - next_residual) / position_residual;

        position_residual = next_residual;

        // With the pre-increment, up to maximum_iterations passes can finish; the next pass throws
        // after it has computed its residual.
        if (++n_iterations > maximum_iterations)
          throw new ControlPointException(Localisation.locals.CONTROL_POINT_SEARCHING_EXCEEDED_MAXIMUM_ITERATIONS);

        // Writes each pass's residual and change to the console.
        Console.WriteLine("Iteration " + n_iterations.ToString() + ", residaul: " + next_residual.ToString() + ", Convegence: " + fractional_change.ToString());

      } while (fractional_change > tollerance);

      // The matrix aligns the candidates onto the control points, so its inverse (the transpose of
      // a rotation) carries the control points onto the candidates, and this result is returned.
      return control_points_to_find.Select(cp => cp.Position).AsI3DPointSet().RotateBy(optimal_rotation.Transpose).AsI3DPointSet();

    }

    /// <summary>
    /// Sums, over points, each point's distance to its nearest reference member. This is the
    /// opposite direction from nearestPointOnlyResidual, so swapping the arguments changes the
    /// result.
    /// </summary>
    private double closestPointResdiual(I3DPointSet<I3DCoordinate> points, I3DPointSet<I3DCoordinate> reference)
    {
      return points.Sum(pt => Sqrt(reference.Min(rf => (rf.AsVector3d() - pt.AsVector3d()).SqMagnitude)));
    }

    #endregion Methods
  }
}
