/*
 * Supplies a certificate policy that accepts a server certificate only when the reported problem
 * code is zero.
 */
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace GalvoTia.WSA
{
    internal class AcceptAllCertificatePolicy : ICertificatePolicy
    {
        public bool CheckValidationResult(ServicePoint sPoint, X509Certificate cert, WebRequest wRequest, int certProb)
        {
            return certProb == 0;
        }
    }
}
