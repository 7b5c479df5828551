using System;
using System.Data;

namespace Util {
    
    public static class ParsePhoneNumber {

        #region Static Methods
        
/// <summary>
/// This function parses a phone number and returns a phone number in standard format.
/// 
/// A phone number can be expressed many ways.  Option 1: just the numeric digits 
/// of the phone number.  Option 2: the country code is entered before the phone 
/// number.  Option 3: more digits are added after the phone number, in many cases
/// just digits, but sometimes forms like "x399".  Option 4: the country code and 
/// and the dial code are entered before the phone number.  Option 5: only used in
/// the North America there may or may not surround the area code by ()'s.  Option
/// 6: only used in the North America the area code, the prefix and the last four 
/// digits are separated by - symbols.
/// </summary>
/// <param name="_DS">
/// Assumes tables for "CountryDialCode" and "CountryCode".
/// </param>
/// <param name="IsAmericaPhoneNumbers">
/// If this is the case then use country code 1 for 10 digit numbers and for
/// 11 digit numbers starting with 1 when no country code was found.
/// </param>
/// <param name="DefaultCountryID">
/// The country whose international dial codes are looked up in the dial codes
/// table.
/// </param>
/// <returns>
/// The string contains just the numeric digits of the phone number.  The 
/// digits of the extension, if any, are returned in Ext.
/// </returns>
//
// Step 1: 
//
// If the string contains "ext", " x" or " #" split the phone number into two
// parts, the phone number and the extension.
//
// Step 2: 
// 
// Will remove the (, )'s and various control and spacing characters.  
//
// Step 3: 
// 
// If the total number of digits is less than 5 we assume that the digits
// are the extension value.
        public static string Parse(DataSet _DS, bool IsAmericaPhoneNumbers, int DefaultCountryID, short DefaultCountryCode, string Phone, out short code, out string Ext, out string DialCode) {
	        DialCode = "";
	        // A negative value means no country code was found yet. The later steps test code < 0
	        // to decide whether to apply their own rules.
	        code = -1; // Invalid value.
	        // Phone must not be null. Lowercasing lets "Ext" and " X" match the lowercase markers.
	        Phone = Phone.Trim();
            Phone = Phone.ToLower();

            // Transfer the extension from the Phone to Ext.  Extensions should
            // be stored off as a separate field in the database because any 
            // automated dialing system will need to dial the extension after 
            // the main part of the phone number.

            int p = Phone.LastIndexOf("ext.");
            // This "ext" lookup is only reached when "ext." is absent. Either way the cut lands on
            // the same "e", so the period goes to Ext and is dropped with the other non-digits.
            if (p < 0) p = Phone.LastIndexOf("ext");
            if (p < 0) p = Phone.LastIndexOf(" x");
            if (p < 0) p = Phone.LastIndexOf(" #");

            Ext = "";
	        if (p >= 0) {
                // Ext keeps the marker text here, such as " x399". GetJustDigits below strips it down to
                // digits, leaving "399".
                Ext = Phone.Substring(p);
                Phone = Phone.Substring(0, p);
            }

            // If the first character is a + then we use the + to separate
            // the Country Code value from the phone number picking the largest
            // set of digits are are a valid country code.

	        if (Phone.Length > 1 && Phone[0] == '+') {
		        Phone = Phone.Substring(1);
                ParseCountryCode(_DS, ref Phone, ref code);
	        } else { // Normal Case
		        ParseDialCode(_DS, DefaultCountryID, ref Phone, ref DialCode);
		        // The Normal Case - Everything dialed from a regular phone.
		        if (!string.IsNullOrEmpty(DialCode)) {	
                    ParseCountryCode(_DS, ref Phone, ref code);
                }
	        }
	
	        // Configures Phone to strip out spaces and other formating options.
	        
            Phone = GetJustDigits(Phone);
            Ext = GetJustDigits(Ext);

	        // The Normal Case is assumed for North America.
	        if (IsAmericaPhoneNumbers && code < 0) {
		        // An 11-digit number starting with 1 carries the North American leading 1, which
		        // is moved into code. For example, "15550100199" becomes "5550100199" with code 1.
		        if (Phone.Length == 11 && Phone[0] == '1') {
			        code = 1;
			        Phone = Phone.Substring(1);
		        } else if (Phone.Length == 10) {
			        code = (short)1;
		        }
	        } 

	        // Unless the preceeding characters say what the country code is
	        // the default country code is used.
	        if (code < 0) code = DefaultCountryCode;

	        // Extensions maybe 2 or 3 digits and we do not want to 
	        // treat this as an error.
	        if (Phone.Length < 5 && string.IsNullOrEmpty(Ext)) {
		        // A three-digit number ending in "11" stays as the phone number instead of being
		        // moved to Ext.
		        if (Phone.Length == 3 && Phone.EndsWith("11")) {
			        return Phone;
		        } else {
			        // A short number with no extension is taken as the extension, and Phone is
			        // returned empty.
			        Ext = Phone;
			        Phone = "";
		        }
	        }	    
	        return Phone;   
        }

// First we resolve the country code more than one number can be assigned to the
// same code in which case we are careful to compose the code from the longest 
// set of digits needed.
        static private void ParseCountryCode(DataSet _DS, ref string Phone, ref short code) {
	        string s = GetJustDigits(Phone);
	        int Max = 0;
	        // When several codes are prefixes of the digits, the longest wins. With codes "4" and
	        // "44" and digits "4420...", Max is 2 and code becomes 44.
	        foreach (DataRow CountryCodeRec in _DS.Tables["CountryCode"].Rows) {			
		        string d = CountryCodeRec["CountryCode"].ToString();
		        // Avoids false matches.
		        if (d.Length <= s.Length && s.StartsWith(d)) 
			        if (d.Length > Max) 
				        Max = d.Length;
	        }
	        if (Max > 0) {
		        // Max counts digits of s, so this prefix is exactly the matched table value.
		        code = short.Parse(s.Substring(0, Max));
		        int i = 0;
		        int j = 0;
		        // This counts only digits in the formatted string, to find where the Max-th digit
		        // sits, so that the formatting after the cut survives. With "1.(555)010-0199" and
		        // Max 1, the cut is after index 0 and Phone becomes ".(555)010-0199".
		        for (; j<Phone.Length; ++j) {
			        if (char.IsDigit(Phone, j)) {
				        ++i;
				        if (i >= Max) {
                            ++j;
                            // Because of the limit on the GetJustDigits 
                            // function, a separator directly after the 
                            // country code is skipped together with it.
                            //
                            // GetJustDigits("+1.(555)010-0199") returns "15550100199"
                            if (Phone.Length > j && ")}]-".IndexOf(Phone[j]) >= 0) ++j;
					        Phone = Phone.Substring(j);
					        break;
				        }
			        }
		        }	
	        }
        }

        /// <summary>
        /// This has the same longest-prefix rule and cut logic as ParseCountryCode, but it reads
        /// the DialCode table filtered by country.
        /// </summary>
        static private void ParseDialCode(DataSet _DS, int DefaultCountryID, ref string Phone, ref string DialCode) {
	        string s = GetJustDigits(Phone);
	        int Max = 0;
	        DataRow[] Recs = _DS.Tables["CountryDialCode"].Select(
                "IsInternational=1 and CountryID=" + DefaultCountryID);
	        foreach (DataRow CountryCodeRec in Recs) {			
		        string d = CountryCodeRec["DialCode"].ToString();
		        // Avoids false matches.
		        if (d.Length <= s.Length && s.StartsWith(d)) 
			        if (d.Length > Max) 
				        Max = d.Length;
	        }
	        if (Max > 0) {
		        DialCode = s.Substring(0, Max);
		        int i = 0;
		        int j = 0;
		        for (; j<Phone.Length; ++j) {
			        if (char.IsDigit(Phone, j)) {
				        ++i;
				        if (i >= Max) {
                            ++j;
                            // Because of the limit on the GetJustDigits 
                            // function, a separator directly after the 
                            // dial code is skipped together with it.
                            //
                            // GetJustDigits("+1.(555)010-0199") returns "15550100199"
                            if (Phone.Length > j && ")}]-".IndexOf(Phone[j]) >= 0) ++j;
					        Phone = Phone.Substring(j);
					        break;
				        }
			        }
		        }	
	        }
        }

        // These characters may be in the phone number but they are
        // not important for processing it.
        static private string GetJustDigits(string Phone) {
	        // The result is empty when Phone holds no digits, and callers then fall through to the
	        // default country code.
	        string RetVal = "";
            foreach (char c in Phone) {
		        if (char.IsDigit(c)) RetVal += c.ToString();
            }
            return RetVal;
        }
        #endregion Static Methods
    }
}
