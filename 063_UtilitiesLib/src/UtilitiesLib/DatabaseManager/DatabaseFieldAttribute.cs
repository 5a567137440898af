/*
 * Marker attributes that opt a property into mapping, into a unique constraint, or into a not-null
 * column.
 */
using System;

namespace UtilitiesLib.DatabaseManager
{
    public class DatabaseFieldAttribute : Attribute
    {
    }

    public class UniqueFieldAttribute : Attribute
    {
        public string UniqueKey { get; set; }
    }

    public class NotNullableAttribute : Attribute
    {

    }
}
