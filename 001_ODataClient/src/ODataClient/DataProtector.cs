/*
 * Encrypts strings with the Windows data protection API into Base64 text and decrypts them back.
 * The salt acts as extra entropy and, like the choice of machine or user scope, must be the same
 * for Unprotect as it was for Protect.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace ODataClient
{
    internal class DataProtector
    {
        public static string Protect(string clear, string salt, bool machineLocal)
        {
            try
            {
                // Any failure, such as a null argument, is rethrown as a plain Exception carrying
                // the original message.
                byte[] clearBytes = Encoding.UTF8.GetBytes(clear);
                byte[] saltBytes = Encoding.UTF8.GetBytes(salt);  // Optional entropy ... only need to specify the same value on UnProtect

                // encrypt it 
                byte[] encryptedBytes = ProtectedData.Protect(clearBytes, saltBytes, machineLocal ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser);

                // Base64 encode the encrypted string for storage 
                return Convert.ToBase64String(encryptedBytes);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to encrypt value: " + ex.Message);
            }
        }

        public static string Unprotect(string encrypted, string salt, bool machineLocal)
        {
            try
            {
                // Input that is not Base64, or a salt or scope that differs from the one used by
                // Protect, fails here and is rethrown as a plain Exception.
                byte[] encryptedBytes = Convert.FromBase64String(encrypted);
                byte[] saltBytes = Encoding.UTF8.GetBytes(salt); 

                byte[] clearBytes = ProtectedData.Unprotect(encryptedBytes, saltBytes, machineLocal ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser);

                return Encoding.UTF8.GetString(clearBytes);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to encrypt value: " + ex.Message);
            }
        }
    }
}
