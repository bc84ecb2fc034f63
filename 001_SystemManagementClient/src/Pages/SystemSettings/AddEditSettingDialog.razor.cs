/*
 * A Blazor dialog that creates or edits one system setting for one system. LoadData runs on every
 * parameter set and rebuilds the shared model. A non-zero SettingId loads that setting and works
 * out its type from which value column is filled and from any image prefix. A zero SettingId
 * starts a blank Varchar setting and removes from the type list any image type the system already
 * has. Picking a type goes through DataTypeChanged, image child components return the picked file
 * through UpdateImageData, and Save validates, checks image size and integer text, then sends the
 * model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using AutoMapper;
using Blazored.FluentValidation;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using SystemManagement.Application.Extensions;
using SystemManagement.Application.Features.SystemSettings;
using SystemManagement.Application.Features.SystemSettings.Commands;
using SystemManagement.Application.Responses.SystemSetting;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services.Interfaces;

namespace SystemManagement.Client.Pages.SystemSettings;

[Authorize]
public class AddEditSettingDialog : ComponentBase
{
    /// <summary>
    /// Serves GetById when editing, GetBySystemId when filtering the type list for a new setting,
    /// and Save.
    /// </summary>
    [Inject] public ISettingService SettingService { get; set; }
    /// <summary>
    /// Supplies the tracking id written onto the model just before the save checks run.
    /// </summary>
    [Inject] public IInternalAccountService InternalAccountService { get; set; }

    /// <summary>
    /// Cascaded in by the dialog host; Cancel and Close on it end the dialog, and a successful save
    /// closes it with DialogResult.Ok(true).
    /// </summary>
    [CascadingParameter] MudDialogInstance MudDialog { get; set; }

    /// <summary>
    /// Shown after the icon in the dialog's title bar.
    /// </summary>
    [Parameter] public string Title { get; set; }

    /// <summary>
    /// Becomes the owning system of a new setting and is the key used to find which image types
    /// that system already has.
    /// </summary>
    [Parameter] public int SystemId { get; set; }
    /// <summary>
    /// Zero means add; any other value is the id of the setting to load and edit.
    /// </summary>
    [Parameter] public int SettingId { get; set; }

    [Inject] public IValueTypeService TypeService { get; set; }

    [Inject] private IHttpInterceptorManager _interceptor { get; set; }
    [Inject] private AuthStateProvider _stateProvider { get; set; }
    [Inject] private IJSRuntime _jsRuntime { get; set; }
    [Inject] private ILocalStorageService _localStorage { get; set; }
    [Inject] private HttpClient _httpClient { get; set; }
    [Inject] private IDialogService _dialogService { get; set; }
    [Inject] private ISnackbar _snackBar { get; set; }
    [Inject] private IAuthorizationService _authorizationService { get; set; }
    [Inject] private NavigationManager _navigationManager { get; set; }

    /// <summary>
    /// Hold the image picked in a child component, kept apart from the model and copied into it
    /// only for image types during Save. For icon types, ImageName must contain exactly one dot.
    /// </summary>
    public string ImageName { get; set; }
    public byte[] ImageData { get; set; }

    /// <summary>
    /// True while an image type is selected, because DataTypeChanged then fills the internal name
    /// from a fixed constant.
    /// </summary>
    private bool _InternalNameDisabled = false;
    /// <summary>
    /// Filled by the component reference capture in the form, so it exists only after the first
    /// render; Save calls Validate on it.
    /// </summary>
    private FluentValidationValidator _fluentValidationValidator;
    /// <summary>
    /// Starts true so the progress bar shows and Save stays disabled until LoadData has finished.
    /// </summary>
    private bool _isLoading = true;
    /// <summary>
    /// The command sent to SettingService.Save; it is bound to the EditForm and handed to the image
    /// child components as well.
    /// </summary>
    private AddUpdateSettingsCommand model = new AddUpdateSettingsCommand(0, string.Empty, string.Empty, 0, SystemSettingsEnums.DataTypes.Varchar, string.Empty, true, null, null, null);

    /// <summary>
    /// Runs on the first render and on every later parameter change, so any parameter update drops
    /// unsaved edits and reloads.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await LoadData();
    }

    private async Task LoadData()
    {
        _isLoading = true;
        // A fresh command each load keeps fields from a previously shown setting out of this one.
        model = new AddUpdateSettingsCommand(0, string.Empty, string.Empty, 0, SystemSettingsEnums.DataTypes.Varchar, string.Empty, true, null, null, null);

        // Reassigned before each load, so names that VerifyDataTypeList removed on an earlier load
        // come back.
        DataTypeList = EnumExtensions.GetEnumList<SystemSettingsEnums.DataTypes>(null);

        if (SettingId != 0)
        {
            // The loaded fields are copied onto the fresh model one by one rather than replacing
            // it.
            var result = await SettingService.GetById(SettingId);

            model.Id = result.Data.Id;
            model.InternalName = result.Data.InternalName;
            model.ExternalName = result.Data.ExternalName;
            model.SystemId = result.Data.SystemId;
            model.IsEnabled = result.Data.IsEnabled;

            // The type is inferred from which column holds data, in this order: non-empty varchar,
            // then int, otherwise boolean. Example: empty varchar with IntValue 5 gives Integer
            // and Value "5".
            if (!string.IsNullOrEmpty(result.Data.VarcharValue))
            {
                model.Type = SystemSettingsEnums.DataTypes.Varchar;
                var varcharValue = result.Data.VarcharValue;
                // Image settings share the varchar column and are told apart by a bracketed
                // prefix. The prefix is stripped so the value box shows only the stored text; a
                // value with no known prefix stays Varchar.
                if (varcharValue.StartsWith(SystemSettingConstants.IMAGE))
                {
                    model.Type = SystemSettingsEnums.DataTypes.BackgroundImage;
                    // Replace removes every occurrence of the prefix in the text, not only the
                    // leading one.
                    varcharValue = varcharValue.Replace(SystemSettingConstants.IMAGE, string.Empty);
                }
                else if (varcharValue.StartsWith(SystemSettingConstants.APPLE_TOUCH_ICON))
                {
                    model.Type = SystemSettingsEnums.DataTypes.AppleTouchIcon;
                    varcharValue = varcharValue.Replace(SystemSettingConstants.APPLE_TOUCH_ICON, string.Empty);
                }
                else if (varcharValue.StartsWith(SystemSettingConstants.DESKTOP_ICON))
                {
                    model.Type = SystemSettingsEnums.DataTypes.DesktopShortcutIcon;
                    varcharValue = varcharValue.Replace(SystemSettingConstants.DESKTOP_ICON, string.Empty);
                }
                else if (varcharValue.StartsWith(SystemSettingConstants.BROWSER_FAVICON))
                {
                    model.Type = SystemSettingsEnums.DataTypes.BrowserFavIcon;
                    varcharValue = varcharValue.Replace(SystemSettingConstants.BROWSER_FAVICON, string.Empty);
                }
                else if (varcharValue.StartsWith(SystemSettingConstants.TASKBAR_ICON))
                {
                    model.Type = SystemSettingsEnums.DataTypes.TaskbarShortcutIcon;
                    varcharValue = varcharValue.Replace(SystemSettingConstants.TASKBAR_ICON, string.Empty);
                }

                model.Value = varcharValue;
            }
            else if (result.Data.IntValue != null)
            {
                model.Type = SystemSettingsEnums.DataTypes.Integer;
                model.Value = result.Data.IntValue.ToString();
            }
            else
            {
                model.Type = SystemSettingsEnums.DataTypes.Boolean;
                // The text form of the stored bit is what Save later compares against
                // true.ToString().
                model.Value = result.Data.BitValue.ToString();
            }

            // Runs the same handler as the dropdown, so SelectedDataType matches the loaded type
            // and image types get their fixed, locked internal name. Editing never calls
            // VerifyDataTypeList, so every type stays listed.
            DataTypeChanged(model.Type.GetDisplayName());
        }
        else
        {
            // Add - New
            model.SystemId = SystemId;
            model.Type = SystemSettingsEnums.DataTypes.Varchar;
            model.Value = string.Empty;
            // A new setting starts with no picked image, even if one was picked during an earlier
            // load.
            ImageName = null;
            ImageData = null;

            await VerifyDataTypeList();
        }

        _isLoading = false;
    }

    /// <summary>
    /// Removes from DataTypeList each image type the system already has, so this dialog can add
    /// each image type at most once per system.
    /// </summary>
    private async Task VerifyDataTypeList()
    {
        if (SettingId == 0)
        {
            // Only verify the data setting types for a new setting.
            List<SystemSettingsEnums.DataTypes> unique = new List<SystemSettingsEnums.DataTypes> {
                SystemSettingsEnums.DataTypes.AppleTouchIcon,
                SystemSettingsEnums.DataTypes.BackgroundImage,
                SystemSettingsEnums.DataTypes.BrowserFavIcon,
                SystemSettingsEnums.DataTypes.DesktopShortcutIcon,
                SystemSettingsEnums.DataTypes.TaskbarShortcutIcon
            };

            // When the call fails or returns null, the full list stays.
            var globalSetting = await SettingService.GetBySystemId(SystemId);
            if (globalSetting != null && globalSetting.Succeeded)
            {
                // Intersect is a set operation, so each image type appears once however many
                // settings use it. Example: two BrowserFavIcon settings and one Varchar give just
                // BrowserFavIcon.
                var repeatedDataTypes = globalSetting.Data.Select(d => d.DataType).ToList().Intersect(unique).ToList();

                List<string> removeItems = new List<string>();
                foreach (var item in repeatedDataTypes)
                {
                    // Converted to display names because DataTypeList holds strings, not enum
                    // values.
                    removeItems.Add(item.GetDisplayName());
                }

                // Except is also a set operation, so it drops duplicate names from the list as
                // well.
                DataTypeList = DataTypeList.Except(removeItems).ToList();
            }
        }
    }

    /// <summary>
    /// Closes the dialog with a cancelled result; nothing is saved.
    /// </summary>
    private void Cancel()
    {
        MudDialog.Cancel();
    }

    async Task Save()
    {
        // Runs the FluentValidation rules on the model; on failure the dialog stays open and the
        // loading flag is not touched.
        if (!_fluentValidationValidator.Validate())
        {
            return;
        }

        // Disables the Save button while the checks and the save call run.
        _isLoading = true;

        // The type is re-read from the selected display name because the dropdown stores a string.
        // An unrecognised name falls back to Varchar.
        model.Type = SelectedDataType.GetByDisplayName(SystemSettingsEnums.DataTypes.Varchar);
        if (model.Type == SystemSettingsEnums.DataTypes.Boolean)
        {
            // The switch writes "on" when checked, and a loaded true setting keeps "True" until the
            // switch is touched; any other value, including an empty one, is saved as "False".
            if (model.Value == "on" || model.Value == true.ToString())
            {
                model.Value = true.ToString();
            }
            else
            {
                model.Value = false.ToString();
            }
        }

        // Fetched before the checks below, so it is requested even when the save is then
        // abandoned.
        model.TrackingId = await InternalAccountService.GetTrackingId();

        // Only image types take the dialog's picked image; other types keep whatever image fields
        // the model already holds.
        if (model.Type == SystemSettingsEnums.DataTypes.BackgroundImage
            || model.Type == SystemSettingsEnums.DataTypes.AppleTouchIcon
            || model.Type == SystemSettingsEnums.DataTypes.BrowserFavIcon
            || model.Type == SystemSettingsEnums.DataTypes.DesktopShortcutIcon
            || model.Type == SystemSettingsEnums.DataTypes.TaskbarShortcutIcon)
        {
            model.ImageName = ImageName;
            model.Image = ImageData;
        }

        if (model.Type == SystemSettingsEnums.DataTypes.BackgroundImage
            || model.Type == SystemSettingsEnums.DataTypes.AppleTouchIcon
            || model.Type == SystemSettingsEnums.DataTypes.BrowserFavIcon
            || model.Type == SystemSettingsEnums.DataTypes.DesktopShortcutIcon
            || model.Type == SystemSettingsEnums.DataTypes.TaskbarShortcutIcon)
        {
            // An image type needs both a non-empty name and at least one byte of data.
            if (string.IsNullOrEmpty(model.ImageName) || model.Image == null || model.Image.Length == 0)
            {
                _snackBar.Add("Unable to save. No image has been selected.", Severity.Error);
                _isLoading = false;

                return;
            }
        }

        // CheckImageSize returns true at once for Varchar, Integer, Boolean and BackgroundImage,
        // so only the four icon types are measured. It shows its own message before returning
        // false.
        if (!await CheckImageSize(model.Type))
        {
            _isLoading = false;

            return;
        }

        if (model.Type == SystemSettingsEnums.DataTypes.Integer)
        {
            // The text must parse as a 32-bit integer: "12" passes, while "12a", an empty value or
            // "3000000000", which overflows, are rejected.
            if (!int.TryParse(model.Value, out int intValue))
            {
                _snackBar.Add("Unable to save the value. It is an integer type but the value contains text values.", Severity.Error);
                _isLoading = false;

                return;
            }
        }

        // On success the dialog closes with Ok(true); on failure it stays open so the user can
        // retry.
        var result = await SettingService.Save(model);
        if (result.Succeeded)
        {
            MudDialog.Close(DialogResult.Ok(true));
            _snackBar.Add("The system setting data has been saved.", Severity.Success);
        }
        else
        {
            _snackBar.Add("An error occurred saving the system settings.", Severity.Error);
        }

        _isLoading = false;
    }

    /// <summary>
    /// Maps each icon type to its required square size, then checks ImageName's extension and
    /// measures ImageData with the matching reader. Any exception is caught, shown as an error and
    /// reported as false.
    /// </summary>
    private async Task<bool> CheckImageSize(SystemSettingsEnums.DataTypes type)
    {
        bool imageValid = false;

        try
        {
            int width;
            int height;

            switch (type)
            {
                case SystemSettingsEnums.DataTypes.AppleTouchIcon:
                    height = 180;
                    width = 180;
                    break;
                case SystemSettingsEnums.DataTypes.BrowserFavIcon:
                    height = 16;
                    width = 16;
                    break;
                case SystemSettingsEnums.DataTypes.DesktopShortcutIcon:
                    height = 96;
                    width = 96;
                    break;
                case SystemSettingsEnums.DataTypes.TaskbarShortcutIcon:
                    height = 32;
                    width = 32;
                    break;
                default:
                    // Types without a fixed size pass unchecked.
                    return true;
            }

            List<string> allImageFileNameParts = ImageName.Split(".").ToList();
            // The name must split into exactly two parts: "favicon.ico" passes, while
            // "my.icon.ico" or "favicon" are rejected.
            if (allImageFileNameParts == null || allImageFileNameParts.Count != 2)
            {
                _snackBar.Add("Unable to determine the image file extension.", Severity.Error);

                return false;
            }

            // "logo.JPG " gives "jpg". Only jpg and ico are measured; "jpeg" or "png" end in the
            // default branch with a Normal-severity message.
            string imageExtension = allImageFileNameParts[1].Trim().ToLower();
            switch (imageExtension)
            {
                case "jpg":
                    // JPG
                    imageValid = await ValidateJpgImageSize(height, width, ImageData);

                    break;

                case "ico":
                    // ICO
                    imageValid = ValidateIcoImageSize(height, width);

                    break;

                default:
                    _snackBar.Add($"Invalid file extension detected. Extension: '{imageExtension}'", Severity.Normal);

                    return false;
            }

            if (!imageValid)
            {
                // Height is printed first, which makes no difference because every required size
                // is square.
                _snackBar.Add($"The selected image must be exactly {height}x{width} pixels.", Severity.Error);
            }

            return imageValid;
        }
        catch (Exception)
        {
            // ImageSharp decoding errors and out-of-range reads on short ICO data end here as a
            // failed check.
            _snackBar.Add("An error occurred trying to validate the image size.", Severity.Error);

            return false;
        }
    }

    /// <summary>
    /// Reads the ICO header from ImageData: bytes 0-1 are the reserved field, bytes 2-3 the type,
    /// and bytes 6 and 7 the width and height of the first directory entry. Only that first image
    /// is checked. Example: a header starting 00 00 01 00 01 00 20 20 has width and height 32 and
    /// passes for TaskbarShortcutIcon.
    /// </summary>
    private bool ValidateIcoImageSize(int height, int width)
    {
        bool isValid = true;

        // BitConverter reads in the host's byte order, which matches ICO's little-endian fields on
        // little-endian machines.
        if (ImageData == null ||
            ImageData.Length < 6 ||  // Minimum size for ICO header
            BitConverter.ToUInt16(ImageData, 0) != 0 ||  // Reserved field must be 0
            BitConverter.ToUInt16(ImageData, 2) != 1)    // Type field must be 1 (icon)
        {
            // Invalid or insufficient data to determine ICO dimensions
            isValid = false;
        }

        byte iconWidth = ImageData[6];

        // Each size is a single byte; the format writes 256 as 0, and none of the required sizes
        // reach that.
        if (ImageData[7] != height ||  // Height byte must match the required height
            iconWidth != width)    // Width byte must match the required width
        {
            // Dimensions do not match the required size
            isValid = false;
        }

        return isValid;
    }

    /// <summary>
    /// Decodes the whole of ImageData with ImageSharp and compares its pixel size. The format is
    /// detected from content, so for example a PNG file named .jpg still decodes and is measured.
    /// </summary>
    private async Task<bool> ValidateJpgImageSize(int height, int width, byte[] imageData)
    {
        bool isValid = false;

        // Null data gives false, which CheckImageSize reports as a size mismatch.
        if (ImageData != null)
        {
            using (var ms = new MemoryStream(ImageData))
            {
                using var image = await SixLabors.ImageSharp.Image.LoadAsync<Rgba32>(ms);

                // Check if the dimensions match the required size
                if (image.Width == width && image.Height == height)
                {
                    isValid = true;
                }
                else
                {
                    isValid = false;
                }
            }
        }

        return isValid;
    }

    /// <summary>
    /// Display names offered in the dropdown; LoadData refills it, and for new settings
    /// VerifyDataTypeList trims it.
    /// </summary>
    private List<string> DataTypeList { get; set; } = new();

    /// <summary>
    /// Holds a display name, not an enum value. It decides which editor BuildGrid renders and is
    /// turned back into the type in Save.
    /// </summary>
    private string SelectedDataType { get; set; } = SystemSettingsEnums.DataTypes.Varchar.GetDisplayName();

    /// <summary>
    /// Gives the fixed internal name for each image type and an empty string for every other type;
    /// DataTypeChanged calls it only for image types.
    /// </summary>
    private string GetInternalName(SystemSettingsEnums.DataTypes type)
    {
        switch (type)
        {
            case SystemSettingsEnums.DataTypes.AppleTouchIcon:
                return SystemSettingConstants.APPLE_TOUCH_ICON_IMAGE_INTERNAL_NAME;

            case SystemSettingsEnums.DataTypes.BrowserFavIcon:
                return SystemSettingConstants.BROWSER_FAVICON_IMAGE_INTERNAL_NAME;

            case SystemSettingsEnums.DataTypes.DesktopShortcutIcon:
                return SystemSettingConstants.DESKTOP_ICON_IMAGE_INTERNAL_NAME;

            case SystemSettingsEnums.DataTypes.TaskbarShortcutIcon:
                return SystemSettingConstants.TASKBAR_ICON_IMAGE_INTERNAL_NAME;

            case SystemSettingsEnums.DataTypes.BackgroundImage:
                return SystemSettingConstants.BACKGROUND_IMAGE_INTERNAL_NAME;

            default:
                return string.Empty;
        }
    }

    private void DataTypeChanged(string selected)
    {
        // The fallback is BackgroundImage, unlike Save, which falls back to Varchar.
        SystemSettingsEnums.DataTypes type = selected.GetByDisplayName(SystemSettingsEnums.DataTypes.BackgroundImage);

        // Stored as text because both rendering and Save work from the display name.
        SelectedDataType = selected;

        // Cleared first so that moving from an image type to a plain type unlocks the field; the
        // internal name filled earlier is left in place.
        _InternalNameDisabled = false;

        // Plain types leave model.Type unchanged here; Save sets it from SelectedDataType.
        switch (type)
        {
            case SystemSettingsEnums.DataTypes.BackgroundImage:
            case SystemSettingsEnums.DataTypes.AppleTouchIcon:
            case SystemSettingsEnums.DataTypes.BrowserFavIcon:
            case SystemSettingsEnums.DataTypes.DesktopShortcutIcon:
            case SystemSettingsEnums.DataTypes.TaskbarShortcutIcon:
                model.Type = type;
                model.InternalName = GetInternalName(type);
                _InternalNameDisabled = true;
                break;
        }
    }

    /// <summary>
    /// Receives the name and bytes from SystemBackgroundImage or SystemSettingIconImage; they stay
    /// on the dialog until Save copies them into the model.
    /// </summary>
    private void UpdateImageData((string ImageName, byte[] ImageData) parameters)
    {
        ImageName = parameters.ImageName;
        ImageData = parameters.ImageData;
    }

    /// <summary>
    /// Builds the dialog by hand: a title with an icon, an EditForm holding the validator, progress
    /// bar and grid, and Cancel and Save buttons. Each nested RenderFragment gets its own builder,
    /// so sequence numbers only need to be fixed within each fragment.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenComponent<MudText>(2);
            title.AddAttribute(3, "Typo", Typo.h6);
            title.AddAttribute(4, "ChildContent", (RenderFragment)(text =>
            {
                text.OpenComponent<MudIcon>(5);
                text.AddAttribute(6, "Icon", Icons.Material.Filled.Hardware);
                text.AddAttribute(7, "Class", "mr-3 mb-n1");
                text.CloseComponent();
                text.AddContent(8, Title);
            }));
            title.CloseComponent();
        }));
        builder.AddAttribute(10, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<EditForm>(11);
            content.AddAttribute(12, "Model", model);
            content.AddAttribute(13, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<FluentValidationValidator>(14);
                // This capture is the only place _fluentValidationValidator is set; Save relies on
                // it.
                form.AddComponentReferenceCapture(15, validator => _fluentValidationValidator = (FluentValidationValidator)validator);
                form.CloseComponent();

                // The bar is shown above the grid, and the grid is still rendered while loading.
                if (_isLoading)
                {
                    form.OpenComponent<MudProgressLinear>(16);
                    form.AddAttribute(17, "Color", Color.Primary);
                    form.AddAttribute(18, "Indeterminate", true);
                    form.AddAttribute(19, "Class", "my-7");
                    form.CloseComponent();
                }

                form.OpenComponent<MudGrid>(20);
                form.AddAttribute(21, "ChildContent", (RenderFragment)BuildGrid);
                form.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(108, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(109);
            actions.AddAttribute(110, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(111, "ChildContent", (RenderFragment)(button => button.AddContent(112, "Cancel")));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(114);
            actions.AddAttribute(115, "Color", Color.Primary);
            // Disabled while loading or saving, so a second click cannot start another save while
            // one is running.
            actions.AddAttribute(116, "Disabled", _isLoading);
            actions.AddAttribute(117, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            actions.AddAttribute(118, "ChildContent", (RenderFragment)(button => button.AddContent(119, "Save")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Lays out the external name, the internal name and the type dropdown, then either an image
    /// editor or the Value and Enabled fields.
    /// </summary>
    private void BuildGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(22);
        builder.AddAttribute(23, "xs", 12);
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(item =>
            BuildTextField(item, "External Name", () => model.ExternalName, model.ExternalName, value => model.ExternalName = value, false)));
        builder.CloseComponent();

        builder.OpenComponent<MudItem>(31);
        builder.AddAttribute(32, "xs", 12);
        builder.AddAttribute(33, "ChildContent", (RenderFragment)(item =>
            BuildTextField(item, "Internal Name", () => model.InternalName, model.InternalName, value => model.InternalName = value, _InternalNameDisabled)));
        builder.CloseComponent();

        builder.OpenComponent<MudItem>(41);
        builder.AddAttribute(42, "xs", 12);
        builder.AddAttribute(43, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudSelect<string>>(44);
            item.AddAttribute(45, "Label", "Data Type");
            item.AddAttribute(46, "Variant", Variant.Outlined);
            item.AddAttribute(47, "Value", SelectedDataType);
            item.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<string>(this, DataTypeChanged));
            item.AddAttribute(49, "ChildContent", (RenderFragment)(select =>
            {
                foreach (var type in DataTypeList)
                {
                    select.OpenComponent<MudSelectItem<string>>(50);
                    select.AddAttribute(51, "Value", type);
                    select.AddAttribute(52, "ChildContent", (RenderFragment)(option => option.AddContent(53, type)));
                    select.CloseComponent();
                }
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();

        // The editor is chosen by display name. The icon sizes passed here match the sizes
        // CheckImageSize requires, and image types show no Value or Enabled field.
        if (SelectedDataType == SystemSettingsEnums.DataTypes.BackgroundImage.GetDisplayName())
        {
            builder.OpenComponent<SystemBackgroundImage>(54);
            builder.AddAttribute(55, "Model", model);
            builder.AddAttribute(56, "ImageName", ImageName);
            builder.AddAttribute(57, "ImageData", ImageData);
            builder.AddAttribute(58, "ImageDataChanged", EventCallback.Factory.Create<(string, byte[])>(this, UpdateImageData));
            builder.CloseComponent();
        }
        else if (SelectedDataType == SystemSettingsEnums.DataTypes.AppleTouchIcon.GetDisplayName())
        {
            // Each icon editor takes seven sequence numbers from its start (59-65, 66-72 and so
            // on), so the starts are seven apart.
            BuildIconImage(builder, 59, 180);
        }
        else if (SelectedDataType == SystemSettingsEnums.DataTypes.BrowserFavIcon.GetDisplayName())
        {
            BuildIconImage(builder, 66, 16);
        }
        else if (SelectedDataType == SystemSettingsEnums.DataTypes.DesktopShortcutIcon.GetDisplayName())
        {
            BuildIconImage(builder, 73, 96);
        }
        else if (SelectedDataType == SystemSettingsEnums.DataTypes.TaskbarShortcutIcon.GetDisplayName())
        {
            BuildIconImage(builder, 80, 32);
        }
        else
        {
            builder.OpenComponent<MudItem>(87);
            builder.AddAttribute(88, "xs", 12);
            builder.AddAttribute(89, "ChildContent", (RenderFragment)(item =>
            {
                if (SelectedDataType != SystemSettingsEnums.DataTypes.Boolean.ToString())
                {
                    BuildTextField(item, "Value", () => model.Value, model.Value, value => model.Value = value, false);
                }
                else
                {
                    // The switch's string value is mapped to "True" or "False" in Save.
                    BuildSwitch<string>(item, "Value", model.Value, value => model.Value = value);
                }
            }));
            builder.CloseComponent();

            // Shown only for the plain types; image settings keep the enabled state already on the
            // model.
            builder.OpenComponent<MudItem>(100);
            builder.AddAttribute(101, "xs", 12);
            builder.AddAttribute(102, "ChildContent", (RenderFragment)(item =>
                BuildSwitch<bool>(item, "Enabled", model.IsEnabled, value => model.IsEnabled = value)));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Passes the same size as height and width, so every icon editor asks for a square image.
    /// </summary>
    private void BuildIconImage(RenderTreeBuilder builder, int sequence, int size)
    {
        builder.OpenComponent<SystemSettingIconImage>(sequence);
        builder.AddAttribute(sequence + 1, "Model", model);
        builder.AddAttribute(sequence + 2, "ImageName", ImageName);
        builder.AddAttribute(sequence + 3, "ImageData", ImageData);
        builder.AddAttribute(sequence + 4, "ImageHeight", size);
        builder.AddAttribute(sequence + 5, "ImageWidth", size);
        builder.AddAttribute(sequence + 6, "ImageDataChanged", EventCallback.Factory.Create<(string, byte[])>(this, UpdateImageData));
        builder.CloseComponent();
    }

    /// <summary>
    /// The For expression ties validation messages for that model property to this field, and
    /// ValueChanged writes edits back through setValue. Sequence numbers start at 0 because each
    /// call uses the builder of its own fragment.
    /// </summary>
    private void BuildTextField(RenderTreeBuilder builder, string label, Expression<Func<string>> field, string value, Action<string> setValue, bool disabled)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddAttribute(1, "For", field);
        builder.AddAttribute(2, "Label", label);
        builder.AddAttribute(3, "Disabled", disabled);
        builder.AddAttribute(4, "Value", value);
        builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.CloseComponent();
    }

    /// <summary>
    /// Generic, so the same helper binds the string Value switch and the bool Enabled switch.
    /// </summary>
    private void BuildSwitch<T>(RenderTreeBuilder builder, string label, T value, Action<T> setValue)
    {
        builder.OpenComponent<MudSwitch<T>>(0);
        builder.AddAttribute(1, "Label", label);
        builder.AddAttribute(2, "Color", Color.Success);
        builder.AddAttribute(3, "Value", value);
        builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<T>(this, setValue));
        builder.CloseComponent();
    }
}
