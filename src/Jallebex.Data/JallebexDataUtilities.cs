using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Jallebex.Data
{
    public class JallebexDataUtilities : IDisposable
    {
        private readonly JallebexDataContext context;

        /// <summary>
        /// Both shown callers pass null. Dispose allows for that.
        /// </summary>
        public JallebexDataUtilities(JallebexDataContext context)
        {
            this.context = context;
        }

        // A one-way, slow hash (PBKDF2-SHA256), salted with the user's name and a site key:
        // the same input and salt always give the same output, so callers compare it with the stored one.
        public Task<string> HashPassword(string inputString, string salt)
        {
            // The output is always 32 bytes, which Base64 makes into 44 characters. Changing the
            // iteration count, algorithm, length or encoding stops every stored hash from
            // matching.
            var hash = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(inputString), Encoding.UTF8.GetBytes(salt), 600000, HashAlgorithmName.SHA256, 32);
            // The hashing runs synchronously on the caller's thread. The task is only already
            // completed.
            return Task.FromResult(Convert.ToBase64String(hash));
        }

        public void Dispose()
        {
            context?.Dispose();
        }
    }
}
