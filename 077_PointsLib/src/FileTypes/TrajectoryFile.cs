/*
 * Defines the reading contract for trajectory files, picks a concrete reader from the file
 * extension, and holds TrajectoryRecord, a read-only pose sample. A record stores GPS time,
 * latitude, longitude, height, pitch, roll and heading, plus an accuracy for each of the six axes.
 * The abstract members mirror the laser readers: open, read groups while EOF is false, then close.
 */
using System;
using System.IO;
using System.Collections.Generic;
using MathsLib;
using PointsLib.Navigation;
using PointsLib.Extensions;

namespace PointsLib.FileTypes
{
    public abstract class TrajectoryFile
    {
        public abstract void OpenForReading();
        public abstract bool EOF();
        public abstract void Close();
        public abstract IReadOnlyList<TrajectoryPoint> ReadNextGroup();

        /// <summary>
        /// Gets a concrete TrajectoryFile, based on the extension of the filepath
        /// </summary>
        public static TrajectoryFile GetTrajectoryFile(string path)
        {
            // Null is rejected before touching the disk. A missing file then fails before the
            // extension is examined.
            if (path == null) { throw new ArgumentNullException(nameof(path)); }

            if (!File.Exists(path)) { throw new FileNotFoundException(PointsLib.Localisation.locals.FILE_NOT_FOUND); }

            // The extension is lowercased with the invariant culture, so "track.PLY" still selects
            // the PLY reader.
            var extension = Path.GetExtension(path).ToLowerInvariant();
            TrajectoryFile loadedFile = null;
            switch (extension)
            {
                // ".ply" is the only mapped extension. The returned reader is not yet opened.
                case ".ply": loadedFile = new PLY.PLYTrajectoryFile(path); break;
                // The message is the extension concatenated with the localized text, for example
                // ".xyz" followed by it.
                default: throw new FileFormatException(extension + PointsLib.Localisation.locals.POINT_CLOUD_FILE_FORMAT_EXCEPTION);
            }

            return loadedFile;
        }
    }

    /// <summary>
    /// Read-only after construction: every field is private and exposed only through getters.
    /// </summary>
    public class TrajectoryRecord
    {
        private GPSTime _time;
        private Latitude _lat;
        private Longitude _long;
        private double _height;
        private Angle _pitch;
        private Angle _roll;
        private Angle _heading;
        private double _yaccuracy;
        private double _xaccuracy;
        private double _zaccuracy;
        private double _pitchaccuracy;
        private double _rollaccuracy;
        private double _headingaccuracy;

        // Accessors
        public PointsLib.Navigation.GPSTime Time { get { return _time; } }
        public PointsLib.Navigation.Latitude Lat { get { return _lat; } }
        public PointsLib.Navigation.Longitude Long { get { return _long; } }
        public Double Height { get { return _height; } }
        public Angle Pitch { get { return _pitch; } }
        public Angle Heading { get { return _heading; } }
        public Angle Roll { get { return _roll; } }
        public Double XAccuracy { get { return _xaccuracy; } }
        public Double YAccuracy { get { return _yaccuracy; } }
        public Double ZAccuracy { get { return _zaccuracy; } }
        public Double PitchAccuracy { get { return _pitchaccuracy; } }
        public Double RollAccuracy { get { return _rollaccuracy; } }
        public Double HeadingAccuracy { get { return _headingaccuracy; } }

        public TrajectoryRecord(GPSTime time, Latitude latitude, Longitude longitude, double height, Angle pitch, Angle roll, Angle heading)
        {
            _time = time;
            _lat = latitude;
            _long = longitude;
            _height = height;
            _pitch = pitch;
            _roll = roll;
            _heading = heading;

            // Without accuracies every one is 0, which cannot be told apart from a supplied zero.
            _xaccuracy = 0;
            _yaccuracy = 0;
            _zaccuracy = 0;
            _pitchaccuracy = 0;
            _rollaccuracy = 0;
            _headingaccuracy = 0;
        }

        /// <summary>
        /// Accuracies are taken in x, y, z, pitch, roll, heading order, which differs from the
        /// field declaration order.
        /// </summary>
        public TrajectoryRecord(GPSTime time, Latitude latitude, Longitude longitude, double height, Angle pitch, Angle roll, Angle heading, double xacc, double yacc, double zacc, double pacc, double racc, double hacc)
        {
            _time = time;
            _lat = latitude;
            _long = longitude;
            _height = height;
            _pitch = pitch;
            _roll = roll;
            _heading = heading;

            _xaccuracy = xacc;
            _yaccuracy = yacc;
            _zaccuracy = zacc;
            _pitchaccuracy = pacc;
            _rollaccuracy = racc;
            _headingaccuracy = hacc;
        }

        /// <summary>
        /// Leaves every field at its default value, for derived types to fill in.
        /// </summary>
        protected TrajectoryRecord()
        {
        }
    }
}
