/*
 * Integration tests that drive the running server over HTTP: public pages, admin sign-in and
 * sign-out, user sign-out, the culture switch and the error page. All tests in the class share one
 * host from ServerFixture, and each test makes its own client, so cookies do not pass between
 * tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Jallebex.Common.Constants;
using Jallebex.Data;
using Xunit;

namespace Jallebex.Server.Tests
{
    public class ServerTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture server;

        public ServerTests(ServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// Fetches the login form first and posts back the antiforgery token it contains. The same
        /// client also keeps any cookies the form response set.
        /// </summary>
        private static async Task<HttpResponseMessage> SignIn(HttpClient client, string username, string password)
        {
            var form = await client.GetStringAsync("/admin/login");
            // The pattern relies on the hidden input's attributes appearing in the order name,
            // type, value.
            var token = Regex.Match(form, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
            return await client.PostAsync("/admin/login", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["__RequestVerificationToken"] = token,
                ["username"] = username,
                ["password"] = password
            }));
        }

        [Theory]
        [InlineData("/shop", "Jallebex storefront")] // no endpoint takes it: the front page
        [InlineData("/Privacy", "<h1>Privacy</h1>")]
        public async Task PagesAreShown(string path, string text)
        {
            // A fresh client carries no cookies, so these pages must render for an anonymous
            // visitor.
            var response = await server.Client().GetAsync(path);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains(text, await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task AdminSignsInWithTheSeededAccount()
        {
            var cookies = new CookieContainer();
            var client = server.Client(cookies);
            // The client does not follow redirects, so an anonymous request to /admin must answer
            // with a Location that leads to the login page.
            Assert.Contains("/admin/login", (await client.GetAsync("/admin")).Headers.Location.OriginalString);

            // An unknown user name renders the form again, with NotFound after the Username
            // prefix, instead of redirecting.
            var unknown = await (await SignIn(client, "nobody", "jallebex")).Content.ReadAsStringAsync();
            Assert.Contains($"Username: {ResponseMessages.NotFound}", unknown);
            Assert.Contains("<form", unknown);
            // A known name with a wrong password shows ValidationMessage after the Password
            // prefix.
            Assert.Contains($"Password: {ResponseMessages.ValidationMessage}", await (await SignIn(client, "admin", "wrong")).Content.ReadAsStringAsync());

            // The correct password answers with a redirect, and the cookie kept in the jar then
            // lets /admin show the signed-in page.
            Assert.Equal(HttpStatusCode.Redirect, (await SignIn(client, "admin", "jallebex")).StatusCode);
            Assert.Contains("Signed in as admin", await client.GetStringAsync("/admin"));

            // The session holds the sign-in: without the sign-in cookie, that session may not sign in again.
            cookies.GetCookies(server.BaseAddress)[".AspNetCore.Cookies"].Expired = true;
            // This prefix is "Session:" with no space, unlike the field messages above.
            Assert.Contains($"Session:{ResponseMessages.AlreadyLoggedin}", await (await SignIn(client, "admin", "jallebex")).Content.ReadAsStringAsync());

            // Passwords are stored hashed, not encrypted: the stored form does not grow with the password.
            using var utilities = new JallebexDataUtilities(context: null);
            // Both hashes use the same salt. PBKDF2 gives 32 bytes here, which always encode as 44
            // Base64 characters, so the lengths match.
            Assert.Equal((await utilities.HashPassword("jallebex", $"admin{Definables.PasswordKey}")).Length,
                (await utilities.HashPassword("a password much longer than the first", $"admin{Definables.PasswordKey}")).Length);
        }

        [Fact]
        public async Task AdminSignOutEndsTheSignIn()
        {
            var client = server.Client();
            // The sign-in result is not checked here; the OK from /admin below shows that it
            // succeeded.
            await SignIn(client, "admin", "jallebex");
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/admin")).StatusCode);

            // Sign-out redirects straight to the login page, and a later /admin request is sent
            // there again.
            Assert.Equal("/admin/login", (await client.GetAsync("/admin/logout")).Headers.Location.OriginalString);
            Assert.Contains("/admin/login", (await client.GetAsync("/admin")).Headers.Location.OriginalString);

            // The sign-in also ends with its session, though the sign-in cookie is still valid.
            var cookies = new CookieContainer();
            client = server.Client(cookies);
            await SignIn(client, "admin", "jallebex");
            // An expired cookie is no longer sent, so the next request carries the sign-in cookie
            // but no session cookie.
            cookies.GetCookies(server.BaseAddress)[".AspNetCore.Session"].Expired = true;
            Assert.Contains("/admin/login", (await client.GetAsync("/admin")).Headers.Location.OriginalString);
        }

        [Fact]
        public async Task UserSignOutRedirectsToLogin()
        {
            // Sign-out works without a prior sign-in: it redirects to /login and clears the
            // sign-in cookie by setting it to an empty value.
            var response = await server.Client().GetAsync("/logout");
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal("/login", response.Headers.Location.OriginalString);
            Assert.Contains(response.Headers.GetValues("Set-Cookie"), cookie => cookie.StartsWith(".AspNetCore.Cookies=;"));
        }

        [Fact]
        public async Task CultureSwitchSetsTheCultureCookieAndRedirects()
        {
            var response = await server.Client().GetAsync("/Culture/SetCulture?culture=fil-PH&redirectionUri=/shop");
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal("/shop", response.Headers.Location.OriginalString);
            // Single() requires exactly one Set-Cookie header. Its URL-encoded value decodes as
            // %3D to '=' and %7C to '|', giving c=fil-PH|uic=fil-PH, the same culture for
            // formatting and for UI text.
            Assert.StartsWith(".AspNetCore.Culture=c%3Dfil-PH%7Cuic%3Dfil-PH;", response.Headers.GetValues("Set-Cookie").Single());
        }

        [Fact]
        public async Task AnErrorShowsTheErrorPageWithItsRequestId()
        {
            // A redirection URI on another host makes the request fail with 500, and the body must
            // show a non-empty request id inside a code element.
            var response = await server.Client().GetAsync("/Culture/SetCulture?culture=fil-PH&redirectionUri=http://elsewhere.example/");
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Matches("Request ID:</strong> <code>[^<]+</code>", await response.Content.ReadAsStringAsync());
        }
    }
}
