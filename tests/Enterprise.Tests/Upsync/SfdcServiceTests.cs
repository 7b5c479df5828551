using System.IO;
using System.Linq;
using System.Xml.Serialization;
using welvitec.Upsync.SfdcService;
using Xunit;

namespace Enterprise.Tests.Upsync
{
    /// <summary>
    /// The partner proxy's types (016) read the results of query and upsert as the Salesforce
    /// connector uses them.
    /// </summary>
    public class SfdcServiceTests
    {
        private static T Read<T>(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T), new XmlRootAttribute("result") { Namespace = "urn:partner.soap.sforce.com" });
            return (T)serializer.Deserialize(new StringReader(xml));
        }

        private const string Namespaces = "xmlns='urn:partner.soap.sforce.com' xmlns:sf='urn:sobject.partner.soap.sforce.com' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'";

        [Fact]
        public void U3_QueryRecordsKeepTheirFieldsAndUpsertErrorsTheirCodes()
        {
            QueryResult query = Read<QueryResult>("<result " + Namespaces + "><done>true</done><queryLocator xsi:nil='true'/>"
                + "<records xsi:type='sf:sObject'><sf:type>Contact</sf:type><sf:Id>003A</sf:Id><sf:FirstName>Anna</sf:FirstName>"
                + "<sf:Id>003A</sf:Id><sf:LastModifiedDate>2024-01-02T03:04:05.000Z</sf:LastModifiedDate></records><size>1</size></result>");
            Assert.True(query.done);
            Assert.Null(query.queryLocator);
            sObject record = query.records.Single();
            Assert.Equal("Contact", record.type);
            Assert.Equal("003A", record.Id);
            Assert.Equal(new[] { "FirstName:Anna", "Id:003A", "LastModifiedDate:2024-01-02T03:04:05.000Z" }, record.Any.Select(e => e.LocalName + ":" + e.InnerText));

            UpsertResult upsert = Read<UpsertResult>("<result " + Namespaces + "><created>false</created>"
                + "<errors><fields>Email</fields><fields>Phone</fields><message>bad value</message><statusCode>A_CODE_NOT_IN_THE_WSDL</statusCode></errors>"
                + "<id xsi:nil='true'/><success>false</success></result>");
            Assert.False(upsert.success);
            Assert.Null(upsert.id);
            Error error = upsert.errors.Single();
            Assert.Equal(new[] { "Email", "Phone" }, error.fields);
            Assert.Equal("A_CODE_NOT_IN_THE_WSDL", error.statusCode);
        }
    }
}
