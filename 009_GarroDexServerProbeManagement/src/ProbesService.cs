/*
 * Manages the probes and compensation settings held by an arm record, which is looked up by a
 * serial number string. Each public method validates its arguments, loads the record through
 * GetGarroDex, and reads or changes probes, compensations, sphere or plane settings on it. Changes
 * are written back by saving the whole record through the repository. A serial with no stored
 * record gets a default one that is saved at once, so even read methods can write. The injected
 * mapper converts between domain objects and DTOs, and laser line probe DTOs are also filled with
 * profiles from the profiles service.
 */
using System;
using System.Linq;
using AutoMapper;

namespace GarroDex.Server.ProbeManagement
{
  internal class ProbesService : IProbesService
  {
    private readonly IGarroDexRepository _farArmRepository;
    private readonly ILaserLineProfilesService _laserLineProfilesService;
    private readonly IMapper _mapper;

    public ProbesService(IGarroDexRepository garroDexRepository,
      ILaserLineProfilesService laserLineProfilesService, IMapper mapper)
    {
      _farArmRepository = garroDexRepository;
      _laserLineProfilesService = laserLineProfilesService;
      _mapper = mapper;
    }

    /// <summary>
    /// Exposes the shared storage directory constant; nothing in this class reads it.
    /// </summary>
    public string ProbesListDirectory { get; } = Constants.StorageDirectory;

    public ProbesListDto GetProbesList(string garroDexSerialNumber)
    {
      garroDexSerialNumber.NullEmptyOrWhiteSpace(nameof(garroDexSerialNumber));

      var serialNumber = GetGarroDex(garroDexSerialNumber);

      // The intelligent group is filtered inline rather than through an extension, and it collects
      // three types (intelligent, custom and SMR probes) into one array.
      return new ProbesListDto
      {
        HardProbes = ToProbeDtoArray(serialNumber.Probes.HardProbes()),
        TouchProbes = ToProbeDtoArray(serialNumber.Probes.TouchProbes()),
        SensorProbes = ToProbeDtoArray(serialNumber.Probes.SensorProbes()),
        IntelligentProbes = ToProbeDtoArray(serialNumber.Probes.Where(
          x => x.Type == ProbeType.IntelligentProbe || x.Type == ProbeType.CustomProbe || x.Type == ProbeType.SmrProbe)),
        LaserLineProbes = ToProbeDtoArray(serialNumber.Probes.LaserLineProbes())
      };
    }

    /// <summary>
    /// Swaps in a freshly built default record instead of removing probes one by one, so the record
    /// handed to the repository holds only what CreateDefaultGarroDex builds for this serial.
    /// </summary>
    public void ClearProbesList(string garroDexSerialNumber)
    {
      garroDexSerialNumber.NullEmptyOrWhiteSpace(nameof(garroDexSerialNumber));

      var serialNumber = CreateDefaultGarroDex(garroDexSerialNumber);
      _farArmRepository.SaveGarroDex(serialNumber);
    }

    public ProbeDto GetProbeById(string garroDexSerialNumber, long id)
    {
      garroDexSerialNumber.NullEmptyOrWhiteSpace(nameof(garroDexSerialNumber));

      // An unknown id yields null rather than an exception, unlike the update and delete methods.
      var probe = GetGarroDex(garroDexSerialNumber).Probes.FindById(id);

      return probe == null ? null : ToProbeDto(probe);
    }

    public ProbeDto GetProbeByName(string garroDexSerialNumber, string name)
    {
      garroDexSerialNumber.NullEmptyOrWhiteSpace(nameof(garroDexSerialNumber));
      name.NullEmptyOrWhiteSpace(nameof(name));

      var probe = GetGarroDex(garroDexSerialNumber).Probes.FindByName(name);

      return probe == null ? null : ToProbeDto(probe);
    }

    public ProbeDto GetProbeBySerialNumber(string garroDexSerialNumber, string serialNumber)
    {
      garroDexSerialNumber.NullEmptyOrWhiteSpace(nameof(garroDexSerialNumber));
      serialNumber.NullEmptyOrWhiteSpace(nameof(serialNumber));

      var probe = GetGarroDex(garroDexSerialNumber).Probes.FindBySerialNumber(serialNumber);

      return probe == null ? null : ToProbeDto(probe);
    }

    public void AddProbe(string garroDexSerialNumber, ProbeDto probeDto)
    {
      garroDexSerialNumber.NullEmptyOrWhiteSpace(nameof(garroDexSerialNumber));
      probeDto.Null(nameof(probeDto));

      var serialNumber = GetGarroDex(garroDexSerialNumber);
      var newProbe = ToProbe(probeDto);

      // Compensations from the DTO are mapped and attached before the probe joins the record, so
      // they go out in the same save.
      foreach (var compensationDto in probeDto.Compensations)
      {
        var compensation = ToCompensation(compensationDto);
        newProbe.AddCompensation(compensation);
      }

      serialNumber.AddProbe(newProbe);
      _farArmRepository.SaveGarroDex(serialNumber);

      // The id is copied back only after adding and saving, so the caller's DTO carries the id the
      // probe holds at that point.
      probeDto.Id = newProbe.Id;
    }

    public void UpdateProbe(string garroDexSerialNumber, ProbeDto probeDto)
    {
      garroDexSerialNumber.NullEmptyOrWhiteSpace(nameof(garroDexSerialNumber));
      probeDto.Null(nameof(probeDto));

      var serialNumber = GetGarroDex(garroDexSerialNumber);

      var probe = serialNumber.Probes.FindById(probeDto.Id);

      if (probe == null)
        throw new ArgumentException($"Probe with id {probeDto.Id} not found", nameof(probeDto));

      // The mapping goes onto the existing instance, so the probe keeps its concrete class even if
      // the DTO's Type says otherwise.
      UpdateFromDto(probe, probeDto);

      _farArmRepository.SaveGarroDex(serialNumber);
    }

    public void DeleteProbe(string garroDexSerialNumber, long probeId)
    {
      garroDexSerialNumber.NullEmptyOrWhiteSpace(nameof(garroDexSerialNumber));

      var serialNumber = GetGarroDex(garroDexSerialNumber);

      // RemoveProbeById reports whether anything was removed, and a false result throws before any
      // save.
      if (!serialNumber.RemoveProbeById(probeId))
        throw new ArgumentException($"Probe with id {probeId} not found", nameof(probeId));

      _farArmRepository.SaveGarroDex(serialNumber);
    }

    public void UpdateFavorite(string garroDexSerialNumber, long probeId, bool isFavorite)
    {
      garroDexSerialNumber.NullEmptyOrWhiteSpace(nameof(garroDexSerialNumber));

      var serialNumber = GetGarroDex(garroDexSerialNumber);
      var probe = serialNumber.Probes.FindById(probeId);

      if (probe == null)
        throw new ArgumentException($"Probe with id {probeId} not found", nameof(probeId));

      probe.IsFavorite = isFavorite;

      _farArmRepository.SaveGarroDex(serialNumber);
    }

    public void UpdateIntelligentProbeAsHardProbe(string garroDexSerialNumber, long probeId, bool enabled)
    {
      garroDexSerialNumber.NullEmptyOrWhiteSpace(nameof(garroDexSerialNumber));

      // The family check uses only the serial string and runs before GetGarroDex, so a rejected
      // call never creates a default record.
      if (garroDexSerialNumber.IsQuantumSeries() || 
        garroDexSerialNumber.IsQuantumMax() || 
        garroDexSerialNumber.IsQuantumX())
        throw new InvalidOperationException(
          "Intelligent probe as hard probe is not support on Quantum, Quantum Max and Quantum Max X Series. This feature is only supported on Edge and Legacy arms that have i-Probe support.");

      var serialNumber = GetGarroDex(garroDexSerialNumber);
      var probe = serialNumber.Probes.FindById(probeId);

      if (probe == null)
        throw new ArgumentException($"Intelligent probe with id {probeId} not found", nameof(probeId));

      // Only IntelligentProbe instances accept the flag. Custom and SMR probes are listed with
      // intelligent probes but are rejected here unless they are instances of that class.
      if (!(probe is IntelligentProbe intelligentProbe))
        throw new InvalidOperationException(
          $"Probe type {probe.Type} does not have hard probe support. Probe must be of type {ProbeType.IntelligentProbe}");

      intelligentProbe.AsHardProbe = enabled;

      _farArmRepository.SaveGarroDex(serialNumber);
    }

    public void UpdateAuxiliarySwitch(string garroDexSerialNumber, long probeId, bool enabled)
    {
      garroDexSerialNumber.NullEmptyOrWhiteSpace(nameof(garroDexSerialNumber));

      var serialNumber = GetGarroDex(garroDexSerialNumber);
      var probe = serialNumber.Probes.FindById(probeId);

      if (probe == null)
        throw new ArgumentException(
          $"Probe type {ProbeType.TouchProbe} or {ProbeType.SensorProbe} with id {probeId} not found", nameof(probeId));

      // Support is decided by the interface, not by Type, so any probe class implementing
      // IHaveAuxiliarySwitch passes even though the message names only touch and sensor probes.
      if (!(probe is IHaveAuxiliarySwitch switchProbe))
        throw new InvalidOperationException(
          $"Probe type {probe.Type} does not have auxiliary switch support. Probe must be of type {ProbeType.TouchProbe} or {ProbeType.SensorProbe}");

      switchProbe.AuxiliarySwitchEnabled = enabled;

      _farArmRepository.SaveGarroDex(serialNumber);
    }

    public CompensationDto[] GetCompensationLog(string garroDexSerialNumber, long probeId)
    {
      garroDexSerialNumber.NullEmptyOrWhiteSpace(nameof(garroDexSerialNumber));

      var probe = GetGarroDex(garroDexSerialNumber).Probes.FindById(probeId);

      if (probe == null)
        throw new ArgumentException($"Probe with id {probeId} not found", nameof(probeId));

      return ToCompensationDtoArray(probe.Compensations);
    }

    public void AddOrUpdateProbeCompensation(string garroDexSerialNumber, long probeId,
      CompensationDto compensationDto)
    {
      garroDexSerialNumber.NullEmptyOrWhiteSpace(nameof(garroDexSerialNumber));
      compensationDto.Null(nameof(compensationDto));

      var serialNumber = GetGarroDex(garroDexSerialNumber);
      var probe = serialNumber.Probes.FindById(probeId);

      if (probe == null)
        throw new ArgumentException($"Probe with id {probeId} not found", nameof(probeId));

      // An existing compensation is matched by its Date, not its Id. For example, with dates d1
      // and d2 stored, a DTO dated d2 updates the second entry, while any other date adds a new
      // one.
      var compensation = probe.Compensations.FirstOrDefault(x => Equals(x.Date, compensationDto.Date));

      if (compensation == null)
      {
        compensation = ToCompensation(compensationDto);
        probe.AddCompensation(compensation);
      }
      else
      {
        // Fields are copied one by one onto the stored object, and Date is rewritten with the
        // value it was matched on. IsActive is taken from the DTO as sent, and the other
        // compensations' flags are left unchanged, unlike in SetActiveProbeCompensation.
        compensation.X = compensationDto.X;
        compensation.Y = compensationDto.Y;
        compensation.Z = compensationDto.Z;
        compensation.A = compensationDto.A;
        compensation.B = compensationDto.B;
        compensation.C = compensationDto.C;
        compensation.TwoSigma = compensationDto.TwoSigma;
        compensation.MaxError = compensationDto.MaxError;
        compensation.Date = compensationDto.Date;
        compensation.Temperature = compensationDto.Temperature;
        compensation.Passed = compensationDto.Passed;
        compensation.IsActive = compensationDto.IsActive;

        probe.UpdateCompensation(compensation);
      }

      _farArmRepository.SaveGarroDex(serialNumber);
    }

    public void SetActiveProbeCompensation(string garroDexSerialNumber, long probeId, long compensationId)
    {
      garroDexSerialNumber.NullEmptyOrWhiteSpace(nameof(garroDexSerialNumber));

      var serialNumber = GetGarroDex(garroDexSerialNumber);
      var probe = serialNumber.Probes.FindById(probeId);

      if (probe == null)
        throw new ArgumentException($"Probe with id {probeId} not found", nameof(probeId));

      // The lookup happens before any flag changes, so a missing id throws with the current active
      // compensation intact.
      var compensation = probe.Compensations.FirstOrDefault(x => x.Id.Equals(compensationId));

      if (compensation == null)
        throw new ArgumentException($"Compensation with id {compensationId} not found", nameof(compensationId));

      // Clearing every active flag first leaves exactly one active entry. For example, with id 1
      // active and id 2 inactive, requesting 2 turns 1 off and 2 on; requesting an already active
      // id clears it and sets it again.
      foreach (var comp in probe.Compensations.Where(x => x.IsActive))
        comp.IsActive = false;

      compensation.IsActive = true;

      _farArmRepository.SaveGarroDex(serialNumber);
    }

    public void DeleteProbeCompensation(string garroDexSerialNumber, long probeId, long compensationId)
    {
      garroDexSerialNumber.NullEmptyOrWhiteSpace(nameof(garroDexSerialNumber));

      var serialNumber = GetGarroDex(garroDexSerialNumber);
      var probe = serialNumber.Probes.FindById(probeId);

      if (probe == null)
        throw new ArgumentException($"Probe with id {probeId} not found", nameof(probeId));

      if (!probe.RemoveCompensation(compensationId))
        throw new ArgumentException($"Compensation with id {compensationId} not found", nameof(compensationId));

      _farArmRepository.SaveGarroDex(serialNumber);
    }

    public KnownMasterSphereDto GetKnownMasterSphere(string garroDexSerialNumber)
    {
      garroDexSerialNumber.NullEmptyOrWhiteSpace(nameof(garroDexSerialNumber));

      var serialNumber = GetGarroDex(garroDexSerialNumber);

      return ToKnownMasterSphereDto(serialNumber.SphereCompensationSettings);
    }

    public void SetKnownMasterSphere(string garroDexSerialNumber, KnownMasterSphereDto knownMasterSphere)
    {
      garroDexSerialNumber.NullEmptyOrWhiteSpace(nameof(garroDexSerialNumber));
      knownMasterSphere.Null(nameof(knownMasterSphere));

      var serialNumber = GetGarroDex(garroDexSerialNumber);

      // Only these two values are copied onto the existing settings object; the object itself is
      // not replaced.
      serialNumber.SphereCompensationSettings.UseKnownMasterSphere = knownMasterSphere.UseKnownMasterSphere;
      serialNumber.SphereCompensationSettings.MasterSphereDiameter = knownMasterSphere.MasterSphereDiameter;

      _farArmRepository.SaveGarroDex(serialNumber);
    }

    public PlaneCompensationDto GetPlaneCompensation(string garroDexSerialNumber)
    {
      garroDexSerialNumber.NullEmptyOrWhiteSpace(nameof(garroDexSerialNumber));

      var serialNumber = GetGarroDex(garroDexSerialNumber);

      return ToPlaneCompensationDto(serialNumber.LastPlaneCompensation);
    }

    public void SetPlaneCompensation(string garroDexSerialNumber, PlaneCompensationDto compensationDto)
    {
      garroDexSerialNumber.NullEmptyOrWhiteSpace(nameof(garroDexSerialNumber));
      compensationDto.Null(nameof(compensationDto));

      var serialNumber = GetGarroDex(garroDexSerialNumber);
      var planeCompensation = ToPlaneCompensation(compensationDto);

      // The plane compensation is replaced wholesale by a newly mapped object, so only the most
      // recent one is kept.
      serialNumber.LastPlaneCompensation = planeCompensation;
      _farArmRepository.SaveGarroDex(serialNumber);
    }

    /// <summary>
    /// Every public method loads through here, so a serial seen for the first time ends up with a
    /// saved default record on first use, whatever the call.
    /// </summary>
    private GarroDex GetGarroDex(string serialNumber)
    {
      var garroDex = _farArmRepository.GetGarroDex(serialNumber);

      if (garroDex != null)
        return garroDex;

      // no record in DB matching the serial number
      // create default and save to DB
      garroDex = CreateDefaultGarroDex(serialNumber);
      _farArmRepository.SaveGarroDex(garroDex);

      return garroDex;
    }

    /// <summary>
    /// Default probes depend on the serial's family. Unsupported serials get none, Edge serials get
    /// three read-only hard probes, and legacy serials get those three plus a read-only TP20 touch
    /// probe. Quantum, Quantum Max and Quantum X serials get no default probes.
    /// </summary>
    private GarroDex CreateDefaultGarroDex(string serialNumber)
    {
      var newGarroDex = new GarroDex(serialNumber);

      if (!serialNumber.IsSupportedGarroDex())
        return newGarroDex;

      var isQuantumSeries = serialNumber.IsQuantumSeries();
      var isQuantumMax = serialNumber.IsQuantumMax();
      var isQuantumX = serialNumber.IsQuantumX();
      var isEdge = serialNumber.IsEdge();

      // Legacy means a supported serial that matches none of the four named families.
      var isLegacy = !isQuantumSeries && !isQuantumX && !isQuantumMax && !isEdge;

      if (isEdge || isLegacy)
      {
        // add default probes
        newGarroDex.AddProbe(new HardProbe("3mm Ball Probe")
        {
          Diameter = 3,
          IsReadOnly = true,
          ExpansionCoefficient = 0.0000096
        });
        newGarroDex.AddProbe(new HardProbe("6mm Ball Probe")
        {
          Diameter = 6,
          IsReadOnly = true,
          ExpansionCoefficient = 0.0000096
        });
        // Point Probe sets no Diameter, so it keeps whatever HardProbe gives by default.
        newGarroDex.AddProbe(new HardProbe("Point Probe")
        {
          IsReadOnly = true,
          ExpansionCoefficient = 0.0000096
        });
      }

      if (isLegacy)
        newGarroDex.AddProbe(new TouchProbe("TP20", "DefaultTP")
        {
          IsReadOnly = true,
          ExpansionCoefficient = 0.0000096,
          AuxiliarySwitchEnabled = true,
          DebounceTime = 100,
          MinAssertTime = 1
        });

      return newGarroDex;
    }

    private ProbeDto ToProbeDto(Probe probe)
    {
      var result = _mapper.Map<ProbeDto>(probe);

      if (probe.Type != ProbeType.LaserLineProbe)
        return result;

      // Laser line DTOs are enriched after mapping, by looking up profiles with the serial number
      // and model the mapper placed on the DTO; other types return the mapped DTO unchanged.
      var laserLineProbeProfileDtos = _laserLineProfilesService.GetProfilesByModel(result.LaserLineProbeSerialNumber, result.LaserLineProbeModel);
      result.LaserLineProfiles = _mapper.Map<LaserLineProbeProfileDto[]>(laserLineProbeProfileDtos);

      return result;
    }

    private ProbeDto[] ToProbeDtoArray(System.Collections.Generic.IEnumerable<Probe> probes)
    {
      return probes.Select(ToProbeDto).ToArray();
    }

    private Probe ToProbe(ProbeDto dto)
    {
      // The concrete domain class is chosen from the DTO's Type, and an unknown type throws before
      // anything is added or saved.
      switch (dto.Type)
      {
        case ProbeType.HardProbe:
          return _mapper.Map<HardProbe>(dto);
        case ProbeType.IntelligentProbe:
          return _mapper.Map<IntelligentProbe>(dto);
        case ProbeType.CustomProbe:
          return _mapper.Map<CustomProbe>(dto);
        case ProbeType.TouchProbe:
          return _mapper.Map<TouchProbe>(dto);
        case ProbeType.SensorProbe:
          return _mapper.Map<SensorProbe>(dto);
        case ProbeType.SmrProbe:
          return _mapper.Map<SmrProbe>(dto);
        case ProbeType.LaserLineProbe:
          return _mapper.Map<LaserLineProbe>(dto);
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    private void UpdateFromDto(Probe probe, ProbeDto dto)
    {
      // Cases are tried in order and the first matching pattern wins, so CustomProbe is tested
      // before the others. A probe matching no case is left untouched, and UpdateProbe still saves
      // the record.
      switch (probe)
      {
        case CustomProbe customProbe:
          _mapper.Map(dto, customProbe);
          break;
        case HardProbe hardProbe:
          _mapper.Map(dto, hardProbe);
          break;
        case IntelligentProbe intelligentProbe:
          _mapper.Map(dto, intelligentProbe);
          break;
        case LaserLineProbe laserLineProbe:
          _mapper.Map(dto, laserLineProbe);
          break;
        case SensorProbe sensorProbe:
          _mapper.Map(dto, sensorProbe);
          break;
        case SmrProbe smrProbe:
          _mapper.Map(dto, smrProbe);
          break;
        case TouchProbe touchProbe:
          _mapper.Map(dto, touchProbe);
          break;
      }
    }

    private CompensationDto ToCompensationDto(Compensation compensation)
    {
      return _mapper.Map<CompensationDto>(compensation);
    }

    private Compensation ToCompensation(CompensationDto dto)
    {
      return _mapper.Map<Compensation>(dto);
    }

    private KnownMasterSphereDto ToKnownMasterSphereDto(SphereCompensationSettings sphereCompensationSettings)
    {
      return _mapper.Map<KnownMasterSphereDto>(sphereCompensationSettings);
    }

    private PlaneCompensationDto ToPlaneCompensationDto(PlaneCompensation planeCompensation)
    {
      return _mapper.Map<PlaneCompensationDto>(planeCompensation);
    }

    private PlaneCompensation ToPlaneCompensation(PlaneCompensationDto dto)
    {
      return _mapper.Map<PlaneCompensation>(dto);
    }

    private CompensationDto[] ToCompensationDtoArray(
      System.Collections.Generic.IEnumerable<Compensation> compensations)
    {
      return compensations.Select(ToCompensationDto).ToArray();
    }
  }
}
