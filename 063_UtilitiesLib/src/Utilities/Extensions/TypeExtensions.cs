using System;
using System.Linq;

namespace Utilities.Extensions
{
  public static class TypeExtensions
  {
    /// <summary>
    /// Gets the default value for an empty instance of the specified type.
    /// </summary>
    /// <param name="type"><see cref="Type"/> to create an empty instance of.</param>
    /// <returns>A newly instantiated object of the given type or <see langword="null"/> if it could not be instantiated.</returns>
    public static object GetDefault(this Type type)
    {
      if (type.IsValueType)
      {
        // For example, int gives 0, while int? gives null because an empty Nullable boxes to null.
        return Activator.CreateInstance(type);
      }

      // Reference types always give null, never a new instance.
      return null;
    }

    public static bool CheckIfImplementsOrIsInterface(this Type type, Type interfaceType)
    {
      // True for an exact match or any interface the type implements, including inherited ones. A
      // base class does not count, and typeof(IList<>) does not match IList<int>.
      return type == interfaceType || type.GetInterfaces().Contains(interfaceType);
    }

    public static bool CheckIfImplementsOrIsInterface(this object type, Type interfaceType)
    {
      // Uses the runtime type of the object. A null receiver throws.
      return type.GetType() == interfaceType || type.GetType().GetInterfaces().Contains(interfaceType);
    }
  }
}
