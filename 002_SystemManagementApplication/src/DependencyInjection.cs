/*
 * Registers the application layer: MediatR handlers and FluentValidation validators found in this
 * assembly, then ValidationBehavior as an open-generic pipeline step, so requests with an IResult
 * response are validated before their handler runs.
 */
using System.Reflection;
using FluentValidation;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using SystemManagement.Application.Common.Behaviors;
namespace SystemManagement.Application
{
    public static class DependencyInjection
    {
        public static IServiceCollection AddApplication(this IServiceCollection services)
        {
            services.AddMediatR(c =>
            {
                c.RegisterServicesFromAssembly(Assembly.GetExecutingAssembly());
            });

            services.AddValidatorsFromAssembly(Assembly.GetExecutingAssembly());

            services.AddTransient(typeof(IPipelineBehavior<,>), typeof(ValidationBehavior<,>));

            return services;
        }
    }
}
