/*
 * Sends a password-reset email to a public account through a MediatR command and handler. The
 * handler loads the account by id and rejects it if it is missing, disabled or unverified. It then
 * stores a new reset id on the account and commits, and only after that builds and sends the
 * message through SendGrid. The result reports success only when SendGrid answers with a success
 * status.
 */
using MediatR;
using SendGrid;
using SendGrid.Helpers.Mail;
using System.Web;
using SystemManagement.Application.Interfaces;
using SystemManagement.Application.Specifications.ExternalUser;
using SystemManagement.Application.Utilities;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.ExternalUser.Commands
{
    public class ExternalForgotEmailPasswordCommand : IRequest<Result<bool>>
    {
        public ExternalForgotEmailPasswordCommand(int id, string website)
        {
            ExternalUserId = id;
            Website = website;
        }

        public int ExternalUserId { get; set; }
        public string Website { get; set; }
    }

    /// <summary>
    /// The sender address is injected and may be replaced on each call to Handle.
    /// </summary>
    internal class ForgotEmailPasswordCommandHandler : IRequestHandler<ExternalForgotEmailPasswordCommand, Result<bool>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ISendGridClient _sendGridClient;
        private EmailAddress _from;
        public ForgotEmailPasswordCommandHandler(IUnitOfWork unitOfWork, ISendGridClient sendGridClient, EmailAddress from)
        {
            _unitOfWork = unitOfWork;
            _sendGridClient = sendGridClient;
            _from = from;
        }

        public async Task<Result<bool>> Handle(ExternalForgotEmailPasswordCommand command, CancellationToken cancellationToken)
        {
            // A null result means no account matched the id.
            PublicAccount user = await _unitOfWork.Repository<PublicAccount>().WithSpecAsync(new ExternalUserByIdSpec(command.ExternalUserId));

            if (user == null)
                return await Result<bool>.FailAsync("Invalid external user id");

            // A null flag counts as disabled, so only an explicit false lets the request through.
            if (user.IsAccountDisabled.GetValueOrDefault(true))
                return await Result<bool>.FailAsync("External user account is disabled.");

            // Only a false value blocks here, unlike the null-as-disabled rule above.
            if (user.IsVerified == false)
                return await Result<bool>.FailAsync("External user account is not verified.");


            // Overwrites the sender field, so the signature at the end of the body uses whichever
            // address the helper returns.
            _from = await EmailAddressHelper.GetSendFromEmailAddress(_unitOfWork, _from);

            // One random id for the link and the plain URL, stored on the account so that the reset
            // can be checked against it.
            user.ResetPasswordId = Guid.NewGuid().ToString().ToLower();
            // The id is saved before sending, so a failed send below still leaves the new id on
            // the account.
            await _unitOfWork.Commit(cancellationToken);

            // For example, a null FirstName and a LastName of Smith give " Smith", which Trim
            // turns into "Smith".
            string recipientName = string.Format("{0} {1}", user.FirstName ?? string.Empty, user.LastName ?? string.Empty).Trim();

            EmailAddress to = new EmailAddress(user.Login, recipientName);
            var subject = "Reset Your Password (INEXL)";
            var htmlContent = $"{recipientName}, <br /><br />\r\nHere is the link to reset your password:<br /><br />\r\n{GetResetPasswordLink(command.Website, user.Login, user.ResetPasswordId)}<br /><br />\r\nClick on the link and follow the instructions on the page.<br /><br />\r\nIf that link does not work then copy the following link into your browser: <br /><br />\r\n{GetResetPasswordUrl(command.Website, user.Login, user.ResetPasswordId)}<br /><br />\r\nSincerely,<br />\r\n{_from.Name}<br /><br />\r\n";
            // The plain-text part is the same HTML string, tags included.
            var plainTextContent = htmlContent;

            var msg = MailHelper.CreateSingleEmail(_from, to, subject, htmlContent, plainTextContent);
            var response = await _sendGridClient.SendEmailAsync(msg);

            // A null response and a non-success status both count as failure.
            if (response != null && response.IsSuccessStatusCode)
                return await Result<bool>.SuccessAsync(true);
            else
                return await Result<bool>.FailAsync("Problem sending email");
        }

        private string GetResetPasswordLink(string website, string email, string guid)
        {
            string url = GetResetPasswordUrl(website, email, guid);
            return $"<a href=\"{url}\">[Click Here To Reset Your Password]</a>";
        }

        private string GetResetPasswordUrl(string website, string email, string guid)
        {
            //int type 0 = external, 1 = internal
            return $"{website}/ResetPassword?type=0&id={guid}&email={HttpUtility.UrlEncode(email)}";
        }
    }
}
