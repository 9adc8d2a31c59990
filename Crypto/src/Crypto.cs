/*
 * Creates an RSA key pair with a self-signed certificate through the OpenSSL .NET binding, then
 * encrypts and decrypts files by running the openssl command-line tool in smime mode.
 * generatesKeys writes the certificate and the password-protected private key. encrypterFichier
 * takes that certificate path, and decrypterFichier takes the private key path plus the same
 * password. Every path placed on a command line goes through EscapeArg inside double quotes.
 * getMd5Hash is a separate helper returning a hex digest.
 */
using OpenSSL;
using OpenSSL.Crypto;
using OpenSSL.X509;
using OpenSSL.SSL;
using OpenSSL.Core;
using System.Net.Sockets;
using System;
using System.Diagnostics;
using System.Text;

namespace Crypto
{
	public class Crypto
	{
	
		/* Main fonction just for testing the lib */
		public static void Main()
		{

		}

		public static void generatesKeys(string cheminClePub, string chemClePriv, string password)
        {

            //Generation du ficher cle privé + publique
            CryptoKey privateKey = CreateNewRSAKey(2048);
            // The certificate is signed by its own key with SHA-512, has the subject "/", and is
            // valid for 365 days from the current local time.
            X509CertificateAuthority CA = X509CertificateAuthority.SelfSigned(new SimpleSerialNumber(),
           	privateKey, MessageDigest.SHA512, "/", DateTime.Now, TimeSpan.FromDays(365), GetCertificateExtensions());

            //Creation et remplissage des fichiers
            var pub = BIO.File(cheminClePub, "w");
            CA.Certificate.Write(pub);
            var priv = BIO.File(chemClePriv, "w");
            // The private key is stored encrypted with triple-DES in CBC mode under the given
            // password, so decrypterFichier must be given the same password to read it.
            privateKey.WritePrivateKey(priv, Cipher.DES_EDE3_CBC, password);

            //Destruction
            CA.Dispose();
            privateKey.Dispose();
            // The output files are written through these BIO handles and are closed when the
            // handles are disposed.
            priv.Dispose();
            pub.Dispose();
        }

        /*   DECRYPTED THE SPECIFED FILE AND CREATED A NEW FILE   */
        public static bool decrypterFichier(string chemClePriv, string chemVersFichier, string chemNouveauFichier, string password)
        {
            //Lanceur du process
	        string f_name = "openssl";
            // The password reaches openssl through the CRYPTO_PASSIN environment variable rather
            // than the argument list. The input is read as DER, which matches the output format of
            // encrypterFichier.
            string f_prog = "smime -decrypt -inform D -binary -in \"" + EscapeArg(chemVersFichier) + "\" -inkey \"" + EscapeArg(chemClePriv) + "\" -passin env:CRYPTO_PASSIN -out \"" + EscapeArg(chemNouveauFichier) + "\"";
            ProcessStartInfo inf = new ProcessStartInfo(f_name, f_prog);

            //Laisse voire les erreurs
            inf.RedirectStandardOutput = true;
		    inf.RedirectStandardError = true;
		    inf.UseShellExecute = false;
		    // A null password is passed to openssl as an empty string.
		    inf.EnvironmentVariables["CRYPTO_PASSIN"] = password ?? "";
		    Process pr = new Process();
		    inf.CreateNoWindow = true;

	        pr.StartInfo = inf;
	        pr.Start();

	        //Lecture
	        while (!pr.StandardError.EndOfStream)
			        {
				        // Any text at all on standard error counts as failure, and the exit code
				        // is not consulted. Because the body always returns, the loop runs at most
				        // once and acts as an if.
				        pr.StandardError.ReadToEnd();
				        pr.WaitForExit();
				        pr.Dispose();
				        return false;
						    
			        }
			        // This point is reached only when standard error closed without producing any
			        // text.
			        pr.WaitForExit();
			        pr.Dispose();
			        return true;
        }

        /*   ENCRYPTED THE SPECIFED FILE AND CREATED A NEW FILE   */
        public static string encrypterFichier(string chemClePub, string chemVersFichier, string chemNouveauFichier)
        {
	        string f_name = "openssl";
            // The recipient certificate is the last positional argument. Content is encrypted with
            // AES-256 and written as DER.
            string f_prog = "smime -encrypt -aes256 -binary -outform D -in \"" + EscapeArg(chemVersFichier) + "\" -out \"" + EscapeArg(chemNouveauFichier) + "\" \"" + EscapeArg(chemClePub) + "\"";
            ProcessStartInfo inf = new ProcessStartInfo(f_name, f_prog);

            //Laisse voire les erreurs
            inf.RedirectStandardOutput = true;
		    inf.RedirectStandardError = true;
		    inf.UseShellExecute = false;
		    Process pr = new Process();
		    inf.CreateNoWindow = true;

	        pr.StartInfo = inf;
	        pr.Start();


	        //Lecture
	        StringBuilder sb = new StringBuilder();
	        while (!pr.StandardError.EndOfStream)
			        {
				        // ReadToEnd consumes the whole stream, so this loop body runs at most
				        // once. The method returns the error text, and an empty string means
				        // openssl wrote nothing to standard error.
				        string line = pr.StandardError.ReadToEnd();
				        sb.Append(line);

						    
			        }
			        pr.WaitForExit();
			        pr.Dispose();
			        return sb.ToString();
        }

        /* ========================================== PRIVATE FUNCTIONS ======================================= */

        /* KEEPS A VALUE INSIDE ITS QUOTED COMMAND LINE ARGUMENT */
        private static string EscapeArg(string value)
        {
            // Only double quotes are escaped, so a"b becomes a\"b.
            return (value ?? "").Replace("\"", "\\\"");
        }

        /* HELP CREATION OF PUB/PRIV KEYS */
        private static CryptoKey CreateNewRSAKey(int numberOfBits)
        {				
            using(RSA rsa = new RSA())
            {
                // 65537 is used as the RSA public exponent.
                BigNumber bn = 65537;
                rsa.GenerateKeys(numberOfBits, bn, null, null);
                return new CryptoKey(rsa);
            }
        }
        /* HELP CREATION OF PUB/PRIV KEYS */
        private static X509V3ExtensionList GetCertificateExtensions()
        {
            X509V3ExtensionList extensions = new X509V3ExtensionList();
            // basicConstraints is marked critical and declares the certificate a CA.
            extensions.Add(new X509V3ExtensionValue("basicConstraints", true, "CA:TRUE"));
            extensions.Add(new X509V3ExtensionValue("subjectKeyIdentifier", false, "hash"));
            extensions.Add(new X509V3ExtensionValue("authorityKeyIdentifier", false, "keyid:always,issuer:always"));
            return extensions;
        }

        /* HELP TO GET HASH OF ANY STRING */
        public static string getMd5Hash(string input)
        {
            // Conversion en fichier binaire
            byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.Default.GetBytes(input));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // Each byte becomes two lowercase hex digits, so the 16-byte MD5 digest yields 32
                // characters. The input bytes come from Encoding.Default, which varies by
                // platform.
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }
		
	}
}
