/*
 * Turns a property name given as text into a case-insensitive lookup of a public instance property
 * on T, and into a compiled-ready lambda that reads it. Both builders repeat the same lookup and
 * differ only in the lambda's result type.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Mireno.Common
{
    public static class QueryHelper
    {
        public static bool PropertyExists<T>(string propertyName)
        {
            return typeof(T).GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance
                | BindingFlags.IgnoreCase) != null;
        }

        public static Expression<Func<T, string>> GetPropertyExpression<T>(string propertyName)
        {
            var property = typeof(T).GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance
                | BindingFlags.IgnoreCase);
            // An unknown name gives null rather than an exception, so callers must check the
            // result before using it.
            if (property == null)
            {
                return null;
            }

            var paramterExpression = Expression.Parameter(typeof(T));

            // The property must be of type string, or Expression.Lambda throws.
            return Expression.Lambda<Func<T, string>>(
                Expression.Property(paramterExpression, property),
                new ParameterExpression[] { paramterExpression });
        }

        public static Expression<Func<T, int>> GetPropertyExpressionInt<T>(string propertyName)
        {
            var property = typeof(T).GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance
                | BindingFlags.IgnoreCase);
            if (property == null)
            {
                return null;
            }

            var paramterExpression = Expression.Parameter(typeof(T));

            // Here the property must be of type int.
            return Expression.Lambda<Func<T, int>>(
                Expression.Property(paramterExpression, property),
                new ParameterExpression[] { paramterExpression });
        }
    }
}
