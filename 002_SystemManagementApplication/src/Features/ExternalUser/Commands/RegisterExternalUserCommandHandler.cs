/*
 * Handles public self-registration. It validates the command under two rule sets and finds the
 * stub registrant by the parsed number. It then checks the last name, birth date and county
 * against that registrant and rejects an email already used as a login. Finally it builds the
 * account, adds it, commits and returns the token service's result. Each rejection returns before
 * anything is added.
 */
using FluentValidation;
using MediatR;
using SystemManagement.Application.Interfaces;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Application.Specifications.ExternalUser;
using SystemManagement.Application.Specifications.Organizations;
using SystemManagement.Application.Specifications.StubsRegistrants;
using SystemManagement.Application.Utilities;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.ExternalUser.Commands;

/// <summary>
/// Registers a public account in one step: the voter record (last name, date of birth, number and
/// county) must match a stub registrant and the email must be free; the account is then created
/// for that registrant and signed in. There is no confirmation-code stage here.
/// </summary>
internal class RegisterExternalUserCommandHandler : IRequestHandler<RegisterExternalUserCommand, Result<TokenResponse>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly IExternalTokenService _tokenService;
    private readonly IValidator<RegisterExternalUserCommand> _validator;

    public RegisterExternalUserCommandHandler(IUnitOfWork unitOfWork, IExternalTokenService tokenService, IValidator<RegisterExternalUserCommand> validator)
    {
        _unitOfWork = unitOfWork;
        _tokenService = tokenService;
        _validator = validator;
    }

    public async Task<Result<TokenResponse>> Handle(RegisterExternalUserCommand command, CancellationToken cancellationToken)
    {
        // The validator's rules all sit in named rule sets, which the pipeline does not run.
        var validation = await _validator.ValidateAsync(command, o => o.IncludeRuleSets("VoterQuery", "Credentials"), cancellationToken);
        if (!validation.IsValid)
        {
            // Each validation error becomes one message, and no lookup runs when validation fails.
            return new Result<TokenResponse> { Messages = validation.Errors.ConvertAll(e => e.ErrorMessage) };
        }

        // A number that does not parse as an int, such as "12a", skips the lookup and gives a null
        // registrant; that fails with the same message as a mismatch.
        StubNorbeNorRegistrant? registrant = int.TryParse(command.Number, out int number)
            ? await _unitOfWork.Repository<StubNorbeNorRegistrant>().WithSpecAsync(new StubRegistrantByRegistrantIdSpec(number))
            : null;
        // Names and counties are compared trimmed and ignoring case, so " Smith" matches "SMITH".
        // Birth dates are compared by date only, and two null dates count as equal.
        if (registrant == null
            || !string.Equals(registrant.LastName?.Trim(), command.LastName.Trim(), StringComparison.OrdinalIgnoreCase)
            || registrant.DateOfBirth?.Date != command.DateOfBirth?.Date
            || !string.Equals(registrant.County?.Trim(), command.County.Trim(), StringComparison.OrdinalIgnoreCase))
        {
            return await Result<TokenResponse>.FailAsync("No voter record matches the details given.");
        }

        var existing = await _unitOfWork.Repository<PublicAccount>().WithSpecAsync(new ExternalUserByLoginSpec(command.Email.Trim()));
        if (existing != null)
        {
            return await Result<TokenResponse>.FailAsync("An account with that email already exists.");
        }

        // registrant.County cannot be null here, because the check above compared it with a
        // non-null trimmed string. If no organisation matches the county, the account's
        // organisation id stays null.
        var county = await _unitOfWork.Repository<AccountOrg>().WithSpecAsync(new GetOrganizationByExternalNameSpec(registrant.County!));
        // One timestamp serves as both the creation time and the last login time.
        DateTime time = DateTime.UtcNow;
        // The names come from the registrant, not from the command. The registrant link is the
        // registrant number, not the stub row's own id.
        var user = new PublicAccount
        {
            Login = command.Email.Trim(),
            FirstName = registrant.FirstName,
            LastName = registrant.LastName,
            PasswordHash = PasswordHasher.HashPassword(command.Password),
            IsAccountDisabled = false,
            IsVerified = true,
            CreatedDatetime = time,
            LastLogin = time,
            FkPublicAccountAccountOrgId = county?.AccountOrgId,
            FkPublicAccountRegistrantId = registrant.FkStubNorbeNorBallotDataRegistrantId
        };

        await _unitOfWork.Repository<PublicAccount>().AddAsync(user);
        // The token is generated only after the commit call has completed.
        await _unitOfWork.Commit(cancellationToken);

        return await _tokenService.GenerateTokenAsync(user);
    }
}
