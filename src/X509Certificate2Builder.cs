using System;
using System.Security.Cryptography.X509Certificates;

namespace IxdaLin
{
    public class X509Certificate2Builder
    {
        public string SubjectName { get; set; }
        public X509Certificate2 Issuer { get; set; }
        public bool Intermediate { get; set; } = true;

        public X509Certificate2 Build()
        {
            return null;
        }
    }
}
