/*
 * Replaces an external account's login with a new email address. The handler rejects a null or
 * empty address, loads the PublicAccount by id through the unit of work, overwrites its Login and
 * commits. Both failure paths return before the commit.
 */
using MediatR;
using SystemManagement.Application.Specifications.ExternalUser;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.ExternalUser.Commands
{
    public class ChangeEmailAddressCommand : IRequest<Result<bool>>
    {
        public int Id { get; set; }
        public string NewEmailAddress { get; set; }
    }

    internal class ChangeEmailAddressCommandHandler : IRequestHandler<ChangeEmailAddressCommand, Result<bool>>
    {
        private readonly IUnitOfWork _unitOfWork;

        public ChangeEmailAddressCommandHandler(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public async Task<Result<bool>> Handle(ChangeEmailAddressCommand command, CancellationToken cancellationToken)
        {
            // This check runs before any database access, so an empty address never causes a
            // lookup. A string of only spaces is not empty and gets through.
            if (String.IsNullOrEmpty(command.NewEmailAddress))
                return await Result<bool>.FailAsync("New email address is null or empty string.");

            var data = await _unitOfWork.Repository<PublicAccount>().WithSpecAsync(new ExternalUserByIdSpec(command.Id));
            if (data == null)
                return await Result<bool>.FailAsync("Unable to find the user data.");

            // The new address is stored as the account's Login, the value the username login
            // handler looks accounts up by.
            data.Login = command.NewEmailAddress;

            // The change is saved only here. Either failure return above leaves the stored account
            // unchanged.
            await _unitOfWork.Commit(cancellationToken);
            return await Result<bool>.SuccessAsync(true);
        }
    }
}
