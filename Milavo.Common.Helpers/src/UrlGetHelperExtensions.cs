/*
 * Registers IUrlGetHelper as a singleton UrlGetHelper built from one UrlGetHelperConfiguration,
 * either passed in or filled by a callback.
 */
using System;
using Milavo.Common.Helpers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

public static class UrlGetHelperExtensions
{
    public static IServiceCollection AddUrlGetHelper(this IServiceCollection services, Action<UrlGetHelperConfiguration> configure)
    {
        var c = new UrlGetHelperConfiguration();
        // The callback runs at registration time, not when the service is first resolved.
        configure(c);
        return services.AddUrlGetHelper(c);
    }

    public static IServiceCollection AddUrlGetHelper(this IServiceCollection services, UrlGetHelperConfiguration config)
    {
        // The factory captures config, so the single instance uses the configuration as it stands
        // at first resolution.
        services.AddSingleton<IUrlGetHelper, UrlGetHelper>(provider =>
        {
            return new UrlGetHelper(config);
        });

        return services;
    }
}
