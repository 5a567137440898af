/*
 * Point set of trajectory samples held in a list, with lazily cached extents, means and angle
 * ranges. Each statistic property computes its value on first read, stores it in a nullable field
 * and then returns the stored value. Phi limits compare InDegrees360 values and Theta limits
 * compare InDegrees values. CreateFromFile reads a trajectory file group by group until its end
 * and wraps all points in one Trajectory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MathsLib;
using PointsLib.DataStructures;
using PointsLib.FileTypes;

namespace PointsLib
{
    public class Trajectory : I3DPointSet<TrajectoryPoint>
    {
        private List<TrajectoryPoint> _list_of_records;

        #region Numerical Indicators

        /// <summary>
        /// Each cache field stays null until its matching property is first read.
        /// </summary>
        private double? _min_x;
        private double? _max_x;

        private double? _min_y;
        private double? _max_y;
        
        private double? _min_z;
        private double? _max_z;

        private double? _mean_x;
        private double? _mean_y;
        private double? _mean_z;


        private Angle? _min_theta;
        private Angle? _max_theta;

        private Angle? _min_phi;
        private Angle? _max_phi;
        #endregion

        public int Count => _list_of_records.Count;

        #region Section: Methods which aide with the querying numeric limits within the data set

        /// <summary>
        /// The ?? returns the cached value when there is one. Otherwise the assignment stores Min
        /// into _min_x and .Value unwraps it; the discard only turns the assignment into an
        /// expression. On an empty list, Min throws InvalidOperationException and nothing is
        /// cached.
        /// </summary>
        public double MinX => _min_x ?? (_ = (_min_x = _list_of_records.Min(mn => mn.X))).Value;

        public double MaxX => _max_x ?? (_ = (_max_x = _list_of_records.Max(mn => mn.X))).Value;

        public double MinY => _min_y ?? (_ = (_min_y = _list_of_records.Min(mn => mn.Y))).Value;

        public double MaxY => _max_y ?? (_ = (_max_y = _list_of_records.Max(mn => mn.Y))).Value;

        public double MinZ => _min_z ?? (_ = (_min_z = _list_of_records.Min(mn => mn.Z))).Value;

        public double MaxZ => _max_z ?? (_ = (_max_z = _list_of_records.Max(mn => mn.Z))).Value;

        public double MeanX => _mean_x ?? (_ = (_mean_x = _list_of_records.Average(mn => mn.X))).Value;

        public double MeanY => _mean_y ?? (_ = (_mean_y = _list_of_records.Average(mn => mn.Y))).Value;

        public double MeanZ => _mean_z ?? (_ = (_mean_z = _list_of_records.Average(mn => mn.Z))).Value;


        /// <summary>
        /// Midpoint of the range, not the statistical median: X values 1, 2 and 10 give 5.5.
        /// </summary>
        public double MedianX => 0.5 * (MaxX + MinX);

        public double MedianY => 0.5 * (MaxY + MinY);

        public double MedianZ => 0.5 * (MaxZ + MinZ);


        /// <summary>
        /// In Degrees
        /// </summary>
        public Angle MinTheta => _min_theta ?? (_ = (_min_theta = Angle.CreateFromDegrees(_list_of_records.Min(mn => mn.Theta.InDegrees)))).Value;

        /// <summary>
        /// In Degrees
        /// </summary>
        public Angle MaxTheta => _max_theta ?? (_ = (_max_theta = Angle.CreateFromDegrees(_list_of_records.Max(mn => mn.Theta.InDegrees)))).Value;

        /// <summary>
        /// In Degrees
        /// </summary>
        public Angle MinPhi => _min_phi ?? (_ = (_min_phi = Angle.CreateFromDegrees(_list_of_records.Min(mn => mn.Phi.InDegrees360)))).Value;

        /// <summary>
        /// In Degrees
        /// </summary>
        public Angle MaxPhi => _max_phi ?? (_ = (_max_phi = Angle.CreateFromDegrees(_list_of_records.Max(mn => mn.Phi.InDegrees360)))).Value;
        #endregion



        /// <summary>
        /// Instantiates an instance of this class 
        /// </summary>
        public Trajectory(List<TrajectoryPoint> list_of_records)
        {
            if (list_of_records == null) throw new ArgumentNullException(nameof(list_of_records));

            // The caller's list is kept by reference, not copied.
            this._list_of_records = list_of_records;
        }






        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Enumerates the current list, which after ThinBy is the filtered one.
        /// </summary>
        public IEnumerator<TrajectoryPoint> GetEnumerator() => (_list_of_records).GetEnumerator();

        /// <inheritdoc/>
        public ISpatialTree<TrajectoryPoint> SpatiallyPartionAtScale(double scale) => throw new NotImplementedException();
        /// <inheritdoc/>
        public void ThinBy(Func<TrajectoryPoint, bool> func)
        {
            if (func == null) throw new ArgumentNullException(nameof(func));
            
            // Keeps the points for which func returns true by building a new list, so the list
            // passed to the constructor is not edited.
            _list_of_records = _list_of_records.Where(func).ToList();
        }

        /// <summary>
        /// Points are appended in the order the groups are read. The file is opened before the loop
        /// and closed after it.
        /// </summary>
        public static Trajectory CreateFromFile(string path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));

            List<TrajectoryPoint> points = new List<TrajectoryPoint>();

            TrajectoryFile file = TrajectoryFile.GetTrajectoryFile(path);
            file.OpenForReading();
            while (!file.EOF())
            {
                points.AddRange(file.ReadNextGroup());
            }

            file.Close();

            return new Trajectory(points);
        }
    }
}
