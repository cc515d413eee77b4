/*
 * Registers the integration with dependency injection: SpinApiSettings is bound through the
 * options system from the caller's delegate, SpinHttpClient is registered as a typed HttpClient
 * for ISpinHttpClient behind a timeout policy, and SpinService is added as a scoped ISpinService
 * that receives that client.
 */
using Prinozo.Integration.SPin.Services;
using Microsoft.Extensions.DependencyInjection;
using Polly;
using Polly.Extensions.Http;

namespace Prinozo.Integration.SPin.Extensions;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddSpinServices(
        this IServiceCollection services,
        Action<SpinApiSettings> configureSettings)
    {
        // Configure settings
        services.Configure(configureSettings);

        // Configure HttpClient with policies

        var policy = Policy.TimeoutAsync<HttpResponseMessage>(TimeSpan.FromSeconds(120));

        // The Polly timeout cancels any single request still running after 120 seconds, and the
        // pooled message handler is recycled every four minutes.
        services.AddHttpClient<ISpinHttpClient, SpinHttpClient>()
            .AddPolicyHandler(policy)
            .SetHandlerLifetime(TimeSpan.FromMinutes(4));

        // Add Service
        services.AddScoped<ISpinService, SpinService>();

        return services;
    }

}
