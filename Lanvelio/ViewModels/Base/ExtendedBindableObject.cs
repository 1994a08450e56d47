/*
 * Lets view models raise property-change notifications named by a lambda such as () => Title
 * rather than a string: GetMemberInfo unwraps the lambda to the member it reads, and that member's
 * name goes to OnPropertyChanged.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using Xamarin.Forms;

namespace Lanvelio.ViewModels.Base
{
    public abstract class ExtendedBindableObject : BindableObject
    {
        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var name = GetMemberInfo(property).Name;
            OnPropertyChanged(name);
        }
        
        private MemberInfo GetMemberInfo(Expression expression)
        {
            MemberExpression memberExpression;
            LambdaExpression lambda = (LambdaExpression)expression;

            // A conversion wrapped around the member access is stripped first; any other body that
            // is not a member access makes the cast throw.
            if (lambda.Body is UnaryExpression)
                memberExpression = (MemberExpression)((UnaryExpression)lambda.Body).Operand;
            else
                memberExpression = (MemberExpression)lambda.Body;

            return memberExpression.Member;
        }
    }
}
