/*
 * Builds the cookie-authentication pieces used by Login and Startup: the claims for a signed-in
 * user, per-sign-in ticket properties and a principal validator. The validator ties each cookie to
 * the server session. It accepts a request only when the session holds the
 * username-plus-SessionKey value that Login stored under the session's Id. Startup copies only the
 * Events from these options, so their expiry and cookie settings do not apply there.
 */
using Microsoft.AspNetCore.Authentication.Cookies;
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;

using System.Linq;
using Jallebex.Common.Constants;

namespace Jallebex.Server.Methods
{
    public class AuthMethod
    {
        #region Auth Attributes
        public static CookieAuthenticationOptions GetCookieAuthenticationOptions()
        {
            var cookieAuth = new CookieAuthenticationOptions
            {
                ExpireTimeSpan = System.TimeSpan.FromMinutes(15),
                SlidingExpiration = true,
                Cookie = new CookieBuilder()
                {
                    HttpOnly = true,
                    IsEssential = true,
                    SecurePolicy = CookieSecurePolicy.Always,
                    SameSite = SameSiteMode.Lax,
                }
            };
            // Runs on each request that carries a cookie ticket. Every rejection path also signs
            // out and redirects to /admin/login.
            cookieAuth.Events.OnValidatePrincipal = async x =>
            {
                if (x.Principal.Identity.IsAuthenticated)
                {
                    var userName = x.Principal.FindFirst(ClaimTypes.Name)?.Value;
                    var session = x.HttpContext.Session;

                    // A ticket with no Name claim cannot be matched to a session value, so the
                    // session is wiped and the principal rejected.
                    if (userName == null && session.IsAvailable)
                    {
                        await session.LoadAsync();
                        session.Clear();
                        x.RejectPrincipal();
                        await session.CommitAsync();
                        await x.HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
                        x.HttpContext.Response.Redirect("/admin/login");
                        return;
                    }
                    else
                    {
                        var csession = session.TryGetValue(session.Id, out byte[] token1) ? System.Text.Encoding.UTF8.GetString(token1) : null;
                        // A nameless ticket is accepted unchanged while the session still holds a
                        // value.
                        if (userName == null && csession != null)
                        {
                            return;
                        }

                        if (session.TryGetValue(session.Id, out byte[] token))
                        {
                            var sessionToken = System.Text.Encoding.UTF8.GetString(token);
                            // Example: for user ana the session must hold ana followed by
                            // SessionKey. Another user's value in this session rejects the ticket.
                            if (sessionToken != $"{userName}{Definables.SessionKey}")
                            {
                                x.RejectPrincipal();
                                await session.CommitAsync();
                                await x.HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
                                x.HttpContext.Response.Redirect("/admin/login");
                            }
                        }

                        else
                        {
                            // No value under the session Id, as in a new or cleared session, also
                            // rejects the ticket.
                            x.RejectPrincipal();
                            await session.CommitAsync();
                            await x.HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
                            x.HttpContext.Response.Redirect("/admin/login");
                        }
                    }
                }
            };
            return cookieAuth;
        }
        #endregion

        #region Claims Attributes
        public static ClaimsIdentity GetClaimsIdentity(string UserName, string UserId, params string[] RolesName)
        {
            // The account Id travels as a UserData claim. Only the first role is kept; with no
            // roles, the null value makes the Claim constructor throw.
            var claims = new[] {
                        new Claim(ClaimTypes.Name,UserName),
                        new Claim(ClaimTypes.UserData, UserId, ClaimValueTypes.String),
                        new Claim(ClaimsIdentity.DefaultRoleClaimType, RolesName.FirstOrDefault())
                    };
            return new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme);
        }
        #endregion

        #region Auth Properties
        public static AuthenticationProperties GetAuthProperties(bool isPersistent)
        {
            // ExpiresUtc fixes this ticket's lifetime at 15 minutes, overriding the handler's
            // ExpireTimeSpan. AllowRefresh lets sliding expiration renew it.
            var auth = new AuthenticationProperties
            {
                AllowRefresh = true,
                ExpiresUtc = System.DateTimeOffset.UtcNow.AddMinutes(15),
                IsPersistent = isPersistent,
                RedirectUri = "/admin/login"
            };
            return auth;
        }
        #endregion

    }
}
