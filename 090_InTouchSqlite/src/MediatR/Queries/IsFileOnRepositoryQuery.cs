/*
 * Checks whether a single manifest file is already stored, by asking IFilesRepository.Exists with
 * the file's FileHash.
 */
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Files;

namespace InTouch.Sqlite.MediatR.Queries
{
    public class IsFileOnRepositoryQuery : IQuery<bool>
    {
        public ManifestFile File { get; }

        public IsFileOnRepositoryQuery(ManifestFile file) => File = file;
    }

    public class IsFileOnRepositoryQueryHandler : IQueryHandler<IsFileOnRepositoryQuery, bool>
    {
        private readonly IFilesRepository _filesRepository;

        public IsFileOnRepositoryQueryHandler(IFilesRepository filesRepository) => _filesRepository = filesRepository;

        /// <summary>
        /// This check uses FileHash, while GetMissingFilesQuery compares FunctionalHash against the
        /// repository's Hash. A null File throws NullReferenceException here.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> Handle(IsFileOnRepositoryQuery payload, System.Threading.CancellationToken cancellationToken)
            => await System.Threading.Tasks.Task.FromResult(_filesRepository.Exists(payload.File.FileHash));
    }
}
