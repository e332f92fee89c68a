using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Jallebex.Data
{
    public class JallebexDataUtilities : IDisposable
    {
        private readonly JallebexDataContext context;

        public JallebexDataUtilities(JallebexDataContext _context)
        {
            context = _context;
        }

        // AES under a key and IV derived from aesKey: the same input and key always give the same output.
        public Task<string> PasswordEncYT(string inputString, string aesKey)
        {
            using var aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(aesKey));
            var encrypted = aes.EncryptCbc(Encoding.UTF8.GetBytes(inputString), MD5.HashData(Encoding.UTF8.GetBytes(aesKey)));
            return Task.FromResult(Convert.ToBase64String(encrypted));
        }

        public void Dispose()
        {
            context?.Dispose();
        }
    }
}
