/*
 * Models one menu item as a tree node; ParentId refers upward, and the nullable Children list
 * holds nested items of the same type, so a leaf may carry null.
 */
using System.ComponentModel.DataAnnotations;

namespace SystemManagement.Application.Responses.MenuItems;

public class GetMenuItemResponse
{
    public int Id { get; set; }
    public int SystemId { get; set; }
    public string? Name { get; set; }
    public int? ParentId { get; set; }
    public string? UrlPathLocation { get; set; }
    public string? Icon { get; set; }
    public string? ToolTip { get; set; }
    public List<GetMenuItemResponse>? Children { get; set; }
}
