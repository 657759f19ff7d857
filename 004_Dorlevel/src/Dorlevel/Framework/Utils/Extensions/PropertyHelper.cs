/*
 * Turns a strongly typed property selector into the property's name as a string, so callers can
 * refer to properties without writing the names out as literals.
 */
namespace Dorlevel.Framework.Utils.Extensions
{
    using System;
    using System.Linq.Expressions;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public static class PropertyHelper<T>
    { 
        public static string GetName<TValue>(Expression<Func<T, TValue>> selector)
        {
            Expression body = selector;

            // The lambda wrapper is stripped so that the switch sees the body itself, for example
            // the x.Name in x => x.Name.
            if (body is LambdaExpression)
            {
                body = ((LambdaExpression)body).Body;
            }

            switch (body.NodeType)
            {
                case ExpressionType.MemberAccess:
                    // The member is cast to PropertyInfo, so the selector must name a property;
                    // for x => x.Address.City only the outermost member, "City", is returned.
                    return ((System.Reflection.PropertyInfo)((MemberExpression)body).Member).Name;
                default:
                    // Any other body shape, such as a value-type property boxed by the conversion
                    // in x => (object)x.Id, ends here.
                    throw new InvalidOperationException();
            }
        }
    }
}
