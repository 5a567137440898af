/*
 * Helpers that read names from F# quotation expressions and raise argument exceptions carrying
 * such a name. The getters return the matched property or let-bound variable name, or an empty
 * string when the pattern does not match. The raise methods wrap the query in a named value, read
 * a let name from it and throw.
 */
using System;
using Microsoft.FSharp.Quotations;

namespace PointsLib.Utility
{
    public static class ReflectionUtils
    {
        public static string getPropertyNameFromExpression(FSharpExpr query)
        {
            // A non-matching pattern yields None, which is null in C#; Item2 is the property's
            // PropertyInfo.
            var q = PatternsModule.PropertyGetPattern(query);
            if (q != null)
                return q.Value.Item2.Name;
            return "";
        }

        public static string getLetNameFromExpression(FSharpExpr query)
        {
            // Item1 of a matched let is the bound variable.
            var q = PatternsModule.LetPattern(query);
            if (q != null)
                return q.Value.Item1.Name;
            return "";
        }

        /// <summary>
        /// Never returns; the generic T only lets a call stand where a value of any type is
        /// expected.
        /// </summary>
        public static T raiseReflectiveArgumentNullException<T>(FSharpExpr query)
        {
            var name = ReflectionUtils.getLetNameFromExpression(FSharpExpr.ValueWithName(query, "query"));
            throw new System.ArgumentNullException(name);
        }

        public static T raiseReflectiveArgumentException<T>(FSharpExpr query, string exceptionMessage)
        {
            var name = ReflectionUtils.getLetNameFromExpression(FSharpExpr.ValueWithName(query, "query"));
            throw new System.ArgumentException(exceptionMessage, name);
        }

        public static T raiseReflectiveArgumentOutOfRangeException<T>(FSharpExpr query, string exceptionMessage)
        {
            var name = ReflectionUtils.getLetNameFromExpression(FSharpExpr.ValueWithName(query, "query"));
            throw new System.ArgumentOutOfRangeException(name, exceptionMessage);
        }
    }
}
