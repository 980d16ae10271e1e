/*
 * Turns a property name chosen at runtime into LINQ expression trees so an IQueryable can be
 * filtered, sorted or grouped by it. Every method resolves the name the same way: a dotted path
 * such as "Customer.Address.City" becomes a chain of member accesses rooted at one lambda
 * parameter of type T. WhereIn and WhereLike wrap that chain in a Contains call and pass the
 * lambda to Where. GroupBy, OrderBy and ThenBy go through GetExpression, which builds a Queryable
 * method call over source.Expression and hands it to source.Provider.CreateQuery, so the provider
 * translates the whole tree.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace Renrenex.Shared
{
    public static class IQueryableExtensions
    {
        /// <summary>
        /// Builds type =&gt; values.Contains(type.Path) and applies it with Where, so
        /// WhereIn("Customer.Code", ["A","B"]) keeps rows whose Customer.Code is A or B. The
        /// collection is embedded as a constant, and ICollection&lt;string&gt;.Contains takes a
        /// string, so the resolved property must be of type string.
        /// </summary>
        public static IQueryable<T> WhereIn<T>(this IQueryable<T> source, string property, ICollection<string> values)
        {
            Type _type = typeof(T);

            ParameterExpression _type1Parameter = Expression.Parameter(_type, "type");

            var propertyReference = default(MemberExpression);
            var propertyInfo = default(PropertyInfo);
            if (property.Contains('.'))
            {
                // This is a property of a child field
                var splitValues = property.Split('.');

                propertyInfo = _type.GetProperty(splitValues[0]);
                propertyReference = Expression.MakeMemberAccess(_type1Parameter, propertyInfo);

                // Each further segment is looked up on the type of the one before it: with
                // "A.B.C", A is resolved on T, B on A's type and C on B's type. A later segment
                // that doesn't exist there makes the method return null instead of a query.
                for (int i = 1; i < splitValues.Length; i++)
                {
                    propertyInfo = propertyInfo.PropertyType.GetProperty(splitValues[i]);

                    if (propertyInfo == null)
                    {
                        return null;
                    }

                    propertyReference = Expression.MakeMemberAccess(propertyReference, propertyInfo);
                }
            }
            else
            {
                propertyInfo = typeof(T).GetProperty(property);
                propertyReference = Expression.MakeMemberAccess(_type1Parameter, propertyInfo);
            }

            Expression<Func<T, bool>> express = Expression.Lambda<Func<T, bool>>
            (
                Expression.Call(
                    Expression.Constant(values),
                    typeof(ICollection<string>).GetMethod("Contains"),
                    propertyReference),
                _type1Parameter);

            return source.Where(express);
        }
        /// <summary>
        /// Keeps rows whose string property contains value as a substring, using the same path
        /// resolution as WhereIn; the property must be a string, since the call targets
        /// string.Contains.
        /// </summary>
        public static IQueryable<T> WhereLike<T>(this IQueryable<T> source, string property, string value, bool useStringComparison = false)
        {
            Type _type = typeof(T);

            ParameterExpression _type1Parameter = Expression.Parameter(_type, "type");

            Expression propertyReference = null;
            var propertyInfo = default(PropertyInfo);
            if (property.Contains('.'))
            {
                // This is a property of a child field
                var splitValues = property.Split('.');

                propertyInfo = _type.GetProperty(splitValues[0]);
                propertyReference = Expression.MakeMemberAccess(_type1Parameter, propertyInfo);

                for (int i = 1; i < splitValues.Length; i++)
                {
                    propertyInfo = propertyInfo.PropertyType.GetProperty(splitValues[i]);

                    if (propertyInfo == null)
                    {
                        return null;
                    }

                    propertyReference = Expression.MakeMemberAccess(propertyReference, propertyInfo);
                }
            }
            else
            {
                propertyInfo = typeof(T).GetProperty(property);
                propertyReference = Expression.MakeMemberAccess(_type1Parameter, propertyInfo);
            }

            MethodCallExpression contains = null;

            // With the flag set, the two-argument string.Contains overload is called with
            // InvariantCultureIgnoreCase, so "ann" matches "Joanne" and "ANNA"; without it the
            // one-argument overload is used and the match is case-sensitive.
            if (useStringComparison)
            {
                MethodInfo miContains = typeof(string).GetMethod(
                "Contains", [typeof(string), typeof(StringComparison)]
                );

                ConstantExpression matchValue = Expression.Constant(
                value, typeof(string));

                ConstantExpression comparisonType = Expression.Constant(
                StringComparison.InvariantCultureIgnoreCase, typeof(StringComparison));

                contains = Expression.Call(propertyReference, miContains, matchValue, comparisonType);
            }
            else
            {
                MethodInfo miContains = typeof(string).GetMethod(
                "Contains", [typeof(string)]
                );

                ConstantExpression matchValue = Expression.Constant(
                value, typeof(string));

                contains = Expression.Call(propertyReference, miContains,matchValue);
            }

            return source.Where(Expression.Lambda<Func<T, bool>>(contains, _type1Parameter));
        }

        /// <summary>
        /// Groups by the property's value as text: GetExpression converts non-string keys with
        /// ToString, so an int Year of 2020 yields the key "2020" and the element type is always
        /// IGrouping&lt;string, T&gt;.
        /// </summary>
        public static IQueryable<IGrouping<string, T>> GroupBy<T>(this IQueryable<T> source, string property)
        {
            return source.Provider.CreateQuery<IGrouping<string, T>>(source.GetExpression(property, "GroupBy"));
        }

        public static IOrderedQueryable<T> OrderBy<T>(this IQueryable<T> source, string sortProperty, bool ascending = true)
        {
            return (IOrderedQueryable<T>)source.Provider.CreateQuery<T>(source.GetExpression(sortProperty, ascending ? "OrderBy" : "OrderByDescending"));
        }
        /// <summary>
        /// Queryable.ThenBy takes an ordered query, so this call resolves only when
        /// source.Expression is already typed as one, as the result of OrderBy is.
        /// </summary>
        public static IOrderedQueryable<T> ThenBy<T>(this IQueryable<T> source, string sortProperty, bool ascending = true)
        {
            return (IOrderedQueryable<T>)source.Provider.CreateQuery<T>(source.GetExpression(sortProperty, ascending ? "ThenBy" : "ThenByDescending"));
        }

        /// <summary>
        /// Returns null when a plain property name, or a later segment of a dotted path, is not
        /// found on its type.
        /// </summary>
        private static MethodCallExpression GetExpression<T>(this IQueryable<T> source, string property, string method)
        {

            Type _type = typeof(T);

            ParameterExpression type1Parameter = Expression.Parameter(_type, "p");

            var propertyInfo = default(PropertyInfo);
            var propertyReference = default(Expression);
            if (property.Contains('.'))
            {
                // This is a property of a child field
                var splitValues = property.Split('.');

                propertyInfo = _type.GetProperty(splitValues[0]);
                propertyReference = Expression.MakeMemberAccess(type1Parameter, propertyInfo);

                for (int i = 1; i < splitValues.Length; i++)
                {
                    propertyInfo = propertyInfo.PropertyType.GetProperty(splitValues[i]);

                    if (propertyInfo == null)
                    {
                        return null;
                    }

                    propertyReference = Expression.MakeMemberAccess(propertyReference, propertyInfo);
                }
            }
            else
            {
                propertyInfo = typeof(T).GetProperty(property);
                if (propertyInfo == null)
                {
                    return null;
                }
                propertyReference = Expression.MakeMemberAccess(type1Parameter, propertyInfo);
            }

            // Only grouping forces a string key, to match the IGrouping<string, T> that the
            // GroupBy wrapper asks for; sort keys keep their own type.
            if (method == "GroupBy" && propertyReference.Type != typeof(string))
            {
                propertyReference = Expression.Call(propertyReference, "ToString", Type.EmptyTypes);
            }

            var lambda = Expression.Lambda(propertyReference, type1Parameter);
            // The generic arguments are T and the key type, for example [Order, DateTime] for
            // OrderBy("Created"). The lambda is quoted because Queryable methods take an
            // Expression<Func<T, TKey>>, not a compiled delegate.
            var genericMethod = Expression.Call(
                typeof(Queryable),
                method,
                [_type, propertyReference.Type],
                [source.Expression, Expression.Quote(lambda)]);

            return genericMethod;
        }

    }
}
