/*
 * A Json.NET contract resolver that keeps the default property mapping but writes out only
 * properties that can be set, skipping read-only ones.
 */
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Velnonor.Licensing.Persistence.Converters
{
    internal class WritablePropertiesOnlyResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);

            // The check reads Writable, which the base resolver sets for this member.
            property.ShouldSerialize = _ => property.Writable;

            return property;
        }
    }
}
