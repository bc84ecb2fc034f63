/*
 * Searches external accounts for a term along two paths and merges the results. The first list
 * holds accounts matched directly by ExternalUsersBySearchTermSpec. The second starts from user
 * settings that belong to the phone-number system setting and are filtered by the term. Each
 * setting is mapped back to its account by id and copied into the same response shape. The two
 * lists are combined with Union and Distinct, and any exception is logged and returned as a
 * generic failure.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.ExternalSettings;
using SystemManagement.Application.Responses.ExternalUser;
using SystemManagement.Application.Responses.ExternalUserSettings;
using SystemManagement.Application.Specifications.ExternalSettings;
using SystemManagement.Application.Specifications.ExternalUser;
using SystemManagement.Application.Specifications.ExternalUserSettings;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Constants;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.ExternalUser.Queries
{
    internal class GetExternalUsersBySearchTermQueryHandler : IRequestHandler<GetExternalUsersBySearchTermQuery, Result<List<GetExternalUsersBySearchTermResponse>>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetExternalUsersBySearchTermQuery> _logger;

        public GetExternalUsersBySearchTermQueryHandler(IUnitOfWork unitOfWork, ILogger<GetExternalUsersBySearchTermQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<Result<List<GetExternalUsersBySearchTermResponse>>> Handle(GetExternalUsersBySearchTermQuery request, CancellationToken cancellationToken)
        {
            try
            {
                List<GetExternalUsersBySearchTermResponse> result = await _unitOfWork.Repository<PublicAccount>().ListWithSpecAsync<GetExternalUsersBySearchTermResponse>(new ExternalUsersBySearchTermSpec(request.Term));

                // The phone-number setting is found by its internal-name constant. Its Id then
                // selects which per-user settings count as phone numbers.
                GetExternalSettingsResponse phoneNumber = await _unitOfWork.Repository<PublicAccountSystemSetting>().WithSpecAsync<GetExternalSettingsResponse>(new ExternalSettingByInternalNameSpec(PublicAccountSystemSettingConstants.PhoneNumberInternalName));

                List<GetExternalUserSettingResponse> phoneSettings = await _unitOfWork.Repository<SystemPublicAccountSetting>().ListWithSpecAsync<GetExternalUserSettingResponse>(new ExternalUserSettingsByPublicAccountSystemSettingIdSpec(phoneNumber.Id, request.Term));

                List<GetExternalUsersBySearchTermResponse> phoneAccounts = new List<GetExternalUsersBySearchTermResponse>();

                foreach (GetExternalUserSettingResponse phone in phoneSettings)
                {
                    // PublicAccountId on the setting response is a string and is parsed on every
                    // pass. This check keeps one entry per account when several matching phone
                    // settings belong to it. A non-numeric value throws FormatException, which the
                    // catch turns into the generic failure.
                    if (!phoneAccounts.Where(x => x.PublicAccountId == Int32.Parse(phone.PublicAccountId)).Any())
                    {
                        // Each distinct account costs one extra query. The by-id response is
                        // copied field by field so that both lists share one element type and can
                        // be merged.
                        GetExternalUserByIdResponse account = await _unitOfWork.Repository<PublicAccount>().WithSpecAsync<GetExternalUserByIdResponse>(new ExternalUserByIdSpec(Int32.Parse(phone.PublicAccountId)));

                        GetExternalUsersBySearchTermResponse phoneAccount = new GetExternalUsersBySearchTermResponse
                        {
                            PublicAccountId = account.PublicAccountId,
                            FirstName = account.FirstName,
                            LastName = account.LastName,
                            Login = account.Login,
                            IsAccountDisabled = account.IsAccountDisabled,
                            IsVerified = account.IsVerified,
                            LastLogin = account.LastLogin,
                            CreatedDatetime = account.CreatedDatetime,
                            AccountOrgId = account.AccountOrgId,
                            RegistrantId = account.RegistrantId,
                            TrackingId = account.TrackingId
                        };

                        phoneAccounts.Add(phoneAccount);
                    }
                }

                // Union and Distinct both rely on the response type's own equality. Whether an
                // account found by both the term and a phone number appears once therefore depends
                // on how that type compares.
                List<GetExternalUsersBySearchTermResponse> results = result.Union(phoneAccounts).Distinct().ToList();


                if (results == null)
                    return Result<List<GetExternalUsersBySearchTermResponse>>.Fail("Invalid search term");

                return Result<List<GetExternalUsersBySearchTermResponse>>.Success(results);
            }
            catch (Exception ex)
            {
                // A failure in any query, in parsing or in mapping is logged here and reported to
                // the caller with a single message.
                _logger.LogError(ex, "GetExternalUserById");

                return Result<List<GetExternalUsersBySearchTermResponse>>.Fail("An error has occured fetching external user");
            }
        }
    }
}
