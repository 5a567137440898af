#pragma warning disable
using System;

/// <summary>
/// Provides programmatic access to the assembly info.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.7.115.8147")]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
static class ThisAssembly {
    /// <summary>
    /// The assembly version of the assembly.
    /// </summary>
    internal const string AssemblyVersion = "1.12.28.55425";
    /// <summary>
    /// The assembly file version of the assembly.
    /// </summary>
    internal const string AssemblyFileVersion = "1.12.28.55425";
    /// <summary>
    /// The assembly informational version of the assembly.
    /// </summary>
    internal const string AssemblyInformationalVersion = "1.12.28+d8811ac9bb";
    /// <summary>
    /// The title of the assembly.
    /// </summary>
    internal const string AssemblyTitle = "GarroDex.Presentation";
    /// <summary>
    /// Whether the project has public releases configured via Nerdbank.GitVersioning.
    /// </summary>
    internal const bool IsPublicRelease = true;
    /// <summary>
    /// Whether the version has a prerelease tag.
    /// </summary>
    internal const bool IsPrerelease = false;
    /// <summary>
    /// The build configuration of the project, such as Release or Debug.
    /// </summary>
    internal const string AssemblyConfiguration = "Release";
    /// <summary>
    /// The git commit date of the HEAD commit.
    /// </summary>
    internal static readonly DateTime GitCommitDate = new DateTime(638973442270000000, DateTimeKind.Utc);
    /// <summary>
    /// The git commit hash of the HEAD commit.
    /// </summary>
    internal const string GitCommitId = "d8811ac9bb05301dc356b75f2308b909a863537f";
    /// <summary>
    /// The git author date of the HEAD commit.
    /// </summary>
    internal static readonly DateTime GitCommitAuthorDate = new DateTime(638973434520000000, DateTimeKind.Utc);
    /// <summary>
    /// The root namespace of the project.
    /// </summary>
    internal const string RootNamespace = "GarroDex.Presentation";
    /// <summary>
    /// The name of the project.
    /// </summary>
    internal const string AssemblyName = AssemblyTitle;
}
