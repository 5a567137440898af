/*
 * Process-wide access point that builds the probe services once in a static constructor. It
 * creates the AutoMapper configuration, then two storage chains: GarroDex data and laser-line
 * profiles each load from JSON, fall back to legacy files and migrate them. The resulting
 * repositories are wired into the services. The Initialize methods replace the stored instances
 * afterward, and the getters return whatever is current.
 */
using AutoMapper;

namespace GarroDex.Server.ProbeManagement
{
    public static class Services
    {
        private static IProbesService _probesService;
        private static ILaserLineProfilesService _laserLineProfilesService;
        private static IMapper _mapper;

        static Services()
        {
            _mapper = new MapperConfiguration(cfg => { cfg.AddProfile<ProbesMapperProfile>(); }).CreateMapper();
            
            var directory = Constants.StorageDirectory;
            var jsonStorage = new JsonGarroDexStore(directory);
            // The legacy XML store is the source and JSON is the target, so loads prefer JSON and
            // copy legacy data into it the first time an id is read.
            var repository = new GarroDexRepository(new MigrationStore<GarroDex>(new LegacyXmlGarroDexStore(directory), jsonStorage));
            
            var laserLineTxtStore = new XmlLegacyLaserLineProfilesStore(directory);
            var laserLineJsonStore = new JsonLaserLineProfilesStore(directory);
            var laserLineProfilesRepository = new LaserLineProfilesRepository(new MigrationStore<LaserLineProbeProfiles>(laserLineTxtStore, laserLineJsonStore));
            _laserLineProfilesService = new LaserLineProfilesService(laserLineProfilesRepository, _mapper);

            // The probes service receives the same laser-line service instance that
            // GetLaserLineProfilesService returns at this point.
            _probesService = new ProbesService(repository, _laserLineProfilesService, _mapper);
        }

        public static void InitializeMapper(IMapper mapper)
        {
            Guard.Null(mapper, nameof(mapper));
            // Only the field changes. The services already built in the static constructor keep
            // the mapper they were given.
            _mapper = mapper;
        }

        public static void InitializeProbesService(IProbesService probesService)
        {
            Guard.Null(probesService, nameof(probesService));
            _probesService = probesService;
        }

        /// <summary>
        /// Despite its name, this overload replaces the laser-line profiles service. The probes
        /// service keeps the instance it was constructed with.
        /// </summary>
        public static void InitializeProbesService(ILaserLineProfilesService laserLineProfilesService)
        {
            Guard.Null(laserLineProfilesService, nameof(laserLineProfilesService));
            _laserLineProfilesService = laserLineProfilesService;
        }

        public static IProbesService GetProbesService()
        {
            return _probesService;
        }

        public static ILaserLineProfilesService GetLaserLineProfilesService()
        {
            return _laserLineProfilesService;
        }
    }
}
