/*
 * Defines a MediatR request that carries an API key and a registrant id and expects a Result
 * wrapping a TokenResponse.
 */
using MediatR;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.ExternalUser.Commands
{
    public record PassThruAuthenticationCommand : IRequest<Result<TokenResponse>>
    {
        public string ApiKey { get; set; }
        public int RegistrantId { get; set; }
    }
}
