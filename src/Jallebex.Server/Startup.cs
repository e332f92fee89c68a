/*
 * Registers services and builds the request pipeline: session-validated cookie authentication,
 * localization for en-GB and fil-PH, controllers, Razor Pages, server-side Blazor and scoped
 * client services. Configure first makes sure the admin database exists. It then orders middleware
 * so the session is loaded before authentication reads it. A custom step sets thread cultures from
 * the culture cookie before endpoints run.
 */
using Blazored.SessionStorage;

using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components.Server;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Localization;

using Jallebex.Client.Data.Requests;
using Jallebex.Client.Utility;

using System.Globalization;
using Microsoft.AspNetCore.Mvc.DataAnnotations;

namespace Jallebex.Server
{
    public class Startup
    {
        public IConfiguration Configuration { get; }
        public IWebHostEnvironment Environment { get; }

        public Startup(IWebHostEnvironment env)
        {
            Environment = env;
        }

        public void ConfigureServices(IServiceCollection services)
        {
            services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
                .AddCookie(options =>
                {
                    options.LoginPath = "/admin/login";
                    // At sign-in, GetAuthProperties gives the ticket 15 minutes, which overrides
                    // this 30-day span.
                    options.ExpireTimeSpan = System.TimeSpan.FromDays(30);
                    options.SlidingExpiration = true;
                    // Only the events are taken, so AuthMethod's principal validator runs for
                    // every cookie request.
                    options.Events = Methods.AuthMethod.GetCookieAuthenticationOptions().Events;
                });
            services.Configure<CookiePolicyOptions>(options =>
            {
                options.MinimumSameSitePolicy = SameSiteMode.Lax;
            });
            services.Configure<CircuitOptions>(options =>
            {
                options.DetailedErrors = Environment.IsDevelopment();
            });

            services.AddLocalization();
            services.AddLocalization(options => options.ResourcesPath = "Resources");
            services.AddRazorPages();
            services.AddControllers()
                .AddDataAnnotationsLocalization(options =>
                {
                    // Every data-annotation message comes from the DefaultResource resources,
                    // whatever the model type.
                    options.DataAnnotationLocalizerProvider = (type, factory) =>
                        factory.Create(typeof(DefaultResource));
                });

            services.AddHttpContextAccessor();
            services.AddSession();
            services.AddBlazoredSessionStorage(config => config.JsonSerializerOptions.WriteIndented = true);

            services.AddServerSideBlazor();
            services.AddSignalR(o => o.EnableDetailedErrors = Environment.IsDevelopment());
            services.AddHttpClient();
            services.AddScoped<UserService>();
            services.AddScoped<CommonService>();
            services.AddScoped<CartContentProvider>();
        }

        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            using var adminContext = new Data.JallebexAdminContext();
            // Creates the admin database schema at startup if it does not exist; migrations are
            // not applied.
            adminContext.Database.EnsureCreated();

            if (!env.IsDevelopment())
            {
                app.UseExceptionHandler("/Error");
                app.UseHsts();
            }
            // Session must come before authentication because the principal validator reads
            // HttpContext.Session, which throws without the session middleware.
            app.UseSession();
            app.UseAuthentication();
            app.UseHttpsRedirection();
            app.UseStaticFiles();
            app.UseRequestLocalization(options =>
                        {
                            options.AddSupportedUICultures("en-GB", "fil-PH");
                            options.AddSupportedCultures("en-GB", "fil-PH");
                            options.SetDefaultCulture("en-GB");
                        });
            app.UseCookiePolicy();
            app.UseRouting();
            app.UseAuthorization();
            // Runs after UseRequestLocalization and overrides its thread cultures with whatever
            // culture the cookie names, including ones outside the supported list.
            app.Use(async (context, next) =>
           {
               var culture = context.Request.Cookies[CookieRequestCultureProvider.DefaultCookieName];
               if (!string.IsNullOrEmpty(culture))
               {
                   // Example: c=fil-PH|uic=fil-PH becomes c=fil-PH|fil-PH, then fil-PH|fil-PH, and
                   // the first part, fil-PH, is used.
                   culture = culture.Replace("|uic=", "|").Replace("c=", "").Split('|')[0];
                   System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo(culture);
                   System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(culture);
               }
               await next();
           });
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
                endpoints.MapBlazorHub();
                // Admin paths that are not files go to the Admin Index Razor page; everything else
                // falls back to index.html.
                endpoints.MapFallbackToPage("/admin/{*path:nonfile}", "/Admin/Index");
                endpoints.MapFallbackToFile("index.html");
            });
        }
    }
}
