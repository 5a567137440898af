/*
 * Tests the probe and laser-line profile services over one temporary directory per test instance.
 * The constructor pairs each legacy XML store with a JSON store on the same directory inside a
 * MigrationStore. The repositories built on these feed a profiles service and a probes service,
 * and the probes service also gets the profiles service. Both services share one AutoMapper
 * mapper. Legacy files written into the directory before the first read are migrated, an arm with
 * no file starts with defaults chosen by its serial prefix, and writes are checked in both
 * formats. Dispose removes the directory.
 */
using AutoMapper;
using GarroDex.Server.ProbeManagement;
using Xunit;

namespace GarroDex.Tests
{
    /// <summary>
    /// The probe-list store as Services wires it (legacy XML migrated to JSON), over a temporary
    /// directory instead of ProgramData.
    /// </summary>
    public sealed class ProbesServiceTests : IDisposable
    {
        /// <summary>
        /// CreateTempSubdirectory makes a new, uniquely named folder, so each test starts with no
        /// probe or settings files.
        /// </summary>
        private readonly string _directory = Directory.CreateTempSubdirectory("garrodex").FullName;
        private readonly IProbesService _service;
        private readonly ILaserLineProfilesService _profiles;

        public ProbesServiceTests()
        {
            var mapper = new MapperConfiguration(cfg => { cfg.AddProfile<ProbesMapperProfile>(); }).CreateMapper();
            // With only the XML file present, reading through this store yields the legacy data
            // and creates the JSON file, and additions go to both files, as the tests below check.
            var repository = new GarroDexRepository(new MigrationStore<Server.ProbeManagement.GarroDex>(
                new LegacyXmlGarroDexStore(_directory), new JsonGarroDexStore(_directory)));
            _profiles = new LaserLineProfilesService(new LaserLineProfilesRepository(new MigrationStore<LaserLineProbeProfiles>(
                new XmlLegacyLaserLineProfilesStore(_directory), new JsonLaserLineProfilesStore(_directory))), mapper);
            _service = new ProbesService(repository, _profiles, mapper);
        }

        public void Dispose() => Directory.Delete(_directory, true);

        /// <summary>
        /// Booleans are 0/1 and Compensation_Date is seconds since the Unix epoch. The third probe
        /// has only a name, and the test expects just one hard probe after migration, so it is
        /// dropped. "1/4" density becomes ScanArmDensity.OneFourth.
        /// </summary>
        private const string LegacyProbeFile = @"<ProbeFile>
  <Use_Known_Master_Sphere>1</Use_Known_Master_Sphere>
  <Master_Sphere_Diameter>50.8</Master_Sphere_Diameter>
  <Plane_Center_X>1</Plane_Center_X><Plane_Center_Y>2</Plane_Center_Y><Plane_Center_Z>3</Plane_Center_Z>
  <Plane_Normal_X>0</Plane_Normal_X><Plane_Normal_Y>0</Plane_Normal_Y><Plane_Normal_Z>1</Plane_Normal_Z>
  <Plane_Two_Sigma>0.01</Plane_Two_Sigma><Plane_Max_Error>0.02</Plane_Max_Error>
  <Probes>
    <Probe type=""Hard_Probe"">
      <Name>6mm Ball Probe</Name><Expansion_Coefficient>0.0000096</Expansion_Coefficient><Diameter>6</Diameter>
      <Picture></Picture><Favorite>1</Favorite><Read_Only>1</Read_Only>
      <Compensations Active_Compensation=""0"">
        <Compensation><X>1.5</X><Y>2</Y><Z>3</Z><A>0</A><B>0</B><C>1</C><Two_Sigma>0.02</Two_Sigma><Max_Error>0.03</Max_Error>
          <Compensation_Date>86400</Compensation_Date><Compensation_Method>Sphere Compensation</Compensation_Method>
          <Points_Taken>10</Points_Taken><Temperature>20.5</Temperature><Active_Compensation>0</Active_Compensation><Passed>1</Passed></Compensation>
        <Compensation><X>1.4</X><Y>2</Y><Z>3</Z><A>0</A><B>0</B><C>1</C><Two_Sigma>0.01</Two_Sigma><Max_Error>0.02</Max_Error>
          <Compensation_Date>172800</Compensation_Date><Compensation_Method>Hole Compensation</Compensation_Method>
          <Points_Taken>10</Points_Taken><Temperature>20.5</Temperature><Active_Compensation>1</Active_Compensation><Passed>1</Passed></Compensation>
      </Compensations>
    </Probe>
    <Probe type=""Laser_Line_Probe"">
      <Name>Scanner</Name><LLP_Serial_Number>1234</LLP_Serial_Number><LLP_Model>V6COLOR</LLP_Model>
      <Expansion_Coefficient>0</Expansion_Coefficient><Scan_Density>1/4</Scan_Density><Scan_Rate>1/2</Scan_Rate>
      <Scan_Algorithm>Automatic - Normal</Scan_Algorithm><Scan_Exposure>400</Scan_Exposure>
      <Range_Finder>1</Range_Finder><High_Accuracy>0</High_Accuracy><LLP_Mode>COLOR_MODE</LLP_Mode>
      <Picture></Picture><Favorite>0</Favorite><Read_Only>0</Read_Only>
    </Probe>
    <Probe type=""Hard_Probe""><Name>Broken</Name></Probe>
  </Probes>
  <IProbes>
    <IProbe><IName>SMR 1.5in</IName><ISerial_Number>S-77</ISerial_Number><Diameter>38.1</Diameter><Custom_IProbe>1</Custom_IProbe>
      <SMR>1</SMR><Expansion_Coefficient>0</Expansion_Coefficient><Favorite>0</Favorite><Read_Only>0</Read_Only></IProbe>
  </IProbes>
</ProbeFile>";

        [Fact]
        public void LegacyXmlProbeFileIsMigratedToJson()
        {
            // The legacy file is named by arm serial plus "Probes6.1.xml".
            File.WriteAllText(Path.Combine(_directory, "E0001Probes6.1.xml"), LegacyProbeFile);

            var list = _service.GetProbesList("E0001");

            var hard = Assert.Single(list.HardProbes);
            Assert.Equal("6mm Ball Probe", hard.Name);
            Assert.Equal(2, hard.Compensations.Length);
            // The second compensation has Active_Compensation 1 and a two-sigma of 0.01.
            Assert.True(hard.Compensations.Single(x => x.IsActive).TwoSigma == 0.01);
            // 172800 s is two days, so the date is 3 January 1970 UTC.
            Assert.Equal(new DateTime(1970, 1, 3, 0, 0, 0, DateTimeKind.Utc), hard.Compensations[1].Date);
            var scanner = Assert.Single(list.LaserLineProbes);
            Assert.Equal(1234, scanner.LaserLineProbeSerialNumber);
            Assert.Equal(LaserLineProbeModel.V6Color, scanner.LaserLineProbeModel);
            Assert.Equal(ScanArmDensity.OneFourth, scanner.ScanDensity);
            Assert.Equal(LaserLineProbeMode.Color, scanner.LaserLineProbeMode);
            Assert.Equal(ProbeType.SmrProbe, Assert.Single(list.IntelligentProbes).Type);
            Assert.True(File.Exists(Path.Combine(_directory, "E0001Probes.json")));

            // With the XML gone, the JSON copy alone holds the same arm.
            File.Delete(Path.Combine(_directory, "E0001Probes6.1.xml"));
            // These reads find no XML file, so every value below comes from the migrated JSON.
            var sphere = _service.GetKnownMasterSphere("E0001");
            var plane = _service.GetPlaneCompensation("E0001");
            var again = _service.GetProbesList("E0001");

            Assert.True(sphere.UseKnownMasterSphere);
            Assert.Equal(50.8, sphere.MasterSphereDiameter);
            Assert.Equal(3, plane.Center.Z);
            // The legacy normal (0, 0, 1) maps to K = 1.
            Assert.Equal(1, plane.Normal.K);
            Assert.Equal(2, Assert.Single(again.HardProbes).Compensations.Length);
            Assert.Equal(LaserLineProbeModel.V6Color, Assert.Single(again.LaserLineProbes).LaserLineProbeModel);
            Assert.Single(again.IntelligentProbes);
        }

        [Fact]
        public void AddedProbeIsSavedInBothFormats()
        {
            var dto = new ProbeDto
            {
                Name = "Star stylus",
                Type = ProbeType.TouchProbe,
                SerialNumber = "TP-9",
                Diameter = 2,
                Compensations = new[] { new CompensationDto { X = 1, TwoSigma = 0.01, IsActive = true, Date = DateTime.UtcNow } }
            };

            _service.AddProbe("C0002", dto);

            Assert.Equal(4, dto.Id); // after the three default hard probes and the TP20
            // The lower-case "tp-9" finds the probe stored as "TP-9", so serial lookup is
            // case-insensitive.
            var stored = _service.GetProbeBySerialNumber("C0002", "tp-9");
            Assert.Equal("Star stylus", stored.Name);
            Assert.Single(stored.Compensations);

            // The legacy file written beside the JSON one reads back on its own.
            var legacy = new LegacyXmlGarroDexStore(_directory).Load("C0002");
            Assert.Contains(legacy.Probes, x => x.Name == "Star stylus" && x.Compensations.Count() == 1);
            // Five legacy probes: the four defaults of a C arm plus the added one.
            Assert.Equal(5, legacy.Probes.Count());
        }

        /// <summary>
        /// The first letter of the serial picks the default set; the count adds hard and touch
        /// probes.
        /// </summary>
        [Theory]
        [InlineData("E100", 3)] // Edge: the three hard probes
        [InlineData("C100", 4)] // legacy: the hard probes and the TP20
        [InlineData("W100", 0)] // Quantum series: none
        [InlineData("B100", 0)] // not a supported arm
        public void UnknownArmStartsWithItsDefaultProbes(string serial, int count)
        {
            var list = _service.GetProbesList(serial);

            Assert.Equal(count, list.HardProbes.Length + list.TouchProbes.Length);
        }

        [Fact]
        public void ClearProbesListDropsUserProbes()
        {
            _service.AddProbe("E200", new ProbeDto { Name = "Mine", Type = ProbeType.HardProbe });

            // Clearing resets the arm to its defaults, so the E arm still has its three hard
            // probes while the user probe is gone.
            _service.ClearProbesList("E200");

            Assert.Null(_service.GetProbeByName("E200", "Mine"));
            Assert.Equal(3, _service.GetProbesList("E200").HardProbes.Length);
        }

        [Fact]
        public void ProbeRulesRejectBadRequests()
        {
            // E300 has no file, so the only probes present are its defaults, and one of them
            // already uses this name.
            Assert.Throws<ProbeNameAlreadyExistsException>(() =>
                _service.AddProbe("E300", new ProbeDto { Name = "point probe", Type = ProbeType.HardProbe }));
            // W arms reject a V5 laser-line probe and any sensor probe.
            Assert.Throws<NotSupportedException>(() =>
                _service.AddProbe("W300", new ProbeDto { Name = "Old", Type = ProbeType.LaserLineProbe, LaserLineProbeModel = LaserLineProbeModel.V5 }));
            Assert.Throws<NotSupportedException>(() =>
                _service.AddProbe("W300", new ProbeDto { Name = "Sensor", Type = ProbeType.SensorProbe, SerialNumber = "S" }));
            // Probe 0 on fresh A and E arms rejects both updates as invalid operations.
            Assert.Throws<InvalidOperationException>(() => _service.UpdateIntelligentProbeAsHardProbe("A300", 0, true));
            Assert.Throws<InvalidOperationException>(() => _service.UpdateAuxiliarySwitch("E300", 0, true));
            // Id 99 does not exist on a fresh E arm.
            Assert.Throws<ArgumentException>(() => _service.DeleteProbe("E300", 99));
            // A whitespace serial is an ArgumentException, and a null serial or probe is an
            // ArgumentNullException.
            Assert.Throws<ArgumentException>(() => _service.GetProbesList(" "));
            Assert.Throws<ArgumentNullException>(() => _service.GetProbesList(null));
            Assert.Throws<ArgumentNullException>(() => _service.AddProbe("E300", null));
        }

        [Fact]
        public void CompensationsAreMatchedByDateAndOneStaysActive()
        {
            // Probe 0 of a fresh E arm is one of its default hard probes, which gets the
            // compensations.
            var date = new DateTime(2024, 5, 1, 0, 0, 0, DateTimeKind.Utc);
            _service.AddOrUpdateProbeCompensation("E400", 0, new CompensationDto { Date = date, TwoSigma = 0.05, IsActive = true });
            _service.AddOrUpdateProbeCompensation("E400", 0, new CompensationDto { Date = date.AddDays(1), TwoSigma = 0.04, IsActive = true });
            // Same date as the first, so it replaces that compensation instead of adding one: the
            // log holds two and that entry has TwoSigma 0.03.
            _service.AddOrUpdateProbeCompensation("E400", 0, new CompensationDto { Date = date, TwoSigma = 0.03, IsActive = false });

            var log = _service.GetCompensationLog("E400", 0);
            Assert.Equal(2, log.Length);
            Assert.Equal(0.03, log.Single(x => x.Date == date).TwoSigma);

            // Activation is by Id, and afterwards only the chosen entry is active.
            _service.SetActiveProbeCompensation("E400", 0, log.Single(x => x.Date == date).Id);
            Assert.Equal(date, _service.GetCompensationLog("E400", 0).Single(x => x.IsActive).Date);

            // log was read before the delete, so deleting its first Id a second time finds nothing
            // and throws.
            _service.DeleteProbeCompensation("E400", 0, log[0].Id);
            Assert.Single(_service.GetCompensationLog("E400", 0));
            Assert.Throws<ArgumentException>(() => _service.DeleteProbeCompensation("E400", 0, log[0].Id));
        }

        [Fact]
        public void LaserLineProfilesAreKeptPerModel()
        {
            // The legacy settings file is named by arm number plus "Settings6.xml".
            File.WriteAllText(Path.Combine(_directory, "55Settings6.xml"), @"<LLPSettingsFile><SettingsList>
  <Settings><Name>Shiny</Name><LLP_Model>V7R</LLP_Model><Scan_Rate>1/1</Scan_Rate><Scan_Density>1/2</Scan_Density>
    <Scan_Algorithm>Automatic - HDR</Scan_Algorithm><Maximum_Exposure>900</Maximum_Exposure><Scan_Exposure>300</Scan_Exposure>
    <Scan_Noise_Threshold>5</Scan_Noise_Threshold><Scan_Width_Threshold>6</Scan_Width_Threshold><Scan_Peak_Threshold>7</Scan_Peak_Threshold>
    <Laser_Intensity>80</Laser_Intensity><Reflection_Filter_Enabled>1</Reflection_Filter_Enabled><Reflection_Filter>2</Reflection_Filter>
    <Movement_Filter_Enabled>0</Movement_Filter_Enabled><Movement_Filter>0.5</Movement_Filter><Current_Setting>1</Current_Setting></Settings>
</SettingsList></LLPSettingsFile>");

            // Profiles are filtered by model, so the migrated V7R profile is absent under V6.
            var migrated = Assert.Single(_profiles.GetProfilesByModel(55, LaserLineProbeModel.V7R));
            Assert.Equal("Shiny", migrated.Name);
            Assert.Equal(ScanArmAlgorithm.AutomaticHdr, migrated.Algorithm);
            Assert.Empty(_profiles.GetProfilesByModel(55, LaserLineProbeModel.V6));

            _profiles.AddProfile(55, new LaserLineProbeProfileDto { Name = "Matte", Model = LaserLineProbeModel.V7R, Exposure = 100 });
            var added = _profiles.GetProfilesByModel(55, LaserLineProbeModel.V7R).Single(x => x.Name == "Matte");
            // The migrated profile holds Id 0, so the next profile added for this model gets 1.
            Assert.Equal(1, added.Id);

            added.Exposure = 150;
            // UpdateProfile stores the changed exposure, and the read by Id confirms it.
            _profiles.UpdateProfile(55, added);
            Assert.Equal(150, _profiles.GetProfileById(55, LaserLineProbeModel.V7R, 1).Exposure);

            // Deletes the migrated profile with Id 0; a second delete of it throws, as does an
            // update to the unknown Id 9.
            _profiles.DeleteProfile(55, LaserLineProbeModel.V7R, 0);
            Assert.Null(_profiles.GetProfileById(55, LaserLineProbeModel.V7R, 0));
            Assert.Throws<ArgumentException>(() => _profiles.DeleteProfile(55, LaserLineProbeModel.V7R, 0));
            Assert.Throws<ArgumentException>(() => _profiles.UpdateProfile(55, new LaserLineProbeProfileDto { Id = 9, Model = LaserLineProbeModel.V7R }));
            // The legacy settings file keeps step with the JSON one.
            Assert.Contains("Matte", File.ReadAllText(Path.Combine(_directory, "55Settings6.xml")));
        }
    }
}
