using System;
using System.Security.Cryptography;
using System.Text;

namespace VELMETRA_Launcher.Classes
{
    /// <summary>
    /// Chiffrement de l'argument passé à VELMETRA.EXE
    /// </summary>
    public static class EncDec
    {
        /// <summary>
        /// Triple DES (clé : MD5 de la clé donnée, ECB, PKCS7), rendu en Base64
        /// </summary>
        public static string Encrypt(string texte, string cle)
        {
            // MD5 yields 16 bytes, which Triple DES takes as a two-part key.
            using (MD5 md5 = MD5.Create())
            using (TripleDES tripleDes = TripleDES.Create())
            {
                tripleDes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(cle));
                tripleDes.Mode = CipherMode.ECB;
                tripleDes.Padding = PaddingMode.PKCS7;
                byte[] clair = Encoding.UTF8.GetBytes(texte);
                // PKCS7 always pads to a multiple of 8 bytes. For example, 5 bytes become 8,
                // giving 12 Base64 characters, and 16 bytes become 24, giving 32.
                return Convert.ToBase64String(tripleDes.CreateEncryptor().TransformFinalBlock(clair, 0, clair.Length));
            }
        }
    }
}
