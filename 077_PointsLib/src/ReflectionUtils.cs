/*
 * Reads the member name from a lambda such as () => item.Name; other body shapes throw
 * InvalidCastException.
 */
using System;
using System.Linq.Expressions;

namespace PointsLib
{
    public static class ReflectionUtils
    {
        public static string GetPropertyName<T>(Expression<Func<T>> expression) => ((MemberExpression)expression.Body).Member.Name;
    }
}
