using System;

namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// Indicates that members of a type are accessed dynamically and must be kept available.
    /// </summary>
    internal class DynamicDependencyAttribute : Attribute
    {
        /// <summary>
        /// initializes a new instance of the <see cref="DynamicDependencyAttribute"/> class with the specified member type and type.
        /// </summary>
        /// <param name="MemberType">The member types. Indicates that certain members on targeted Types that are accessed via reflection should be available.
        /// 
        /// This member cannot take more than one value at a time.</param>
        /// <param name="Type">The type targeted</param>
        public DynamicDependencyAttribute(DynamicallyAccessedMemberTypes MemberType, Type Type)
        {
            this.MemberType = MemberType;
            this.Type = Type;
        }
        /// <summary>
        /// The targeted member or type
        /// </summary>
        public Type Type { get; }
        /// <summary>
        ///  The types of members dynamically accessed
        /// </summary>
        public DynamicallyAccessedMemberTypes MemberType { get; }
    }

    [Serializable]
    [Flags]
    internal enum DynamicallyAccessedMemberTypes
    {
        /// <summary>
        /// -1 sets every bit, so All includes every flag below, including any added later.
        /// </summary>
        All = -1,
        None = 0,
        /// <summary>
        /// Each single member kind has its own bit so that kinds can be combined with bitwise OR.
        /// </summary>
        PublicParameterlessConstructor = 0x0001,
        /// <summary>
        /// This includes the parameterless bit, so its value is 3 and testing it also matches
        /// PublicParameterlessConstructor.
        /// </summary>
        PublicConstructors = 0x0002 | PublicParameterlessConstructor,
        NonPublicConstructors = 0x0004,
        PublicMethods = 0x0008,
        NonPublicMethods = 0x0010,
        PublicFields = 0x0020,
        NonPublicFields = 0x0040,
        PublicNestedTypes = 0x0080,
        NonPublicNestedTypes = 0x0100,
        PublicProperties = 0x0200,
        NonPublicProperties = 0x0400,
        PublicEvents = 0x0800,
        NonPublicEvents = 0x1000,
        Interfaces = 0x2000
    }
}
