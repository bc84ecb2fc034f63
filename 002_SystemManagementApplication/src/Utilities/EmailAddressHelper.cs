/*
 * Builds the sender address for outgoing SendGrid mail from two system settings stored for system
 * 1, falling back to the supplied default address.
 */
using SendGrid.Helpers.Mail;
using SystemManagement.Application.Specifications.SystemSettings;
using SystemManagement.Infrastructure.Repositories;

namespace SystemManagement.Application.Utilities
{
    public static class EmailAddressHelper
    {
        public static async Task<EmailAddress> GetSendFromEmailAddress(IUnitOfWork unitOfWork, EmailAddress defaultFrom)
        {
            var sendFromEmail = await unitOfWork.Repository<Domain.Entities.SystemSetting>().WithSpecAsync(new SystemSettingBySystemIdAndInternalNameSpec(1, "send-as-email-address"));
            var sendFromName = await unitOfWork.Repository<Domain.Entities.SystemSetting>().WithSpecAsync(new SystemSettingBySystemIdAndInternalNameSpec(1, "send-as-email-name"));
            // Both setting rows must exist for either to be used. If a found row has a null
            // VarcharValue, only that field falls back. For example, an email row with a value and
            // a name row with null give the stored email with defaultFrom.Name.
            if (sendFromEmail != null && sendFromName != null)
                return new EmailAddress(sendFromEmail.VarcharValue ?? defaultFrom.Email, sendFromName.VarcharValue ?? defaultFrom.Name);
            else
            {
                return defaultFrom;
            }
        }
    }
}
