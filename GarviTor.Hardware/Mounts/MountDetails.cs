using System;
using System.Globalization;
using GarviTor.Spatial;
using GarviTor.Types;
using McMaster.Extensions.CommandLineUtils;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GarviTor.Hardware.Mounts
{
	/// <summary>
	/// The scanner type and how it was mounted: a monopod of a given height, or custom offsets
	/// (metres, scanner frame) from the trajectory to the reference point. Tools register its
	/// command-line options, then parse them once the scanner type is known.
	/// </summary>
	public class MountDetails
	{
		public static MountType DefaultMountType => MountType.Default;

		public MountDetails() { }

		/// <summary>
		/// A copy of the scanner type, mount type, monopod height and offset of another.
		/// </summary>
		public MountDetails(MountDetails other)
		{
			ScannerType = other.ScannerType;
			MountType = other.MountType;
			MonopodHeight = other.MonopodHeight;
			ScannerOffset = other.ScannerOffset == null ? null : new GeoXYZDataPoint(other.ScannerOffset.X, other.ScannerOffset.Y, other.ScannerOffset.Z);
		}

		/// <summary>
		/// No monopod height unless one is given.
		/// </summary>
		public static double? DefaultMonopodHeight => null;

		public static ScannerType DefaultScannerType => ScannerType.Undefined;

		[JsonProperty(PropertyName = "scannerType")]
		[JsonConverter(typeof(StringEnumConverter))]
		public ScannerType ScannerType { get; set; } = DefaultScannerType;

		[JsonProperty(PropertyName = "mountType")]
		[JsonConverter(typeof(StringEnumConverter))]
		public MountType MountType { get; set; } = DefaultMountType;

		[JsonProperty(PropertyName = "monopodHeight")]
		public double MonopodHeight { get; set; }

		[JsonProperty(PropertyName = "scannerOffset", NullValueHandling = NullValueHandling.Ignore)]
		public GeoXYZDataPoint ScannerOffset { get; set; }

		[JsonIgnore]
		public bool IsRevoType => ScannerType == ScannerType.Revo || ScannerType == ScannerType.RevoCam || ScannerType == ScannerType.RevoRT || ScannerType == ScannerType.RevoRTCam
			|| ScannerType == ScannerType.Revo_SS || ScannerType == ScannerType.Revo_MS || ScannerType == ScannerType.Revo_SS_camera || ScannerType == ScannerType.Revo_RT;

		private CommandLineApplication m_App;
		private CommandOption m_ScannerTypeOption;
		private CommandOption m_MountTypeOption;
		private CommandOption m_MonopodHeightOption;
		private CommandOption m_XOffsetOption;
		private CommandOption m_YOffsetOption;
		private CommandOption m_ZOffsetOption;

		public void ConfigureCommandLineOptions(CommandLineApplication app)
		{
			ConfigureCommandLineOptions(app, "-t", "-mt", "-mh", "-x", "-y", "-z");
		}

		/// <summary>
		/// Options for one of several scans: value names start with valueNamePrefix, long switches
		/// with longSwitchPrefix and short switches with shortSwitchPrefix (e.g. -ct, --compScannerType).
		/// </summary>
		public void ConfigureCommandLineOptions(CommandLineApplication app, string scanDescription, string valueNamePrefix, string longSwitchPrefix, string shortSwitchPrefix)
		{
			AddOptions(app, $" of the {scanDescription}", valueNamePrefix, longSwitchPrefix,
				$"-{shortSwitchPrefix}t", $"-{shortSwitchPrefix}mt", $"-{shortSwitchPrefix}mh", $"-{shortSwitchPrefix}x", $"-{shortSwitchPrefix}y", $"-{shortSwitchPrefix}z");
		}

		public void ConfigureCommandLineOptions(CommandLineApplication app, string scannerTypeShortSwitch, string mountTypeShortSwitch, string monopodHeightShortSwitch,
			string xOffsetShortSwitch, string yOffsetShortSwitch, string zOffsetShortSwitch)
		{
			AddOptions(app, string.Empty, string.Empty, string.Empty, scannerTypeShortSwitch, mountTypeShortSwitch, monopodHeightShortSwitch, xOffsetShortSwitch, yOffsetShortSwitch, zOffsetShortSwitch);
		}

		/// <summary>
		/// True (with the type) when a scanner type was given on the command line.
		/// </summary>
		public bool IsScannerTypeOnCommandLine(ref ScannerType scannerType)
		{
			if (m_ScannerTypeOption == null || !m_ScannerTypeOption.HasValue())
				return false;
			scannerType = ParseScannerType(m_ScannerTypeOption.Value());
			return true;
		}

		/// <summary>
		/// Sets the details from the parsed options for the scanner type in use (a scanner type
		/// given on the command line wins). A monopod needs its height; custom offsets default to 0.
		/// </summary>
		public void ParseCommandLineOptions(ScannerType scannerType)
		{
			IsScannerTypeOnCommandLine(ref scannerType);
			ScannerType = scannerType;

			MountType = m_MountTypeOption != null && m_MountTypeOption.HasValue()
				? ParseEnum<MountType>(m_MountTypeOption.Value(), "mount type")
				: DefaultMountType;

			MonopodHeight = 0;
			ScannerOffset = null;
			if (MountType == MountType.Monopod)
			{
				if (m_MonopodHeightOption == null || !m_MonopodHeightOption.HasValue())
					throw new CommandParsingException(m_App, "A monopod mount needs the monopod height.");
				MonopodHeight = ParseDouble(m_MonopodHeightOption);
			}
			else if (MountType == MountType.Custom)
			{
				ScannerOffset = new GeoXYZDataPoint(ParseDouble(m_XOffsetOption), ParseDouble(m_YOffsetOption), ParseDouble(m_ZOffsetOption));
			}
		}

		/// <summary>
		/// True when both give the same scanner, mount, height and offsets.
		/// </summary>
		public bool DoesTheSameAs(MountDetails other)
		{
			if (other == null)
				return false;
			return ScannerType == other.ScannerType && MountType == other.MountType && MonopodHeight == other.MonopodHeight
				&& (ScannerOffset?.X ?? 0) == (other.ScannerOffset?.X ?? 0)
				&& (ScannerOffset?.Y ?? 0) == (other.ScannerOffset?.Y ?? 0)
				&& (ScannerOffset?.Z ?? 0) == (other.ScannerOffset?.Z ?? 0);
		}

		private void AddOptions(CommandLineApplication app, string of, string valueNamePrefix, string longSwitchPrefix,
			string scannerTypeShortSwitch, string mountTypeShortSwitch, string monopodHeightShortSwitch, string xOffsetShortSwitch, string yOffsetShortSwitch, string zOffsetShortSwitch)
		{
			m_App = app;
			string Long(string name) => string.IsNullOrEmpty(longSwitchPrefix) ? name : longSwitchPrefix + char.ToUpperInvariant(name[0]) + name.Substring(1);

			m_ScannerTypeOption = app.Option($"{scannerTypeShortSwitch}|--{Long("scannerType")} <{valueNamePrefix}ScannerType>",
				$"[Optional]: Scanner type{of}.", CommandOptionType.SingleValue)
				.Accepts(v => v.Values(true, Enum.GetNames(typeof(ScannerType))));
			m_MountTypeOption = app.Option($"{mountTypeShortSwitch}|--{Long("mountType")} <{valueNamePrefix}MountType>",
				$"[Optional]: Mount type{of}. Default {DefaultMountType}.", CommandOptionType.SingleValue)
				.Accepts(v => v.Values(true, Enum.GetNames(typeof(MountType))));
			m_MonopodHeightOption = app.Option($"{monopodHeightShortSwitch}|--{Long("monopodHeight")} <{valueNamePrefix}MonopodHeight>",
				$"[Optional]: Monopod height (m){of}; needed for the Monopod mount.", CommandOptionType.SingleValue);
			m_XOffsetOption = app.Option($"{xOffsetShortSwitch}|--{Long("xOffset")} <{valueNamePrefix}XOffset>",
				$"[Optional]: Custom mount X offset (m){of}.", CommandOptionType.SingleValue);
			m_YOffsetOption = app.Option($"{yOffsetShortSwitch}|--{Long("yOffset")} <{valueNamePrefix}YOffset>",
				$"[Optional]: Custom mount Y offset (m){of}.", CommandOptionType.SingleValue);
			m_ZOffsetOption = app.Option($"{zOffsetShortSwitch}|--{Long("zOffset")} <{valueNamePrefix}ZOffset>",
				$"[Optional]: Custom mount Z offset (m){of}.", CommandOptionType.SingleValue);
		}

		private ScannerType ParseScannerType(string value) => ParseEnum<ScannerType>(value, "scanner type");

		private T ParseEnum<T>(string value, string name) where T : struct
		{
			if (Enum.TryParse(value, true, out T result))
				return result;
			throw new CommandParsingException(m_App, $"Unknown {name}: {value}");
		}

		private double ParseDouble(CommandOption option)
		{
			if (option == null || !option.HasValue())
				return 0;
			if (!double.TryParse(option.Value(), NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
				throw new CommandParsingException(m_App, $"Not a number for --{option.LongName}: {option.Value()}");
			return value;
		}
	}
}
