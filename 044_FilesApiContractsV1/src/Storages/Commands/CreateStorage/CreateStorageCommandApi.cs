/*
 * Name and region strings, both null until assigned.
 */
namespace Files.Api.Contracts.V1.Storages.Commands.CreateStorage
{
    public class CreateStorageCommandApi
    {
        public string Name { get; set; }

        public string Region { get; set; }
    }
}
