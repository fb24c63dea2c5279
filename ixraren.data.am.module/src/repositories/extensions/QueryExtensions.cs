/*
 * Builds LINQ expression trees from column names given as strings, so a queryable can be filtered
 * and sorted by request data. The Filter overload chains one Where per string or numeric
 * condition, so every condition must hold. The two typed overloads look the column up by name on
 * TIn and build one comparison each. SortByColumn turns a list of constraints into an OrderBy
 * followed by ThenBy calls.
 */
using System.Linq.Expressions;

using ixraren.data.am.module.models;

namespace ixraren.data.am.module.repositories.extensions;

internal static class QueryExtensions
{
    /// <summary>
    /// A null FilterConstraint or a null group adds no condition, and with no conditions the query
    /// is returned as it came.
    /// </summary>
    internal static IQueryable<TIn> WhereByColumn<TIn>(this IQueryable<TIn> query, Filter filter)
    {
        if (filter.FilterConstraint is not null)
        {
            foreach (var and in filter.FilterConstraint)
            {
                if (and.StringGroup is not null)
                {
                    foreach (var group in and.StringGroup.And)
                    {
                        // The overload is picked by the types of group.Value and group.Comparator.
                        query = query.WhereByColumn<TIn>(group.Id, group.Value, group.Comparator);
                    }
                }

                if (and.NumericGroup is not null)
                {
                    foreach (var group in and.NumericGroup.And)
                    {
                        query = query.WhereByColumn<TIn>(group.Id, group.Value, group.Comparator);
                    }
                }
            }
        }

        return query;
    }

    /// <summary>
    /// The constraints order the rows in the order given; SerialId, where the model has one, orders
    /// last (alone when nothing is requested). An unknown direction throws.
    /// </summary>
    internal static IQueryable<TIn> SortByColumn<TIn>(
        this IQueryable<TIn> query,
        Sorting sort
    )
    {
        IOrderedQueryable<TIn>? orderedQueryable = null;
        var parameter = Expression.Parameter(typeof(TIn), "x");

        // sort is a copy: SerialId is added to its list as the last constraint.
        if (typeof(TIn).GetProperty("SerialId") is not null)
        {
            sort.SortingConstraint = [.. sort.SortingConstraint ?? [], new SortingConstraint { Id = "SerialId", SortingDirection = SortingDirection.ASC }];
        }

        if (sort.SortingConstraint != null)
        {
            foreach (var field in sort.SortingConstraint)
            {
                // Expression.Property throws if TIn has no property named field.Id; the Convert
                // boxes value-type columns so every key fits Func<TIn, object>.
                var property = Expression.Lambda<Func<TIn, object>>(
                    Expression.Convert(Expression.Property(parameter, field.Id), typeof(object)),
                    parameter
                );

                // The first constraint starts the ordering and each later one refines it: for
                // constraints [Name DESC] on a model with SerialId this yields
                // OrderByDescending(Name).ThenBy(SerialId).
                orderedQueryable = (field.SortingDirection, orderedQueryable) switch
                {
                    (SortingDirection.ASC, null) => System.Linq.Queryable.OrderBy(query, property),
                    (SortingDirection.DESC, null) =>
                        System.Linq.Queryable.OrderByDescending(query, property),
                    (SortingDirection.ASC, _) => System.Linq.Queryable.ThenBy(orderedQueryable, property),
                    (SortingDirection.DESC, _) =>
                        System.Linq.Queryable.ThenByDescending(orderedQueryable, property),
                    _ => throw new InvalidOperationException("Wrong for this request"),
                };
            }
        }

        // The query comes back unsorted only when TIn has no SerialId and no constraint was given.
        return orderedQueryable ?? query;
    }

    internal static IQueryable<TIn> WhereByColumn<TIn>(
        this IQueryable<TIn> query,
        string columnName,
        string value,
        StringComparator operatorType
    )
    {
        var parameter = Expression.Parameter(typeof(TIn), "x");
        var property = Expression.Property(parameter, columnName);

        // The value stays a string unless the column is a Guid; in that case Guid.Parse throws on
        // text that is not a Guid.
        var typedValue = value as object;
        if (property.Type == typeof(Guid))
        {
            typedValue = Guid.Parse(value.ToString()!);
        }

        var constant = Expression.Constant(typedValue);
        var containsMethod = typeof(string).GetMethod("Contains", [typeof(string)])!;
        var startsWithMethod = typeof(string).GetMethod("StartsWith", [typeof(string)])!;
        var endsWithMethod = typeof(string).GetMethod("EndsWith", [typeof(string)])!;

        // Matches is exact equality and so also serves a Guid column; Contains, StartsWith and
        // EndsWith call the string methods found above and need a string column.
        Expression expression = operatorType switch
        {
            StringComparator.Contains => Expression.Call(property, containsMethod, constant),
            StringComparator.Matches => Expression.Equal(property, constant),
            StringComparator.StartsWith => Expression.Call(property, startsWithMethod, constant),
            StringComparator.EndsWith => Expression.Call(property, endsWithMethod, constant),
            _ => throw new ArgumentException($"Invalid operator: {operatorType}"),
        };

        var lambda = Expression.Lambda<Func<TIn, bool>>(expression, parameter);
        return System.Linq.Queryable.Where(query, lambda);
    }

    internal static IQueryable<TIn> WhereByColumn<TIn>(
        this IQueryable<TIn> query,
        string columnName,
        int value,
        NumericComparator operatorType
    )
    {
        var parameter = Expression.Parameter(typeof(TIn), "x");

        var property = Expression.Property(parameter, columnName);
        // The constant is typed int, so the column must be int as well: Expression.Equal, LessThan
        // and GreaterThan throw when the operand types differ.
        var constant = Expression.Constant(value);

        // Less and More are strict: a value of 5 with Less keeps rows below 5, not 5 itself.
        var expression = operatorType switch
        {
            NumericComparator.Equals => Expression.Equal(property, constant),
            NumericComparator.Less => Expression.LessThan(property, constant),
            NumericComparator.More => Expression.GreaterThan(property, constant),
            _ => throw new ArgumentException($"Invalid operator: {operatorType}"),
        };

        var lambda = Expression.Lambda<Func<TIn, bool>>(expression, parameter);
        return System.Linq.Queryable.Where(query, lambda);
    }
}
