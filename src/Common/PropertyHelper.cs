/*
 * Returns the name of the member that a lambda selects; for example, x => x.Name gives Name. A
 * body that is not a member access, such as x => x.ToString(), throws.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace RALRIZA.Common
{
    // Retrieving property name from lambda expression
    public class PropertyHelper<T> where T : class
    {
        public static string GetName<U>(Expression<Func<T, U>> expression)
        {
            MemberExpression body = expression.Body as MemberExpression;

            if (body != null)
                return body.Member.Name;
            throw new InvalidOperationException("Member expression expected");
        }
    }
}
