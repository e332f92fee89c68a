/*
 * Entity Framework Core context over the SQLite file jallebex.db. It holds accounts, each with one
 * credentials row, and seeds a first admin account, an Admin role and that account's hashed
 * password when the model is built.
 */
using Microsoft.EntityFrameworkCore;

using Jallebex.Common.Constants;
using Jallebex.Domain;

namespace Jallebex.Data
{
    public class JallebexAdminContext : DbContext
    {
        public DbSet<Account> Accounts { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite("Data Source=jallebex.db");
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Credentials use AccountId both as their key and as the foreign key to Account, so an
            // account has at most one credentials row.
            modelBuilder.Entity<Account>().HasOne(a => a.UserCredentials).WithOne().HasForeignKey<UserCredentials>(c => c.AccountId);

            // The first admin: sign in as "admin" with the password "jallebex".
            using var utilities = new JallebexDataUtilities(context: null);
            modelBuilder.Entity<UserRole>().HasData(new UserRole { Id = 1, RoleName = "Admin" });
            modelBuilder.Entity<Account>().HasData(new Account { Id = 1, UserName = "admin" });
            // The salt is the user name followed by PasswordKey, so a sign-in check must build it
            // the same way for the hashes to match.
            modelBuilder.Entity<UserCredentials>().HasData(new UserCredentials
            {
                AccountId = 1,
                UserRoleId = 1,
                UserPassword = utilities.HashPassword(inputString: "jallebex", salt: $"admin{Definables.PasswordKey}").Result
            });
        }
    }
}
