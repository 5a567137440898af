namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Indicates that the attributed type is to be copied to the consuming compilation. Do not construct
    /// the type explicitly. 
    /// </summary>
    internal sealed class EmbeddedAttribute : global::System.Attribute
    {
    }
}
