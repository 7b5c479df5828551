/*
 * Serves a page that answers one query-string command per first (non-postback) request: an empty
 * command runs diagnostics, "testhealth" replies "Hello", "getpdl" and "geticon" fetch data
 * through an iACW.FileTransfer object. Icon bytes are cached in two Application-level Hashtables
 * keyed "list:type", "Icons" for the bytes and "Access" for the last-use time, with a ten-minute
 * window shared with Global's cleanup. GetIcon reads the cache, falls back to the agent on a miss
 * and then rewrites both tables through UpdateCache. Response.End raises ThreadAbortException, so
 * several methods catch and ignore it to keep it from being reported as an error.
 */
namespace iMAME
{
    using System;
    using iACW;
	using System.Collections;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Runtime.CompilerServices;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI.WebControls;
	using Microsoft.VisualBasic;
	
	public class iMAME : System.Web.UI.Page
	{
		
		private Label _lblDiagnostics;
		
		private object designerPlaceholderDeclaration;
		
		public iMAME()
		{
			// Init and Load are wired here rather than through attributes, so Page_Init and
			// Page_Load only run because of these two lines.
			this.Init += new System.EventHandler(Page_Init);
			this.Load += new System.EventHandler(Page_Load);
		}
		
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
		}
		
		/// <summary>
		/// Backs the label that RunDiagnostics fills with its HTML report; the setter is
		/// synchronized on the page instance.
		/// </summary>
		protected virtual Label lblDiagnostics
		{
			get
			{
				return _lblDiagnostics;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_lblDiagnostics = value;
			}
		}
		
		private void Page_Init(System.Object sender, System.EventArgs e)
		{
			//CODEGEN: This method call is required by the Web Form Designer
			//Do not modify it using the code editor.
			InitializeComponent();
		}

		private void Page_Load(Object sender, EventArgs e)
		{

			string strCmd;

			try {

				strCmd = string.Empty;

                // Postbacks do nothing; every command is handled only on the initial GET.
                if (!IsPostBack)
                {

					try {
						// A missing cmd parameter makes ToLower throw on null; the catch leaves
						// strCmd empty, which routes to diagnostics.
						strCmd = Request.QueryString["cmd"].ToLower();
                    }
                    catch (System.Exception ex)
                    {

                    }

                    Trace.Write("cmd=" + strCmd);

					switch (strCmd)
                    {

						// Each case compares the already lowercased value, so "GetIcon" and
						// "geticon" match alike.
						case string _ when (strCmd == string.Empty):
							// no cmd specified; run diagnostics
							Trace.Write("No value for cmd: running diagnostics");
							RunDiagnostics();
							break;


						case string _ when (strCmd == "testhealth"):
							// a health test from the listener
							Trace.Write("Responding to 'testhealth' request with 'Hello'");
							Response.Write("Hello");
							// Response.End throws ThreadAbortException, which the outer handler
							// swallows.
							Response.End();
							break;


						case string _ when (strCmd == "getpdl"):
							string strPin = string.Empty;
							try {
								// As with cmd, a missing pin throws on null, leaving strPin empty
								// so the fallback message is written.
								strPin = Request.QueryString["pin"].ToLower();
							}
							catch (System.Exception exp) {
								Trace.Warn("Missing PIN");
							}
							if (strPin.Length > 0) {
								GetPDL(strPin);
							} else {
								Response.Write("Missing PIN value<br>");
							}
							break;


						case string _ when (strCmd == "geticon"):
							string strListName = string.Empty;
							string strIconType = string.Empty;
							try {
								strListName = Request.QueryString["listname"].ToLower();
							}
							catch (System.Exception exp) {
								Trace.Warn("exception getting listname:" + exp.ToString());
								Response.Write("Missing ListName value<br>");
								return;
							}

							if (strListName.Length == 0) {
								Trace.Warn("no listname");
								Response.Write("No ListName supplied<br>");
								return;
							}

							// The "test" list needs no icontype; GetIcon then returns the agent's
							// status text instead of an image.
							if (strListName.Equals("test")) {
								// hard coded for testing
								strIconType = "test";
							}
							else {
								try {
									strIconType = Request.QueryString["icontype"].ToLower();
								}
								catch (System.Exception exp) {
									Trace.Warn("exception getting icontype:" + exp.ToString());
									Response.Write("Missing IconType<br>");
									return;
								}
							}

							// Both parts are evaluated; a present but empty icontype writes
							// nothing at all.
							if (strListName.Length > 0 & strIconType.Length > 0) {
								GetIcon(strListName, strIconType);
							}
							break;


						default:
							// The unknown command is HTML-encoded before being echoed back.
							Response.Write("'" + HttpUtility.HtmlEncode(strCmd) + "' is an unknown command");
							break;
					}
				}

			} catch (System.Threading.ThreadAbortException ex) {
				
			}
			catch (System.Exception exp) {
				Trace.Warn(exp.ToString());
			}
		}


		private void GetPDL(string PIN)
		{

			iACW.FileTransfer objIACW = InstantiateFileTransfer();
			if ((object)objIACW == null) {
				// unable to acquire FileTransfer object
				return;
			};

			try {
				string strErrorString = string.Empty;
				string strPDL = string.Empty;

				// The agent fills strErrorString by reference; a value starting with "Error:"
				// means the call failed even if a PDL string came back.
				strPDL = Microsoft.VisualBasic.CompilerServices.Conversions.ToString(objIACW.GetPDL(ref PIN, ref strErrorString));

				if (strErrorString.StartsWith("Error:")) {
					Trace.Warn("GetPDL ErrorString: " + strErrorString);
					Response.Write("Agent returned " + HttpUtility.HtmlEncode(strErrorString) + "<BR>");
					return;
				}

				// For the "test" PIN the status string, not the PDL, is the reply, which lets
				// diagnostics-style checks read the agent's answer.
				if (PIN.CompareTo("test") == 0) {
					Trace.Write("GetPDL for 'test' returned " + strErrorString);
					Response.Write(strErrorString);
					Response.End();
					return;
				}

				Trace.Write("GetPDL returned " + strPDL.Length + " characters");
				Response.ContentType = "text/xml";
				// ClearContent discards anything already buffered so the body is only the XML
				// document.
				Response.ClearContent();
				Response.Write(strPDL);
				Response.End();

            }
            catch (System.Threading.ThreadAbortException ex)
            {

            }
            catch (System.Exception ex)
            {
            Trace.Warn(ex.ToString());
            Response.Write(HttpUtility.HtmlEncode(ex.Message));
            }
        }


		/// <summary>
		/// On a cache hit strErrorString stays empty, so the error and test checks below pass and
		/// the cached bytes are sent.
		/// </summary>
		private void GetIcon(string ListName, string IconType)
		{


			byte[] bytData;
			string strErrorString = string.Empty;
			bytData = RetrieveFromCache(ListName, IconType);
			if (bytData == null) {

				try {
					// retrieve from agent

					iACW.FileTransfer objIACW = InstantiateFileTransfer();
					if ((object)objIACW == null) {
						return;
					}

					bytData = (byte[])objIACW.GetIcon(ref ListName, ref IconType, ref strErrorString);
                    if (bytData != null)
                    {
                        // UBound returns the last index, so a 256-byte array reports 255 + 1 = 256
                        // bytes.
                        Trace.Write("objIACW.GetIcon returned " + (Information.UBound(bytData, 1) + 1) + " bytes for " + ListName + ":" + IconType);
					}

				}
				catch (System.Exception ex) {
					Trace.Warn("error calling GetIcon: " + ex.ToString());
					Response.Write("error retrieving icon:<BR>" + HttpUtility.HtmlEncode(ex.Message) + "<BR>");
					return;
				}

			} else {
				Trace.Write("retrieved " + (Information.UBound(bytData, 1) + 1) + " bytes from cache for " + ListName + ":" + IconType);

			}

			try {

				if (strErrorString.StartsWith("Error:")) {
					Trace.Warn("GetIcon ErrorString: " + strErrorString);
					Response.Write("Agent returned " + HttpUtility.HtmlEncode(strErrorString) + "<BR>");
					return;
				}

				if (ListName.Equals("test")) {
					Trace.Write("GetIcon for 'test' returned " + strErrorString);
					Response.Write(strErrorString);
					Response.End();
					return;
				}

				// Called on hits as well as misses, so each serve refreshes the access time: an
				// icon requested at least every ten minutes never expires.
				UpdateCache(ListName, IconType, bytData);

				Response.ContentType = "image/png";
				Response.BinaryWrite(bytData);

			} catch (System.Threading.ThreadAbortException ex) {
				
			}
			catch (System.Exception ex) {
				Trace.Warn("error calling GetIcon:" + ex.ToString());
				Response.Write(HttpUtility.HtmlEncode(ex.Message));
			}

		}


		/// <summary>
		/// Returns null for a miss, an expired entry or any error, and callers treat all three the
		/// same way.
		/// </summary>
		private byte[] RetrieveFromCache(string ListName, string IconType)
		{
			// attempt to retrieve from application variable

			byte[] bytData = null;
			string strKey;
			strKey = ListName + ":" + IconType;

			try {
				Hashtable tblIcons = GetTableFromCache("Icons");
				Hashtable tblAccess = GetTableFromCache("Access");
				// If Access lacks the key, unboxing its null value throws and the catch turns the
				// lookup into a miss.
				if (tblIcons.Contains(strKey)) {
					// cached icon found; check date
					if (DateTime.Compare(((DateTime)tblAccess[strKey]).AddMinutes(10.0), DateTime.Now) >= 0) {
						// cache still valid; retrieve
						bytData = (byte[])tblIcons[strKey];
					}
				}
			} catch (System.Exception ex) {
				// something went wrong; don't worry about cache
				Trace.Warn("error retrieving data for " + strKey + ":" + ex.ToString());
			}

			return bytData;

		}


		/// <summary>
		/// The access time is set before the bytes; both tables are then stored back so Global's
		/// CleanIconCache and later requests see the same objects.
		/// </summary>
		private void UpdateCache(string ListName, string IconType, byte[] bytData)
		{
			// update cache with most recent version of icon

			string strKey;
			strKey = ListName + ":" + IconType;

			try {
				Hashtable tblAccess = GetTableFromCache("Access");
				tblAccess[strKey] = DateTime.Now;

				Hashtable tblIcons = GetTableFromCache("Icons");
				tblIcons[strKey] = bytData;

				Application["Access"] = tblAccess;
				Application["Icons"] = tblIcons;

			} catch (System.Exception ex) {
				Trace.Warn("UpdateCache error for " + strKey + ":" + ex.ToString());
			}

		}


		public Hashtable GetTableFromCache(string TableName)
		{
			Hashtable objTable = null;
			try {
				Hashtable objStored = (Hashtable)Application[TableName];
				// When nothing is stored, Hashtable.Synchronized(null) throws, the catch logs it
				// and a plain new table is returned; once stored, the next call wraps it, and the
				// stored wrapper is reused afterwards.
				objTable = (objStored != null && objStored.IsSynchronized) ? objStored : Hashtable.Synchronized(objStored);
			} catch (System.Exception ex) {
				Trace.Warn("GetTableFromCache error for " + TableName + ":" + ex.ToString());
			}

			// Also covers an Application value that is not a Hashtable, since the failed cast
			// leaves objTable null.
			if ((object)objTable == null) {
				// table doesn't exist yet; pass in empty Hashtable
				objTable = new Hashtable();
			}
			return objTable;
		}


		/// <summary>
		/// Returns null after writing an HTML-encoded error to the response; callers check for null
		/// and stop.
		/// </summary>
		private iACW.FileTransfer InstantiateFileTransfer()
		{
			// instantiate FileTransfer object

			iACW.FileTransfer objIACW = null;
            try
			{
				objIACW = new iACW.FileTransfer();
			}
			catch (System.Exception ex)
			{
                Response.Write("error instantiating FileTransfer object<BR>" + HttpUtility.HtmlEncode(ex.ToString()) + "<BR>");
                Trace.Warn(ex.ToString());

			}
			return objIACW;

		}


		/// <summary>
		/// Builds an HTML report of numbered steps in a StringBuilder and assigns it to the label
		/// once, either after a failed instantiation or at the end.
		/// </summary>
		private void RunDiagnostics()
		{
			var objSb = new System.Text.StringBuilder();
			string strErrorString;
			int intStep = 0;
			
			try {

				// LOGON_USER is only read for authenticated requests; anonymous users get a fixed
				// line.
				if (Request.IsAuthenticated) {
					objSb.Append("Your logon identity: " + HttpUtility.HtmlEncode(Request.ServerVariables["LOGON_USER"]) + "<br>");
				} else {
					objSb.Append("Your logon identity: Anonymous<br>");
				}
				objSb.Append("Your IP Address: " + Request.UserHostAddress + "<br><br>");
				objSb.Append("UserAgent:" + HttpUtility.HtmlEncode(Request.UserAgent) + "<br><br>");

				objSb.Append("Begin Diagnostics<br/><br/>");

				// start with instantiation of FileTransfer
				intStep += 1;
				objSb.Append(intStep.ToString() + ". Attempting to instantiate FileTransfer object...<br/>");
				
				iACW.FileTransfer objIACW = null;

				try {
					objIACW = new iACW.FileTransfer();
				}
				catch (System.Exception ex) {
					objSb.Append("&nbsp;&nbsp;&nbsp;&nbsp;<font color='red'>Fatal Error: unable to instantiate FileTransfer object<br>" + HttpUtility.HtmlEncode(ex.Message) + "</font><br>");
				}

				// Without a FileTransfer object no later step can run, so the partial report is
				// shown and the method ends.
				if ((object)objIACW == null) {
					// object is nothing; return
					lblDiagnostics.Text = objSb.ToString();
					return;
				}

				objSb.Append("&nbsp;&nbsp;&nbsp;&nbsp;Successfully instantiated FileTransfer object<br/>");

				// test GetIcon with 'test' value
				strErrorString = string.Empty;
				intStep += 1;
				objSb.Append(intStep.ToString() + ". Checking GetIcon method...<br/>");

				try {
					string strList = "test";
					string strIconType = "test";

					// Uses the same "test" values that the geticon command handles as a status
					// probe.
					byte[] bytGif = (byte[])objIACW.GetIcon(ref strList, ref strIconType, ref strErrorString);

					if (strErrorString.StartsWith("Error:")) {
						objSb.Append("&nbsp;&nbsp;&nbsp;&nbsp;<font color='red'>GetIcon failed: " + HttpUtility.HtmlEncode(strErrorString) + "</font><br>");
					} else if (strErrorString.Equals("OK")) {
						objSb.Append("&nbsp;&nbsp;&nbsp;&nbsp;GetIcon succeeded<br>");
					} else {
						objSb.Append("&nbsp;&nbsp;&nbsp;&nbsp;<font color='red'>GetIcon failed to return result; verify that welvitecAgent service is running</font><br>");
					}

				} catch (System.Exception ex) {
					objSb.Append("&nbsp;&nbsp;&nbsp;&nbsp;<font color='red'>GetIcon failed: " + HttpUtility.HtmlEncode(ex.Message) + "</font><br>");
				}

				// test GetPDL with 'test' value
				intStep += 1;
				objSb.Append(intStep.ToString() + ". Checking GetPDL method...<br/>");
				strErrorString = string.Empty;

				try {

					string strPIN = "test";

					// Repeats the GetIcon check against GetPDL with the "test" PIN, with
					// strErrorString reset first so the earlier result cannot carry over.
					string strPDL = Microsoft.VisualBasic.CompilerServices.Conversions.ToString(objIACW.GetPDL(ref strPIN, ref strErrorString));

					if (strErrorString.StartsWith("Error:")) {
						objSb.Append("&nbsp;&nbsp;&nbsp;&nbsp;<font color='red'>GetPDL failed: " + HttpUtility.HtmlEncode(strErrorString) + "</font><br>");
					} else if (strErrorString.Equals("OK")) {
						objSb.Append("&nbsp;&nbsp;&nbsp;&nbsp;GetPDL succeeded");
                    }
                    else
                    {
						objSb.Append("&nbsp;&nbsp;&nbsp;&nbsp;<font color='red'>GetPDL failed to return result; verify that welvitecAgent service is running</font><br>");
					}

				} catch (System.Exception ex) {
					objSb.Append("&nbsp;&nbsp;&nbsp;&nbsp;<font color='red'>GetPDL failed: " + HttpUtility.HtmlEncode(ex.Message) + "</font><br>");
				}

			} catch (System.Exception ex) {
				// Catches anything outside the per-step handlers, such as errors reading request
				// data, and still lets the report be shown.
				objSb.Append("<font color='red'>" + HttpUtility.HtmlEncode(ex.ToString()) + "</font>");
			}

            lblDiagnostics.Text = objSb.ToString();
		}

	}
	
}
