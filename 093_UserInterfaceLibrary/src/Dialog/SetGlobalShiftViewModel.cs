/*
 * View model for a dialog that proposes a coordinate offset for a sample point and records whether
 * the user accepts it. The constructor derives a suggested offset for each axis from the point's
 * coordinates. The offsets stay editable, and the transformed coordinates shown beside them are
 * recomputed after each change. The Yes and No commands both close the window through one helper,
 * which marks a graceful close and settles SelectedResponse, asking for confirmation on Yes.
 */
using PointsLib;
using System.Windows.Input;
using UserInterfaceLibrary.MVVMComponents;
using UserInterfaceLibrary.WindowServices;
using UtilitiesLib.Extensions;
using UtilitiesWindows;
using static UserInterfaceLibrary.WindowServices.SetGlobalShiftDialog;
using System.Windows;

namespace UserInterfaceLibrary.Dialog
{
    public class SetGlobalShiftViewModel : ViewModel
    {
        #region CONSTANTS
        /// <summary>
        /// Two-decimal fixed-point format, applied with the current culture.
        /// </summary>
        private const string s_DecimalPlaces = "F2";

        private const int s_SignificantFigures = 4;

        private const int s_ZeroesLeftOfDecimal = 2;

        private const string s_ApplyGlobalShiftCaption = "Global Shift";

        private const string s_ViewerMayNotWorkText = 
"Warning: Large coordinates may cause issues in the data viewer or during processing.\nApply global shift?";
        #endregion CONSTANTS

        #region PRIVATE FIELDS

        double m_OffsetX;
        double m_OffsetY;
        double m_OffsetZ;
        I3DCoordinate m_SamplePoint;

        bool m_ApplyToFutureScans;

        #endregion PRIVATE FIELDS

        #region PUBLIC PROPERTIES

        /// <summary>
        /// Set true only by CloseDialogWithResponse, so it stays false when the window is closed
        /// without using either command.
        /// </summary>
        public bool DidThisWindowCloseGracefully { get; private set; }

        /// <summary>
        /// Starts as No and is changed only by PerformResponseCheck.
        /// </summary>
        public GlobalShiftResponses SelectedResponse { get; private set; }

        public string PointX => m_SamplePoint.X.ToString(s_DecimalPlaces);
        public string PointY => m_SamplePoint.Y.ToString(s_DecimalPlaces);
        public string PointZ => m_SamplePoint.Z.ToString(s_DecimalPlaces);

        /// <summary>
        /// A new command object is created on every read.
        /// </summary>
        public ICommand YesCommand => new GenericCommand<Window>(win =>
                    {
                        CloseDialogWithResponse(win, GlobalShiftResponses.Yes);
                    });

        public ICommand NoCommand => new GenericCommand<Window>(win =>
                    {
                        CloseDialogWithResponse(win, GlobalShiftResponses.No);
                    });

        public double OffsetX
        {
            get
            {
                return m_OffsetX;
            }

            set
            {
                m_OffsetX = value;

                notifyPropertyChanged(nameof(OffsetX));
                // The transformed coordinate depends on the offset, so it is re-announced as well.
                notifyPropertyChanged(nameof(TransformedPointX));
            }
        }

        public double OffsetY
        {
            get
            {
                return m_OffsetY;
            }

            set
            {
                m_OffsetY = value;
                notifyPropertyChanged(nameof(OffsetY));
                notifyPropertyChanged(nameof(TransformedPointY));
            }
        }

        public double OffsetZ
        {
            get
            {
                return m_OffsetZ;
            }

            set
            {
                m_OffsetZ = value;
                notifyPropertyChanged(nameof(OffsetZ));
                notifyPropertyChanged(nameof(TransformedPointZ));
            }
        }

        public string TransformedPointX => (m_SamplePoint.X + OffsetX).ToString(s_DecimalPlaces);

        public string TransformedPointY => (m_SamplePoint.Y + OffsetY).ToString(s_DecimalPlaces);

        public string TransformedPointZ => (m_SamplePoint.Z + OffsetZ).ToString(s_DecimalPlaces);


        public bool ApplyToFutureScans
        {
            get
            {
                return m_ApplyToFutureScans;
            }

            set
            {
                m_ApplyToFutureScans = value;
                notifyPropertyChanged(nameof(ApplyToFutureScans));
            }
        }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Re-runs the check on the stored response. A stored Yes prompts again and may become
        /// YesToAll, while a stored No or YesToAll is reassigned unchanged.
        /// </summary>
        public void PerformResponseCheck() => PerformResponseCheck(SelectedResponse);

        #endregion PUBLIC METHODS

        #region PRIVATE METHODS

        /// <summary>
        /// For Yes, a false answer from the confirmation box returns early and leaves the earlier
        /// response in place. A confirmed Yes with "apply to future scans" ticked becomes
        /// YesToAll. No stays No.
        /// </summary>
        private void PerformResponseCheck(GlobalShiftResponses response)
        {
            if (response == GlobalShiftResponses.Yes)
            {
                if (!YesNoConfirmationDialogBox.Show(s_ViewerMayNotWorkText, s_ApplyGlobalShiftCaption))
                {
                    // On a first Yes that is declined, the response left in place is the No set by
                    // the constructor.
                    return;
                }
                if (m_ApplyToFutureScans)
                {
                    response = GlobalShiftResponses.YesToAll;
                }
            }

            SelectedResponse = response;
        }

        /// <summary>
        /// Writes the fields directly, without notifications, and is called from the constructor.
        /// </summary>
        private void CalculateSuggestedTranslation()
        {
            m_OffsetX = GetOffset(m_SamplePoint.X);
            m_OffsetY = GetOffset(m_SamplePoint.Y);
            m_OffsetZ = GetOffset(m_SamplePoint.Z);
        }

        #endregion PRIVATE METHODS

        #region CONSTRUCTORS

        public SetGlobalShiftViewModel (I3DCoordinate point) : base(false)
        {
            SelectedResponse = GlobalShiftResponses.No;
            // Starts ticked, so a confirmed Yes becomes YesToAll unless the user unticks it.
            m_ApplyToFutureScans = true;
            m_SamplePoint = point;
            CalculateSuggestedTranslation();
        }
        #endregion CONSTRUCTORS

        #region HELPERS

        private double GetOffset(double coordinate)
        {
            int numberOfDigitsLeftOfDecimal = coordinate.CountDigitsLeftOfDecimalPlace();
            // A digit count above four is reduced by two before rounding: a count of 6 becomes 4,
            // while a count of 4 stays 4.
            if(numberOfDigitsLeftOfDecimal > s_SignificantFigures)
            {
                numberOfDigitsLeftOfDecimal -= s_ZeroesLeftOfDecimal;
            }
            // The offset is the negated rounded value, so the transformed coordinate equals the
            // coordinate minus that rounding.
            return -coordinate.RoundToSignificantDigits(numberOfDigitsLeftOfDecimal);
        }

        // NOTE: always close the dialog via this method as it is essential to set certain properties

        private void CloseDialogWithResponse(Window win, GlobalShiftResponses response)
        {
            // The flag is set before the response check, so it is true even if the confirmation
            // box is declined.
            DidThisWindowCloseGracefully = true;
            PerformResponseCheck(response);
            // The window closes whatever the confirmation answer was. A null window leaves the
            // dialog open but still records the response.
            win?.Close();
        }
    
        #endregion HELPERS

    }
}
