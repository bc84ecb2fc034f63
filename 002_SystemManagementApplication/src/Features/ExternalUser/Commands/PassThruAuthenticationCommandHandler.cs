/*
 * Issues a token for a public account on behalf of an internal account that is identified by its
 * API key. The handler first looks up the internal account by key through a specification. It then
 * looks up the public account by registrant id. Only when both exist does it pass the public
 * account to the external token service. Each failure returns early with a failed Result and a
 * fixed message, and nothing is written.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Interfaces;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Application.Specifications.ExternalUser;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.ExternalUser.Commands;

class PassThruAuthenticationCommandHandler : IRequestHandler<PassThruAuthenticationCommand, Result<TokenResponse>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly IExternalTokenService _tokenService;

    public PassThruAuthenticationCommandHandler(IUnitOfWork unitOfWork, IExternalTokenService tokenService)
    {
        _unitOfWork = unitOfWork;
        _tokenService = tokenService;
    }


    public async Task<Result<TokenResponse>> Handle(PassThruAuthenticationCommand command, CancellationToken cancellationToken)
    {
        InternalAccount account = await _unitOfWork.Repository<InternalAccount>()
            .WithSpecAsync(new InternalUserByApiKey(command.ApiKey));
        
        if(account == null) return await Result<TokenResponse>.FailAsync("Invalid api key");

        // After the specification lookup, the stored key is compared again, ignoring case; a
        // mismatch returns the same message as a missing account.
        if(!account.ApiKey!.Equals(command.ApiKey, StringComparison.OrdinalIgnoreCase))
        {
            return await Result<TokenResponse>.FailAsync("Invalid api key");

        }

        PublicAccount? publicUser = await _unitOfWork.Repository<PublicAccount>()
            .WithSpecAsync(new ExternalUserByRegistrantIdSpec(command.RegistrantId));

        if(publicUser == null) return await Result<TokenResponse>.FailAsync("Invalid registrant id");

        return await _tokenService.GenerateTokenAsync(publicUser);
    }
}
