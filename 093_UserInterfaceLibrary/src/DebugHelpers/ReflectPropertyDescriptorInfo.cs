/*
 * Holds a type name, a property name and a handler count in read-only fields, and orders or
 * equates two records by comparing those three values in turn.
 */
using System;
using System.Globalization;

namespace UserInterfaceLibrary.DebugHelpers
{
    public sealed class ReflectPropertyDescriptorInfo : IEquatable<ReflectPropertyDescriptorInfo>, IComparable<ReflectPropertyDescriptorInfo>
    {
        private readonly string m_TypeName;
        private readonly string m_PropertyName;
        private readonly int m_HandlerCount;

        public ReflectPropertyDescriptorInfo(string typeName, string propertyName, int handlerCount)
        {
            m_TypeName = typeName;
            m_PropertyName = propertyName;
            m_HandlerCount = handlerCount;
        }

        public string TypeName => m_TypeName;

        public string PropertyName => m_PropertyName;

        public int HandlerCount => m_HandlerCount;

        public string DisplayHandlerCount
        {
            get
            {
                // Yields an empty string for exactly one handler and a suffix otherwise, using
                // invariant group separators: 0 gives " (0 handlers)" and 1500 gives " (1,500
                // handlers)".
                return (m_HandlerCount != 1) ? string.Format(CultureInfo.InvariantCulture, " ({0:n0} handlers)", m_HandlerCount) : string.Empty;
            }
        }

        /// <summary>
        /// A null other sorts before this instance, so the result is 1. Otherwise type names are
        /// compared first, then property names, then handler counts, and each later key only breaks
        /// a tie in the one before it.
        /// </summary>
        public int CompareTo (ReflectPropertyDescriptorInfo other)
        {
            if (other == null)
                return 1;

            int compare = String.Compare(m_TypeName, other.m_TypeName, StringComparison.CurrentCulture);
            if (compare == 0)
                compare = String.Compare(m_PropertyName, other.m_PropertyName, StringComparison.CurrentCulture);
            if (compare == 0)
                compare = m_HandlerCount.CompareTo(other.m_HandlerCount);

            return compare;
        }

        public bool Equals (ReflectPropertyDescriptorInfo other)
        {
            // Equality is defined as CompareTo returning zero, so it follows the same
            // culture-aware string rules and is never true for a null other.
            return (CompareTo (other) == 0);
        }
    }
}
