using System.Text.Json;
using InTouch.DataServicesV2.Api.Contracts.V1.Builds.Requests;

namespace InTouch.Service.Tests;

/// <summary>
/// The Data Services batch commit request, bound from JSON and written back with the web defaults
/// the SDK and the Data Services stand-in use.
/// </summary>
public class CommitBuildManifestsRequestTests
{
    [Fact]
    public void Each_manifest_of_a_batch_keeps_its_fields()
    {
        var json = new JsonSerializerOptions(JsonSerializerDefaults.Web);
        const string body = """{"commitBuildManifests":[{"applicationName":"Demo","branch":"main"},{"applicationName":"Other","branch":"dev"}]}""";

        var written = JsonSerializer.Serialize(JsonSerializer.Deserialize<CommitBuildManifestsRequest>(body, json), json);

        Assert.Contains("\"applicationName\":\"Demo\"", written);
        Assert.Contains("\"branch\":\"dev\"", written);
    }
}
