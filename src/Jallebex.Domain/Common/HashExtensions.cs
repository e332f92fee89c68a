/*
 * Hashes a UserLogin by serializing it to JSON and taking its SHA-256 digest, returned as 64
 * uppercase hex characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Jallebex.Domain.Common
{
    public static class HashExtensions
    {
        public static string Sha256Hash(this UserLogin userLogin)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(userLogin))));
        }
    }
}
