namespace iMAME
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Web;
	using System.Web.SessionState;
	 
	public class Global : System.Web.HttpApplication
	{
		private IContainer components;
		
		public Global()
		{
			InitializeComponent();
		}
		
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		
		public void Application_Start(Object sender, EventArgs e)
		{
		}
		
		public void Session_Start(Object sender, EventArgs e)
		{
		}
		
		public void Application_BeginRequest(Object sender, EventArgs e)
		{
		}
		
		public void Application_AuthenticateRequest(Object sender, EventArgs e)
		{
		}
		
		public void Application_Error(Object sender, EventArgs e)
		{
		}
		
		public void Session_End(Object sender, EventArgs e)
		{
			// Expired icons are swept only when some session ends, so stale entries can outlive
			// ten minutes until then.
			CleanIconCache(false);  // only clean outdated items from cache
		}
		
		public void Application_End(Object sender, EventArgs e)
		{
			CleanIconCache(true);   // terminate; remove all items in cache
		}
		
		/// <summary>
		/// Drops icons whose last use is more than ten minutes old, or everything when blnTerminate
		/// is true. If either table was never stored, reading it throws and the
		/// swallowed exception makes this a no-op.
		/// </summary>
		private void CleanIconCache(bool blnTerminate)
		{
			Hashtable tblIcons;  // icons
			Hashtable tblAccess;  // last use time
			bool blnRemoved = false;   // whether any items were removed
			
			try {
    			tblIcons = (Hashtable)Application["Icons"];
				tblAccess = (Hashtable)Application["Access"];
				// A table stored back below is already synchronized and is not wrapped again.
				if (!tblIcons.IsSynchronized) tblIcons = Hashtable.Synchronized(tblIcons);
				if (!tblAccess.IsSynchronized) tblAccess = Hashtable.Synchronized(tblAccess);
				if (blnTerminate) {
					// clear both tables
					tblIcons.Clear();
					tblAccess.Clear();
					Application.Remove("Icons");
					Application.Remove("Access");
				} else {
					// clear out old items
					IDictionaryEnumerator objEnumerator = tblAccess.GetEnumerator();
					// Keys are collected first because removing entries while enumerating a
					// Hashtable invalidates the enumerator.
					ArrayList expiredKeys = new ArrayList();
					while (objEnumerator.MoveNext()) {
						DictionaryEntry entry = (DictionaryEntry)objEnumerator.Current;
						DateTime lastAccess = (DateTime)entry.Value;
						// An entry last used at 9:00 expires once Now passes 9:10, the same window
						// RetrieveFromCache applies.
						if (DateTime.Compare(lastAccess.AddMinutes(10.0), DateTime.Now) < 0) {
							expiredKeys.Add(entry.Key);
						}
					}
					foreach (object key in expiredKeys) {
						// Both tables are trimmed together so they keep the same set of keys.
						tblIcons.Remove(key);
						tblAccess.Remove(key);
						blnRemoved = true;
					}
					if (blnRemoved) {
						// update the Application collection to make removal permanent
						Application["Icons"] = tblIcons;
						Application["Access"] = tblAccess;
					}
				}
			} catch (System.Exception ex) {
				
			}
		}
	
	}
	
}
