using Files.Api.Contracts.V1.FileContexts.Commands.CreateFileContext;
using Files.Api.Sdk;
using Files.Api.Sdk.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Files.Sdk.Tests;

[Collection(FilesApiServerCollection.Name)]
public class FilesApiSdkTests
{
    private readonly FilesApiServerFixture _fixture;

    public FilesApiSdkTests(FilesApiServerFixture fixture) => _fixture = fixture;

    private IFilesSdkClient Client()
    {
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(_fixture.Settings()).Build();
        var provider = new ServiceCollection().AddFilesApiSdk(configuration).BuildServiceProvider();
        return provider.GetRequiredService<IFilesSdkClient>();
    }

    [Fact]
    public async Task Refit_client_with_a_client_credentials_token_returns_the_dto()
    {
        var client = Client();
        var id = Guid.NewGuid();

        var created = await client.FilesContext.CreateAsync(new CreateFileContextCommandApi { Id = id, Name = "fonts" });
        var read = await client.FilesContext.GetByIdAsync(id);

        Assert.True(created.IsSuccessStatusCode);
        Assert.Equal(id, read.Content!.Id);
        Assert.Equal("fonts", read.Content.Name);
    }

}
