// Stands in for the [Equals] attribute of the Equals.Fody weaver, which no registry here serves.
// The weaver would generate value-based Equals/GetHashCode at build time; without it the marked
// classes keep reference equality.
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
public sealed class EqualsAttribute : Attribute
{
}
