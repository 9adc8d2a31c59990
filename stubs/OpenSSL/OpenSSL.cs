// Stand-in d'OpenSSL.NET (ManagedOpenSsl) pour Crypto.generatesKeys : seuls les membres qu'appelle Crypto sont là.
// Le travail est confié à la commande openssl de Debian ; les clés et le certificat s'écrivent en PEM,
// ce que lisent « openssl smime » de Crypto.encrypterFichier et Crypto.decrypterFichier.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using OpenSSL.Core;
using OpenSSL.Crypto;

namespace OpenSSL.Core
{
    public class BigNumber
    {
        internal readonly int Value;

        private BigNumber(int value)
        {
            Value = value;
        }

        public static implicit operator BigNumber(int value)
        {
            return new BigNumber(value);
        }
    }

    public class BIO : IDisposable
    {
        internal readonly string Path;

        private BIO(string path)
        {
            Path = path;
        }

        public static BIO File(string path, string mode)
        {
            if (mode.Contains("w"))
                System.IO.File.WriteAllText(path, "");
            return new BIO(path);
        }

        internal void Write(string text)
        {
            System.IO.File.AppendAllText(Path, text);
        }

        public void Dispose() { }
    }

    internal static class Commande
    {
        // Lance openssl ; une sortie non nulle lève une exception avec son message d'erreur
        internal static void Openssl(string arguments, string password = null)
        {
            ProcessStartInfo info = new ProcessStartInfo("openssl", arguments);
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            info.RedirectStandardOutput = true;
            if (password != null)
                info.EnvironmentVariables["OPENSSL_STUB_PASS"] = password;
            using (Process process = Process.Start(info))
            {
                string erreur = process.StandardError.ReadToEnd();
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new Exception("openssl " + arguments + " : " + erreur);
            }
        }

        internal static string TempFile()
        {
            return System.IO.Path.GetTempFileName();
        }
    }
}

namespace OpenSSL.Crypto
{
    public class RSA : IDisposable
    {
        internal string PemFile;

        /// <summary>
        /// The callback and its argument are ignored; the openssl command writes the key to a
        /// temporary PEM file.
        /// </summary>
        public void GenerateKeys(int bits, BigNumber e, object callback, object arg)
        {
            PemFile = Commande.TempFile();
            Commande.Openssl("genpkey -algorithm RSA -pkeyopt rsa_keygen_bits:" + bits + " -pkeyopt rsa_keygen_pubexp:" + e.Value + " -out \"" + PemFile + "\"");
        }

        public void Dispose() { }
    }

    public class CryptoKey : IDisposable
    {
        internal readonly string PemFile;

        public CryptoKey(RSA rsa)
        {
            PemFile = rsa.PemFile;
        }

        public void WritePrivateKey(BIO bio, Cipher cipher, string password)
        {
            string sortie = Commande.TempFile();
            Commande.Openssl("pkey -in \"" + PemFile + "\" -" + cipher.Name + " -passout env:OPENSSL_STUB_PASS -out \"" + sortie + "\"", password ?? "");
            bio.Write(File.ReadAllText(sortie));
            File.Delete(sortie);
        }

        /// <summary>
        /// The PEM file deleted here is the same one the RSA object points to, so disposing the key
        /// also leaves that RSA without its file.
        /// </summary>
        public void Dispose()
        {
            if (PemFile != null && File.Exists(PemFile))
                File.Delete(PemFile);
        }
    }

    public class Cipher
    {
        internal readonly string Name;

        private Cipher(string name)
        {
            Name = name;
        }

        public static readonly Cipher DES_EDE3_CBC = new Cipher("des-ede3-cbc");
    }

    public class MessageDigest
    {
        internal readonly string Name;

        private MessageDigest(string name)
        {
            Name = name;
        }

        public static readonly MessageDigest SHA512 = new MessageDigest("sha512");
    }
}

namespace OpenSSL.X509
{
    public class SimpleSerialNumber
    {
        internal readonly long Value = DateTime.UtcNow.Ticks;
    }

    public class X509V3ExtensionValue
    {
        internal readonly string Text;

        public X509V3ExtensionValue(string name, bool critical, string value)
        {
            Text = name + "=" + (critical ? "critical," : "") + value;
        }
    }

    public class X509V3ExtensionList : List<X509V3ExtensionValue> { }

    public class X509Certificate
    {
        internal string PemFile;

        public void Write(BIO bio)
        {
            bio.Write(File.ReadAllText(PemFile));
        }
    }

    public class X509CertificateAuthority : IDisposable
    {
        public X509Certificate Certificate { get; private set; }

        /// <summary>
        /// start is ignored, so the certificate begins when openssl runs. Validity is cut to whole
        /// days with a minimum of one: 36 hours gives 1 day, and 12 hours also gives 1.
        /// </summary>
        public static X509CertificateAuthority SelfSigned(SimpleSerialNumber serial, CryptoKey key, MessageDigest digest, string subject, DateTime start, TimeSpan validity, X509V3ExtensionList extensions)
        {
            X509Certificate certificate = new X509Certificate { PemFile = Commande.TempFile() };
            string arguments = "req -x509 -new -key \"" + key.PemFile + "\" -" + digest.Name + " -subj \"" + subject + "\" -days " + Math.Max(1, (int)validity.TotalDays) + " -set_serial " + serial.Value + " -out \"" + certificate.PemFile + "\"";
            foreach (X509V3ExtensionValue extension in extensions)
                arguments += " -addext \"" + extension.Text + "\"";
            Commande.Openssl(arguments);
            return new X509CertificateAuthority { Certificate = certificate };
        }

        /// <summary>
        /// Deleting the PEM file means Certificate.Write fails once the authority is disposed.
        /// </summary>
        public void Dispose()
        {
            if (File.Exists(Certificate.PemFile))
                File.Delete(Certificate.PemFile);
        }
    }
}

// Crypto.cs importe OpenSSL.SSL sans rien y prendre : l'espace de noms doit seulement exister
namespace OpenSSL.SSL { internal class Espace { } }
