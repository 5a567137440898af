/*
 * Holds one table row that pairs a numbered static with an optional reference control point. It
 * looks up the chosen name in a shared name-to-point dictionary to get the control point and its
 * distance from the static. Setting the chosen name runs the owner's callback and raises change
 * notices for the name and both derived values, so the row refreshes and the owner can recount
 * matches.
 */
using GarviTor.Spatial;
using GarviTor.WPF.MVVMComponents;
using System;
using System.Collections.Generic;

namespace GarviTor.Tools.A2CViewer.DataObjects
{
    public class MatchedPointInformation : ViewModel
    {
        #region Constructor
        public MatchedPointInformation(Action onControlPointChange = null)
        {
            m_OnControlPointChange = onControlPointChange;
        }

        public MatchedPointInformation(Dictionary<string, GeoXYZDataPoint> controlPoints, Action onControlPointChange = null) : this (onControlPointChange)
        {
            m_ControlPoints = controlPoints;
        }
        #endregion

        #region Private Member Variables
        private Action m_OnControlPointChange;
        private Dictionary<string, GeoXYZDataPoint> m_ControlPoints;
        #endregion

        #region Public Properties
        /// <summary>
        /// Sentinel name meaning unmatched; every row starts with it, so IsMatched stays false
        /// until a real name is chosen.
        /// </summary>
        public static string NoMatchCPName { get; } = "no match";

        public string StaticName { get; set; }

        private string m_ControlPointName = NoMatchCPName;
        public string ControlPointName
        {
            get
            {
                return m_ControlPointName;
            }
            // Runs the callback and notifies even when the value is unchanged, and the callback
            // runs before the change notices.
            set
            {
                m_ControlPointName = value;
                m_OnControlPointChange?.Invoke();

                NotifyPropertyChanged(nameof(ControlPointName));
                NotifyPropertyChanged(nameof(ControlPointXYZ)); 
                NotifyPropertyChanged(nameof(Distance));
            }
        }

        public bool IsMatched
        {
            get
            {
                return ControlPointName != NoMatchCPName;
            }
        }

        public GeoXYZDataPoint AlignedStaticXYZ { get; set; }

        public GeoXYZDataPoint ControlPointXYZ
        {
            get
            {
                // Returns null when the row is unmatched, when no dictionary was given, or when
                // the name is absent; the catch swallows the failed lookup.
                if (string.IsNullOrEmpty(ControlPointName) || !IsMatched || m_ControlPoints == null)
                {
                    return null;
                }

                try
                {
                    return m_ControlPoints[ControlPointName];
                }
                catch
                {
                    return null;
                }
            }
        }

        public double? Distance
        {
            get
            {
                if (AlignedStaticXYZ == null || ControlPointXYZ == null)
                {
                    return null;
                }

                return ControlPointXYZ.DistanceFrom(AlignedStaticXYZ);
            }
        }
        #endregion

        #region Public Methods
        public void SetUnmatched()
        {
            ControlPointName = NoMatchCPName;
        }
        #endregion
    }
}
