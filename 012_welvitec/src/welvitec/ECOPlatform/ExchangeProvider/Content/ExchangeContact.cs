/*
 * Plain contact data: first and last name, primary email and extra field values, with no
 * validation or behaviour.
 */
namespace welvitec.ECOPlatform.ExchangeProvider.Content
{
    public class ExchangeContact
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email1Address { get; set; }

        public ExchangeFieldValue[] AdditionalFields { get; set; }
    }
}
