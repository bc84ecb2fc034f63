/*
 * Shows the icon stored for a system and type, lets the user replace it with a picked file, and
 * reports the result to a parent. LoadImage runs once at initialization and asks SystemService for
 * the icon matching Model.SystemId and Model.Type. UploadFiles takes the user's file instead.
 * Either path stores the name and bytes, builds a data URL for display, and raises
 * ImageDataChanged. An upload also hands OnFileChange a rewound stream of the bytes. Three flags
 * decide whether the progress bar, the 50 by 50 icon or the no-icon text is drawn.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;
using SystemManagement.Application.Features.SystemSettings.Commands;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;
using System.Net.Http.Json;

namespace SystemManagement.Client.Pages.SystemSettings
{
    [Authorize]
    public class SystemSettingIconImage : ComponentBase
    {
        /// <summary>
        /// Needs to be assigned before initialization, since the fetch reads both SystemId and Type
        /// from it.
        /// </summary>
        [Parameter]
        public AddUpdateSettingsCommand Model { get; set; }

        [Parameter]
        public EventCallback<Stream> OnFileChange { set; get; }

        [Parameter]
        public string? ImageName { get; set; }

        /// <summary>
        /// Replaced by this component on every successful fetch or upload; the display uses
        /// ImageDataUrl, not this value.
        /// </summary>
        [Parameter]
        public byte[] ImageData { get; set; }

        [Parameter]
        public int ImageHeight { get; set; }

        [Parameter]
        public int ImageWidth { get; set; }

        /// <summary>
        /// Raised with the (name, bytes) pair after both a successful fetch and an upload, so a
        /// bound parent learns of the existing icon without any upload.
        /// </summary>
        [Parameter]
        public EventCallback<(string? ImageName, byte[]? ImageData)> ImageDataChanged { get; set; }

        [Inject]
        public ISystemService  SystemService { get; set; }

        [Inject]
        private IHttpInterceptorManager _interceptor { get; set; }

        [Inject]
        private AuthStateProvider _stateProvider { get; set; }

        [Inject]
        private IJSRuntime _jsRuntime { get; set; }

        [Inject]
        private ILocalStorageService _localStorage { get; set; }

        [Inject]
        private HttpClient _httpClient { get; set; }

        [Inject]
        private IDialogService _dialogService { get; set; }

        [Inject]
        private ISnackbar _snackBar { get; set; }

        [Inject]
        private IAuthorizationService _authorizationService { get; set; }

        [Inject]
        private NavigationManager _navigationManager { get; set; }

        private bool _fetchingImage;
        private bool _uploading;
        /// <summary>
        /// Holds the img source as a Base64 data URL; Base64 turns every 3 bytes into 4 characters,
        /// so a 300-byte icon yields 400 characters after the prefix.
        /// </summary>
        private string ImageDataUrl { get; set; }
        private bool _haveImage { get; set; } = false;

        protected override async Task OnInitializedAsync()
        {
            // The await lets Blazor render once while the request is outstanding, which is when
            // the progress bar is visible.
            await LoadImage();
        }

        /// <summary>
        /// Shows an icon only for a succeeded response whose bytes are non-null and longer than
        /// zero. Otherwise _haveImage remains false, the existing name and bytes are left untouched
        /// and no callback fires.
        /// </summary>
        private async Task LoadImage()
        {
            _fetchingImage = true;
            _haveImage = false;
            var response = await SystemService.GetIconImage(Model.SystemId, Model.Type);

            if (response is not null && response.Succeeded && response.Data.ImageData is not null && response.Data.ImageData.Length > 0)
            {
                ImageName = response.Data.ImageName;
                ImageData = response.Data.ImageData;
                ImageDataUrl = $"data:image/png;base64,{Convert.ToBase64String(response.Data.ImageData)}";
                await UpdateParentProperties();
                _haveImage = true;
            }

            _fetchingImage = false;
        }

        /// <summary>
        /// Wired through EventCallback.Factory with this component as receiver, so the component
        /// re-renders at the first await and again on completion, so _uploading drives the bar
        /// meanwhile.
        /// </summary>
        private async Task UploadFiles(IBrowserFile file)
        {
            _uploading = true;
            byte[] imageBytes;
            using (var memoryStream = new MemoryStream())
            {
                // OpenReadStream defaults to a 500 KB cap; int.MaxValue removes it and the entire
                // file is copied into memory.
                using (var fileStream = file.OpenReadStream(int.MaxValue)) await fileStream.CopyToAsync(memoryStream);
                imageBytes = memoryStream.ToArray();
                ImageDataUrl = $"data:{file.ContentType};base64,{Convert.ToBase64String(imageBytes)}";
                // Handlers get the same MemoryStream the bytes were copied into, rewound to its
                // start.
                memoryStream.Position = 0;
                // Once the using block exits, the stream is disposed, so an OnFileChange handler
                // has to consume it before its task finishes.
                await OnFileChange.InvokeAsync(memoryStream);

                ImageName = file.Name;
                ImageData = imageBytes;

                await UpdateParentProperties();
            }

            ImageName = file.Name;
            ImageData = imageBytes;
            // The new icon is displayed only after both callbacks above have returned.
            _haveImage = true;
            _uploading = false;
        }

        private async Task UpdateParentProperties()
        {
            await ImageDataChanged.InvokeAsync((ImageName, ImageData));
        }

        /// <summary>
        /// Each hard-coded sequence number identifies a source position for Blazor's diff and must
        /// stay stable. The progress block and the icon-or-text block are rendered independently,
        /// so while fetching "No icon found." sits beside the bar.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 12);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                if (_uploading || _fetchingImage)
                {
                    content.OpenElement(3, "div");
                    content.AddMarkupContent(4, "\r\n            Loading the icon... please wait...\r\n            ");
                    content.OpenComponent<MudProgressLinear>(5);
                    content.AddAttribute(6, "Color", Color.Primary);
                    content.AddAttribute(7, "Indeterminate", true);
                    content.AddAttribute(8, "Class", "my-7");
                    content.CloseComponent();
                    content.CloseElement();
                }

                if (_haveImage)
                {
                    content.OpenComponent<MudImage>(9);
                    content.AddAttribute(10, "Src", ImageDataUrl);
                    content.AddAttribute(11, "ObjectFit", ObjectFit.Cover);
                    content.AddAttribute(12, "Height", 50);
                    content.AddAttribute(13, "Width", 50);
                    content.AddAttribute(14, "Alt", ImageName);
                    content.AddAttribute(15, "Class", "rounded-lg ma-a");
                    content.CloseComponent();
                }
                else
                {
                    content.AddMarkupContent(16, "<div>\r\n            No icon found.\r\n        </div>");
                }

                content.OpenComponent<MudFileUpload<IBrowserFile>>(17);
                // Restricts what the file picker offers; the upload code itself accepts any file
                // and takes the reported content type.
                content.AddAttribute(18, "Accept", ".png, .ico");
                content.AddAttribute(19, "FilesChanged", EventCallback.Factory.Create<IBrowserFile>(this, UploadFiles));
                // The single-file MudFileUpload<IBrowserFile> binding delivers one IBrowserFile to
                // FilesChanged, consistent with this maximum.
                content.AddAttribute(20, "MaximumFileCount", 1);
                // The button is the upload's activator content, so clicking it opens the picker.
                content.AddAttribute(21, "ActivatorContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<MudButton>(22);
                    button.AddAttribute(24, "Variant", Variant.Filled);
                    button.AddAttribute(25, "Color", Color.Primary);
                    button.AddAttribute(26, "StartIcon", Icons.Material.Filled.Upload);
                    button.AddAttribute(28, "ChildContent", (RenderFragment)(label =>
                    {
                        label.AddMarkupContent(29, "\r\n                Change Icon\r\n            ");
                    }));
                    button.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
