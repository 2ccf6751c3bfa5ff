/*
 * Extracts the PropertyInfo named by a lambda such as x => x.Name. It unwraps the Convert node
 * that appears when a value-type property is boxed to object.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace ValreTra.FarmManager
{
    public static class ExpressionExtensions
    {
        public static PropertyInfo GetProperty<T>(this Expression<Func<T, object>> expression)
        {
            MemberExpression memberExpression = null;
            if (expression.Body.NodeType == ExpressionType.Convert)
            {
                memberExpression = (expression.Body as UnaryExpression).Operand as MemberExpression;
            }
            else if (expression.Body.NodeType == ExpressionType.MemberAccess)
            {
                memberExpression = expression.Body as MemberExpression;
            }
            if (memberExpression == null)
            {
                throw new ArgumentException("Not a member access", "expression");
            }
            // A field access passes the check but gives null here.
            return memberExpression.Member as PropertyInfo;
        }
    }
}
