/*
 * Carries the fields needed to register an external user and asks MediatR for a token result.
 * Every field except ConfirmationCode is marked Required. Because DateOfBirth is nullable, a
 * missing date stays null and fails Required rather than reading as DateTime.MinValue.
 */
using MediatR;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Shared.Wrapper;
using System.ComponentModel.DataAnnotations;

namespace SystemManagement.Application.Features.ExternalUser.Commands;

public record RegisterExternalUserCommand : IRequest<Result<TokenResponse>>
{
    [Required] public string Email { get; set; }
    [Required] public string Password { get; set; }
    [Required] public string ConfirmPassword { get; set; }
    [Required] public string LastName { get; set; }
    [Required] public DateTime? DateOfBirth { get; set; }
    [Required] public string Number { get; set; }
    [Required] public string RecordType { get; set; }
    [Required] public string County { get; set; }
    public string ConfirmationCode { get; set; }
};
