partial class Options
{
	void InitializeComponent()
	{
		this.SideTone = new System.Windows.Forms.CheckBox();
		this.LowPassFilter = new System.Windows.Forms.CheckBox();
		this.SideToneVolumeLabel = new System.Windows.Forms.Label();
		this.SideToneVolume = new System.Windows.Forms.TrackBar();
		this.AutoGain = new System.Windows.Forms.CheckBox();
		this.CutOffdBLabel = new System.Windows.Forms.Label();
		this.CutOffdB = new System.Windows.Forms.NumericUpDown();
		this.LowGaindBLabel = new System.Windows.Forms.Label();
		this.LowGaindB = new System.Windows.Forms.NumericUpDown();
		this.GaindBLabel = new System.Windows.Forms.Label();
		this.GaindB = new System.Windows.Forms.NumericUpDown();
		this.SkypeAutoGain = new System.Windows.Forms.CheckBox();
		this.Status = new System.Windows.Forms.Label();
		((System.ComponentModel.ISupportInitialize)(this.SideToneVolume)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.CutOffdB)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.LowGaindB)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.GaindB)).BeginInit();
		this.SuspendLayout();
		//
		// SideTone
		//
		this.SideTone.AutoSize = true;
		this.SideTone.Location = new System.Drawing.Point(12, 12);
		this.SideTone.Text = "Sidetone in the headphones";
		this.SideTone.CheckedChanged += new System.EventHandler(this.SideTone_CheckedChanged);
		//
		// LowPassFilter
		//
		this.LowPassFilter.AutoSize = true;
		this.LowPassFilter.Location = new System.Drawing.Point(12, 36);
		this.LowPassFilter.Text = "Low-pass filter the sidetone";
		this.LowPassFilter.CheckedChanged += new System.EventHandler(this.LowPassFilter_CheckedChanged);
		//
		// SideToneVolumeLabel
		//
		this.SideToneVolumeLabel.AutoSize = true;
		this.SideToneVolumeLabel.Location = new System.Drawing.Point(12, 66);
		this.SideToneVolumeLabel.Text = "Sidetone volume";
		//
		// SideToneVolume
		//
		this.SideToneVolume.Location = new System.Drawing.Point(120, 60);
		this.SideToneVolume.Maximum = 20;
		this.SideToneVolume.Size = new System.Drawing.Size(150, 45);
		this.SideToneVolume.ValueChanged += new System.EventHandler(this.SideToneVolume_ValueChanged);
		//
		// AutoGain
		//
		this.AutoGain.AutoSize = true;
		this.AutoGain.Location = new System.Drawing.Point(12, 108);
		this.AutoGain.Text = "Automatic gain control";
		this.AutoGain.CheckedChanged += new System.EventHandler(this.AutoGain_CheckedChanged);
		//
		// CutOffdBLabel
		//
		this.CutOffdBLabel.AutoSize = true;
		this.CutOffdBLabel.Location = new System.Drawing.Point(12, 136);
		this.CutOffdBLabel.Text = "Squelch below (dB)";
		//
		// CutOffdB
		//
		this.CutOffdB.Location = new System.Drawing.Point(200, 134);
		this.CutOffdB.Size = new System.Drawing.Size(70, 20);
		this.CutOffdB.ValueChanged += new System.EventHandler(this.CutOffdB_ValueChanged);
		//
		// LowGaindBLabel
		//
		this.LowGaindBLabel.AutoSize = true;
		this.LowGaindBLabel.Location = new System.Drawing.Point(12, 162);
		this.LowGaindBLabel.Text = "Quiet speech level (dB)";
		//
		// LowGaindB
		//
		this.LowGaindB.Location = new System.Drawing.Point(200, 160);
		this.LowGaindB.Size = new System.Drawing.Size(70, 20);
		this.LowGaindB.ValueChanged += new System.EventHandler(this.LowGaindB_ValueChanged);
		//
		// GaindBLabel
		//
		this.GaindBLabel.AutoSize = true;
		this.GaindBLabel.Location = new System.Drawing.Point(12, 188);
		this.GaindBLabel.Text = "Target level (dB)";
		//
		// GaindB
		//
		this.GaindB.Location = new System.Drawing.Point(200, 186);
		this.GaindB.Size = new System.Drawing.Size(70, 20);
		this.GaindB.ValueChanged += new System.EventHandler(this.GaindB_ValueChanged);
		//
		// SkypeAutoGain
		//
		this.SkypeAutoGain.AutoSize = true;
		this.SkypeAutoGain.Location = new System.Drawing.Point(12, 214);
		this.SkypeAutoGain.Text = "Skype's own automatic gain";
		this.SkypeAutoGain.CheckedChanged += new System.EventHandler(this.SkypeAutoGain_CheckedChanged);
		//
		// Status
		//
		this.Status.Location = new System.Drawing.Point(12, 242);
		this.Status.Size = new System.Drawing.Size(260, 32);
		this.Status.Text = "No call";
		//
		// Options
		//
		this.ClientSize = new System.Drawing.Size(284, 282);
		this.Controls.Add(this.SideTone);
		this.Controls.Add(this.LowPassFilter);
		this.Controls.Add(this.SideToneVolumeLabel);
		this.Controls.Add(this.SideToneVolume);
		this.Controls.Add(this.AutoGain);
		this.Controls.Add(this.CutOffdBLabel);
		this.Controls.Add(this.CutOffdB);
		this.Controls.Add(this.LowGaindBLabel);
		this.Controls.Add(this.LowGaindB);
		this.Controls.Add(this.GaindBLabel);
		this.Controls.Add(this.GaindB);
		this.Controls.Add(this.SkypeAutoGain);
		this.Controls.Add(this.Status);
		this.Icon = SkypeSidetone.Properties.Resources.Mike;
		this.Text = "SkypeSidetone Options";
		((System.ComponentModel.ISupportInitialize)(this.SideToneVolume)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.CutOffdB)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.LowGaindB)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.GaindB)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	internal System.Windows.Forms.CheckBox SideTone;
	internal System.Windows.Forms.CheckBox LowPassFilter;
	System.Windows.Forms.Label SideToneVolumeLabel;
	internal System.Windows.Forms.TrackBar SideToneVolume;
	internal System.Windows.Forms.CheckBox AutoGain;
	System.Windows.Forms.Label CutOffdBLabel;
	internal System.Windows.Forms.NumericUpDown CutOffdB;
	System.Windows.Forms.Label LowGaindBLabel;
	internal System.Windows.Forms.NumericUpDown LowGaindB;
	System.Windows.Forms.Label GaindBLabel;
	internal System.Windows.Forms.NumericUpDown GaindB;
	internal System.Windows.Forms.CheckBox SkypeAutoGain;
	internal System.Windows.Forms.Label Status;
}
