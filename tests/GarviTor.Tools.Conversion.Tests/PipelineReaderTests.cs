/*
 * Checks the pipeline file reader: a JSON object whose pipeline array holds an input path, stage
 * objects and an output path is split into the input, the stages in order keyed by type, and the
 * output. Read writes the text to one temporary file and sets the ref outputs to null before the
 * call, so a refused pipeline can be seen to leave input and processes unset.
 */
using GarviTor.Pipelines;
using Xunit;

namespace GarviTor.Tools.Conversion.Tests;

// The data cleaning tool (057 through 149) reads its processing stages with PipelineReader.
public class PipelineReaderTests : IDisposable
{
    private readonly string m_File = Path.GetTempFileName();

    public void Dispose() => File.Delete(m_File);

    private bool Read(string json, out string input, out List<KeyValuePair<string, Dictionary<string, string>>> processes, out string output, out string error)
    {
        File.WriteAllText(m_File, json);
        input = output = error = null;
        processes = null;
        return PipelineReader.ReadPipelineFile(m_File, ref input, ref processes, ref output, ref error);
    }

    [Fact]
    public void StagesAreReadInOrderWithTheirParametersAsText()
    {
        bool ok = Read("""
            { "pipeline": [ "in.laz",
              { "type": "garvitor.cleaning.extents", "extents": "([0,1],[0,1],[0,1])" },
              { "type": "garvitor.filters.SOR", "meanK": 12, "stdDev": 2.5 },
              "out.laz" ] }
            """, out var input, out var processes, out var output, out var error);

        Assert.True(ok, error);
        Assert.Equal("in.laz", input);
        Assert.Equal("out.laz", output);
        Assert.Equal(new[] { "garvitor.cleaning.extents", "garvitor.filters.SOR" }, processes.Select(x => x.Key));
        Assert.Equal("([0,1],[0,1],[0,1])", processes[0].Value["extents"]);
        // Numeric parameters come back as their JSON text, so 12 stays "12".
        Assert.Equal("12", processes[1].Value["meanK"]);
        Assert.Equal("2.5", processes[1].Value["stdDev"]);
    }

    [Theory]
    [InlineData("""{ "pipeline": [ "in.laz", "out.laz" ] }""")]
    [InlineData("""{ "pipeline": [ "in.laz", { "meanK": 12 }, "out.laz" ] }""")]
    [InlineData("""{ "pipeline": [ "in.laz", { "type": "garvitor.filters.SOR" } ] }""")]
    [InlineData("not json")]
    public void APipelineWithoutInputProcessAndOutputIsRefused(string json)
    {
        Assert.False(Read(json, out var input, out var processes, out _, out var error));
        Assert.False(string.IsNullOrEmpty(error));
        Assert.Null(input);
        Assert.Null(processes);
    }
}
