/*
 * Turns a lambda such as () => obj.Name into a getter and a setter for that field or property.
 * Both are compiled once, in the constructor.
 */
using System;
using System.Linq.Expressions;

namespace AlbeLix.Helpers;

public sealed class Accessor<T>
{
    private readonly Func<T> _getter;
    private readonly Action<T> _setter;

    public Accessor(Expression<Func<T>> expression)
    {
        var memberExpression = expression.Body as MemberExpression;
        if (memberExpression == null)
            throw new ArgumentException("expression must directly refer to a field or property", nameof(expression));

        var valueParameter = Expression.Parameter(typeof(T));
        _getter = expression.Compile();
        // Builds value => obj.Name = value. A property without a setter makes this throw during
        // construction.
        _setter = Expression
            .Lambda<Action<T>>(Expression.Assign(memberExpression, valueParameter), valueParameter)
            .Compile();
    }

    public static Accessor<T> FromExpression(Expression<Func<T>> expression)
    {
        // A null expression gives null rather than an exception.
        if (expression == null) return null;

        return new Accessor<T>(expression);
    }

    public T Get() => _getter();
    public void Set(T value) => _setter(value);
}
