/*
 * Handles admin sign-in and sign-out with cookie authentication tied to the server session. The
 * POST Login finds the account and compares a salted password hash. It then writes a
 * username-based marker into the session and signs in. AuthMethod's principal validator checks
 * that marker on later requests, so the session write must come before sign-in. LogOut clears both
 * the cookie and the session; LogOutUser only signs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Security.Claims;

using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

using System.Text;

using Jallebex.Server.Models;
using Jallebex.Server.Methods;
using Jallebex.Data;
using Jallebex.Domain;
using Jallebex.Common.Constants;
using Jallebex.Domain.Common;

namespace Jallebex.Server.Controllers
{

    public class AccountController : Controller
    {
        [HttpGet("/admin/login")]
        public ActionResult Login()
        {
            // A signed-in user skips the form. A successful POST also comes back here and is
            // forwarded to /admin this way.
            if (User.Identity.IsAuthenticated)
            {
                return Redirect("/admin");
            }
            return View();
        }

        [HttpPost("/admin/login")]
        [AutoValidateAntiforgeryToken]
        public async Task<IActionResult> Login(string username, string password, string rememberme)
        {
            try
            {
                using (var createContext = new Data.JallebexAdminContext())
                {
                    // Credentials and role are loaded eagerly because the hash check and the role
                    // claim both read them. An unknown username gives null.
                    var useracc = await createContext.Accounts.Where(w => w.UserName == username).Include(i => i.UserCredentials).Include(i => i.UserCredentials.UserRole).FirstOrDefaultAsync();
                    if (useracc != null)
                    {
                        using var dataUtilities = new Data.JallebexDataUtilities(context: new Data.JallebexDataContext());
                        // The salt is the username followed by Definables.PasswordKey, so equal
                        // passwords hash differently per user. The result must match the stored
                        // UserPassword exactly.
                        var isPasswordValid = useracc.UserCredentials.UserPassword == await dataUtilities.HashPassword(inputString: password, salt: $"{username}{Definables.PasswordKey}");
                        if (isPasswordValid)
                        {
                            // Session entries are keyed by the session's own Id. A value here
                            // means this browser session already passed Login and LogOut has not
                            // cleared it.
                            var sessionValue = HttpContext.Session.TryGetValue(HttpContext.Session.Id, out byte[] key) ? System.Text.Encoding.UTF8.GetString(key) : null;
                            if (sessionValue != null)
                            {
                                ViewData["AccessError"] = $"Session:{ ResponseMessages.AlreadyLoggedin}";
                                return View();
                            }
                            // Later requests are accepted by the validator only while this value
                            // equals the Name claim plus SessionKey.
                            HttpContext.Session.SetString(HttpContext.Session.Id, $"{username}{Definables.SessionKey}");

                            var claimsIdentity = AuthMethod.GetClaimsIdentity(UserName: username, UserId: useracc.UserCredentials.AccountId.ToString(), useracc.UserCredentials.UserRole.RoleName);

                            var jsoncontent = new UserLogin { UserAccId = useracc.UserCredentials.AccountId, UserRoles = useracc.UserCredentials.UserRole.RoleName, UserName = username };

                            // A ticked checkbox posts "on". A missing field is null, which gives a
                            // non-persistent cookie that ends with the browser session.
                            await HttpContext.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, new ClaimsPrincipal(claimsIdentity), AuthMethod.GetAuthProperties(isPersistent: rememberme == "on"));
                            Response.Headers.Append("Set-Cookie", $"AuthToken={jsoncontent.Sha256Hash()};path=/;secure;SameSite=Lax");
                            return Redirect("/admin/login");
                        }
                        else
                        {
                            ViewData["AccessError"] = $"Password: {ResponseMessages.ValidationMessage}";
                        }
                    }
                    else
                    {
                        ViewData["AccessError"] = $"Username: { ResponseMessages.NotFound }";
                    }
                }
                return View();
            }
            catch (OperationCanceledException ex)
            {
                // Only OperationCanceledException becomes a form error; other exceptions
                // propagate.
                ViewData["AccessError"] = ex.Message;
                return View();
            }
        }

        [HttpGet("/admin/logout")]
        public async Task<IActionResult> LogOut()
        {
            try
            {
                await HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);

                HttpContext.Response.Redirect("/admin/login");

                // Setting Expires to the current time in RFC 1123 format makes the browser drop
                // the AuthToken cookie.
                Response.Headers.Append("Set-Cookie", $"AuthToken=;path=/;HttpOnly=False;Expires={System.DateTime.Now:R};Secure;SameSite=Lax");
                // Clearing and committing removes the Id-keyed marker. Without this, the next
                // Login would report the user as already logged in.
                HttpContext.Session.Clear();
                await HttpContext.Session.CommitAsync();
                // The exception is caught just below, so the method ends by redirecting to the GET
                // Login action.
                throw new OperationCanceledException { };
            }
            catch (OperationCanceledException ex)
            {
                return RedirectToAction("Login");
            }
        }

        [HttpGet("/logout")]
        public async Task<IActionResult> LogOutUser()
        {
            await HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
            HttpContext.Response.Redirect("/login");
            // EmptyResult keeps the Location header set by Response.Redirect. The session marker
            // is not cleared here.
            return new EmptyResult();
        }

    }
}
