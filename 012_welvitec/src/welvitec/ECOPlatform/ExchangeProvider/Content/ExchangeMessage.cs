/*
 * Plain data for composing a message: subject, body and body format, plus recipients and
 * attachments as key/value string pairs.
 */
using System.Collections.Generic;

namespace welvitec.ECOPlatform.ExchangeProvider.Content
{
    public class ExchangeMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public KeyValuePair<string, string>[] Recipients { get; set; }

        public ExchangeMessageBodyFormat BodyFormat { get; set; }

        public KeyValuePair<string, string>[] Attachments { get; set; }
    }
}
