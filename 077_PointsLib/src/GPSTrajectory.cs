using PointsLib.Navigation;

namespace PointsLib
{
    /// <summary>
    /// Start and end time have no setters and are never assigned here, so both keep their default
    /// values.
    /// </summary>
    public abstract class GPSTrajectory
    {
        private GPSTime starttime;
        private GPSTime endtime;

        /// <summary>
        /// @brief Returns the starting time of the trajectory
        /// </summary>
        /// <returns>GPSTime object of the starting time of the trajectory</returns>
        public GPSTime StartTime
        {
            get
            {
                return this.starttime;
            }
        }
        
        /// <summary>
        /// @brief Returns the ending time of the trajectory
        /// </summary>
        /// <returns>GPSTime object of the ending time of the trajectory</returns>
        public GPSTime EndTime
        {
            get
            {
                return this.endtime;
            }
        }
    }
}
