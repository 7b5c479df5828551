/*
 * Checks ParsePhoneNumber.Parse against a small in-memory country table. Each test gets a fresh
 * DataSet from Countries and calls Parse through a helper that always passes 33 as the fourth
 * argument. The tests then assert the returned digits along with the country code, extension and
 * dial prefix given back through out parameters.
 */
using System.Data;
using Util;
using Xunit;

namespace Enterprise.Tests.Alrorix
{
    public class PhoneNumberTests
    {
        private static DataSet Countries()
        {
            DataSet ds = new DataSet();
            DataTable codes = ds.Tables.Add("CountryCode");
            codes.Columns.Add("CountryCode", typeof(short));
            // Both 4 and 44 are codes, so "+44 20…" could split either way. The first test expects
            // 44, the longer match.
            foreach (short code in new short[] { 1, 44, 7, 4 })
                codes.Rows.Add(code);
            DataTable dial = ds.Tables.Add("CountryDialCode");
            dial.Columns.Add("IsInternational", typeof(bool));
            dial.Columns.Add("CountryID", typeof(int));
            dial.Columns.Add("DialCode", typeof(string));
            // Country 1 gets an international prefix "011" and a national "1", while country 2 has
            // only "00". The third test relies on "011" not belonging to country 2.
            dial.Rows.Add(true, 1, "011");
            dial.Rows.Add(false, 1, "1");
            dial.Rows.Add(true, 2, "00");
            return ds;
        }

        private static string Parse(bool america, int countryId, string phone, out short code, out string ext, out string dial)
        {
            return ParsePhoneNumber.Parse(Countries(), america, countryId, 33, phone, out code, out ext, out dial);
        }

        [Fact]
        public void C10_PlusCountryCodeTakesTheLongestMatch()
        {
            Assert.Equal("2079460000", Parse(true, 1, "+44 20 7946 0000", out short code, out string ext, out string dial));
            Assert.Equal(44, code);
            Assert.Equal("", dial);
        }

        [Fact]
        public void C10_AmericanNumberWithExtension()
        {
            Assert.Equal("5550100199", Parse(true, 1, "(555) 010-0199 x12", out short code, out string ext, out string dial));
            Assert.Equal(1, code);
            Assert.Equal("12", ext);
            Assert.Equal("5550100199", Parse(true, 1, "1-555-010-0199 ext. 7", out code, out ext, out dial));
            Assert.Equal("7", ext);
        }

        [Fact]
        public void C10_InternationalDialCodeOfTheCountry()
        {
            Assert.Equal("2079460000", Parse(true, 1, "011 44 20 7946 0000", out short code, out string ext, out string dial));
            Assert.Equal("011", dial);
            Assert.Equal(44, code);
            // The dial code of another country is not one.
            Assert.Equal("011442079460000", Parse(false, 2, "011 44 20 7946 0000", out code, out ext, out dial));
            Assert.Equal(33, code);
        }

        [Fact]
        public void C10_ShortNumbersAreExtensionsExceptServiceNumbers()
        {
            // Three digits come back as an extension with an empty number, while "911" is kept as
            // the number.
            Assert.Equal("", Parse(false, 1, "123", out short code, out string ext, out string dial));
            Assert.Equal("123", ext);
            Assert.Equal("911", Parse(false, 1, "911", out code, out ext, out dial));
        }
    }
}
