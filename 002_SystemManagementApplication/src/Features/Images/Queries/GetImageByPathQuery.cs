/*
 * MediatR request that asks for an image by its path and expects a wrapped image response.
 */
using MediatR;
using SystemManagement.Shared.Wrapper;
using SystemManagement.Application.Responses.Images;
namespace SystemManagement.Application.Features.Images.Queries;

public record GetImageByPathQuery(string ImagePath) : IRequest<Result<GetImageResponse>>
{ }
