using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Simple.FileFunctions
{
    public static class PropertyChangedExtensions
    {
        /// <summary>
        /// Raises the handler for the property named by the expression, e.g. PropertyChanged.Notify(() => Name),
        /// with the object that holds the property as sender. A null handler does nothing.
        /// </summary>
        public static void Notify<T>(this PropertyChangedEventHandler handler, Expression<Func<T>> property)
        {
            if (handler == null) return;
            var member = (MemberExpression)property.Body;
            object sender = member.Expression is ConstantExpression constant ? constant.Value
                : member.Expression == null ? null : Expression.Lambda(member.Expression).Compile().DynamicInvoke();
            handler(sender, new PropertyChangedEventArgs(member.Member.Name));
        }
    }
}
