/*
 * Switches the app's culture on request: it sets the current and default thread cultures, stores
 * the choice in the standard request-culture cookie that the startup middleware reads, and
 * redirects back.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.Mvc;
using System.Globalization;

namespace Jallebex.Server.Controllers
{
    [Route("[controller]/[action]")]
    public class CultureController : Controller
    {
        public IActionResult SetCulture(string culture, string redirectionUri)
        {
            // GetCultureInfo throws for a null or unknown culture name.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo(culture);
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo(culture);
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.GetCultureInfo(culture);

            Response.Cookies.Append(CookieRequestCultureProvider.DefaultCookieName, CookieRequestCultureProvider.MakeCookieValue(
                    new RequestCulture(culture, culture)),
                new CookieOptions
                {
                    Domain = "storefront.example",
                    Expires = System.DateTimeOffset.Now.AddDays(7),
                    HttpOnly = false,
                    IsEssential = true,
                    MaxAge = System.TimeSpan.MaxValue,
                    Path = "/",
                    Secure = true
                });
            // LocalRedirect throws for a URI that is not local to the app.
            return LocalRedirect(redirectionUri);
        }
    }
}
