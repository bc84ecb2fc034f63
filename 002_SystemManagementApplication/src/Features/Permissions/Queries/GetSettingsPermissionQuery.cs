/*
 * Builds a MediatR request, answered with a Result<bool>, that carries a user id together with a
 * location and a type parsed from strings into EnumLocation and EnumType.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using static SystemManagement.Application.Configurations.SettingPermissions;
using static SystemManagement.Application.Configurations.SettingPermissions.SettingValues;
using SystemManagement.Shared.Wrapper;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using System;
using System.Runtime.CompilerServices;
using System.Web;

namespace SystemManagement.Application.Features.Permissions.Queries;
public class GetSettingsPermissionQuery : IRequest<Result<bool>>
{
    public GetSettingsPermissionQuery(int userId, string location, string type)
    {
        // Parsing ignores case, and any text that fails to parse, including null, falls back to
        // NotSet instead of throwing; a numeric string parses even when no member has that value.
        if (!Enum.TryParse(typeof(EnumType), type, true, out var parsedType))
        {
            parsedType = EnumType.NotSet;
        }
        if (!Enum.TryParse(typeof(EnumLocation), location, true, out var parsedLocation))
        {
            parsedLocation = EnumLocation.NotSet;
        }
        UserId = userId;
        Location = (EnumLocation)parsedLocation;
        Type = (EnumType)parsedType;
    }
    public int UserId { get; set; }
    public EnumLocation Location { get; set; }
    public EnumType Type { get; set; }
}
