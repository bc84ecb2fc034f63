/*
 * Query taking an id and a string value, answered with a result list of external user setting
 * responses.
 */
using MediatR;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.ExternalUserSettings.Queries;

public record GetExternalUserSettingsByPublicAccountSystemSettingIdQuery(int Id, string Val) : IRequest<Result<List<Responses.ExternalUserSettings.GetExternalUserSettingResponse>>>;
