/*
 * Tells FluentNHibernate's automapper to map only types that implement IDatabaseObject, and within
 * them only members marked with DatabaseFieldAttribute.
 */
using System;
using System.Linq;
using System.Reflection;

namespace UtilitiesLib.DatabaseManager
{
	internal class AutomappingConfiguration : FluentNHibernate.Automapping.DefaultAutomappingConfiguration
    {
		public override bool ShouldMap(Type type)
		{
			return type.GetInterfaces().Contains(typeof(IDatabaseObject));
		}

		public override bool ShouldMap(FluentNHibernate.Member member)
		{
            // Attribute equality compares the type and its field values, and
            // DatabaseFieldAttribute has no fields, so any instance on the member matches this new
            // one.
            return member.MemberInfo.GetCustomAttributes().Contains(new DatabaseFieldAttribute());
		}
	}
}
