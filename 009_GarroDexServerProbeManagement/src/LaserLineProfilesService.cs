/*
 * Serves laser-line probe profiles as DTOs and uses AutoMapper to convert between those DTOs and
 * the repository's entities. Every lookup calls the repository's GetProfiles for a serial number
 * and model, then filters by Id in memory. Adding a profile maps the DTO to a new entity and saves
 * it. Updating and deleting first find the stored entity and throw ArgumentException when no match
 * exists, while GetProfileById returns null in that case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;

namespace GarroDex.Server.ProbeManagement
{
    internal class LaserLineProfilesService : ILaserLineProfilesService
    {
        private readonly ILaserLineProfilesRepository _repository;
        private readonly IMapper _mapper;

        public LaserLineProfilesService(ILaserLineProfilesRepository repository, IMapper mapper)
        {
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        public IEnumerable<LaserLineProbeProfileDto> GetProfilesByModel(long serialNumber, LaserLineProbeModel model)
        {
            var profiles = _repository.GetProfiles(serialNumber, model);

            return _mapper.Map<IEnumerable<LaserLineProbeProfile>, IEnumerable<LaserLineProbeProfileDto>>(profiles);
        }

        public void AddProfile(long serialNumber, LaserLineProbeProfileDto profileDto)
        {
            if (profileDto == null)
            {
                throw new ArgumentNullException(nameof(profileDto));
            }

            var profile = _mapper.Map<LaserLineProbeProfile>(profileDto);

            _repository.SaveProfile(serialNumber, profile);
        }

        public LaserLineProbeProfileDto GetProfileById(long serialNumber, LaserLineProbeModel model, long id)
        {
            // The first profile with a matching Id is returned, so if two profiles share an id the
            // later one is never seen.
            var profile = _repository.GetProfiles(serialNumber, model).FirstOrDefault(x => x.Id == id);

            if (profile == null)
            {
                return null;
            }

            return _mapper.Map<LaserLineProbeProfileDto>(profile);
        }

        public void UpdateProfile(long serialNumber, LaserLineProbeProfileDto profileDto)
        {
            if (profileDto == null)
            {
                throw new ArgumentNullException(nameof(profileDto), "Profile cannot be null");
            }

            // The search is narrowed by the DTO's own Model, so a DTO whose Model differs from the
            // stored profile's Model is reported as not found.
            var profile = _repository
                .GetProfiles(serialNumber, profileDto.Model)
                .FirstOrDefault(x => x.Id == profileDto.Id);

            if (profile == null)
            {
                throw new ArgumentException($"Profile with id {profileDto.Id} not found", nameof(profileDto));
            }

            // DTO values are copied onto the existing entity instance. That same instance, not a
            // new one, is then handed to the repository.
            _mapper.Map(profileDto, profile);

            _repository.UpdateProfile(serialNumber, profile);
        }

        public void DeleteProfile(long serialNumber, LaserLineProbeModel model, long id)
        {
            var profile = _repository.GetProfiles(serialNumber, model).FirstOrDefault(x => x.Id == id);
            if (profile == null)
            {
                throw new ArgumentException($"Profile with {id} does not exist");
            }

            _repository.DeleteProfile(serialNumber, profile);
        }
    }
}
