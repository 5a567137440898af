/*
 * Holds one arm's probe list and its sphere and plane compensation settings, keyed by the arm's
 * serial number, and converts them to and from JSON and an XML probe file. Every probe enters the
 * list through AddProbe, which runs the serial-number-dependent checks in ValidateProbe and then
 * assigns the next id, so probes restored from either format are revalidated and renumbered in
 * load order. JSON goes through the private _probesFromSerialization list, which is filled just
 * before serializing and drained into AddProbe right after deserializing. The XML reader parses
 * the ProbeFile element with XPath. A probe that fails to parse or validate is written to the
 * console and dropped, and the load continues.
 */
namespace GarroDex.Server.ProbeManagement
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using System.Xml.XPath;
    using global::GarroDex.Server.Math;
    using Newtonsoft.Json;

    /// <summary>
    /// Implements IXmlSerializable by hand, so the probe file layout, with its separate Probes and
    /// IProbes sections, is written and read explicitly member by member.
    /// </summary>
    internal class GarroDex : IXmlSerializable
    {
        /// <summary>
        /// The constructor assigns a fresh settings object through the property, and the setter
        /// ignores null, so ReadSphere and WriteXml can use SphereCompensationSettings' members
        /// directly.
        /// </summary>
        public GarroDex(string serialNumber)
        {
            SerialNumber = serialNumber;
            SphereCompensationSettings = new SphereCompensationSettings();
        }

        public string SerialNumber { get; }
        /// <summary>
        /// Stays null until a caller sets it or ReadPlaneCompensation finds all eight plane values;
        /// while it is null, WriteXml writes no plane elements.
        /// </summary>
        public PlaneCompensation LastPlaneCompensation { get; set; }

        private SphereCompensationSettings _sphereCompensationSettings;
        public SphereCompensationSettings SphereCompensationSettings
        {
            get { return _sphereCompensationSettings; }
            set
            {
                // A null assignment is dropped silently and the current settings stay in place.
                if (value == null)
                    return;
                _sphereCompensationSettings = value;
            }
        }

        /// <summary>
        /// Only this private list reaches JSON, under the name probes, while the live list is
        /// _probes; outside a serialize or deserialize pass it is left empty.
        /// </summary>
        [JsonProperty("probes", Order = 100)]
        [JsonConverter(typeof(ProbesJsonConverter))]
        private List<Probe> _probesFromSerialization = new List<Probe>();

        /// <summary>
        /// The live probe list, exposed as an IEnumerable through Probes; additions go through
        /// AddProbe, so names stay unique and ids follow its numbering.
        /// </summary>
        private readonly List<Probe> _probes = new List<Probe>();
        [JsonIgnore]
        public IEnumerable<Probe> Probes => _probes.AsEnumerable();

        /// <summary>
        /// Validation runs before the id is set, so a rejected probe keeps its old id and the list
        /// is untouched. The new id is one above the current maximum, not the count: with ids 0, 1
        /// and 4 the next is 5, and a removed id comes back only if it was the maximum. Any id the
        /// probe already carried is overwritten.
        /// </summary>
        public void AddProbe(Probe probe)
        {
            ValidateProbe(probe);

            probe.Id = _probes.Any()
                ? _probes.Select(x => x.Id).Max() + 1
                : 0;

            _probes.Add(probe);
        }

        /// <summary>
        /// Returns false when the probe is not in the list.
        /// </summary>
        public bool RemoveProbe(Probe probe) => _probes.Remove(probe);

        public bool RemoveProbeById(long probeId)
        {
            // When no id matches, FirstOrDefault yields null and Remove returns false, because
            // AddProbe cannot add a null probe, so an unknown id is reported rather than thrown.
            var probe = _probes.FirstOrDefault(x => x.Id.Equals(probeId));
            return _probes.Remove(probe);
        }

        /// <summary>
        /// The rules depend on the arm family tested on SerialNumber, and they throw
        /// NotSupportedException or ProbeNameAlreadyExistsException. The three family blocks are
        /// separate ifs, so a serial number that passes more than one test gets the rules of each
        /// matching block.
        /// </summary>
        private void ValidateProbe(Probe probe)
        {
            var isEdgeArm = SerialNumber.IsEdge();
            var isGarroDexSeries = SerialNumber.IsQuantumSeries();
            var isGarroDexMax = SerialNumber.IsQuantumMax();
            var isGarroDexX = SerialNumber.IsQuantumX();

            // Quantum series, Max and X arms share one rule set: custom and sensor probe types,
            // the legacy touch probe marked by the serial number DefaultTP, and laser line models
            // Undefined, V2, V3, V4 and V5 are refused.
            if (isGarroDexSeries || isGarroDexMax || isGarroDexX)
            {
                if (probe.Type == ProbeType.CustomProbe || probe.Type == ProbeType.SensorProbe)
                    throw new NotSupportedException($"{probe.Type} is not supported on Quantum and Quantum Max Series.");


                if (probe is TouchProbe touchProbe)
                {
                    // The comparison ignores case under the current culture, so a serial number
                    // such as defaulttp is refused as well.
                    if (String.Compare(touchProbe.SerialNumber, "DefaultTP", StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        throw new NotSupportedException($"Legacy TouchProbe is not supported on Quantum and Quantum Max Series.");

                    }
                }

                if (probe is LaserLineProbe laserLineProbe)
                {
                    if (laserLineProbe.Model == LaserLineProbeModel.Undefined ||
                        laserLineProbe.Model == LaserLineProbeModel.V2 ||
                        laserLineProbe.Model == LaserLineProbeModel.V3 ||
                        laserLineProbe.Model == LaserLineProbeModel.V4 ||
                        laserLineProbe.Model == LaserLineProbeModel.V5)
                    {
                        throw new NotSupportedException($"{laserLineProbe.Model} Laser Line Probe is not supported on Quantum and Quantum Max Series.");
                    }
                }
            }

            // EDGE arms take any probe type; of laser line models they refuse only Undefined, V2
            // and V3.
            if (isEdgeArm)
            {
                if (probe is LaserLineProbe laserLineProbe)
                {
                    if (laserLineProbe.Model == LaserLineProbeModel.Undefined ||
                        laserLineProbe.Model == LaserLineProbeModel.V2 ||
                        laserLineProbe.Model == LaserLineProbeModel.V3)
                    {
                        throw new NotSupportedException($"{laserLineProbe.Model} Laser Line Probe is not supported on EDGE.");
                    }
                }
            }

            // Arms that match none of the family tests refuse the newer laser line models listed
            // here (V4, V5 and the V6 and V7 variants), while Undefined, V2 and V3 pass.
            if (!isGarroDexSeries && !isGarroDexX && !isGarroDexMax && !isEdgeArm)
            {
                if (probe is LaserLineProbe laserLineProbe)
                {
                    if (laserLineProbe.Model == LaserLineProbeModel.V4 ||
                        laserLineProbe.Model == LaserLineProbeModel.V5 ||
                        laserLineProbe.Model == LaserLineProbeModel.V6 ||
                        laserLineProbe.Model == LaserLineProbeModel.V6DS ||
                        laserLineProbe.Model == LaserLineProbeModel.V6SD ||
                        laserLineProbe.Model == LaserLineProbeModel.V6Color ||
                        laserLineProbe.Model == LaserLineProbeModel.V7R ||
                        laserLineProbe.Model == LaserLineProbeModel.V7P ||
                        laserLineProbe.Model == LaserLineProbeModel.V7S ||
                        laserLineProbe.Model == LaserLineProbeModel.V7E)
                    {
                        throw new NotSupportedException($"{laserLineProbe.Model} Laser Line Probe is not supported on legacy GarroDex.");
                    }
                }
            }

            // This check applies to every family and compares with invariant culture ignoring
            // case, so Point Probe and point probe clash. It looks only at the live list, so
            // during OnDeserialized or an XML read the first probe with a given name wins, and
            // later ones are logged and dropped.
            if (_probes.Any(x => x.Name.Equals(probe.Name, StringComparison.InvariantCultureIgnoreCase)))
            {
                throw new ProbeNameAlreadyExistsException(message: "Probe with name " + probe.Name + " already exists.");
            }
        }

        /// <summary>
        /// Json.NET calls this before writing; the staging list is cleared and refilled from
        /// _probes, so repeated serializations reflect the current list without duplicating
        /// entries.
        /// </summary>
        [OnSerializing]
        private void OnSerializingMethod(StreamingContext context)
        {
            _probesFromSerialization.Clear();
            _probesFromSerialization.AddRange(_probes);
        }

        /// <summary>
        /// After Json.NET fills the staging list, each probe is re-added through AddProbe, so it
        /// passes the same validation and gets a fresh sequential id. A probe that fails is printed
        /// and skipped, and one bad entry does not stop the rest from loading.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            foreach (var probe in _probesFromSerialization)
            {
                try
                {
                    AddProbe(probe);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }

            // Clearing leaves _probes as the only list holding the loaded probes.
            _probesFromSerialization.Clear();
        }

        #region IXmlSerializable implementation
        /// <summary>
        /// No schema is supplied, and returning null is what the IXmlSerializable contract expects
        /// here.
        /// </summary>
        XmlSchema IXmlSerializable.GetSchema() => null;

        /// <summary>
        /// Reads only when the reader's current content is a ProbeFile element; otherwise it
        /// returns without consuming anything. ReadOuterXml copies the whole element and moves the
        /// reader past it. Loaded probes are added to any already in the list rather than replacing
        /// them.
        /// </summary>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // Read the content of the first ProbeFile node.
            if (reader.MoveToContent() != XmlNodeType.Element ||
                reader.LocalName != "ProbeFile") return;

            var probeFileContent = reader.ReadOuterXml();

            // Use an XPATH navigator to read the content.
            var doc = new XmlDocument();
            // The copy is parsed into its own document, so the XPath expressions below can start
            // at ProbeFile from the document root.
            doc.LoadXml(probeFileContent);
            var navigator = doc.CreateNavigator();

            // The order of the probe readers matters: AddProbe numbers probes as they arrive and
            // rejects later duplicate names, so Probes entries take the low ids and win name
            // clashes over IProbes entries.
            ReadSphere(navigator);
            ReadPlaneCompensation(navigator);
            ReadProbes(navigator);
            ReadIntelligentProbes(navigator);
        }

        /// <summary>
        /// Writes only the content of the caller's enclosing element, not a ProbeFile root of its
        /// own. Booleans are written as 0 or 1 and numbers with invariant culture, which the typed
        /// XPath reads in ReadXml (ValueAsBoolean, ValueAsDouble) parse back in any locale.
        /// </summary>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            if (SphereCompensationSettings != null)
            {
                writer.WriteElementString("Use_Known_Master_Sphere", Convert.ToInt32(SphereCompensationSettings.UseKnownMasterSphere).ToString());
                writer.WriteElementString("Master_Sphere_Diameter", SphereCompensationSettings.MasterSphereDiameter.ToString(CultureInfo.InvariantCulture));
            }

            if (LastPlaneCompensation != null)
            {
                // The normal's I, J and K components are stored under the _X, _Y and _Z names,
                // matching what ReadPlaneCompensation reads back into the vector.
                writer.WriteElementString("Plane_Center_X", LastPlaneCompensation.Center.X.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString("Plane_Center_Y", LastPlaneCompensation.Center.Y.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString("Plane_Center_Z", LastPlaneCompensation.Center.Z.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString("Plane_Normal_X", LastPlaneCompensation.Normal.I.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString("Plane_Normal_Y", LastPlaneCompensation.Normal.J.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString("Plane_Normal_Z", LastPlaneCompensation.Normal.K.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString("Plane_Two_Sigma", LastPlaneCompensation.TwoSigma.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString("Plane_Max_Error", LastPlaneCompensation.MaxError.ToString(CultureInfo.InvariantCulture));
            }

            writer.WriteStartElement("Probes");
            // This filter and the one for IProbes are exact complements, so every probe is written
            // once, into exactly one of the two sections.
            var forHardProbe = _probes.Where(x => x.Type != ProbeType.IntelligentProbe && x.Type != ProbeType.CustomProbe && x.Type != ProbeType.SmrProbe);
            foreach (var probe in forHardProbe)
            {
                writer.WriteStartElement("Probe");
                // Since classes that implement IXmlSerializable cannot easily support inheritance,
                // we'll write each type of probe separately but all with the base type Probe.
                ((IXmlSerializable)probe).WriteXml(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteStartElement("IProbes");
            // SMR and custom probes share this section with intelligent probes; on reading, the
            // SMR and Custom_IProbe flags inside each IProbe element decide which class is
            // rebuilt.
            var forIntelligentProbe = _probes.Where(x => x.Type == ProbeType.IntelligentProbe || x.Type == ProbeType.CustomProbe || x.Type == ProbeType.SmrProbe);
            foreach (var probe in forIntelligentProbe)
            {
                writer.WriteStartElement("IProbe");
                // Since classes that implement IXmlSerializable cannot easily support inheritance,
                // we'll write each type of probe separately but all with the base type Probe.
                ((IXmlSerializable)probe).WriteXml(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Unlike the per-probe readers this has no try/catch, so a value that is present but
        /// cannot be parsed throws out of ReadXml.
        /// </summary>
        private void ReadSphere(XPathNavigator xPathNavigator)
        {
            // Read Use_Known_Master_Sphere, default value false.
            var useKnownMasterSphereNavigator = xPathNavigator.SelectSingleNode("ProbeFile/Use_Known_Master_Sphere");
            SphereCompensationSettings.UseKnownMasterSphere = useKnownMasterSphereNavigator != null && useKnownMasterSphereNavigator.ValueAsBoolean;

            // Read Master_Sphere_Diameter, default value 25.4.
            var masterSphereDiameterNavigator = xPathNavigator.SelectSingleNode("ProbeFile/Master_Sphere_Diameter");
            SphereCompensationSettings.MasterSphereDiameter = masterSphereDiameterNavigator != null
                ? masterSphereDiameterNavigator.ValueAsDouble
                : 25.4;
        }

        /// <summary>
        /// A plane is created only when all eight values are present; if any is absent,
        /// LastPlaneCompensation keeps the value it had before the read. A present but unparsable
        /// value throws, as in ReadSphere.
        /// </summary>
        private void ReadPlaneCompensation(XPathNavigator xPathNavigator)
        {
            var planeCompensationCenterX = xPathNavigator.SelectSingleNode("ProbeFile/Plane_Center_X")?.ValueAsDouble;
            var planeCompensationCenterY = xPathNavigator.SelectSingleNode("ProbeFile/Plane_Center_Y")?.ValueAsDouble;
            var planeCompensationCenterZ = xPathNavigator.SelectSingleNode("ProbeFile/Plane_Center_Z")?.ValueAsDouble;
            var planeCompensationNormalX = xPathNavigator.SelectSingleNode("ProbeFile/Plane_Normal_X")?.ValueAsDouble;
            var planeCompensationNormalY = xPathNavigator.SelectSingleNode("ProbeFile/Plane_Normal_Y")?.ValueAsDouble;
            var planeCompensationNormalZ = xPathNavigator.SelectSingleNode("ProbeFile/Plane_Normal_Z")?.ValueAsDouble;
            var planeCompensationTwoSigma = xPathNavigator.SelectSingleNode("ProbeFile/Plane_Two_Sigma")?.ValueAsDouble;
            var planeCompensationMaxError = xPathNavigator.SelectSingleNode("ProbeFile/Plane_Max_Error")?.ValueAsDouble;

            if (planeCompensationCenterX != null &&
                planeCompensationCenterY != null &&
                planeCompensationCenterZ != null &&
                planeCompensationNormalX != null &&
                planeCompensationNormalY != null &&
                planeCompensationNormalZ != null &&
                planeCompensationTwoSigma != null &&
                planeCompensationMaxError != null)
            {
                LastPlaneCompensation = new PlaneCompensation
                {
                    Center = new VelnonorPoint3D(planeCompensationCenterX.Value, planeCompensationCenterY.Value, planeCompensationCenterZ.Value),
                    Normal = new VelnonorVector3D(planeCompensationNormalX.Value, planeCompensationNormalY.Value, planeCompensationNormalZ.Value),
                    TwoSigma = planeCompensationTwoSigma.Value,
                    MaxError = planeCompensationMaxError.Value
                };
            }
        }

        /// <summary>
        /// Dispatches on the type attribute that each probe class writes; an element with any other
        /// type, or none, is skipped silently. Each reader catches its own errors, so one bad probe
        /// does not stop the others.
        /// </summary>
        private void ReadProbes(XPathNavigator xPathNavigator)
        {
            // Read all of the Probe elements individually.
            foreach (XPathNavigator probeNavigator in xPathNavigator.Select("ProbeFile/Probes/Probe"))
                switch (probeNavigator.GetAttribute("type", string.Empty))
                {
                    case "Hard_Probe":
                        ReadHardProbes(probeNavigator);
                        break;
                    case "Touch_Probe":
                        ReadTouchProbes(probeNavigator);
                        break;
                    case "Sensor_Probe":
                        ReadSensorProbes(probeNavigator);
                        break;
                    case "Laser_Line_Probe":
                        ReadLaserLineProbes(probeNavigator);
                        break;
                }
        }

        /// <summary>
        /// Every element here is required: a missing node makes SelectSingleNode return null and
        /// the access throw, and the catch logs it and drops this probe. AddProbe's validation
        /// failures are handled the same way. A blank Picture becomes a null Image, and the file's
        /// Expansion_Coefficient replaces the HardProbe constructor's default.
        /// </summary>
        private void ReadHardProbes(XPathNavigator hardProbe)
        {
            try
            {
                var name = hardProbe.SelectSingleNode("Name").Value;
                var picture = hardProbe.SelectSingleNode("Picture").Value;

                var probe = new HardProbe(name)
                {
                    ExpansionCoefficient = hardProbe.SelectSingleNode("Expansion_Coefficient").ValueAsDouble,
                    Diameter = hardProbe.SelectSingleNode("Diameter").ValueAsDouble,
                    Image = string.IsNullOrWhiteSpace(picture) ? (string)null : picture,
                    IsFavorite = hardProbe.SelectSingleNode("Favorite").ValueAsBoolean,
                    IsReadOnly = hardProbe.SelectSingleNode("Read_Only").ValueAsBoolean
                };

                // A compensation that fails to parse is skipped inside ReadCompensations, and the
                // probe is still added.
                ReadCompensations(hardProbe, probe);
                AddProbe(probe);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Follows the same pattern as ReadHardProbes, with the serial number, auxiliary switch and
        /// timing fields added, all of them required. On a Quantum-family arm, a probe whose serial
        /// number is DefaultTP is read in full and then refused by AddProbe.
        /// </summary>
        private void ReadTouchProbes(XPathNavigator touchProbe)
        {
            try
            {
                var name = touchProbe.SelectSingleNode("Name").Value;
                var picture = touchProbe.SelectSingleNode("Picture").Value;
                var serialNumber = touchProbe.SelectSingleNode("Serial_Number").Value;

                var probe = new TouchProbe(name, serialNumber)
                {
                    ExpansionCoefficient = touchProbe.SelectSingleNode("Expansion_Coefficient").ValueAsDouble,
                    Diameter = touchProbe.SelectSingleNode("Diameter").ValueAsDouble,
                    AuxiliarySwitchEnabled = touchProbe.SelectSingleNode("Aux_Switch").ValueAsBoolean,
                    DebounceTime = touchProbe.SelectSingleNode("Debounce_Time").ValueAsLong,
                    MinAssertTime = touchProbe.SelectSingleNode("Min_Assert_Time").ValueAsDouble,
                    Image = string.IsNullOrWhiteSpace(picture) ? (string) null : picture,
                    IsFavorite = touchProbe.SelectSingleNode("Favorite").ValueAsBoolean,
                    IsReadOnly = touchProbe.SelectSingleNode("Read_Only").ValueAsBoolean
                };

                ReadCompensations(touchProbe, probe);
                AddProbe(probe);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Mirrors ReadTouchProbes but reads no Min_Assert_Time. Quantum-family arms refuse sensor
        /// probes, so on those arms every entry ends in a logged NotSupportedException.
        /// </summary>
        private void ReadSensorProbes(XPathNavigator sensorProbe)
        {
            try
            {
                var name = sensorProbe.SelectSingleNode("Name").Value;
                var picture = sensorProbe.SelectSingleNode("Picture").Value;
                var serialNumber = sensorProbe.SelectSingleNode("Serial_Number").Value;

                var probe = new SensorProbe(name, serialNumber)
                {
                    ExpansionCoefficient = sensorProbe.SelectSingleNode("Expansion_Coefficient").ValueAsDouble,
                    Diameter = sensorProbe.SelectSingleNode("Diameter").ValueAsDouble,
                    AuxiliarySwitchEnabled = sensorProbe.SelectSingleNode("Aux_Switch").ValueAsBoolean,
                    DebounceTime = sensorProbe.SelectSingleNode("Debounce_Time").ValueAsLong,
                    Image = string.IsNullOrWhiteSpace(picture) ? (string)null : picture,
                    IsFavorite = sensorProbe.SelectSingleNode("Favorite").ValueAsBoolean,
                    IsReadOnly = sensorProbe.SelectSingleNode("Read_Only").ValueAsBoolean
                };

                ReadCompensations(sensorProbe, probe);
                AddProbe(probe);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// The elements read through ?. are optional and leave their property null when absent: the
        /// noise, peak and width thresholds, Range_Finder_Laser, Color_Mode_Available, LLP_Mode,
        /// Led and Color_Exposure. The others are read unconditionally. The model read here is what
        /// ValidateProbe checks against the arm family.
        /// </summary>
        private void ReadLaserLineProbes(XPathNavigator laserLineProbe)
        {
            try
            {
                var name = laserLineProbe.SelectSingleNode("Name").Value;
                var matrixSerialNumber = laserLineProbe.SelectSingleNode("LLP_Serial_Number").Value;
                var model = laserLineProbe.SelectSingleNode("LLP_Model").ValueAsLaserLineModel();
                var image = laserLineProbe.SelectSingleNode("Picture").Value;
                LaserLineProbe probe;
                probe = new LaserLineProbe(
                    name,
                    matrixSerialNumber,
                    model)
                {
                    ExpansionCoefficient = laserLineProbe.SelectSingleNode("Expansion_Coefficient").ValueAsDouble,
                    ScanDensity = laserLineProbe.SelectSingleNode("Scan_Density").ValueAsScanArmDensity(),
                    ScanRate = laserLineProbe.SelectSingleNode("Scan_Rate").ValueAsScanArmRate(),
                    Algorithm = laserLineProbe.SelectSingleNode("Scan_Algorithm").ValueAsScanArmAlgorithm(),
                    Exposure = laserLineProbe.SelectSingleNode("Scan_Exposure").ValueAsInt,
                    NoiseThreshold = laserLineProbe.SelectSingleNode("Scan_Noise_Threshold") ?.ValueAsInt,
                    PeakThreshold = laserLineProbe.SelectSingleNode("Scan_Peak_Threshold") ?.ValueAsInt,
                    WidthThreshold = laserLineProbe.SelectSingleNode("Scan_Width_Threshold") ?.ValueAsInt,
                    RangeFinderEnabled = laserLineProbe.SelectSingleNode("Range_Finder").ValueAsBoolean,
                    RangeFinderLaserEnabled = laserLineProbe.SelectSingleNode("Range_Finder_Laser") ?.ValueAsBoolean,
                    HighAccuracyEnabled = laserLineProbe.SelectSingleNode("High_Accuracy").ValueAsBoolean,
                    ColorModeAvailable = laserLineProbe.SelectSingleNode("Color_Mode_Available") ?.ValueAsBoolean,
                    Mode = laserLineProbe.SelectSingleNode("LLP_Mode")?.ValueAsLaserLineProbeMode(),
                    LedEnabled = laserLineProbe.SelectSingleNode("Led") ?.ValueAsBoolean,
                    ColorExposure = laserLineProbe.SelectSingleNode("Color_Exposure")?.ValueAsInt,
                    Image = string.IsNullOrWhiteSpace(image) ? (string)null : image,
                    IsFavorite = laserLineProbe.SelectSingleNode("Favorite").ValueAsBoolean,
                    IsReadOnly = laserLineProbe.SelectSingleNode("Read_Only").ValueAsBoolean
                };

                ReadCompensations(laserLineProbe, probe);

                AddProbe(probe);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Each IProbe element has its own try, so a failure drops only that entry. IName,
        /// ISerial_Number, Diameter, Custom_IProbe and SMR are read for every entry, and a missing
        /// one drops it even when its flag would not be used.
        /// </summary>
        private void ReadIntelligentProbes(XPathNavigator xPathNavigator)
        {
            // Read all of the IProbe elements individually.
            foreach (XPathNavigator intelligentProbeNavigator in xPathNavigator.Select("ProbeFile/IProbes/IProbe"))
            {
                try
                {
                    var name = intelligentProbeNavigator.SelectSingleNode("IName").Value;
                    var serialNumber = intelligentProbeNavigator.SelectSingleNode("ISerial_Number").Value;
                    var diameter = intelligentProbeNavigator.SelectSingleNode("Diameter").ValueAsDouble;
                    var useAsCustomIProbe = intelligentProbeNavigator.SelectSingleNode("Custom_IProbe").ValueAsBoolean;

                    Probe probe;
                    // SMR is tested first, so an element with both SMR and Custom_IProbe set
                    // becomes an SmrProbe. Only the plain intelligent branch reads
                    // IProbe_As_Hard_Probe.
                    if (intelligentProbeNavigator.SelectSingleNode("SMR").ValueAsBoolean)
                    {
                        probe = new SmrProbe(name, serialNumber)
                        {
                            Diameter = diameter
                        };
                    }
                    else if (useAsCustomIProbe)
                    {
                        probe = new CustomProbe(name, serialNumber)
                        {
                            Diameter = diameter
                        };
                    }
                    else
                    {
                        probe = new IntelligentProbe(name, serialNumber)
                        {
                            Diameter = diameter,
                            AsHardProbe = intelligentProbeNavigator.SelectSingleNode("IProbe_As_Hard_Probe").ValueAsBoolean
                        };
                    }

                    // Fields shared by all three classes are set once after the branch, through
                    // the base Probe reference.
                    probe.ExpansionCoefficient = intelligentProbeNavigator.SelectSingleNode("Expansion_Coefficient").ValueAsDouble;
                    probe.IsFavorite = intelligentProbeNavigator.SelectSingleNode("Favorite").ValueAsBoolean;
                    probe.IsReadOnly = intelligentProbeNavigator.SelectSingleNode("Read_Only").ValueAsBoolean;

                    ReadCompensations(intelligentProbeNavigator, probe);

                    AddProbe(probe);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// Paths are relative to the probe's own element. Each compensation has its own try, so an
        /// unparsable one is logged and skipped while the probe and its other compensations are
        /// kept. Seat is not read from the file but derived from the probe type: laser line probes
        /// get Seat2, all others Seat1.
        /// </summary>
        private void ReadCompensations(XPathNavigator xPathNavigator, Probe probe)
        {
            // Read the probe "Compensations" node.
            foreach (XPathNavigator compensationNavigator in xPathNavigator.Select("Compensations/Compensation"))
            {
                try
                {
                    var compensation = new Compensation
                    {
                        X = compensationNavigator.SelectSingleNode("X").ValueAsDouble,
                        Y = compensationNavigator.SelectSingleNode("Y").ValueAsDouble,
                        Z = compensationNavigator.SelectSingleNode("Z").ValueAsDouble,
                        A = compensationNavigator.SelectSingleNode("A").ValueAsDouble,
                        B = compensationNavigator.SelectSingleNode("B").ValueAsDouble,
                        C = compensationNavigator.SelectSingleNode("C").ValueAsDouble,
                        TwoSigma = compensationNavigator.SelectSingleNode("Two_Sigma").ValueAsDouble,
                        MaxError = compensationNavigator.SelectSingleNode("Max_Error").ValueAsDouble,
                        Date = compensationNavigator.SelectSingleNode("Compensation_Date").ValueAsUnixDateTime(),
                        Method = compensationNavigator.SelectSingleNode("Compensation_Method").ValueAsCompensationMethod(),
                        PointsTaken = compensationNavigator.SelectSingleNode("Points_Taken").ValueAsInt,
                        Temperature = compensationNavigator.SelectSingleNode("Temperature").ValueAsDouble,
                        IsActive = compensationNavigator.SelectSingleNode("Active_Compensation").ValueAsBoolean,
                        Passed = compensationNavigator.SelectSingleNode("Passed").ValueAsBoolean,
                        Seat = probe.Type == ProbeType.LaserLineProbe ? SeatPosition.Seat2 : SeatPosition.Seat1
                    };

                    probe.AddCompensation(compensation);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        #endregion
    }
}
