/*
 * Maintains value categories: a command adds or updates one, and queries fetch a system's
 * categories, one category by id, or one by internal name. Every action forwards its request to
 * MediatR and answers with an Ok result.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.ValueCategories.Commands;
using SystemManagement.Application.Features.ValueCategories.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/[controller]")]
public class ValueCategoriesController(IMediator mediator) : ControllerBase
{
    /// <summary>
    /// The command is bound and sent as posted, and this controller neither inspects nor changes
    /// it.
    /// </summary>
    [HttpPost(nameof(AddUpdateValueCategoryCommand))]
    public async Task<IActionResult> AddUpdateValueCategoryCommand(AddUpdateValueCategoryCommand request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetValueCategoriesBySystemIdQuery))]
    public async Task<IActionResult> GetValueCategoriesBySystemIdQuery(GetValueCategoriesBySystemIdQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetValueCategoryByIdQuery))]
    public async Task<IActionResult> GetValueCategoryByIdQuery(GetValueCategoryByIdQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetValueCategoryByInternalNameQuery))]
    public async Task<IActionResult> GetValueCategoryByInternalNameQuery(GetValueCategoryByInternalNameQuery request) => Ok(await mediator.Send(request));
}
