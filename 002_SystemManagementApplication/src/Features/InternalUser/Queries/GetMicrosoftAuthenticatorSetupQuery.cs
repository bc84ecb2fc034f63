/*
 * Defines the request for a Microsoft Authenticator setup; it holds the account email and the app
 * name, and its result wraps a MicrosoftAuthenticatorSetupResponse.
 */
using Google.Authenticator;
using Microsoft.Extensions.Logging;
using OtpNet;
using QRCoder;
using SystemManagement.Application.Responses.InternalSettings;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Application.Utilities;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.InternalUser.Queries;


/// <summary>
/// Both values are filled through the constructor, though the properties remain publicly settable.
/// </summary>
public class GetMicrosoftAuthenticatorSetupQuery : IRequest<Result<MicrosoftAuthenticatorSetupResponse>>
{
    public GetMicrosoftAuthenticatorSetupQuery(string email, string appName)
    {
        Email = email;
        AppName = appName;
    }

    public string Email { get; set; }

    public string AppName { get; set; }
}
