/*
 * FluentNHibernate conventions that DatabaseManager adds when it automaps: they name primary key
 * columns, map enum properties by their own type, and turn UniqueFieldAttribute and
 * NotNullableAttribute into unique and not-null column constraints. For each property convention,
 * Accept limits it to the matching properties and Apply then changes their mapping. The attributes
 * only take effect on properties the automapper already maps, that is, those also marked
 * DatabaseField.
 */
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.Instances;
using FluentNHibernate.Conventions.Inspections;
using System;
using System.Reflection;

namespace UtilitiesLib.DatabaseManager
{
    // Set up the primary key for database objects
    public class PrimaryKeyConvention : IIdConvention
    {
        public void Apply(IIdentityInstance instance)
        {
            // Example: entity type Customer gets the primary key column Customer_id.
            instance.Column(instance.EntityType.Name + "_id");
        }
    }

    // For enums
    public class EnumConvention : IUserTypeConvention
    {
        public void Accept(FluentNHibernate.Conventions.AcceptanceCriteria.IAcceptanceCriteria<IPropertyInspector> criteria)
        {
            // Accepts plain enums and nullable enums, e.g. Color and Color?, but no other generic
            // type.
            criteria.Expect(x =>
                x.Property.PropertyType.IsEnum ||
                (x.Property.PropertyType.IsGenericType &&
                 x.Property.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>) &&
                 x.Property.PropertyType.GetGenericArguments()[0].IsEnum));
        }

        public void Apply(IPropertyInstance target)
        {
            // Uses the declared type itself, so a nullable enum keeps Nullable<E> as its custom
            // type.
            target.CustomType(target.Property.PropertyType);
        }
    }

    public class UniqueConvention : IUserTypeConvention
    {
        public void Accept(FluentNHibernate.Conventions.AcceptanceCriteria.IAcceptanceCriteria<IPropertyInspector> criteria)
        {
            criteria.Expect(x => x.Property.MemberInfo.GetCustomAttribute(typeof(UniqueFieldAttribute)) != null);
        }

        public void Apply(IPropertyInstance target)
        {
            UniqueFieldAttribute attribute = (UniqueFieldAttribute)target.Property.MemberInfo.GetCustomAttribute(typeof(UniqueFieldAttribute));
            // A missing or blank UniqueKey makes the column unique on its own. A named key groups
            // every property that carries the same name into one composite constraint: two
            // properties with UniqueKey "NameCode" must be unique as a pair.
            if (String.IsNullOrWhiteSpace(attribute.UniqueKey))
            {
                target.Unique();
                return;
            }
            target.UniqueKey(attribute.UniqueKey);
        }
    }

    public class NotNullableConvention : IUserTypeConvention
    {
        public void Accept(FluentNHibernate.Conventions.AcceptanceCriteria.IAcceptanceCriteria<IPropertyInspector> criteria)
        {
            criteria.Expect(x => x.Property.MemberInfo.GetCustomAttribute(typeof(NotNullableAttribute)) != null);
        }

        public void Apply(IPropertyInstance target)
        {
            // Adds a not-null constraint to the column, whatever the property's type.
            target.Not.Nullable();
        }
    }
}
