// Stand-in for the Blazored.SessionStorage package, which the NuGet registry here does not serve:
// only what Startup calls, AddBlazoredSessionStorage with its options, which it registers.
using System;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;

namespace Blazored.SessionStorage
{
    public class SessionStorageOptions
    {
        public JsonSerializerOptions JsonSerializerOptions { get; } = new JsonSerializerOptions();
    }

    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Registers only the options, unlike the package, which also adds ISessionStorageService.
        /// </summary>
        public static IServiceCollection AddBlazoredSessionStorage(this IServiceCollection services, Action<SessionStorageOptions> configure)
        {
            return services.Configure(configure);
        }
    }
}
