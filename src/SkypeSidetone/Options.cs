/*
 * Keeps the saved settings and the audio code in step through one window. The constructor copies
 * each saved value into its control, and every control's handler writes the new value to
 * Settings.Default and, where one exists, to the matching Microphone or GainControl field.
 * Settings.Default is written to disk only when the window closes. CallStart and CallEnd queue
 * their icon and status changes onto the window's thread, which is why the constructor creates the
 * handle early.
 */
using System;
using System.Windows.Forms;
using SkypeSidetone.Properties;

partial class Options : Form
{
	internal Options()
	{
		InitializeComponent();
		// A call may start before the window shows, and CallStart's BeginInvoke needs the handle.
		CreateHandle();
		// Each assignment below can raise its control's change handler, which stores the same
		// value back into S.
		Settings S = Settings.Default;
		SideTone.Checked = S.SideTone;
		SideToneVolume.Value = S.SideToneVolume;
		LowPassFilter.Checked = S.LowPassFilter;
		AutoGain.Checked = S.AutoGain;
		CutOffdB.Value = S.CutOffdB;
		LowGaindB.Value = S.LowGaindB;
		GaindB.Value = S.GaindB;
		SkypeAutoGain.Checked = S.SkypeAutoGain;
		// A value equal to the control's default raises no change, so the levels are applied here.
		SideToneVolume_ValueChanged(null, null);
		CutOffdB_ValueChanged(null, null);
		LowGaindB_ValueChanged(null, null);
		GaindB_ValueChanged(null, null);
	}

	protected override void OnLoad(EventArgs e)
	{
		Microphone.ReferenceControl = this;
		base.OnLoad(e);
	}

	protected override void OnFormClosed(FormClosedEventArgs e)
	{
		Settings.Default.Save();
		base.OnFormClosed(e);
	}

	internal void CallStart()
	{
		BeginInvoke((MethodInvoker)delegate
		{
			Icon = Resources.Mic20;
			Status.Text = "In a call";
		});
	}

	internal void CallEnd()
	{
		// The counters are read when the queued delegate runs on the window's thread, not at the
		// moment CallEnd is called.
		BeginInvoke((MethodInvoker)delegate
		{
			Icon = Resources.Mike;
			Status.Text = string.Format("No call. Squelched windows: {0}, low gain: {1:0.0}, high gain: {2:0.0}",
				GainControl.Squelched, GainControl.LowCount, GainControl.HiCount);
		});
	}

	void SideTone_CheckedChanged(object sender, EventArgs e)
	{
		Settings.Default.SideTone = SideTone.Checked;
	}

	void SideToneVolume_ValueChanged(object sender, EventArgs e)
	{
		// Volume is in hundredths of a decibel: a value of 16 gives (16 − 20) × 500 = −2000, which
		// is −20 dB, and 0 gives −10000.
		Settings.Default.SideToneVolume = SideToneVolume.Value;
		// Each step is 5 dB: 0 is silent, the top is full volume.
		Microphone.Volume = (SideToneVolume.Value - SideToneVolume.Maximum) * 500;
	}

	void LowPassFilter_CheckedChanged(object sender, EventArgs e)
	{
		Settings.Default.LowPassFilter = LowPassFilter.Checked;
	}

	void AutoGain_CheckedChanged(object sender, EventArgs e)
	{
		Settings.Default.AutoGain = AutoGain.Checked;
		if (Microphone.AGC != null)
			Microphone.AGC.AutoGain = AutoGain.Checked;
	}

	void CutOffdB_ValueChanged(object sender, EventArgs e)
	{
		GainControl.CutOff_dB = Settings.Default.CutOffdB = (int)CutOffdB.Value;
	}

	void LowGaindB_ValueChanged(object sender, EventArgs e)
	{
		GainControl.LowGain_dB = Settings.Default.LowGaindB = (int)LowGaindB.Value;
	}

	void GaindB_ValueChanged(object sender, EventArgs e)
	{
		GainControl.TgtGain_dB = Settings.Default.GaindB = (int)GaindB.Value;
	}

	void SkypeAutoGain_CheckedChanged(object sender, EventArgs e)
	{
		Settings.Default.SkypeAutoGain = SkypeAutoGain.Checked;
		if (Microphone.Pre_Set)
			Microphone.skype.Settings.AGC = SkypeAutoGain.Checked;
	}
}
