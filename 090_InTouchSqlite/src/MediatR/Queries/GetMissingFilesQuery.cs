/*
 * Finds which manifest files are not yet held in the files repository. The query carries the
 * manifest's file list. The handler keeps each file whose FunctionalHash differs from the Hash of
 * every file in IFilesRepository.Files.
 */
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Files;
using System.Collections.Generic;
using System.Linq;

namespace InTouch.Sqlite.MediatR.Queries
{
    public class GetMissingFilesQuery : IQuery<IEnumerable<ManifestFile>>
    {
        public IEnumerable<ManifestFile> ManifestFiles { get; }

        public GetMissingFilesQuery(IEnumerable<ManifestFile> manifestFiles) => ManifestFiles = manifestFiles;
    }

    public class GetMissingFilesQueryHandler : IQueryHandler<GetMissingFilesQuery, IEnumerable<ManifestFile>>
    {
        private readonly IFilesRepository _repository;

        public GetMissingFilesQueryHandler(IFilesRepository repository) => _repository = repository;

        public async System.Threading.Tasks.Task<IEnumerable<ManifestFile>> Handle(GetMissingFilesQuery payload, System.Threading.CancellationToken cancellationToken)
        {
            // Only the reference returned by Files is captured here. The comparison itself runs
            // later, when the caller enumerates the result.
            var filesInRepository = _repository.Files;
            // The Where is lazy and rescans filesInRepository for every manifest file, so the cost
            // is manifest count times repository count. An empty repository returns every manifest
            // file. For example, manifest hashes {A, B} against repository {B} yields only A.
            return await System.Threading.Tasks.Task.FromResult(
                payload
                    .ManifestFiles
                    .Where(
                        file => filesInRepository.All(
                            repoFile => repoFile.Hash != file.FunctionalHash)
                )
            );
        }
    }
}
