/*
 * Fixed sign-in error texts, which the tests expect in page output after prefixes such as
 * "Username: ".
 */
namespace Jallebex.Common.Constants
{
    public static class ResponseMessages
    {
        public const string AlreadyLoggedin = "This account is already signed in.";
        public const string ValidationMessage = "The password is not correct.";
        public const string NotFound = "No account has this user name.";
    }
}
