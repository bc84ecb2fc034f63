using System.Text;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.IdentityModel.Tokens;
using SendGrid;
using SendGrid.Helpers.Mail;
using SystemManagement.Application;
using SystemManagement.Application.Configurations;
using SystemManagement.Application.Interfaces;
using SystemManagement.Application.Utilities;
using SystemManagement.Infrastructure;

var builder = WebApplication.CreateBuilder(args);
// Serves the client's files from its build output, whatever the environment.
builder.WebHost.UseStaticWebAssets();
var configuration = builder.Configuration;
var services = builder.Services;

// Configuration is read when a service is first resolved, so a test host's overrides apply.
T Bind<T>(string section) where T : new() => configuration.GetSection(section).Get<T>() ?? new T();

services.AddApplication();
services.AddAutoMapper(cfg => { }, typeof(DependencyInjection).Assembly);
services.AddInfrastructure(configuration);

services.AddSingleton<IBlobImageHelper>(_ => new BlobImageHelper(configuration.GetConnectionString("BlobStorage")!));
services.AddSingleton<ISendGridClient>(_ => new SendGridClient(new SendGridClientOptions
{
    ApiKey = configuration["SendGrid:ApiKey"],
    Host = configuration["SendGrid:Host"]
}));
services.AddSingleton(_ => new EmailAddress(configuration["Mail:FromEmail"], configuration["Mail:FromName"]));
services.AddSingleton(_ => Bind<PagePermissionMapping>(nameof(PagePermissionMapping)));
services.AddSingleton(_ => Bind<SettingPermissions>(nameof(SettingPermissions)));
services.AddSingleton(_ => Bind<YubiKeyConfiguration>(nameof(YubiKeyConfiguration)));

services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
    .AddJwtBearer(options => options.TokenValidationParameters = new TokenValidationParameters
    {
        IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(configuration["JwtConfig:Secret"]!)),
        ValidAlgorithms = [SecurityAlgorithms.HmacSha256],
        ValidateIssuer = false,
        ValidateAudience = false
    });
// Staff tokens only, but for the public-account controllers, which name the "SignedIn" policy.
services.AddAuthorization(options =>
{
    options.DefaultPolicy = new AuthorizationPolicyBuilder().RequireClaim("AccountType", "Internal").Build();
    options.AddPolicy("SignedIn", policy => policy.RequireAuthenticatedUser());
});

// The requests' string members are checked by their validators; MVC would otherwise reject a
// request whose non-nullable string is missing before it reaches them.
services.AddControllers(options => options.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true);

var app = builder.Build();

await app.Services.InitializeDatabaseAsync(app.Configuration);

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.MapFallbackToFile("index.html");

await app.RunAsync();

/// <summary>
/// Lets tests start the program with WebApplicationFactory&lt;Program&gt;.
/// </summary>
public partial class Program { }
