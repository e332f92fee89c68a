/*
 * Declares an Entity Framework Core DbContext with no entity sets.
 */
using Microsoft.EntityFrameworkCore;

namespace Jallebex.Data
{
    public class JallebexDataContext : DbContext
    {
    }
}
