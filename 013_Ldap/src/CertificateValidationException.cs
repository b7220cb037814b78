/*
 * Exception subtype with no added members; its two constructors pass straight to the base
 * Exception constructors.
 */
using System;

namespace Ldap
{
    public class CertificateValidationException : Exception
    {
        public CertificateValidationException()
            : base()
        {
        }

        public CertificateValidationException(string message)
            : base(message)
        {
        }
    }
}
