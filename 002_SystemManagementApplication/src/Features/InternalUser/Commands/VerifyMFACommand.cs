/*
 * Declares a MediatR request with no fields whose handler returns a wrapped integer.
 */
using SystemManagement.Shared.Wrapper;
using MediatR;
using System.ComponentModel.DataAnnotations;
using FluentValidation;

namespace SystemManagement.Application.Features.InternalUser.Commands;

public class VerifyMFACommand : IRequest<Result<int>>
{
    public VerifyMFACommand()
    {
    }
}
