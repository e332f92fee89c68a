/*
 * Constant keys; PasswordKey follows the user name in password-hashing salts.
 */
namespace Jallebex.Common.Constants
{
    public static class Definables
    {
        public const string PasswordKey = "#Jallebex.Password";
        public const string SessionKey = "#Jallebex.Session";
    }
}
