/*
 * Checks the Crypto helpers end to end in a temporary folder. generatesKeys writes a PEM
 * certificate and a password-protected private key. A file encrypted with the certificate no
 * longer shows its text. Decryption succeeds only with the right password and restores the exact
 * content. A second test pins the form of getMd5Hash output.
 */
using System.IO;
using Xunit;

namespace BackEnd.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void ClesChiffrementDechiffrement()
        {
            string dossier = AvecBase.DossierTemporaire();
            string pub = Path.Combine(dossier, "projet.pub"), pvk = Path.Combine(dossier, "projet.pvk");
            Crypto.Crypto.generatesKeys(pub, pvk, "secret");
            Assert.StartsWith("-----BEGIN CERTIFICATE-----", File.ReadAllText(pub));
            Assert.Contains("ENCRYPTED PRIVATE KEY", File.ReadAllText(pvk));

            string clair = Path.Combine(dossier, "t.xml");
            File.WriteAllText(clair, "<Trans>confidentiel</Trans>");
            // An empty string is the success result of encrypterFichier.
            Assert.Equal("", Crypto.Crypto.encrypterFichier(pub, clair, clair + ".ENC"));
            Assert.DoesNotContain("confidentiel", File.ReadAllText(clair + ".ENC"));

            // A wrong password yields false rather than an exception.
            Assert.False(Crypto.Crypto.decrypterFichier(pvk, clair + ".ENC", Path.Combine(dossier, "faux.xml"), "mauvais"));
            // The same encrypted file still decrypts after the failed attempt.
            Assert.True(Crypto.Crypto.decrypterFichier(pvk, clair + ".ENC", Path.Combine(dossier, "rendu.xml"), "secret"));
            Assert.Equal("<Trans>confidentiel</Trans>", File.ReadAllText(Path.Combine(dossier, "rendu.xml")));
        }

        [Fact]
        public void Md5()
        {
            // MD5 of "abc", expected as 32 lowercase hex digits with no separators.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Crypto.Crypto.getMd5Hash("abc"));
        }
    }
}
