/*
 * Serves pages at /Privacy and /Error. Error is the production exception-handler target; it is
 * never cached and shows the activity or trace id.
 */
using Microsoft.AspNetCore.Mvc;
using Jallebex.Server.Models;
using System.Diagnostics;

namespace Jallebex.Server.Controllers
{
    [Route("[action]")]
    public class HomeController : Controller
    {
        public IActionResult Privacy()
        {
            return View();
        }

        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        public IActionResult Error()
        {
            return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
        }
    }
}
