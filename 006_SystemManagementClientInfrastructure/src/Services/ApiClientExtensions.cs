using System.Net.Http.Json;
using System.Security.Claims;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Components.Authorization;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services;

/// <summary>
/// What the services share: the API call and the signed-in user's id.
/// </summary>
internal static class ApiClientExtensions
{
    /// <summary>
    /// The system whose pages and menu this client shows (system 1 of the seed).
    /// </summary>
    internal const int ManagementSystemId = 1;

    // The Server's web defaults; enums are read whether they come as numbers or as names.
    private static readonly JsonSerializerOptions ReadOptions = new(JsonSerializerDefaults.Web) { Converters = { new JsonStringEnumConverter() } };

    /// <summary>
    /// Posts the request as JSON to api/{feature folder}/{request type name} and reads its Result
    /// back. The feature folder is the namespace segment after "Features", which is the request's
    /// folder. An answer that is not a JSON body (401, 500, problem details) comes back as a failed
    /// result carrying the status.
    /// </summary>
    internal static Task<T> PostRequestAsync<T>(this HttpClient http, object request) where T : Result, new() =>
        http.PostRequestAsync<T>(request.GetType(), request);

    /// <summary>
    /// The same for a request the Server takes as its constructor's values: body holds them under
    /// the constructor's parameter names.
    /// </summary>
    internal static async Task<T> PostRequestAsync<T>(this HttpClient http, Type requestType, object body) where T : Result, new()
    {
        var names = requestType.Namespace!.Split('.');
        using var response = await http.PostAsJsonAsync($"api/{names[Array.IndexOf(names, "Features") + 1]}/{requestType.Name}", body);
        if (response.Content.Headers.ContentType?.MediaType != "application/json")
            return new T { Messages = { $"{(int)response.StatusCode} {response.ReasonPhrase}" } };
        return await response.Content.ReadFromJsonAsync<T>(ReadOptions) ?? new T();
    }

    /// <summary>
    /// The NameIdentifier claim of the signed-in user as an int; 0 when signed out.
    /// </summary>
    internal static async Task<int> GetUserIdAsync(this AuthenticationStateProvider authState)
    {
        var user = (await authState.GetAuthenticationStateAsync()).User;
        return int.TryParse(user.FindFirst(ClaimTypes.NameIdentifier)?.Value, out var id) ? id : 0;
    }
}
