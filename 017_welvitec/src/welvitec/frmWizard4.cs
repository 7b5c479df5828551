using System;
using System.Windows.Forms;

namespace welvitec
{
	/// <summary>
	/// Step 4 of the new TBL wizard: when the export service uploads the list, every day or on the
	/// chosen days (tbl.days, Sunday first), at tbl.time.
	/// </summary>
	public class frmWizard4 : Form
	{
		private TelephoneBroadcastListEx tbl;
		private RadioButton rbEveryDay;
		private RadioButton rbDays;
		private CheckBox[] cbDays;
		private DateTimePicker dtpTime;

		public frmWizard4(TelephoneBroadcastListEx _tbl)
		{
			tbl = _tbl;
			this.rbEveryDay = new RadioButton();
			this.rbDays = new RadioButton();
			this.rbEveryDay.SetBounds(12, 50, 150, 20);
			this.rbEveryDay.Text = "Every day";
			this.rbEveryDay.Checked = tbl.day_type == 0;
			this.rbDays.SetBounds(12, 75, 150, 20);
			this.rbDays.Text = "On these days:";
			this.rbDays.Checked = tbl.day_type != 0;
			this.rbDays.CheckedChanged += new EventHandler(this.rbDays_CheckedChanged);
			this.Controls.AddRange(new Control[] { this.rbEveryDay, this.rbDays });
			cbDays = AddDays(this, 100, tbl.days);
			dtpTime = AddTime(this, 140, tbl.time);
			rbDays_CheckedChanged(null, null);
			frmWizard1.AddStep(this, 4, "Schedule", "Next >", this.TakeSchedule);
		}

		private void rbDays_CheckedChanged(object sender, EventArgs e)
		{
			foreach (CheckBox cb in cbDays)
				cb.Enabled = rbDays.Checked;
		}

		private bool TakeSchedule()
		{
			bool anyDay = false;
			for (int i = 0; i < 7; i++)
				anyDay |= cbDays[i].Checked;
			if (rbDays.Checked && !anyDay)
			{
				MessageBox.Show(this, "Please choose at least one day.", "TBL manager");
				return false;
			}
			tbl.day_type = rbDays.Checked ? 1 : 0;
			for (int i = 0; i < 7; i++)
				tbl.days[i] = rbEveryDay.Checked || cbDays[i].Checked;
			tbl.time = DateTime.Today + new TimeSpan(dtpTime.Value.Hour, dtpTime.Value.Minute, 0);
			return true;
		}

		/// <summary>Seven check boxes in a row at y, index = DayOfWeek (Sunday 0), checked as days.</summary>
		internal static CheckBox[] AddDays(Form form, int y, bool[] days)
		{
			CheckBox[] boxes = new CheckBox[7];
			for (int i = 0; i < 7; i++)
			{
				boxes[i] = new CheckBox();
				boxes[i].SetBounds(30 + i * 54, y, 54, 20);
				boxes[i].Text = ((DayOfWeek)i).ToString().Substring(0, 3);
				boxes[i].Checked = days[i];
				form.Controls.Add(boxes[i]);
			}
			return boxes;
		}

		/// <summary>A time picker (hours and minutes) at y; an unset time shows now.</summary>
		internal static DateTimePicker AddTime(Form form, int y, DateTime time)
		{
			Label label = new Label();
			label.SetBounds(12, y + 3, 100, 20);
			label.Text = "Time:";
			DateTimePicker picker = new DateTimePicker();
			picker.SetBounds(120, y, 80, 20);
			picker.Format = DateTimePickerFormat.Custom;
			picker.CustomFormat = "HH:mm";
			picker.ShowUpDown = true;
			if (time != DateTime.MinValue)
				picker.Value = DateTime.Today + time.TimeOfDay;
			form.Controls.Add(label);
			form.Controls.Add(picker);
			return picker;
		}
	}
}
