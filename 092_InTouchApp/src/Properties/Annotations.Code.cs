/*
 * Declares annotation attributes with no behaviour of their own. Each one is either an empty
 * marker or stores its single constructor argument in a get-only property, and AttributeUsage
 * limits where each one may be placed.
 */
using System;

namespace InTouch.App.Properties
{
  /// <summary>
  /// AllowMultiple lets one property, field or parameter carry several of these, each with its own
  /// Name.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true)]
  public sealed class ValueProviderAttribute : Attribute
  {
    public ValueProviderAttribute([NotNull] string name) => Name = name;

    [NotNull] public string Name { get; }
  }

  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class InvokerParameterNameAttribute : Attribute { }

  /// <summary>
  /// Indicates that localization is required for a particular element (string).
  /// </summary>
  [AttributeUsage(AttributeTargets.All)]
  public sealed class LocalizationRequiredAttribute : Attribute
  {
    /// <summary>
    /// Chains to the bool overload, so a bare LocalizationRequired attribute means Required is
    /// true.
    /// </summary>
    public LocalizationRequiredAttribute() : this(true) {}
    public LocalizationRequiredAttribute(bool required) => Required = required;

    public bool Required { get; }
  }

  /// <summary>
  /// Indicates that the value of a marked type (or its derivatives)
  /// cannot be compared using '==' or '!=' operators.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Struct)]
  public sealed class CannotApplyEqualityOperatorAttribute : Attribute { }

  /// <summary>
  /// Marks itself with typeof(Attribute), which declares that classes carrying this annotation need
  /// Attribute as a base type. AllowMultiple permits several required base types on one class.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  [BaseTypeRequired(typeof(Attribute))]
  public sealed class BaseTypeRequiredAttribute : Attribute
  {
    public BaseTypeRequiredAttribute([NotNull] System.Type baseType) => BaseType = baseType;

    [NotNull] public System.Type BaseType { get; }
  }

  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class InstantHandleAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Method)]
  public sealed class PureAttribute : Attribute { }
}
