/*
 * Holds four page permission flags and derives page visibility from them.
 */
namespace SystemManagement.Application.Responses.PagePermissions;

public class GetPagePermissionsResponse
{
    public bool AllowCreate { get; set; }
    public bool AllowDisable { get; set; }
    public bool AllowEdit { get; set; }
    public bool AllowView { get; set; }

    // Derived At Read Time
    public bool PageIsViewable
    {
        get
        {
            // Computed on each read: any one flag set, such as AllowEdit alone, gives true; all
            // four false gives false.
            return
                (AllowCreate || AllowDisable || AllowEdit || AllowView)
                    ? true
                    : false;
        }
    }
}
