/*
 * Creates or updates a system value category from a MediatR command. The command carries the
 * category fields. Its handler first checks that the referenced system exists, then that the value
 * type exists. It then either starts a new entity when Id is 0 or loads the existing one. It
 * copies the command's fields onto that entity, adds it to the repository only when it is new, and
 * commits through the unit of work. Any missing reference or thrown exception ends in a failure
 * Result instead of an exception.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Specifications.System;
using SystemManagement.Application.Specifications.ValueCategory;
using SystemManagement.Application.Specifications.ValueType;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.ValueCategories.Commands
{
    public class AddUpdateValueCategoryCommand : IRequest<IResult>
    {
        /// <summary>
        /// Each parameter is copied to the matching property. An id of 0 makes the handler create a
        /// category, and any other value makes it update the category with that id.
        /// </summary>
        public AddUpdateValueCategoryCommand(int id, string internalName, string externalName, bool isEnabled, int systemId, int valueTypeId, int? trackingId)
        {
            Id = id;
            InternalName = internalName;
            ExternalName = externalName;
            IsEnabled = isEnabled;
            SystemId = systemId;
            ValueTypeId = valueTypeId;
            TrackingId = trackingId;
        }

        public int Id { get; set; }
        public string InternalName { get; set; }
        public string ExternalName { get; set; }
        public bool IsEnabled { get; set; }
        public int SystemId { get; set; }
        public int ValueTypeId { get; set; }
        /// <summary>
        /// Null is allowed and is copied as is onto the entity's TrackingId.
        /// </summary>
        public int? TrackingId { get; set; }
    }

    internal class AddUpdateValueCategoryCommandHandler : IRequestHandler<AddUpdateValueCategoryCommand, IResult>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<AddUpdateValueCategoryCommand> _logger;

        public AddUpdateValueCategoryCommandHandler(IUnitOfWork unitOfWork, ILogger<AddUpdateValueCategoryCommand> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        /// <summary>
        /// The steps run in order: system check, value type check, load or create, field copy,
        /// optional add, then commit. A failure at any check returns before anything is written.
        /// </summary>
        public async Task<IResult> Handle(AddUpdateValueCategoryCommand command, CancellationToken cancellationToken)
        {
            try
            {
                // The full System entity type name is used here, likely because the plain name
                // System would also match the System namespace.
                var system = await _unitOfWork.Repository<SystemManagement.Domain.Entities.System>()
                                               .WithSpecAsync(new SystemByIdSpec(command.SystemId));

                if (system == null) 
                {
                    return await Result.FailAsync("Unable to find the system.");
                }

                var valueType = await _unitOfWork.Repository<SystemValueType>().WithSpecAsync(new ValueTypeByIdSpec(command.ValueTypeId));

                if (valueType == null)
                {
                    return await Result.FailAsync("Unable to find the value type.");
                }

                // This fresh instance is only kept on the create path; when Id is nonzero it is
                // replaced by the loaded entity.
                var valueCategory = new SystemValueCategory();

                // For example, Id 7 loads category 7 through ValueCategoryByIdSpec. If that
                // returns null, the handler fails rather than falling back to creating a new
                // record.
                if (command.Id != 0)
                {
                    valueCategory = await _unitOfWork.Repository<SystemValueCategory>()
                                                                    .WithSpecAsync(new ValueCategoryByIdSpec(command.Id));

                    if (valueCategory == null)
                    {
                        return await Result.FailAsync("Unable to find the value category.");
                    }
                }

                // These assignments run on both paths, so an update overwrites every field,
                // including setting TrackingId to null when the command carries null.
                valueCategory.InternalName = command.InternalName;
                valueCategory.ExternalName = command.ExternalName;
                valueCategory.IsCategoryEnabled = command.IsEnabled;
                valueCategory.FkSystemValueCategorySystemId = command.SystemId;
                valueCategory.FkSystemValueCategorySystemValueTypeId = command.ValueTypeId;
                valueCategory.TrackingId = command.TrackingId;

                // Only new entities are added; on the update path no repository call follows the
                // field changes before Commit.
                if (command.Id == 0)
                {
                    await _unitOfWork.Repository<SystemValueCategory>().AddAsync(valueCategory);
                }

                await _unitOfWork.Commit(cancellationToken);
                return await Result.SuccessAsync();

            }
            catch (Exception ex)
            {
                // The exception goes only to the log, while the caller receives a general message
                // through the synchronous Result.Fail.
                _logger.LogError(ex, "Failed to add/update value category");
                return Result.Fail("An error has occured updating value category");
            }
        }
    }
}
