/*
 * Shows a MudBlazor dialog that creates or edits one menu item of a system, with its render tree
 * built by hand in C#. Each time parameters are set, it loads the system's menu items as parent
 * choices and the system's permissions. It then either fetches the item named by MenuItemId or
 * starts a blank command for SystemId. The form fields read from and write straight into the
 * shared model command. AddUpdate validates through the captured FluentValidation component,
 * stamps a tracking id, turns the parent value 0 back into null, saves, reports the result in a
 * snackbar and closes the dialog.
 */
using System.Linq.Expressions;
using Blazored.FluentValidation;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using SystemManagement.Application.Features.MenuItems.Commands;
using SystemManagement.Application.Responses.MenuItems;
using SystemManagement.Application.Responses.Permissions;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services.Interfaces;

namespace SystemManagement.Client.Pages.MenuItems
{
    [Authorize]
    public class AddEditMenuItemDialog : ComponentBase
    {
        /// <summary>
        /// The command the form edits in place. This placeholder only lasts until LoadData replaces
        /// it. While editing, ParentMenuId is held as 0 rather than null so the Parent select
        /// matches its "No Parent" entry.
        /// </summary>
        private AddUpdateMenuItemCommand model { get; set; } = new(0, 0, string.Empty, string.Empty, default, 0, string.Empty, string.Empty, string.Empty, default);
        /// <summary>
        /// Filled by the component reference capture during rendering, so it stays null until the
        /// form has rendered once.
        /// </summary>
        private FluentValidationValidator? _fluentValidationValidator;
        /// <summary>
        /// Starts true so the first render shows the progress bar and a disabled Save button before
        /// LoadData has finished.
        /// </summary>
        private bool _isLoading = true;

        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; } = default!;
        /// <summary>
        /// Zero means the dialog creates a new item. Any other id is loaded for editing and is also
        /// left out of the parent choices.
        /// </summary>
        [Parameter] public int MenuItemId { get; set; } = default!;
        [Parameter] public string Title { get; set; } = default!;

        [Parameter] public int SystemId { get; set; } = default!;
        [Parameter] public string SystemName { get; set; } = default!;

        private List<GetMenuItemsByIdResponse> ParentItems { get; set; } = new();
        private List<GetPermissionsBySystemResponse> Permissions { get; set; } = new();

        [Inject] public IMenuItemService MenuItemService { get; set; } = default!;
        [Inject] public IPermissionsService PermissionsService { get; set; } = default!;
        [Inject] public IInternalAccountService InternalAccountService { get; set; } = default!;

        [Inject] private IHttpInterceptorManager _interceptor { get; set; } = default!;
        [Inject] private AuthStateProvider _stateProvider { get; set; } = default!;
        [Inject] private IJSRuntime _jsRuntime { get; set; } = default!;
        [Inject] private ILocalStorageService _localStorage { get; set; } = default!;
        [Inject] private HttpClient _httpClient { get; set; } = default!;
        [Inject] private IDialogService _dialogService { get; set; } = default!;
        [Inject] private ISnackbar _snackBar { get; set; } = default!;
        [Inject] private IAuthorizationService _authorizationService { get; set; } = default!;
        [Inject] private NavigationManager _navigationManager { get; set; } = default!;

        /// <summary>
        /// Runs on the first parameter set and again whenever the parent passes parameters. Each
        /// run reloads the lists and rebuilds the model, so unsaved edits are replaced.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await LoadData();
        }

        /// <summary>
        /// Loads both option lists before the model, so the selects have their entries when loading
        /// ends. When MenuItemId is nonzero but GetById returns null or fails, the model keeps what
        /// it held before; on first load that is the placeholder, whose system id is 0.
        /// </summary>
        private async Task LoadData()
        {
            _isLoading = true;
            await LoadParentItems();
            await LoadPermissions();

            if (MenuItemId != 0)
            {
                var result = await MenuItemService.GetById(MenuItemId);
                if (result != null && result.Succeeded)
                {
                    var menuItem = result.Data;

                    model = new AddUpdateMenuItemCommand(menuItem.Id, menuItem.SystemId, menuItem.InternalDisplayName, menuItem.ExternalDisplayName, menuItem.ParentId, menuItem.PermissionId, menuItem.UrlPath, menuItem.Icon, menuItem.ToolTip, null);
                }
            }
            else
            {
                model = new AddUpdateMenuItemCommand(0, SystemId, string.Empty, string.Empty, null, 0, string.Empty, string.Empty, string.Empty, null);
            }

            // Turns a null parent into 0 so the Parent select shows the "No Parent" entry, whose
            // Id is 0. AddUpdate undoes this just before saving.
            if (model.ParentMenuId == null)
            {
                model.ParentMenuId = 0;
            }

            _isLoading = false;
        }

        /// <summary>
        /// Sorts the system's permissions by name. It then appends a "Not Set" entry with id 0
        /// after the sort, so that entry always comes last. If the call fails on first load, the
        /// list holds only "Not Set".
        /// </summary>
        private async Task LoadPermissions()
        {
            var result = await PermissionsService.GetBySystem(SystemId);
            if (result != null && result.Succeeded)
            {
                Permissions = result.Data.OrderBy(p => p.Name).ToList();
            }

            Permissions.Add(new GetPermissionsBySystemResponse { Id = 0, Name = "Not Set" });
        }

        /// <summary>
        /// Offers as parents the system's items other than the one being edited, and only those
        /// without a permission id. For example, when editing id 5, the items 5, 7 (no permission)
        /// and 9 (permission 3) give the list "No Parent" (0) followed by 7. The sentinel is
        /// inserted at index 0 so it comes first.
        /// </summary>
        private async Task LoadParentItems()
        {
            var result = await MenuItemService.GetBySystem(SystemId);
            if (result != null && result.Succeeded)
            {
                ParentItems = result.Data.Where(p => p.Id != MenuItemId && !p.PermissionId.HasValue).ToList();
            }

            ParentItems.Insert(0, new GetMenuItemsByIdResponse { Id = 0, ExternalDisplayName = "No Parent" });
        }

        /// <summary>
        /// A failed validation returns early and leaves the dialog open with its messages shown.
        /// Once the save has run, the dialog closes on success and on failure alike, so the
        /// snackbar is the only report of the outcome. A fresh tracking id is fetched on every save
        /// attempt.
        /// </summary>
        public async Task AddUpdate()
        {
            if (!_fluentValidationValidator.Validate())
            {
                return;
            }
            model.TrackingId = await InternalAccountService.GetTrackingId();
            // "No Parent" is listed with id 0, while the server takes a top-level item as one
            // without a parent id.
            if (model.ParentMenuId == 0)
            {
                model.ParentMenuId = null;
            }
            var response = await MenuItemService.Save(model);
            if (response.Succeeded)
            {
                _snackBar.Add("The menu item has been saved.", Severity.Success);
            }
            else
            {
                _snackBar.Add("An error occurred saving the menu item.", Severity.Error);
            }
            MudDialog.Close();
        }

        private void Cancel() => MudDialog.Cancel();

        /// <summary>
        /// Sequence numbers must stay constant for each source position within one builder so the
        /// diff can match frames across renders. Each nested RenderFragment gets its own builder,
        /// which is why the item and field helpers can restart at 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<style>\r\n    .icon-note {\r\n        font-size: small;\r\n    }\r\n</style>\r\n\r\n");
            builder.OpenComponent<MudBlazor.MudDialog>(1);
            builder.AddAttribute(2, "TitleContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.OpenComponent<MudText>(3);
                titleBuilder.AddComponentParameter(4, "Typo", Typo.h6);
                titleBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.OpenComponent<MudIcon>(6);
                    textBuilder.AddComponentParameter(7, "Icon", Icons.Material.Filled.MenuOpen);
                    textBuilder.AddComponentParameter(8, "Class", "mr-3 mb-n1");
                    textBuilder.CloseComponent();
                    textBuilder.AddMarkupContent(9, "\r\n            ");
                    textBuilder.AddContent(10, Title);
                }));
                titleBuilder.CloseComponent();
                titleBuilder.OpenComponent<MudText>(12);
                titleBuilder.AddComponentParameter(13, "Typo", Typo.subtitle1);
                titleBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(15, SystemName)));
                titleBuilder.CloseComponent();
            }));
            builder.AddAttribute(16, "DialogContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<EditForm>(17);
                contentBuilder.AddComponentParameter(18, "Model", model);
                // The form's child content receives the EditContext. The FluentValidationValidator
                // placed inside it attaches to that context, which is what makes the Validate call
                // in AddUpdate check this model.
                contentBuilder.AddAttribute(19, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    formBuilder.OpenComponent<FluentValidationValidator>(20);
                    // Runs on each render and stores the validator instance for AddUpdate to use.
                    formBuilder.AddComponentReferenceCapture(21, value => _fluentValidationValidator = (FluentValidationValidator)value);
                    formBuilder.CloseComponent();
                    // The progress bar appears above the grid while loading. The fields still
                    // render at that time, bound to the placeholder model.
                    if (_isLoading)
                    {
                        formBuilder.OpenComponent<MudProgressLinear>(22);
                        formBuilder.AddComponentParameter(23, "Color", Color.Primary);
                        formBuilder.AddComponentParameter(24, "Indeterminate", true);
                        formBuilder.AddComponentParameter(25, "Class", "my-7");
                        formBuilder.CloseComponent();
                    }
                    formBuilder.OpenComponent<MudGrid>(26);
                    formBuilder.AddAttribute(27, "ChildContent", (RenderFragment)(gridBuilder =>
                    {
                        BuildItem(gridBuilder, 28, itemBuilder =>
                        {
                            itemBuilder.OpenComponent<MudSelect<int?>>(0);
                            itemBuilder.AddComponentParameter(1, "Label", "Parent");
                            itemBuilder.AddComponentParameter(2, "Variant", Variant.Outlined);
                            // Value and ValueChanged together form a manual two-way binding.
                            // Without the callback, a user's choice would never reach
                            // model.ParentMenuId.
                            itemBuilder.AddComponentParameter(3, "Value", model.ParentMenuId);
                            itemBuilder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => model.ParentMenuId = value));
                            itemBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(selectBuilder =>
                            {
                                foreach (var parent in ParentItems)
                                {
                                    selectBuilder.OpenComponent<MudSelectItem<int?>>(6);
                                    // The int id widens to int? to match the select's value type,
                                    // so 0 selects the "No Parent" entry.
                                    selectBuilder.AddComponentParameter(7, "Value", parent.Id);
                                    selectBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(optionBuilder => optionBuilder.AddContent(9, parent.ExternalDisplayName)));
                                    selectBuilder.CloseComponent();
                                }
                            }));
                            itemBuilder.CloseComponent();
                        });

                        // Each BuildItem call uses its start value, plus 1 and plus 2, in the grid
                        // builder. The starts 28, 42, 51, 60, 71, 80 and 95 must keep rising and
                        // must not overlap, and none may collide with the MudGrid frame's own
                        // numbers.
                        BuildItem(gridBuilder, 42, itemBuilder =>
                            BuildTextField(itemBuilder, () => model.InternalName, "Internal Name", model.InternalName, value => model.InternalName = value));

                        BuildItem(gridBuilder, 51, itemBuilder =>
                            BuildTextField(itemBuilder, () => model.ExternalName, "External Name", model.ExternalName, value => model.ExternalName = value));

                        BuildItem(gridBuilder, 60, itemBuilder =>
                        {
                            BuildTextField(itemBuilder, () => model.Icon, "Icon Name", model.Icon, value => model.Icon = value);
                            // Uses sequence 10, above the 0 to 4 taken by BuildTextField in this
                            // same item builder, so the note's frame stays distinct.
                            itemBuilder.AddMarkupContent(10, "<span class=\"icon-note\">\r\n                        Icon prefix of 'Icons.Material.Filled' is set in the code. Click\r\n                        <a href=\"https://mudblazor.com/features/icons#icons\" target=\"_blank\">[here]</a> to see all icons.\r\n                    </span>");
                        });

                        BuildItem(gridBuilder, 71, itemBuilder =>
                            BuildTextField(itemBuilder, () => model.ToolTip, "Tool Tip", model.ToolTip, value => model.ToolTip = value));

                        BuildItem(gridBuilder, 80, itemBuilder =>
                        {
                            itemBuilder.OpenComponent<MudSelect<int?>>(0);
                            itemBuilder.AddComponentParameter(1, "Label", "Permissions");
                            itemBuilder.AddComponentParameter(2, "Variant", Variant.Outlined);
                            // For ties the validator's messages for PermissionId to this select;
                            // the Parent select has no For, so no messages appear under it.
                            itemBuilder.AddComponentParameter(3, "For", (Expression<Func<int?>>)(() => model.PermissionId));
                            itemBuilder.AddComponentParameter(4, "Value", model.PermissionId);
                            itemBuilder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => model.PermissionId = value));
                            itemBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(selectBuilder =>
                            {
                                foreach (var permission in Permissions)
                                {
                                    selectBuilder.OpenComponent<MudSelectItem<int?>>(7);
                                    selectBuilder.AddComponentParameter(8, "Value", permission.Id);
                                    selectBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(optionBuilder => optionBuilder.AddContent(10, permission.Name)));
                                    selectBuilder.CloseComponent();
                                }
                            }));
                            itemBuilder.CloseComponent();
                        });

                        BuildItem(gridBuilder, 95, itemBuilder =>
                            BuildTextField(itemBuilder, () => model.UrlPath, "Url Path", model.UrlPath, value => model.UrlPath = value));
                    }));
                    formBuilder.CloseComponent();
                }));
                contentBuilder.CloseComponent();
            }));
            builder.AddAttribute(103, "DialogActions", (RenderFragment)(actionsBuilder =>
            {
                actionsBuilder.OpenComponent<MudButton>(104);
                actionsBuilder.AddComponentParameter(105, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actionsBuilder.AddAttribute(106, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(107, "Cancel")));
                actionsBuilder.CloseComponent();
                actionsBuilder.OpenComponent<MudButton>(109);
                actionsBuilder.AddComponentParameter(110, "Color", Color.Primary);
                // Keeps AddUpdate from running against the placeholder model before LoadData has
                // finished.
                actionsBuilder.AddComponentParameter(111, "Disabled", _isLoading);
                actionsBuilder.AddComponentParameter(112, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddUpdate));
                actionsBuilder.AddAttribute(113, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(114, "Save")));
                actionsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps content in a full-width grid item (xs 12). It uses sequence, sequence plus 1 and
        /// sequence plus 2, so callers space their starting values at least 3 apart.
        /// </summary>
        private static void BuildItem(RenderTreeBuilder builder, int sequence, RenderFragment content)
        {
            builder.OpenComponent<MudItem>(sequence);
            builder.AddComponentParameter(sequence + 1, "xs", 12);
            builder.AddAttribute(sequence + 2, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// The field expression links the text field to the validator's messages for that property.
        /// The value and the setter callback form a two-way binding. Sequences 0 to 4 belong to the
        /// caller's fragment builder, so anything added after this field in the same fragment needs
        /// a higher number.
        /// </summary>
        private void BuildTextField(RenderTreeBuilder builder, Expression<Func<string>> field, string label, string value, Action<string> setValue)
        {
            builder.OpenComponent<MudTextField<string>>(0);
            builder.AddComponentParameter(1, "For", field);
            builder.AddComponentParameter(2, "Label", label);
            builder.AddComponentParameter(3, "Value", value);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.CloseComponent();
        }
    }
}
