/*
 * Loads an exported contact CSV, checks that it has the expected columns, and merges duplicate
 * External Id rows by joining their "Member Of Group" values. It then matches each contact in
 * tbEPS to task files in the email storage, going through the MCL rows in tbMCL. From that it
 * fills the IA and Future group columns, flags rows whose groups differ, and leaves unmatched rows
 * ticked for purge. The grid shows a filtered view of this table, and the Purge button sends the
 * ticked External Ids to a remoting service. The "0" columns keep the computed flags, so "Show
 * Obsolete" and the red rows ignore the user's later ticking, while "Show Checked" follows it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Infragistics.Win.UltraWinGrid;
using welvitec.Logging;
using welvitec.Utils;
using AgentEmailStorage;


namespace welvitec {
public class frmEB5:Form {
	/// <summary>
	/// tbEPS supplies contacts (FirstName, LastName, PIN, SMTP, MobilePhone, MCLID), tbMCL maps
	/// MCLID to Category, and tbEB is the loaded CSV table that the grid, the filter and the purge
	/// all read.
	/// </summary>
	private DataTable tbEPS=null;
	private DataTable tbMCL =null;
	private DataTable tbEB=null;
	private string tblFileName;
	private string Path =null;
	private System.Windows.Forms.Button btCancel;
	private System.Windows.Forms.Button btPrev;
	private System.Windows.Forms.Button btNext;
	private System.Windows.Forms.OpenFileDialog ofdCSV;
	private System.Windows.Forms.Button btLoadFile;
	public UltraGrid ugCSV;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.TextBox tbFilter;
	private System.Windows.Forms.Button btClear;
	private System.Windows.Forms.ComboBox cmShow;
	private System.ComponentModel.IContainer components = null;

	/// <summary>
	/// Setting SelectedIndex raises cmShow_SelectedIndexChanged, which returns at once because
	/// EnableControl(false) disabled the combo box first; at this point tbEB is still null, so
	/// SetFilter could not run.
	/// </summary>
	public frmEB5(DataTable _tbEPS,DataTable _tbMCL, string _tblFileName,  string _Path) {
		tbEPS = _tbEPS;
		tbMCL = _tbMCL;
		tblFileName = _tblFileName;
		Path = _Path;
		InitializeComponent();
		EnableControl(false);
		ugCSV.DrawFilter = new MyDrawFilter();
		cmShow.SelectedIndex = 0;
	}
	
	private void btLoadFile_Click(object sender, EventArgs e) {
		
		if (ofdCSV.ShowDialog()!=DialogResult.OK)
			return;
		
		EnableControl(false);
		DataSet ds = new DataSet();
		try {
			// The Jet text driver treats the folder as the database and the file as a table, and
			// HDR=YES takes the first line as column names.
			string connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0; " +
				@"Data Source=" + 
				System.IO.Path.GetDirectoryName(ofdCSV.FileName) + @"; " +
				@"Extended Properties=""text;HDR=YES;"";";
			// Doubling "]" keeps a file name containing a bracket inside one bracketed identifier.
			string sql = @"select * from [" + 
				System.IO.Path.GetFileName(ofdCSV.FileName).Replace("]", "]]") + "]";
			ADODB.Recordset recordset = new ADODB.Recordset();
			recordset.Open(sql, connectionString, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockReadOnly, 0);
			new ADODB.RecordsetAdapter().Fill(ds, recordset, "Table");
		} catch (Exception ex) {
			welvitec.Logging.Logger.WriteException(ex, "Load CSV file");
			MessageBox.Show(this, "File you're trying to open has invalid format", "TBL manager");
			return;
		}
		
		DataTable dtCsv = ds.Tables[0];
		tbEB = dtCsv;
		
		// Each trimmed, non-empty line that does not start with "- " names a required column, and
		// "Member Of Group" and "END" are always required; if any is absent the file is rejected
		// and the grid stays unbound.
		string[] fieldLines = File.ReadAllLines(Path+@"\AlroRixFields.txt");
		List<string> EBlist = new List<string>(fieldLines);
		EBlist.Add("Member Of Group");
		EBlist.Add("END");
		// проверяем какие предопредленных колонки не присутствуют в нашей таблице 
		string missingColumns ="";
		foreach(string fieldLine in EBlist) {

			string fieldName = null;
			if (fieldLine.StartsWith("- ")) 
				continue;
			 
			fieldName = fieldLine;
			fieldName = fieldName.Trim();
			if (string.IsNullOrEmpty(fieldName))
				continue;
			
			if (!dtCsv.Columns.Contains(fieldName)) {
				if (missingColumns.Length > 0)
					missingColumns += ",";
				missingColumns += fieldName;
			}
		}
		
		if (missingColumns.Length>0) {
			MessageBox.Show(this, "Invalid CSV file. Please, try to download CSV file again.", "TBL manager");
			return;
		}
		
		// Adding a new column.
		DataColumn colObsolete = dtCsv.Columns.Add("Obsolete",typeof(bool));
		colObsolete.Caption="Purge";
		colObsolete.SetOrdinal(0);
		DataColumn colObsolete0 = dtCsv.Columns.Add("Obsolete0",typeof(bool));
		
		DataColumn colIA_Groups = dtCsv.Columns.Add("IA Groups",typeof(string));
		DataColumn colFutureGroups = dtCsv.Columns.Add("Future Groups",typeof(string));
		DataColumn colBadGroups = dtCsv.Columns.Add("Bad Groups",typeof(bool));
		colBadGroups.SetOrdinal(1);
		DataColumn colBadGroups0 = dtCsv.Columns.Add("Bad Groups0",typeof(bool));
		
		//удаляем записи не имеющие external id или имеющие group Eng
		for(int i=0; i<dtCsv.Rows.Count;i++) {
			if (dtCsv.Rows[i]["External Id"] is DBNull 
				|| Convert.ToString(dtCsv.Rows[i]["Member Of Group"]) =="English (US)") {
				dtCsv.Rows.Remove(dtCsv.Rows[i]);
				i--;
				continue;
			}
			dtCsv.Rows[i]["Obsolete"]=true;
			dtCsv.Rows[i]["Bad Groups"]=false;
		}
		
		// For each row, this finds the first earlier row with the same External Id and appends the
		// current row's group to it before removing the current row. For example, ("a","G1") and
		// ("a","G2") become one row "a" with "G1,G2".
		for (int i=1;i<dtCsv.Rows.Count; i++) {
			int j;
			for(j=0;j<i;j++) {
				if ((string)dtCsv.Rows[i]["External Id"]==(string)dtCsv.Rows[j]["External Id"])
					break;
			}
			if (j<i) {
				dtCsv.Rows[j]["Member Of Group"]= Convert.ToString(dtCsv.Rows[j]["Member Of Group"]) + "," + Convert.ToString(dtCsv.Rows[i]["Member Of Group"]);
				dtCsv.Rows.RemoveAt(i--);
			}
		}
		// получаем список tasks в хранилке
		EmailStorage es= null;
		es = EmailStorage.GetInstance();
		List<int> mclID = new List<int>();
		List<string> tasks = new List<string>();
		// загружаем список задач
		XmlDocument doc = es.LoadXml("tasks");
		if (doc!=null) {
			foreach(XmlNode node in doc.ChildNodes[1]) {
				string task_file_name = node.Attributes["name"].InnerText;
				XmlDocument doc1 = es.LoadXml(task_file_name);
				if (doc1==null)
					continue;
				XmlNode root1 = doc1.ChildNodes[1];
				string task_name = getAtt(root1, "tbl_name", task_file_name);
				string original_name = getAtt(root1, "original_name", task_file_name);
				DataRow[] MCLcategory = tbMCL.Select("Category='MCL:"+original_name.Replace("'","''")+"'");
				if (MCLcategory==null || MCLcategory.Length!=1) {
					MessageBox.Show(this, "Cannot find MCL with name: '"+original_name+"'", "TBL manager" );
					continue;
				}
				int mclid = int.Parse(MCLcategory[0]["MCLID"].ToString());
				mclID.Add(mclid);
				tasks.Add(original_name);
			} 
			
		}
		
		// Получаем IA список групп и обновляем таблицу EB
		bool  are_Bad_Groups = false;
		foreach(DataRow eps_row in tbEPS.Rows) {
			string FirstName	= Get(eps_row, "FirstName");
			string LastName		= Get(eps_row, "LastName");
			string PIN			= Get(eps_row, "PIN");
			string smtp			= Get(eps_row, "SMTP");
			string mob_phone	= Get(eps_row, "MobilePhone");
			
			// A contact's key is its SMTP address, else its PIN, else its mobile phone; contacts
			// with none of these are skipped.
			string sMember_MemberMCL = smtp;
			if  (string.IsNullOrEmpty(sMember_MemberMCL))
				sMember_MemberMCL = PIN;
			if (string.IsNullOrEmpty(sMember_MemberMCL))
				sMember_MemberMCL=mob_phone;
			if (string.IsNullOrEmpty(sMember_MemberMCL))
				continue;

			string MCLIDs =Get(eps_row, "MCLID");
			bool Is_Found =false;
			string arGroups="";
			// The MCLID text is split on '}' and the first character of each piece is dropped, so
			// "{12}{7}" yields 12 and 7. An id that matches no MCL row, or more than one, is
			// logged and ignored.
			foreach(string MCLid_str in MCLIDs.Split('}')) {
				if (string.IsNullOrEmpty(MCLid_str))
					continue;
				string smclid=MCLid_str.Substring(1);
				if (string.IsNullOrEmpty(smclid))
					continue;
				int mclid = int.Parse(smclid);
				DataRow[] mcls = tbMCL.Select("MCLID='"+mclid.ToString()+@"'");
				if (mcls==null || mcls.Length!=1) {
					Logger.WriteText(string.Format("btLoadFile_Click Error: MCL with id='{1}' "
					                               + "has {2} records in ListMCL  " +
					                               "member id={0} First Name={3} Last Name={4}\r\n\r\n", sMember_MemberMCL, mclid, mcls.Length,FirstName, LastName),
					                 Logger.InfoImportance.Error);
					continue;
				}
				string task_for_mcl = tasks_group(tasks, mcls[0]["Category"].ToString());
				if (task_for_mcl==null)
					continue;
				if (task_for_mcl.StartsWith("MCL:"))
					task_for_mcl = task_for_mcl.Substring(4);
				if (arGroups.Length>0)
					arGroups+=",";
				arGroups+=task_for_mcl;
				// Is_Found is set only when the MCL maps to a known task and its id came from a
				// loaded task file.
				if (mclID.Contains(mclid))
					Is_Found=true;
			}
			
			// Only the first CSV row with this key is updated. The Bad Groups dialog is raised
			// only for mismatches on contacts that were found in a task.
			DataRow[] row_select = dtCsv.Select("[External Id]='"+sMember_MemberMCL.Replace("'","''")+"'");
			if (row_select.Length>0) {
				row_select[0]["IA Groups"] = arGroups;
				row_select[0]["Future Groups"] = arGroups;
				if (!CompareGroup(Convert.ToString(row_select[0]["Member Of Group"]), arGroups)) {
					row_select[0]["Bad Groups"]= true;
					if (Is_Found)
						are_Bad_Groups=true;
				}
			}
			
			if (!Is_Found)
				continue;
			
			// Only contacts found in a task are unticked, so CSV rows with no matching contact or
			// task stay marked for purge.
			if (row_select.Length>0) {
				row_select[0]["Obsolete"]=false;
			}
		}
		// These snapshots keep the computed flags before the user edits Purge in the grid.
		for (int i=0;i<dtCsv.Rows.Count; i++) {
			dtCsv.Rows[i]["Obsolete0"]= dtCsv.Rows[i]["Obsolete"];
			dtCsv.Rows[i]["Bad Groups0"]= dtCsv.Rows[i]["Bad Groups"];
		}
		
		ugCSV.DataSource = (dtCsv).DefaultView;
		ugCSV.DataBind();
		
		
		// Only the Purge, name and External Id columns stay visible, and Purge is the one column
		// the user toggles by click.
		foreach (UltraGridColumn column in ugCSV.DisplayLayout.Bands[0].Columns) {
			column.Hidden = !(column.Key == "Obsolete"  || column.Key == "First Name"  || column.Key == "Last Name" || column.Key =="External Id");
			if (column.Key == "Obsolete")
				column.CellClickAction = CellClickAction.Edit;
		}
		
		EnableControl(true);
		
		if (are_Bad_Groups) {
			using(frmBadGroups frmBG = new frmBadGroups(dtCsv.Copy(), tblFileName)) {
				frmBG.ShowDialog();	
			}
		}
	}
	
	/// <summary>
	/// Strips "MCL:" from the category and returns the task entry equal to the rest, or null; the
	/// caller strips "MCL:" again only if a task name itself starts with it.
	/// </summary>
	private string tasks_group(List<string> tasks, string mcl) {
		if (mcl.StartsWith("MCL:"))
			mcl = mcl.Substring(4);
		for (int i=0;i<tasks.Count;i++) 
			if (tasks[i]==mcl)
				return tasks[i];
		return null;
	}
	
	/// <summary>
	/// True when both comma lists hold the same items with the same counts, in any order. For
	/// example, "A,B,A" vs "B,A,A" is true and "A,B" vs "A" is false. Items are not trimmed, so "A,
	/// B" differs from "A,B", and "" equals "".
	/// </summary>
	private bool CompareGroup(string ev, string ia) {
		List<string> l_EV = new List<string>(ev.Split(','));
		List<string> l_IA = new List<string>(ia.Split(','));
		for(int i=0;i<l_EV.Count;i++) {
			int ind = l_IA.IndexOf(l_EV[i]);
			if (ind >=0) {
				l_EV.RemoveAt(i--);
				l_IA.RemoveAt(ind);
			}
		}
		if (l_EV.Count!=0 || l_IA.Count!=0)
			return false;
		return true;
	}
	
	/// <summary>
	/// A missing attribute is logged and yields "", which the caller then uses in its MCL lookup.
	/// </summary>
	private string getAtt(XmlNode node, string att_name, string start_mapping_file) {
		if (node.Attributes[att_name]==null) {
			welvitec.Logging.Logger.WriteText(string.Format("Cannot find attribute '{0}' in file '{1}'", 
			                                               att_name, start_mapping_file),
			                                 welvitec.Logging.Logger.InfoImportance.Error);
			return "";
		}
		return node.Attributes[att_name].InnerText;
	}

	private static string Get(DataRow contact, string column) {
		return contact[column] == DBNull.Value ? null : contact[column].ToString();
	}
	
	/// <summary>
	/// Walks tbEB.Rows rather than the filtered view, so ticked rows hidden by the filter are
	/// purged too. It then calls Purge over HTTP remoting on local port 3308. The counters stay
	/// zero if the call throws.
	/// </summary>
	private void DoPurge() {
		Cursor _savedCursor = Cursor.Current;
		try {
			Cursor.Current = Cursors.WaitCursor;
			List<string> PurgeGroups = new List<string>();
			foreach(DataRow dr in tbEB.Rows) {
				if ((bool)dr["Obsolete"]) 
					PurgeGroups.Add((string)dr["External Id"]);
			}
			
			int cntAll =0;
			int cntNotFound =0;
			string sMessage="";
			Alrorix.frmWaiting frmW =null;
			try {
				frmW = new Alrorix.frmWaiting();
				frmW.Show();
				Application.DoEvents();
				
				RemoteClassUtil.SetConnection("http", "127.0.0.1", 3308, @"alrorixremoting");
				RemoteClassUtil.RegisterRemoteClass(typeof(AlrorixImportRemoting.AlrorixImportRemoting), RemoteClassUtil.SinkProviderType.Binary);
				AlrorixImportRemoting.AlrorixImportRemoting er = new AlrorixImportRemoting.AlrorixImportRemoting();
				er.Purge(tblFileName, PurgeGroups, out cntNotFound, out cntAll, out sMessage);
			} catch (Exception e) {
				frmW.Dispose();
				MessageBox.Show(this, @"Cannot connect to Alrorix export Service", "TBL manager");
				welvitec.Logging.Logger.WriteException(e, @"Cannot connect to Alrorix export Service");
			} finally {
				frmW.Dispose();
			}
			
			// cntAll is read as the deleted count and cntNotFound as the rest, so the total shown
			// is their sum; for example, 8 and 2 give "8 of 10".
			if (cntNotFound==0)
				MessageBox.Show(this, string.Format("{0} of {0} contact(s) "
				                                   +"was (were) successfully deleted.\n" 
				                                   +"See log for details.", cntAll), "TBL manager");
			else {
				sMessage=sMessage.Replace("<li>", "");
				sMessage=sMessage.Replace("</li>", "");
				string sMessageBox = string.Format("{0} of {2} contact(s) was (were) successfully deleted.\n{1} of {2} "
				                                   +"contact(s) was (were) not found in EB.\n" 
				                                   +"See log for details.", cntAll, cntNotFound, cntAll+cntNotFound);
				MessageBox.Show(this, 
				                sMessageBox
				                                   
				               ,			
				                "TBL manager");
			}
		} finally {
			Cursor.Current = _savedCursor;
		}
	}
	
	private void btShow_Click(object sender, EventArgs e) {
		
	}
	


	
	private void btClear_Click(object sender, EventArgs e) {
		tbFilter.Text="";
	}
	
	private void tbFilter_TextChanged(object sender, EventArgs e) {
		SetFilter();
	}
	
	/// <summary>
	/// Wraps the LIKE wildcards and brackets in brackets so they match literally, and doubles
	/// quotes. For example, "50%'" becomes "50[%]''".
	/// </summary>
	private static string EscapeFilterValue(string value) {
		StringBuilder sb = new StringBuilder();
		foreach (char c in value) {
			if (c == '*' || c == '%' || c == '[' || c == ']')
				sb.Append('[').Append(c).Append(']');
			else if (c == '\'')
				sb.Append("''");
			else
				sb.Append(c);
		}
		return sb.ToString();
	}
	
	/// <summary>
	/// The text filter matches three columns and is ANDed with the flag choice: index 1 uses the
	/// Obsolete0 snapshot, index 2 uses the live Obsolete ticks.
	/// </summary>
	private void SetFilter() {
		string strFilter;
		if (string.IsNullOrEmpty(tbFilter.Text))
			tbEB.DefaultView.RowFilter = "";
		else {
			string filterText = EscapeFilterValue(tbFilter.Text);
			tbEB.DefaultView.RowFilter = "[First Name] like '*"+filterText+"*' or [Last Name] like '*"+filterText+"*' or [External Id] like '*"+filterText+"*'";
		}
		
		if (cmShow.SelectedIndex>0) {
			strFilter="["+(cmShow.SelectedIndex==1?"Obsolete0":"Obsolete")+"]=true";
			if (!string.IsNullOrEmpty(tbEB.DefaultView.RowFilter)) {
				tbEB.DefaultView.RowFilter = "("+tbEB.DefaultView.RowFilter+") and "+strFilter;
			} else {
				tbEB.DefaultView.RowFilter = strFilter;
			}
		}
	}
	
	/// <summary>
	/// Disabling also unbinds the grid, so a rejected or reloading file leaves no stale rows; the
	/// load button stays enabled.
	/// </summary>
	private void EnableControl(bool state) {
		btClear.Enabled = state;
		tbFilter.Enabled = state;
		btNext.Enabled = state;
		cmShow.Enabled = state;
		if (!state) {
			ugCSV.DataSource = null;
			ugCSV.DataBind();
		}
	}

	/// <summary>
	/// Colours rows by the Obsolete0 snapshot, so the red marks the computed candidates and does
	/// not change when the user ticks Purge.
	/// </summary>
	private void ugCSV_InitializeRow(object sender, InitializeRowEventArgs e) {
		if ((bool)e.Row.GetCellValue("Obsolete0")) {
			e.Row.Appearance.BackColor=System.Drawing.Color.Red;
			e.Row.RowSelectorAppearance.ForeColor = System.Drawing.Color.Red;
			
		} else {

			e.Row.Appearance.BackColor=System.Drawing.Color.Empty;
			e.Row.RowSelectorAppearance.ForeColor = System.Drawing.Color.Empty;
		}
	}
	
	/// <summary>
	/// Lists the row's captions and display texts, except the flag and "Action"/"END" columns, in a
	/// modal detail form.
	/// </summary>
	private void ugCSV_DoubleClickCell(object sender, DoubleClickCellEventArgs e) {
		DataTable dt = new DataTable();
		dt.Columns.Add("Field");
		dt.Columns.Add("Value");
		
		for(int i=0; i<e.Cell.Row.Cells.Count; i++) {
			string caption = e.Cell.Row.Cells[i].Column.Header.Caption;
			if (caption=="Purge" || caption=="Obsolete0" || caption=="Obsolete" || caption=="Action" || caption=="END")
				continue;
			DataRow dr = dt.NewRow();
			dr["Field"] = caption;
			dr["Value"] = e.Cell.Row.Cells[i].Text;
			dt.Rows.Add(dr);
		}
		frmEB5detail frm = new frmEB5detail(dt);
		frm.ShowDialog();
	}
	
	/// <summary>
	/// The button's designer DialogResult is Yes, and setting Cancel here after the purge replaces
	/// it as the result the caller sees.
	/// </summary>
	private void btNext_Click(object sender, EventArgs e) {
		DoPurge();
		DialogResult = DialogResult.Cancel;
	}
	
	/// <summary>
	/// Changes made while the combo box is disabled are ignored, including the one made in the
	/// constructor before any table exists.
	/// </summary>
	private void cmShow_SelectedIndexChanged(object sender, EventArgs e) {
		if (!cmShow.Enabled)
			return;
		SetFilter();
	}

	protected override void Dispose(bool disposing) {
		if (disposing && components != null) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent() {
		Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
		Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
		Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
		Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
		Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
		Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
		Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
		Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
		Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
		Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
		Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
		Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
		this.btCancel = new System.Windows.Forms.Button();
		this.btPrev = new System.Windows.Forms.Button();
		this.btNext = new System.Windows.Forms.Button();
		this.ofdCSV = new System.Windows.Forms.OpenFileDialog();
		this.btLoadFile = new System.Windows.Forms.Button();
		this.ugCSV = new Infragistics.Win.UltraWinGrid.UltraGrid();
		this.label1 = new System.Windows.Forms.Label();
		this.tbFilter = new System.Windows.Forms.TextBox();
		this.btClear = new System.Windows.Forms.Button();
		this.cmShow = new System.Windows.Forms.ComboBox();
		((System.ComponentModel.ISupportInitialize)(this.ugCSV)).BeginInit();
		this.SuspendLayout();
		// 
		// btCancel
		// 
		this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.btCancel.Font = new System.Drawing.Font("Tahoma", 9F);
		this.btCancel.Location = new System.Drawing.Point(349, 368);
		this.btCancel.Name = "btCancel";
		this.btCancel.Size = new System.Drawing.Size(75, 23);
		this.btCancel.TabIndex = 37;
		this.btCancel.Text = "Cancel";
		this.btCancel.UseVisualStyleBackColor = true;
		// 
		// btPrev
		// 
		this.btPrev.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.btPrev.DialogResult = System.Windows.Forms.DialogResult.No;
		this.btPrev.Font = new System.Drawing.Font("Tahoma", 9F);
		this.btPrev.Location = new System.Drawing.Point(155, 368);
		this.btPrev.Name = "btPrev";
		this.btPrev.Size = new System.Drawing.Size(75, 23);
		this.btPrev.TabIndex = 36;
		this.btPrev.Text = "< Back";
		this.btPrev.UseVisualStyleBackColor = true;
		// 
		// btNext
		// 
		this.btNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.btNext.DialogResult = System.Windows.Forms.DialogResult.Yes;
		this.btNext.Font = new System.Drawing.Font("Tahoma", 9F);
		this.btNext.Location = new System.Drawing.Point(252, 368);
		this.btNext.Name = "btNext";
		this.btNext.Size = new System.Drawing.Size(75, 23);
		this.btNext.TabIndex = 35;
		this.btNext.Text = "Purge";
		this.btNext.UseVisualStyleBackColor = true;
		this.btNext.Click += new System.EventHandler(this.btNext_Click);
		// 
		// ofdCSV
		// 
		this.ofdCSV.Filter = "CSV Alrorix files|*.csv";
		// 
		// btLoadFile
		// 
		this.btLoadFile.Location = new System.Drawing.Point(12, 12);
		this.btLoadFile.Name = "btLoadFile";
		this.btLoadFile.Size = new System.Drawing.Size(98, 23);
		this.btLoadFile.TabIndex = 38;
		this.btLoadFile.Text = "Load CSV file";
		this.btLoadFile.UseVisualStyleBackColor = true;
		this.btLoadFile.Click += new System.EventHandler(this.btLoadFile_Click);
		// 
		// ugCSV
		// 
		this.ugCSV.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
		            | System.Windows.Forms.AnchorStyles.Left) 
		            | System.Windows.Forms.AnchorStyles.Right)));
		appearance1.BackColor = System.Drawing.SystemColors.Window;
		appearance1.BorderColor = System.Drawing.SystemColors.InactiveCaption;
		this.ugCSV.DisplayLayout.Appearance = appearance1;
		this.ugCSV.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
		this.ugCSV.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
		appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
		appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
		appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
		appearance2.BorderColor = System.Drawing.SystemColors.Window;
		this.ugCSV.DisplayLayout.GroupByBox.Appearance = appearance2;
		appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
		this.ugCSV.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
		this.ugCSV.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
		appearance4.BackColor = System.Drawing.SystemColors.ControlLightLight;
		appearance4.BackColor2 = System.Drawing.SystemColors.Control;
		appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Elliptical;
		appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
		this.ugCSV.DisplayLayout.GroupByBox.PromptAppearance = appearance4;
		this.ugCSV.DisplayLayout.MaxColScrollRegions = 1;
		this.ugCSV.DisplayLayout.MaxRowScrollRegions = 1;
		appearance5.BackColor = System.Drawing.SystemColors.Window;
		appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
		this.ugCSV.DisplayLayout.Override.ActiveCellAppearance = appearance5;
		appearance6.BackColor = System.Drawing.SystemColors.Highlight;
		appearance6.ForeColor = System.Drawing.SystemColors.HighlightText;
		this.ugCSV.DisplayLayout.Override.ActiveRowAppearance = appearance6;
		this.ugCSV.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
		this.ugCSV.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
		appearance7.BackColor = System.Drawing.SystemColors.Window;
		this.ugCSV.DisplayLayout.Override.CardAreaAppearance = appearance7;
		appearance8.BorderColor = System.Drawing.Color.Silver;
		appearance8.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
		this.ugCSV.DisplayLayout.Override.CellAppearance = appearance8;
		this.ugCSV.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
		this.ugCSV.DisplayLayout.Override.CellPadding = 0;
		appearance9.BackColor = System.Drawing.SystemColors.Control;
		appearance9.BackColor2 = System.Drawing.SystemColors.ControlDark;
		appearance9.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
		appearance9.BackGradientStyle = Infragistics.Win.GradientStyle.Elliptical;
		appearance9.BorderColor = System.Drawing.SystemColors.Window;
		this.ugCSV.DisplayLayout.Override.GroupByRowAppearance = appearance9;
		appearance10.TextHAlignAsString = "Left";
		this.ugCSV.DisplayLayout.Override.HeaderAppearance = appearance10;
		this.ugCSV.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
		this.ugCSV.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
		appearance11.BackColor = System.Drawing.SystemColors.Window;
		appearance11.BorderColor = System.Drawing.Color.Silver;
		this.ugCSV.DisplayLayout.Override.RowAppearance = appearance11;
		this.ugCSV.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
		appearance12.BackColor = System.Drawing.SystemColors.ControlLight;
		this.ugCSV.DisplayLayout.Override.TemplateAddRowAppearance = appearance12;
		this.ugCSV.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
		this.ugCSV.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
		this.ugCSV.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
		this.ugCSV.Location = new System.Drawing.Point(12, 41);
		this.ugCSV.Name = "ugCSV";
		this.ugCSV.Size = new System.Drawing.Size(417, 312);
		this.ugCSV.TabIndex = 39;
		this.ugCSV.Text = "ultraGrid1";
		this.ugCSV.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler(this.ugCSV_InitializeRow);
		this.ugCSV.DoubleClickCell += new Infragistics.Win.UltraWinGrid.DoubleClickCellEventHandler(this.ugCSV_DoubleClickCell);
		// 
		// label1
		// 
		this.label1.AutoSize = true;
		this.label1.Location = new System.Drawing.Point(220, 17);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(32, 13);
		this.label1.TabIndex = 42;
		this.label1.Text = "Filter:";
		// 
		// tbFilter
		// 
		this.tbFilter.Location = new System.Drawing.Point(262, 17);
		this.tbFilter.Name = "tbFilter";
		this.tbFilter.Size = new System.Drawing.Size(81, 20);
		this.tbFilter.TabIndex = 43;
		this.tbFilter.TextChanged += new System.EventHandler(this.tbFilter_TextChanged);
		// 
		// btClear
		// 
		this.btClear.Location = new System.Drawing.Point(349, 14);
		this.btClear.Name = "btClear";
		this.btClear.Size = new System.Drawing.Size(75, 23);
		this.btClear.TabIndex = 44;
		this.btClear.Text = "Clear";
		this.btClear.UseVisualStyleBackColor = true;
		this.btClear.Click += new System.EventHandler(this.btClear_Click);
		// 
		// cmShow
		// 
		this.cmShow.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.cmShow.FormattingEnabled = true;
		this.cmShow.Items.AddRange(new object[] {
		            "Show All",
		            "Show Obsolete",
		            "Show Checked"});
		this.cmShow.Location = new System.Drawing.Point(116, 14);
		this.cmShow.Name = "cmShow";
		this.cmShow.Size = new System.Drawing.Size(101, 21);
		this.cmShow.TabIndex = 45;
		this.cmShow.SelectedIndexChanged += new System.EventHandler(this.cmShow_SelectedIndexChanged);
		// 
		// frmEB5
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(441, 403);
		this.Controls.Add(this.cmShow);
		this.Controls.Add(this.btClear);
		this.Controls.Add(this.tbFilter);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.ugCSV);
		this.Controls.Add(this.btLoadFile);
		this.Controls.Add(this.btCancel);
		this.Controls.Add(this.btPrev);
		this.Controls.Add(this.btNext);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.Name = "frmEB5";
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = "EB contacts";
		((System.ComponentModel.ISupportInitialize)(this.ugCSV)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}
}
}
