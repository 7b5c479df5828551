/*
 * Holds one SMTP address that cannot change after construction; only code in the same assembly can
 * create an entry, and callers can only read the address back.
 */
namespace welvitec.ECOPlatform.ExchangeProvider.Content
{
    public class ExchangeAddressEntry
    {
        // copy-read only (Internal .ctor)
        private readonly string _smtpAddress;



        internal ExchangeAddressEntry(string smtpAddress)
        {
            _smtpAddress = smtpAddress;
        }



        public string SMTPAddress
        {
            get { return _smtpAddress; }
        }
    }
}
