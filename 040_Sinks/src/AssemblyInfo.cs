using System.Reflection;

// ReSharper disable CheckNamespace

// Information about this assembly is defined by the following attributes.
// Change them to the values specific to your project.

[assembly: AssemblyTitle("VELNONOR.Serilog.Sinks.Trace")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("VELNONOR.Serilog.Sinks.Trace")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// The assembly version has the format "{major}.{minor}.{build}.{revision}".
// The form "{major}.{minor}.*" will automatically update the build and revision,
// and "{major}.{minor}.{build}.*" will update just the revision.

[assembly: AssemblyVersion("0.0.0.0")]
