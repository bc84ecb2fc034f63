/*
 * Sends an internal account either a password reset email or, for a new user, a create-password
 * email through SendGrid. The handler loads the account and refuses it if it is missing or
 * disabled. It picks the subject and body template from IsUserCreation and resolves the sender
 * address. It then stores a new lowercase GUID as ResetPasswordId and commits it before building
 * the link. Finally it fills the template and sends the message. Because the commit comes before
 * the send, a failed send still leaves the new id stored.
 */
using MediatR;
using SendGrid.Helpers.Mail;
using SendGrid;
using SystemManagement.Application.Interfaces;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Application.Utilities;
using SystemManagement.Shared.Wrapper;
using System;
using System.Web;
using static SystemManagement.Application.Enums.InternalAccountEnums;
using SystemManagement.Infrastructure.Repositories;

namespace SystemManagement.Application.Features.InternalUser.Commands;

/// <summary>
/// Website is the base URL that the reset path is appended to. IsUserCreation changes only the
/// wording; the URL path and its type=1 parameter are the same either way.
/// </summary>
public class InternalSendResetPasswordEmailCommand : IRequest<Result<bool>>
{
    public InternalSendResetPasswordEmailCommand(int id, string website, bool isUserCreation)
    {
        InternalUserId = id;
        Website = website;
        IsUserCreation = isUserCreation;
    }

    public int InternalUserId { get; set; }
    public string Website { get; set; }
    public bool IsUserCreation { get; set; }
}

internal class ForgotEmailPasswordCommandHandler : IRequestHandler<InternalSendResetPasswordEmailCommand, Result<bool>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ISendGridClient _sendGridClient;

    /// <summary>
    /// Not readonly: Handle replaces it with the address from EmailAddressHelper, so a later call
    /// on the same handler instance starts from the resolved value, not the injected one.
    /// </summary>
    private EmailAddress _from;
    public ForgotEmailPasswordCommandHandler(IUnitOfWork unitOfWork, ISendGridClient sendGridClient, EmailAddress from)
    {
        _unitOfWork = unitOfWork;
        _sendGridClient = sendGridClient;
        _from = from;
    }

    public async Task<Result<bool>> Handle(InternalSendResetPasswordEmailCommand command, CancellationToken cancellationToken)
    {
        var user = await _unitOfWork.Repository<Domain.Entities.InternalAccount>().WithSpecAsync(new InternalUserByIdSpec(command.InternalUserId));
        if (user == null) return await Result<bool>.FailAsync("Invalid internal user id");

        // A null IsAccountDisabled is treated as disabled, so only an explicit false lets the
        // email go out.
        if (user.IsAccountDisabled ?? true) return await Result<bool>.FailAsync("Internal user account is disabled.");

        // Missing names become empty and Trim removes the leftover space, e.g. FirstName "Jo" with
        // a null LastName gives "Jo".
        var toName = $"{user.FirstName ?? string.Empty} {user.LastName ?? string.Empty}".Trim();
        // The account's Login is used as the recipient address.
        EmailAddress to = new EmailAddress(user.Login, toName);

        string subject = "Reset Your Password (SOLVIZO)";
        string bodyString = GetResetPasswordBody();
        if (command.IsUserCreation == true)
        {
            subject = "Create Your Password (SOLVIZO)";
            bodyString = GetCreatePasswordBody();
        }

        _from = await EmailAddressHelper.GetSendFromEmailAddress(_unitOfWork, _from);

        // The link and the plain URL carry the same random id, stored on the account so that the
        // reset can be checked against it.
        user.ResetPasswordId = Guid.NewGuid().ToString().ToLower();
        await _unitOfWork.Commit(cancellationToken);
        var resetPasswordLink = GetResetPasswordLink(command.Website, user.Login, command.IsUserCreation, user.ResetPasswordId);

        // Placeholders: {0} is the recipient name, {1} the sender name, {2} the HTML link and {3}
        // the plain URL. A literal brace added to a template would make string.Format throw.
        var bodyHtml = string.Format(bodyString, toName, _from.Name, resetPasswordLink, GetResetPasswordUrl(command.Website, user.Login, user.ResetPasswordId));
        // The plain-text part receives the same HTML string.
        string bodyText = bodyHtml;
        SendGridMessage message = MailHelper.CreateSingleEmail(_from, to, subject, bodyHtml, bodyText);
        var response = await _sendGridClient.SendEmailAsync(message);
        // A null response or a non-success status both count as a failure.
        if (response != null && response.IsSuccessStatusCode) return await Result<bool>.SuccessAsync(true);

        return await Result<bool>.FailAsync("Problem sending email");

    }

    private string GetResetPasswordLink(string website, string email, bool isCreateUser, string resetId)
    {
        var resetPasswordUrl = GetResetPasswordUrl(website, email, resetId);

        var resetPasswordLink = $"<a href=\"{resetPasswordUrl}\">[Click Here To Reset Your Password]</a>";
        if (isCreateUser == true)
        {
            resetPasswordLink = $"<a href=\"{resetPasswordUrl}\">[Click Here To Create Your Password]</a>";
        }

        return resetPasswordLink;
    }

    private string GetResetPasswordUrl(string website, string email, string resetId)
    {
        // Only the email is URL-encoded, so characters such as + survive in the query. Website and
        // resetId are inserted as given, so a website ending in a slash yields a double slash
        // before ResetPassword.
        return $"{website}/ResetPassword?type=1&id={resetId}&email={HttpUtility.UrlEncode(email)}";
    }

    /// <summary>
    /// The numbered placeholders here must match the argument order of the string.Format call in
    /// Handle.
    /// </summary>
    private string GetResetPasswordBody()
    {
        return @"{0}, <br /><br />
Here is the link to reset your password:<br /><br />
{2}<br /><br />
Click on the link and follow the instructions on the page.<br /><br />
If that link does not work then copy the following link into your browser: <br /><br />
{3}<br /><br />
Sincerely,<br />
{1}<br /><br />
";
    }

    private string GetCreatePasswordBody()
    {
        return @"{0}, <br /><br />
Here is the link to create your password:<br /><br />
{2}<br /><br />
Click on the link and follow the instructions on the page.<br /><br />
If that link does not work then copy the following link into your browser: <br /><br />
{3}<br /><br />
Sincerely,<br />
{1}<br /><br />
";
    }
}
