/*
 * Declares the contract for connecting to arms and working with them. IGarroDexManager connects
 * and returns IGarroDex objects, found either as the first detected arm or by serial number. The
 * base deflection, hole and hard-probe plane compensation managers are each driven by that same
 * serial number and report back through events. Update interfaces carry per-sample data as
 * settable properties, and the enums supply the numeric codes for models, connections, probes,
 * capabilities, errors and scan settings. Every bool return and bool argument here is marked to
 * marshal as one byte. Many enums add alias names that share an existing value.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace GarroDex.Interfaces
{
  /// <summary>
  /// Bool results and arguments carry MarshalAs(UnmanagedType.U1), which matters only when a call
  /// crosses an interop boundary: there the bool travels as a single byte rather than the wider
  /// default. Managed callers see an ordinary bool.
  /// </summary>
  public interface IGarroDexManager
  {
    event EventHandler<GarroDexConnectedEventArgs> GarroDexConnected;

    event EventHandler<GarroDexDisconnectedEventArgs> GarroDexDisconnected;
    /// <summary>
    /// Connect returns a VelnonorReturnCode, where Success is 0. Every other member describes a
    /// failure, so success should be tested by equality with Success.
    /// </summary>
    VelnonorReturnCode Connect();

    /// <summary>
    /// Unlike Connect, this reports only true or false, with no VelnonorReturnCode detail.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    bool VerifyConnection();

    int GetGarroDexCount();

    /// <summary>
    /// Each entry pairs a serial number with the connection type through which that arm was
    /// detected. Those serial numbers are the keys taken by GetGarroDex and by the compensation
    /// managers.
    /// </summary>
    Tuple<string, GarroDexConnectionType>[] GetGarroDexSerialNumbers();

    IGarroDex GetFirstDetectedGarroDex();

    IGarroDex GetGarroDex(string garroDexSerialNumber);

    string GetGarroDexDriverVersion();
    
    #region DEPRECIATED EXPERIMENTAL

    [return: MarshalAs(UnmanagedType.U1)]
    bool Disconnect();

    #endregion
  }

  /// <summary>
  /// The explicit codes run from 0x00 to 0x0E, and Unknown takes the next value, 15. After the
  /// aliases, implicit numbering resumes from the last member written, Unsupported at 15. So AEdge
  /// is 16 and each later name adds one.
  /// </summary>
  public enum GarroDexModel
  {
    None = 0x00,
    Edge = 0x01,
    Gage = 0x02,
    Platinum = 0x03,
    Quantum = 0x04,
    Advantage = 0x05,
    DigitalTemplate = 0x06,
    Fusion = 0x07,
    Prime = 0x08,
    Titanium = 0x09,
    QuantumSeries = 0x0A,
    TorraRia = 0x0B,
    QuantumMax = 0x0C,
    GageMax = 0x0D,
    QuantumX = 0x0E,
    Unknown,

    // Names the presentation (006) uses, from a newer SDK edition; appended, so existing values stay.
    Undefined = None,
    /// <summary>
    /// Unsupported shares 15 with Unknown, and Undefined shares 0 with None. Since two names map to
    /// each of these values, Enum.ToString or a debugger may show either name.
    /// </summary>
    Unsupported = Unknown,
    AEdge,
    ANT2,
    Bronze,
    BuildIt,
    CMM6550,
    CXABA,
    Cobalt,
    CobaltArm,
    Edge42,
    Edge42V2,
    Edge48,
    Edge6Ft,
    Edge8Ft,
    Edge9538,
    EdgeArm,
    EdgeArm8,
    EdgeHd,
    EdgeHd6Ft,
    EdgeHd9Ft,
    EdgeV2,
    EdgeV3,
    Freedom,
    Freedom3D,
    Freedom3DPlusScanner,
    FreedomPlusScanner,
    GarroDexEdge,
    Lancer,
    LaserTracker,
    LaserTrackerQ12,
    PlatinumGigE,
    PlatinumGigE25,
    PlatinumGigE35,
    PlatinumGigE40,
    PlatinumGigE70,
    PlatinumV2,
    Prime48,
    Prime60,
    Prime74,
    ProSeven,
    Quantum18_Type_10,
    Quantum18_Type_11,
    Quantum18_Type_12,
    Quantum18_Type_13,
    Quantum18_Type_14,
    Quantum3D,
    QuantumMxEdge,
    QuantumMxEdge8,
    QuantumS,
    QuantumSeries6,
    QuantumSeries9,
    SO5R00,
    SO6R00,
    SO6R01,
    SO6R22,
    SO6R50,
    ScanArm,
    VantageE,
    VantageS,
    WallEHorizontal,
    WallEHorizontalNoCounterWeight,
    WallEVertical,
    WallEVerticalHorizontal,
    WallEVerticalNoCounterWeight,
    WalleA99,
    WalleAAx,
    WalleAAxCc,
    WalleCAx,
    WalleCAxCc,
    GarroDexScanArm,
    FusionScanArmLongLaser,
    FusionScanArmMidLaser,
    PrimeGage,
    EdgeGage,
    /// <summary>
    /// Gage2 is 89, counting on from AEdge at 16. A model appended after it would take 90 without
    /// shifting any earlier value.
    /// </summary>
    Gage2
  }

  /// <summary>
  /// One arm. It has read-only properties for identity, settings and battery state, and events for
  /// updates, buttons and probe changes. Its Enable* and Set* methods each return a bool for
  /// success.
  /// </summary>
  public interface IGarroDex
  {
    event EventHandler<GarroDexUpdateEventArgs> GarroDexUpdate;

    event EventHandler<GarroDexButtonStateChangedEventArgs> GarroDexButtonStateChanged;

    event EventHandler<IProbeConnectedEventArgs> IProbeConnected;

    event EventHandler<IProbeDisconnectedEventArgs> IProbeDisconnected;

    event EventHandler<ActiveProbeChangedUpdateEventArgs> ActiveProbeChanged;

    event EventHandler<LaserLineProbeConnectedEventArgs> LaserLineProbeConnected;

    event EventHandler<LaserLineProbeDisconnectedEventArgs> LaserLineProbeDisconnected;

    event EventHandler<LaserLineProbeAttachedEventArgs> LaserLineProbeAttached;

    event EventHandler<LaserLineProbeDetachedEventArgs> LaserLineProbeDetached;

    event EventHandler<VelnonorEightAxisDisconnectedEventArgs> EightAxisDisconnected;

    string SerialNumber { get; }

    GarroDexModel ArmModel { get; }

    int EncoderCount { get; }

    DateTime CompensationDate { get; }

    DateTime CertificationDate { get; }

    /// <summary>
    /// This is a double, while IVelnonorEightAxis.FirmwareVersion is a string, so the two cannot be
    /// compared directly.
    /// </summary>
    double FirmwareVersion { get; }

    bool IsIProbeCapable { [return: MarshalAs(UnmanagedType.U1)] get; }

    int TriggerMode { get; }

    bool StressStopsEnabled { [return: MarshalAs(UnmanagedType.U1)] get; }

    bool WorkingVolumeLimitEnabled { [return: MarshalAs(UnmanagedType.U1)] get; }

    double StressStopsMultiplier { get; }

    int MouseSensitivity { get; }

    int FlipAxis { get; }

    int BackButtonMode { get; }

    bool BatteryActive { [return: MarshalAs(UnmanagedType.U1)] get; }

    double BatteryVoltage { get; }

    double BatteryCurrent { get; }

    double BatteryPercentageRemaining { get; }

    bool Battery2Active { [return: MarshalAs(UnmanagedType.U1)] get; }

    double Battery2Voltage { get; }

    double Battery2Current { get; }

    double Battery2PercentageRemaining { get; }

    int ConnectedClientCount { get; }

    bool ReferenceEncodersEnabled { [return: MarshalAs(UnmanagedType.U1)] get; }

    bool ArmAsMouse { [return: MarshalAs(UnmanagedType.U1)] get; }

    /// <summary>
    /// Returns an int, unlike the bool IsIProbeEnabled, so the result is not limited to true and
    /// false.
    /// </summary>
    int IsLaserLineProbeConnected();

    int IsLaserLineProbeEnabled();

    [return: MarshalAs(UnmanagedType.U1)]
    bool EnableLaserLineProbe([MarshalAs(UnmanagedType.U1)] bool enable);

    [return: MarshalAs(UnmanagedType.U1)]
    bool IsIProbeEnabled();

    [return: MarshalAs(UnmanagedType.U1)]
    bool EnableIProbe([MarshalAs(UnmanagedType.U1)] bool enable);

    IProbeStatus GetIProbeStatus();

    /// <summary>
    /// seat is passed by ref, so the caller must assign it before the call. The returned bool is
    /// the success result and should be checked before seat is used.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    bool TryGetActiveProbe(ref ProbeSeat seat);

    [return: MarshalAs(UnmanagedType.U1)]
    bool SetActiveProbe(ProbeSeat seat);

    /// <summary>
    /// Uses the same ref-in, bool-out pattern as TryGetActiveProbe, applied to the laser-line probe
    /// seat.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    bool TryGetActiveLaserLineProbe(ref ProbeSeat seat);

    [return: MarshalAs(UnmanagedType.U1)]
    bool SetActiveLaserLineProbe(ProbeSeat seat);

    IProbe GetProbe();

    ILaserLineProbe GetLaserLineProbe();

    [return: MarshalAs(UnmanagedType.U1)]
    bool SetProbe(IProbe probe);

    /// <summary>
    /// Each Enable* method takes the wanted on or off state as a one-byte bool and returns its own
    /// success flag.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    bool EnableGarroDexUpdates([MarshalAs(UnmanagedType.U1)] bool enable);

    [return: MarshalAs(UnmanagedType.U1)]
    bool EnableLaserLineProbeUpdates([MarshalAs(UnmanagedType.U1)] bool enable);

    [return: MarshalAs(UnmanagedType.U1)]
    bool EnableCogUpdates([MarshalAs(UnmanagedType.U1)] bool enable);

    [return: MarshalAs(UnmanagedType.U1)]
    bool EnableUpdatesOnStress([MarshalAs(UnmanagedType.U1)] bool enable);

    [return: MarshalAs(UnmanagedType.U1)]
    bool EnableArmButtonStateUpdates([MarshalAs(UnmanagedType.U1)] bool enable);

    [return: MarshalAs(UnmanagedType.U1)]
    bool EnableReferenceEncoders([MarshalAs(UnmanagedType.U1)] bool enable);

    [return: MarshalAs(UnmanagedType.U1)]
    bool SaveProbe();

    [return: MarshalAs(UnmanagedType.U1)]
    bool SetTriggerMode(int triggerMode);

    [return: MarshalAs(UnmanagedType.U1)]
    bool EnableStressStops([MarshalAs(UnmanagedType.U1)] bool enable);

    [return: MarshalAs(UnmanagedType.U1)]
    bool EnableWorkingVolumeLimit([MarshalAs(UnmanagedType.U1)] bool enabled);

    [return: MarshalAs(UnmanagedType.U1)]
    bool SetStressStopsMultiplier(double multiplier);

    [return: MarshalAs(UnmanagedType.U1)]
    bool UpdateBatteryInformation();

    /// <summary>
    /// Sets all three mouse values in one call, in the order of the MouseSensitivity, FlipAxis and
    /// BackButtonMode properties. Those properties are get-only, so this is the only way to write
    /// them.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    bool SetMouseProperties(int mouseSensitivity, int flipAxis, int backButtonMode);

    [return: MarshalAs(UnmanagedType.U1)]
    bool EnableArmAsMouse([MarshalAs(UnmanagedType.U1)] bool enable);

    /// <summary>
    /// Both this and GetLastTemperatureDataItem return ITemperatureDataHistory, so a single item
    /// comes back as the same type as the full history.
    /// </summary>
    ITemperatureDataHistory GetTemperatureDataHistory();

    ITemperatureDataHistory GetLastTemperatureDataItem();

    /// <summary>
    /// The double result depends on the bool argument. IVelnonorEightAxis.AccuracySpec is a float,
    /// so mixing it with this value widens or narrows precision.
    /// </summary>
    double GetAccuracySpec([MarshalAs(UnmanagedType.U1)] bool withLlp);

    double GetProbeSpec([MarshalAs(UnmanagedType.U1)] bool llpEnable);

    void UpdateProperties();

    /// <summary>
    /// The result is a HardwareSupportLevel flag set. Test a capability with a bitwise AND, not
    /// with equality.
    /// </summary>
    HardwareSupportLevel GetHardwareSupportLevel();

    [return: MarshalAs(UnmanagedType.U1)]
    bool ClearProbesFile();

    void CheckLookupTable(int parameter);

    /// <summary>
    /// Capability, enabled state and enabling are three separate calls. GetEightAxis returns the
    /// IVelnonorEightAxis object.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    bool IsEightAxisCapable();

    [return: MarshalAs(UnmanagedType.U1)]
    bool IsEightAxisEnabled();

    [return: MarshalAs(UnmanagedType.U1)]
    bool EnableEightAxis([MarshalAs(UnmanagedType.U1)] bool enable);

    IVelnonorEightAxis GetEightAxis();

    ArmCompensationSupport GetArmCompensationSupport();
  }

  /// <summary>
  /// One sample held as settable properties. It has six doubles X through C, seven Angle slots, one
  /// temperature, int timestamp, end-stop and button fields, two one-byte bool flags, and nine raw
  /// encoder temperatures.
  /// </summary>
  public interface IGarroDexUpdate
  {
    double X { get; set; }

    double Y { get; set; }

    double Z { get; set; }

    double A { get; set; }

    double B { get; set; }

    double C { get; set; }

    double Angle1 { get; set; }

    double Angle2 { get; set; }

    double Angle3 { get; set; }

    double Angle4 { get; set; }

    double Angle5 { get; set; }

    double Angle6 { get; set; }

    double Angle7 { get; set; }

    double Temperature { get; set; }

    /// <summary>
    /// An int, not a DateTime like the date properties of IGarroDex.
    /// </summary>
    int TimeStamp { get; set; }

    /// <summary>
    /// EndStops and Buttons are plain ints; no enum or flags type is given for them here.
    /// </summary>
    int EndStops { get; set; }

    int Buttons { get; set; }

    bool ArmAtRest { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

    bool EncodersReferenced
    { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

    /// <summary>
    /// There are nine RawEnc slots, numbered 1 to 9, against seven Angle slots.
    /// </summary>
    double RawEnc1Temperature { get; set; }

    double RawEnc2Temperature { get; set; }

    double RawEnc3Temperature { get; set; }

    double RawEnc4Temperature { get; set; }

    double RawEnc5Temperature { get; set; }

    double RawEnc6Temperature { get; set; }

    double RawEnc7Temperature { get; set; }

    double RawEnc8Temperature { get; set; }

    double RawEnc9Temperature { get; set; }
  }

  /// <summary>
  /// An eight-axis unit with its own serial number, a firmware string and a float accuracy. Its
  /// parameters are read and written as a whole value, and its compensation log is edited by adding
  /// a record or deleting one by id.
  /// </summary>
  public interface IVelnonorEightAxis
  {
    event EventHandler<VelnonorEightAxisUpdateEventArgs> VelnonorEightAxisUpdate;

    string SerialNumber { get; }

    string FirmwareVersion { get; }

    float AccuracySpec { get; }

    /// <summary>
    /// There is no per-field setter, so changing one value means calling GetParameters, editing the
    /// result, then calling SetParameters.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    bool SetParameters(VelnonorEightAxisParameters parameters);

    VelnonorEightAxisParameters GetParameters();

    [return: MarshalAs(UnmanagedType.U1)]
    bool EnableTransformation([MarshalAs(UnmanagedType.U1)] bool enable);

    [return: MarshalAs(UnmanagedType.U1)]
    bool IsTransformationEnabled();

    [return: MarshalAs(UnmanagedType.U1)]
    bool EnableUpdates([MarshalAs(UnmanagedType.U1)] bool enable);

    /// <summary>
    /// The log comes back as a List of records, while DeleteCompensation takes only an int id, not
    /// the record itself.
    /// </summary>
    List<VelnonorEightAxisCompensation> GetLog();

    [return: MarshalAs(UnmanagedType.U1)]
    bool AddCompensation(VelnonorEightAxisCompensation compensation);

    [return: MarshalAs(UnmanagedType.U1)]
    bool DeleteCompensation(int id);
  }

  /// <summary>
  /// The update extends IGarroDexUpdate, so code that takes a base update also accepts an
  /// eight-axis one.
  /// </summary>
  public interface IVelnonorEightAxisUpdate : IGarroDexUpdate
  {
    /// <summary>
    /// Adds one angle and one temperature to the base sample, giving eight angle values in all.
    /// </summary>
    double EightAxisAngle { get; set; }

    double EightAxisTemperature { get; set; }
  }

  /// <summary>
  /// Holds two point arrays: cog points with int X and Y, and image points that add a byte, so each
  /// ImageData value is 0 to 255.
  /// </summary>
  public interface IImageUpdate
  {
    IGarroDexSynchronizedCogPoint[] ImageCogPoints { get; set; }

    IVelnonorImagePoint[] ImageDataPoints { get; set; }
  }

  /// <summary>
  /// Pairs a ComPortConnectionFlags status with a response string; both are settable.
  /// </summary>
  public interface IComPortConnectionStatus
  {
    ComPortConnectionFlags StatusFlag { get; set; }

    string Response { get; set; }
  }

  public interface IGarroDexSynchronizedCogPoint
  {
    int X { get; set; }
    int Y { get; set; }
  }
  /// <summary>
  /// Has the same int X and Y as IGarroDexSynchronizedCogPoint but does not derive from it, so one
  /// cannot be passed where the other is expected.
  /// </summary>
  public interface IVelnonorImagePoint
  {
    int X { get; set; }
    int Y { get; set; }
    byte ImageData { get; set; }
  }

  /// <summary>
  /// Start and stop are keyed by arm serial number and return only a bool. Deflection data reaches
  /// callers through the two events.
  /// </summary>
  public interface IBaseDeflectionManager
  {
    event EventHandler<BaseDeflectionUpdateEventArgs> BaseDeflectionUpdate;
    event EventHandler<BaseDeflectionPointTakenEventArgs> BaseDeflectionPointTaken;

    [return: MarshalAs(UnmanagedType.U1)]
    bool StartBaseDeflection(string garroDexSerialNumber);

    [return: MarshalAs(UnmanagedType.U1)]
    bool StopBaseDeflection(string garroDexSerialNumber);
  }

  /// <summary>
  /// Each control call takes the arm serial number and returns only a bool. Progress, errors,
  /// completion and results arrive through seven separate events.
  /// </summary>
  public interface IHoleCompensationManager
  {
    event EventHandler<HoleCompensationErrorEventArgs> HoleCompensationErrorMessage;
    event EventHandler<HoleCompensationUpdateEventArgs> HoleCompensationUpdate;
    event EventHandler<HoleCompensationSixAxisGuidedUpdateEventArgs> HoleCompensationSixAxisGuidedUpdate;
    event EventHandler<HoleCompensationCompleteEventArgs> HoleCompensationCompleted;
    event EventHandler<HoleCompensationResultsEventArgs> HoleCompensationResults;
    event EventHandler<HoleCompensation7AxisRotationUpdateEventArgs> HoleCompensation7AxisRotationUpdate;
    event EventHandler<HoleCompensationProbeAdapterUpdateEventArgs> HoleCompensationProbeAdapterUpdate;

    [return: MarshalAs(UnmanagedType.U1)]
    bool StartCompensation(string garroDexSerialNumber, [MarshalAs(UnmanagedType.U1)] bool guidance, [MarshalAs(UnmanagedType.U1)] bool enableAdapter);

    [return: MarshalAs(UnmanagedType.U1)]
    bool CancelCompensation(string garroDexSerialNumber);

    /// <summary>
    /// Takes the same guidance and enableAdapter flags as StartCompensation, so a reset sets both
    /// choices again.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    bool ResetCompensation(string garroDexSerialNumber, [MarshalAs(UnmanagedType.U1)] bool guidance, [MarshalAs(UnmanagedType.U1)] bool enableAdapter);

    [return: MarshalAs(UnmanagedType.U1)]
    bool OkayCompensation(string garroDexSerialNumber);
    /// <summary>
    /// Takes the same six doubles, in the same order, as the X through C properties of
    /// IGarroDexUpdate, so a sample's values can be passed straight in.
    /// </summary>
    double GetProbeVectorProjectionAngle(double x, double y, double z, double a, double b, double c);
  }

  /// <summary>
  /// Follows the same serial-number-keyed, bool-returning pattern as hole compensation, with four
  /// events. It adds stepping back a point, ending data collection, and reading or writing an
  /// IPlaneInfo.
  /// </summary>
  public interface IHardProbePlaneCompensationManager
  {
    event EventHandler<HardProbePlaneCompensationUpdateEventArgs> HardProbePlaneCompensationUpdate;
    event EventHandler<HardProbePlaneCompensationCompleteEventArgs> HardProbePlaneCompensationCompleted;
    event EventHandler<HardProbePlaneCompensationResultsEventArgs> HardProbePlaneCompensationResults;
    event EventHandler<HardProbePlaneCompensationErrorEventArgs> HardProbePlaneCompensationErrorMessage;

    [return: MarshalAs(UnmanagedType.U1)]
    bool StartCompensation(string garroDexSerialNumber);

    [return: MarshalAs(UnmanagedType.U1)]
    bool CancelCompensation(string garroDexSerialNumber);

    [return: MarshalAs(UnmanagedType.U1)]
    bool GoBackAPoint(string garroDexSerialNumber);

    [return: MarshalAs(UnmanagedType.U1)]
    bool ResetCompensation(string garroDexSerialNumber);

    [return: MarshalAs(UnmanagedType.U1)]
    bool CompleteDataCollection(string garroDexSerialNumber);

    [return: MarshalAs(UnmanagedType.U1)]
    bool OkayCompensation(string garroDexSerialNumber);
    IPlaneInfo GetPlaneInfo(string garroDexSerialNumber);

    [return: MarshalAs(UnmanagedType.U1)]
    bool SetPlaneInfo(string garroDexSerialNumber, IPlaneInfo planeInfo);
  }

  /// <summary>
  /// CogCount is stored apart from the three arrays. Nothing here ties it to their lengths, so
  /// check both before indexing.
  /// </summary>
  public interface ICogUpdate
  {
    int CogCount { get; set; }
    int[] CogStatus { get; set; }
    double[] RowCogs { get; set; }
    int[] ColumnCogs { get; set; }
  }

  /// <summary>
  /// Declares again the three cog arrays of ICogUpdate with the same names and types. Its listed
  /// base is ILaserLineProbeUpdate, not ICogUpdate.
  /// </summary>
  public interface IColorLaserLineProbeUpdate : ILaserLineProbeUpdate
  {
    /// <summary>
    /// NormalVectors and RGBColors are separate arrays; no length rule links them to the cog
    /// arrays.
    /// </summary>
    VelnonorVector3D[] NormalVectors { get; set; }

    VelnonorRGB[] RGBColors { get; set; }

    int[] CogStatus { get; set; }
    double[] RowCogs { get; set; }
    int[] ColumnCogs { get; set; }
  }

  /// <summary>
  /// Error is an ErrorId, where OK is 1 and NO_ID is 0, so a zero here does not mean success.
  /// </summary>
  public interface IErrorMessageDebugUpdate
  {
    int RequestPacketType { get; set; }

    ErrorId Error { get; set; }

    int WSAError { get; set; }
  }

  /// <summary>
  /// Addresses are held as strings, so nothing in this interface checks their format.
  /// </summary>
  public interface IEthernetNetworkInfo
  {
    bool DHCP { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

    string IpAddress { get; set; }

    string SubnetMask { get; set; }

    string Gateway { get; set; }
  }

  /// <summary>
  /// Each connection type has an explicit number, and GetGarroDexSerialNumbers pairs every serial
  /// number with one of these values.
  /// </summary>
  public enum GarroDexConnectionType
  {
    /// <summary>
    /// The four base connection types take the explicit values 0 to 3.
    /// </summary>
    VelnonorUsb = 0x00,
    VelnonorBluetooth = 0x01,
    VelnonorEthernet = 0x02,
    VelnonorSerial = 0x03,

    // Names the presentation (006) uses, from a newer SDK edition; appended, so existing values stay.
    Usb = VelnonorUsb,
    /// <summary>
    /// BlueTooth and Bluetooth differ only in case and both equal 1, so a case-insensitive parse
    /// finding either gives the same value.
    /// </summary>
    BlueTooth = VelnonorBluetooth,
    Bluetooth = VelnonorBluetooth,
    Ethernet = VelnonorEthernet,
    EthernetSDK = VelnonorEthernet,
    Serial = VelnonorSerial,
    /// <summary>
    /// DIRECT_WIFI is the only appended name with a value of its own, 4. Every other appended name
    /// aliases one of 0 to 3.
    /// </summary>
    DIRECT_WIFI = 0x04
  }

  /// <summary>
  /// VELNONOR_LLP_NOT_SUPPORTED follows V7E (0x0D) and so is 14. Every alias below reuses one of 1
  /// through 13, so none collides with 0 or 14.
  /// </summary>
  public enum VelnonorLaserLineProbeModel
  {
    None = 0x00,
    V1 = 0x01,
    V2 = 0x02,
    V3 = 0x03,
    V4 = 0x04,
    V5 = 0x05,
    V6 = 0x06,
    V6_SD = 0x07,
    V6_DS = 0x08,
    V6_COLOR = 0x09,
    V7R = 0x0A,
    V7P = 0x0B,
    V7S = 0x0C,
    V7E = 0x0D,
    VELNONOR_LLP_NOT_SUPPORTED,

    // Names the presentation (006) uses, from a newer SDK edition; appended, so existing values stay.
    LaserLineV1 = V1,
    LaserLineProbeV1 = V1,
    LaserLineV2 = V2,
    LaserLineProbeV2 = V2,
    LaserLine3D = V3,
    LaserLineProbeV3 = V3,
    LaserLine3Dv2 = V4,
    LaserLineProbeV4 = V4,
    LaserLine3Dv2Hd50 = V5,
    LaserLineProbeV5 = V5,
    LaserLineProbeV6 = V6,
    LaserLineProbeV6SD = V6_SD,
    LaserLineProbeV6DS = V6_DS,
    LaserLineProbeV6Color = V6_COLOR,
    LaserLineProbeV7R = V7R,
    LaserLineProbeV7P = V7P,
    LaserLineProbeV7S = V7S,
    LaserLineProbeV7E = V7E,
    // The product names of the V6 and V7 units; the colour unit is the one whose scan mode can change.
    CmmBlackWithRedLightProbeUnit = V6,
    CmmBlackOrWhiteWithRedLightProbeUnit = V6_COLOR,
    CmmBlackWithVisibleLaserBox = V6_SD,
    CmmBlackOrWhiteWithVisibleLaserBox = V6_DS,
    CmmBlackWithRedLightBox = V7R,
    CmmBlackOrWhiteWithRedLightBox = V7P,
    CmmBlackWithClassTwoLaserBox = V7S,
    CmmBlackOrWhiteWithClassTwoLaserBox = V7E
  }

  /// <summary>
  /// PROBE_UNKNOWN is 6, and IProbe and TriggerProbe alias 4 and 1. The member IProbe has the same
  /// name as the IProbe interface, so write it as VelnonorProbeModel.IProbe.
  /// </summary>
  public enum VelnonorProbeModel
  {
    HardProbe = 0x00,
    TouchProbe = 0x01,
    LaserLineProbe = 0x02,
    ConoProbe = 0x03,
    IntelligentProbe = 0x04,
    SensorProbe = 0x05,
    PROBE_UNKNOWN,

    // Names the presentation (006) uses, from a newer SDK edition; appended, so existing values stay.
    IProbe = IntelligentProbe,
    TriggerProbe = TouchProbe
  }

  /// <summary>
  /// Every non-zero member is a single bit, so values combine with |. For example, 0x802 means USB
  /// and iProbe. None is 0, and HasFlag(None) is true for any value, so test for None by equality.
  /// </summary>
  [Flags]
  public enum HardwareSupportLevel
  {
    None = 0x0,
    IMX = 0x1,
    USB = 0x2,
    Ethernet = 0x4,
    WiFi = 0x8,
    Bluetooth = 0x10,
    Serial = 0x20,
    Environmental = 0x40,
    Tilt = 0x80,
    RS485A = 0x100,
    RS485B = 0x200,
    RS485C = 0x400,
    iProbe = 0x800,
    RTC = 0x1000,
    EventCounter = 0x2000,
    RS485LLP = 0x4000,
    DualTemperatureCompensation = 0x8000,
    Edge25 = 0x10000,
    EthernetLLP = 0x20000,
    UserInterface = 0x40000,
    RealtimeProcessor = 0x80000,
    Prizm = 0x100000,
    EightAxis = 0x200000,
    ReadOnlyFilesystem = 0x400000,
    DualKinematicSeat = 0x800000,
    ExternalBus = 0x1000000,

    // Capabilities the presentation (006) tests, from a newer SDK edition.
    MotionCompositeCommand = 0x2000000,
    BeostCompensationReceiveSerialNumber = 0x4000000,

    // Names the presentation (006) uses, from a newer SDK edition; appended, so existing values stay.
    TiltSensor = Tilt
  }

  /// <summary>
  /// VELNONOR_UNKNOWN takes 4, one past Other at 3.
  /// </summary>
  public enum VelnonorLaserColor
  {
    Blue = 0x00,
    Green = 0x01,
    Red = 0x02,
    Other = 0x03,
    VELNONOR_UNKNOWN
  }
  /// <summary>
  /// Unknown is 5, and the appended WiFi aliases Wireless80211, 3.
  /// </summary>
  public enum VelnonorNetworkInterfaceType
  {
    None = 0x00,
    Ethernet = 0x01,
    GigabitEthernet = 0x02,
    Wireless80211 = 0x03,
    Other = 0x04,
    Unknown,

    // Names the presentation (006) uses, from a newer SDK edition; appended, so existing values stay.
    WiFi = Wireless80211
  }

  /// <summary>
  /// Codes run contiguously from 0 to 37. OK is 1, not 0, unlike VelnonorReturnCode.Success.
  /// </summary>
  public enum ErrorId
  {
    NO_ID = 0,
    OK = 1,
    GET_STATIC_GARRODEX_INFO_FAILED = 2,
    GARRODEX_NOT_FOUND = 3,
    GET_SERIAL_NUMBER_FAILED = 4,
    OPEN_FIRST_DETECTED_FAILED = 5,
    OPEN_GARRODEX_FAILED = 6,
    IPROBE_NOT_SUPPORTED = 7,
    IPROBE_NOT_DETECTED = 8,
    GET_HARD_PROBE_FAILED = 9,
    SET_HARD_PROBE_FAILED = 10,
    GET_IPROBE_FAILED = 11,
    GET_LLP_FAILED = 12,
    SET_LLP_FAILED = 13,
    GET_ACTIVE_PROBE_FAILED = 14,
    TOGGLE_RANGE_FINDER_FAILED = 15,
    TOGGLE_RANGE_FINDER_LASER_FAILED = 16,
    ENABLE_3D_FILTER_FAILED = 17,
    SET_EXPOSURE_FAILED = 18,
    SET_LASER_INTENSITY_FAILED = 19,
    SET_NOISE_THRESHOLD_FAILED = 20,
    SET_WIDTH_THRESHOLD_FAILED = 21,
    SET_PEAK_THRESHOLD_FAILED = 22,
    SET_3D_FILTER_FAILED = 23,
    SET_CAMERA_INFO_FAILED = 24,
    SET_FRAME_MODE_FAILED = 25,
    BAD_SCANNER_CONTROL_CALL = 26,
    LLP_NOT_CONNECTED = 27,
    GET_BATTERY_INFO_FAILED = 28,
    SET_MOUSE_PROPERTIES_FAILED = 29,
    NO_CLIENT_CONNECTIONS_DETECTED = 30,
    SOCKET_ERROR_ON_SEND = 31,
    TEMPERATURE_HISTORY_NOT_FOUND = 32,
    TILT_SENSOR_NOT_SUPPORTED = 33,
    GET_LLP_SYSTEM_INFO_FAILED = 34,
    LLP_INVALID_SERIAL_NUMBER = 35,
    ARM_COMPENSATION_DISABLED = 36,
    ARM_COMPENSATION_DISABLED_UPDATE_FIRMWARE = 37
  }

  /// <summary>
  /// Values fall in three bands: 0 to 2, 100 to 101, and 1000 to 1009, with each implicit member
  /// one above the one before. FRC_Ok equals Success, 0.
  /// </summary>
  public enum VelnonorReturnCode
  {
    Success = 0,
    ConnectKeyMismatch,
    ServerLaunchRetryTimeout25,

    VerifyServerProcessFailed = 100,
    CreateProcessSnapshotHandleInvalid,
    RegisteredGuidDirectoryNotFound = 1000,
    RegisteredLaunchPathKeyNotFound,
    CreateServerProcessErrorFileNotFound,
    CreateServerProcessOtherError,
    ClientWsaStartupFailed,
    ClientWsaVersionInitFailed,
    ClientGetPortKeyFailed,
    ClientResolveAddressInfoFailed,
    ClientSocketCreateFailed,
    ClientSocketConnectFailed,

    // Names the presentation (006) uses, from a newer SDK edition; appended, so existing values stay.
    FRC_Ok = Success
  }

  /// <summary>
  /// Surface and Contour are new values, 2 and 3, while VelnonorColorScanAlgorithmNone aliases
  /// FixedExposure, 0.
  /// </summary>
  public enum VelnonorColorScanAlgorithm
  {
    FixedExposure = 0x00,
    Automatic = 0x01,

    // Names the presentation (006) uses, from a newer SDK edition; appended, so existing values stay.
    VelnonorColorScanAlgorithmNone = FixedExposure,
    Surface = 0x02,
    Contour = 0x03
  }

  /// <summary>
  /// Each step halves the density: Full is 0, OneHalf is 1, and OneSixteenth is 4, which is a 1/2^4
  /// reduction. VelnonorScanRate follows the same scheme.
  /// </summary>
  public enum VelnonorScanDensity
  {
    Full = 0x00,
    OneHalf = 0x01,
    OneFourth = 0x02,
    OneEighth = 0x03,
    OneSixteenth = 0x04,
    /// <summary>
    /// Takes 5, the next integer after OneSixteenth; it is not another density step.
    /// </summary>
    VELNONOR_SCAN_DENSITY_NOT_SUPPORTED
  }

  public enum VelnonorScanRate
  {
    Full = 0x00,
    OneHalf = 0x01,
    OneFourth = 0x02,
    OneEighth = 0x03,
    OneSixteenth = 0x04,
    /// <summary>
    /// Likewise takes 5, the next integer after OneSixteenth.
    /// </summary>
    VELNONOR_SCAN_RATE_NOT_SUPPORTED
  }

  /// <summary>
  /// AutomaticHigh is 1 and each later member adds one: AutomaticHighContrast is 9, AutomaticHdr
  /// 10, VELNONOR_NOT_SUPPORTED 11 and Auto 12. Auto has its own value rather than aliasing
  /// anything, and the region lines do not change the numbering.
  /// </summary>
  public enum VelnonorScanAlgorithm
  {
    FixedExposure = 0x00,
    AutomaticHigh = 0x01,
    AutomaticMid,
    AutomaticLow,
    AutomaticFull,
    AutomaticNormal,
    AutomaticHighlyReflective,
    AutomaticPlasticReflective,
    AutomaticMetalReflective,
    AutomaticHighContrast,
    #region DEPRECIATED EXPERIMENTAL
    AutomaticHdr,
    #endregion
    VELNONOR_NOT_SUPPORTED,

    // Names the presentation (006) uses, from a newer SDK edition; appended, so existing values stay.
    Auto
  }

  /// <summary>
  /// VELNONOR_LLP_NOT_SUPPORTED is 4. Grayscale aliases GrayscaleLuminance (2), and Disabled
  /// aliases Metrology (0), so a mode of 0 cannot be read as one rather than the other.
  /// </summary>
  public enum VelnonorLaserLineProbeMode
  {
    Metrology = 0x00,
    Color = 0x01,
    GrayscaleLuminance = 0x02,
    GrayscaleLuma = 0x03,
    VELNONOR_LLP_NOT_SUPPORTED,

    // Names the presentation (006) uses, from a newer SDK edition; appended, so existing values stay.
    Grayscale = GrayscaleLuminance,
    Disabled = Metrology
  }
}
