/*
 * Implements the ICertificatePolicy callback for web requests, accepting a server certificate only
 * when the reported problem code is zero and rejecting every other code.
 */
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace IxneVio
{
    public class TrustAllCertificatePolicy : ICertificatePolicy
    {
        public TrustAllCertificatePolicy()
        {
        }
        public bool CheckValidationResult(ServicePoint sp, X509Certificate cert, WebRequest req, int problem)
        {
            // Accept only certificates without validation problems
            return problem == 0;
        }
    }
}
