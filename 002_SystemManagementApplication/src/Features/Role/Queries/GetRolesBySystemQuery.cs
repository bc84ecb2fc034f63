/*
 * Declares the query for the roles of one system, keyed by system id, whose result is a wrapped
 * list of GetRolesBySystemResponse.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.Role;
using SystemManagement.Application.Specifications.Role;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.Role.Queries;

public record GetRolesBySystemQuery(int SystemId) : IRequest<Result<List<GetRolesBySystemResponse>>>;
