using UserInterfaceLibrary.MVVMComponents;
using UtilitiesLib;
using UtilitiesLib.Logs;

namespace UserInterfaceLibrary.Filtering;

/// <summary>
/// This class manages the UI for a date-range filter (allowing the user to input a start and end date and time range)
/// </summary>
public class DateRangeFilterControlViewModel : ViewModel
{
    #region Private variables

    private const string s_LogSource = "DateRangeFilterControlVM";

    private Interval? m_DataRangeInterval = null;

    /// <summary>
    /// Pads to two digits, so 5 becomes "05" in the hour and minute lists.
    /// </summary>
    private const string s_NumberFormat = "00";

    /// <summary>
    /// Stores the options for the minute selector
    /// </summary>
    private readonly List<string> m_MinuteOptions = Enumerable.Range(0, 60).Select(x => x.ToString(s_NumberFormat)).ToList();

    /// <summary>
    /// Stores the options for the hour selector
    /// </summary>
    private readonly List<string> m_HourOptions = Enumerable.Range(0, 24).Select(x => x.ToString(s_NumberFormat)).ToList();

    /// <summary>
    /// Stores the most basic time interval options, for another time selector
    /// </summary>
    private readonly List<Interval> m_DataRangeIntervalOptions = new()
    {
        TimeIntervals.Minute,
        TimeIntervals.Hour,
        TimeIntervals.Day,
        TimeIntervals.Week,
        TimeIntervals.Month,
        TimeIntervals.Year,
    };

    /// <summary>
    /// Stores the user-input end minute portion of the date range
    /// </summary>
    private string? m_DataEndMinute = null;
    /// <summary>
    /// Stores the user-input end hour portion of the date range
    /// </summary>
    private string? m_DataEndHour = null;
    /// <summary>
    /// Stores the user-input start minute portion of the date range
    /// </summary>
    private string? m_DataStartMinute = null;
    /// <summary>
    /// Stores the user-input start hour portion of the date range
    /// </summary>
    private string? m_DataStartHour = null;

    private DateTime m_DataStartDate;

    private DateTime m_DataEndDate;

    #endregion

    /// <summary>
    /// Tracks whether time interval options have been enabled in the UI
    /// </summary>
    private bool m_DataRangeIntervalsEnabled;
    /// <summary>
    /// Each setter in this class logs the new value before storing it and then raises
    /// PropertyChanged, so bindings update after the log entry.
    /// </summary>
    public bool DataRangeIntervalsEnabled
    {
        get => m_DataRangeIntervalsEnabled;
        set
        {
            Logger.LogPropertyValue(value, s_LogSource, nameof(DataRangeIntervalsEnabled));
            m_DataRangeIntervalsEnabled = value;
            notifyPropertyChanged(nameof(DataRangeIntervalsEnabled));
        }
    }
    /// <summary>
    /// Store the Interval that has been input by the user, or otherwise null
    /// </summary>
    public Interval? DataRangeInterval
    {
        get => m_DataRangeInterval;
        set
        {
            // Null is logged as "nothing", since Label cannot be read from a null interval.
            Logger.LogPropertyValue(value == null ? "nothing" : value.Label, s_LogSource, nameof(DataRangeInterval));
            m_DataRangeInterval = value;
            notifyPropertyChanged(nameof(DataRangeInterval));
        }
    }

    #region UI-connected properties

    public List<string> HourOptions => m_HourOptions;

    public List<string> MinuteOptions => m_MinuteOptions;

    public List<Interval> DataRangeIntervalOptions => m_DataRangeIntervalOptions;

    public DateTime DataStartDate
    {
        get => m_DataStartDate;
        set
        {
            Logger.LogPropertyValue(value, s_LogSource, nameof(DataStartDate));
            m_DataStartDate = value;
            notifyPropertyChanged(nameof(DataStartDate));
        }
    }

    public DateTime DataEndDate
    {
        get => m_DataEndDate;
        set
        {
            Logger.LogPropertyValue(value, s_LogSource, nameof(DataEndDate));
            m_DataEndDate = value;
            notifyPropertyChanged(nameof(DataEndDate));
        }
    }

    /// <summary>
    /// Hour and minute values are stored as the chosen option strings such as "07", not as numbers,
    /// and stay null until the user picks one.
    /// </summary>
    public string? DataEndMinute
    {
        get => m_DataEndMinute;
        set
        {
            Logger.LogPropertyValue(value, s_LogSource, nameof(DataEndMinute));
            m_DataEndMinute = value;
            notifyPropertyChanged(nameof(DataEndMinute));
        }
    }

    public string? DataEndHour
    {
        get => m_DataEndHour;
        set
        {
            Logger.LogPropertyValue(value, s_LogSource, nameof(DataEndHour));
            m_DataEndHour = value;
            notifyPropertyChanged(nameof(DataEndHour));
        }
    }

    public string? DataStartMinute
    {
        get => m_DataStartMinute;
        set
        {
            Logger.LogPropertyValue(value, s_LogSource, nameof(DataStartMinute));
            m_DataStartMinute = value;
            notifyPropertyChanged(nameof(DataStartMinute));
        }
    }

    public string? DataStartHour
    {
        get => m_DataStartHour;
        set
        {
            Logger.LogPropertyValue(value, s_LogSource, nameof(DataStartHour));
            m_DataStartHour = value;
            notifyPropertyChanged(nameof(DataStartHour));
        }
    }

    /// <summary>
    /// A plain auto-property that raises no change notification, so bound views do not see later
    /// changes.
    /// </summary>
    public string? DataIntervalLabel { get; set; }

    #endregion

    public DateRangeFilterControlViewModel() : base(false)
    {
    }
}
