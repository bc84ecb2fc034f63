using FluentValidation;
using SystemManagement.Application.Features.ExternalUser.Queries;

namespace SystemManagement.Application.Validators.Authentication
{
    /// <summary>
    /// Validator for the GetVoterRecordsQuery command
    /// </summary>
    public class GetVoterRecordQueryValidator : AbstractValidator<GetVoterRecordsQuery>
    {
        /// <summary>
        /// All five fields are required together because the lookup matches on the full
        /// combination; for a DateOfBirth that is a DateTime, NotEmpty rejects default(DateTime),
        /// not any real birth date.
        /// </summary>
        public GetVoterRecordQueryValidator()
        {
            //Birth date is required
            RuleFor(f => f.DateOfBirth)
                .NotEmpty().WithMessage("Date of birth is required.");
            //Last name is required
            RuleFor(f => f.LastName)
                .NotEmpty().WithMessage("Last Name is required.");
            //Number is required
            RuleFor(f => f.Number)
                .NotEmpty().WithMessage("Number is required");
            //County is required
            RuleFor(f => f.County)
                .NotEmpty().WithMessage("County is required.");
            //Record type is required
            RuleFor(f => f.RecordType)
                .NotEmpty().WithMessage("Record Type is required");
        }
    }
}
