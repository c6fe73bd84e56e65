using System;

namespace Cyrenex.Apps.CamlBuilder.Forms
{
    /// <summary>
    /// The registration form's record, saved by RegistrationHub. IsRegistered holds
    /// Util.EncryptTDC("true") once the licence request was accepted.
    /// </summary>
    public class Registration
    {
        public string Name { get; set; }

        public string BusinessEmail { get; set; }

        public string CompanyName { get; set; }

        public string PhoneNumber { get; set; }

        public string Country { get; set; }

        public DateTime RegistrationDate { get; set; }

        public string ProductGuid { get; set; }

        public string IsRegistered { get; set; }

        public string VerificationCode { get; set; }
    }
}
