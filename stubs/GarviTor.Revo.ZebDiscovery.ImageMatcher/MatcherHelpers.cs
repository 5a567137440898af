// Stand-in for the pipeline helpers of the ZEB Discovery image matching engine: the message the
// image matcher tool prints after an alignment.
namespace GarviTor.Revo.ZebDiscovery.PipelineCommon
{
    public static class MatcherHelpers
    {
        public static string SuccessfulAlignment(double fitScore) => $"Image alignment complete. Fit score: {fitScore}";
    }
}
