using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using SkypeSidetone.Properties;
using Xunit;
using static Audio;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs Program.Main with the stand-ins fed by a WAV it makes, and closes the window.
/// </summary>
public class ProgramTests : IDisposable
{
	static readonly string Mic = Path.Combine(Path.GetTempPath(), "sidetone-mic.wav");
	static readonly string Played = Path.Combine(Path.GetTempPath(), "sidetone-played.wav");
	static readonly string Sent = Path.Combine(Path.GetTempPath(), "sidetone-call.wav");
	readonly Thread Main = new Thread(Program.Main);
	readonly Options Window;

	static ProgramTests()
	{
		Environment.SetEnvironmentVariable("DIRECTSOUND_CAPTURE_WAV", Mic);
		Environment.SetEnvironmentVariable("DIRECTSOUND_PLAYBACK_WAV", Played);
		Environment.SetEnvironmentVariable("SKYPE_CALL_WAV", Sent);
	}

	public ProgramTests()
	{
		Settings.Default.Reset();
		Program.Options = null;
		Main.SetApartmentState(ApartmentState.STA);
		Main.Start();
		while (Program.Options == null || !Program.Options.IsHandleCreated)
			Thread.Sleep(10);
		Window = Program.Options;
		UI(() => { });
	}

	public void Dispose()
	{
		if (Main.IsAlive)
			Close();
		Settings.Default.Reset();
	}

	void UI(MethodInvoker Action)
	{
		Window.Invoke(Action);
	}

	void Close()
	{
		UI(Window.Close);
		Main.Join();
	}

	string Status()
	{
		string Text = null;
		UI(() => Text = Window.Status.Text);
		return Text;
	}

	/// <summary>
	/// Places a call that lasts the voice and a little more, then returns what Skype received.
	/// </summary>
	short[] Call(short[] Voice, Action During = null)
	{
		WriteWav(Mic, 48000, Voice);
		Microphone.skype.PlaceCall();
		try
		{
			Thread.Sleep(Voice.Length / 96 + 150);
			if (During != null)
				During();
			Thread.Sleep(Voice.Length / 96 + 150);
		}
		finally
		{
			Microphone.skype.HangUp();
		}
		return ReadWav(Sent);
	}

	static Socket Listen()
	{
		Socket Port = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		Port.Bind(new IPEndPoint(IPAddress.Loopback, 3755));
		return Port;
	}

	[Fact]
	public void Start_attaches_Skype_and_listens_until_the_window_closes()
	{
		Assert.True(Window.Visible);
		Assert.Equal(74, GainControl.TgtGain_dB);
		SKYPE4COMLib.SkypeSettings Skype = Microphone.skype.Settings;
		Assert.False(Skype.AGC);
		Assert.Throws<SocketException>(() => Listen());

		Close();
		Assert.True(Skype.AGC);
		Listen().Close();
	}

	[Fact]
	public void A_call_sends_the_voice_after_its_quiet_start_and_ends_on_hang_up()
	{
		short[] Voice = Tone(48000, 0.2, 1000, 100).Concat(Tone(48000, 0.5, 1000, 3000)).ToArray();
		for (int Round = 0; Round < 2; Round++)
		{
			short[] Received = Call(Voice, () => Assert.Equal("In a call", Status()));
			Assert.StartsWith("No call. Squelched windows: " + GainControl.Squelched + ",", Status());
			// The quiet start, the first loud windows that it still sets the level for, and the
			// silence after the voice send nothing: at most 0.5 s at 16.5 kHz arrives.
			Assert.InRange(Received.Length, 6500, 8300);
			Assert.InRange(Peak(Received), 3000, 32767);
		}
		// Run on its own, where a failed send on a pool thread would end it, the program outlives
		// a far end that drops the port while the voice is sent.
		Close();
		Process Own = Process.Start(new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SkypeSidetone.exe")) { UseShellExecute = false });
		try
		{
			for (int Tries = 0; ; Tries++)
				try
				{
					using (TcpClient Far = new TcpClient())
						Far.Connect(IPAddress.Loopback, 3755);
					break;
				}
				catch (SocketException) when (Tries < 100) { Thread.Sleep(100); }
			Thread.Sleep(Voice.Length / 48);
			Assert.False(Own.HasExited);
		}
		finally
		{
			if (!Own.HasExited)
				Own.Kill();
		}
	}

	[Fact]
	public void The_sidetone_plays_the_voice_low_passed()
	{
		UI(() => Window.SideToneVolume.Value = 20);
		Call(Tone(48000, 0.5, 15000, 8000));
		short[] Sidetone = ReadWav(Played);
		Assert.InRange(Sidetone.Length, 30000, 50000);
		Assert.InRange(Peak(Sidetone), 50, 2000);
	}

	[Fact]
	public void Without_the_low_pass_the_sidetone_is_the_captured_voice_at_the_volume()
	{
		// Four steps below the top are 20 dB: a tenth.
		UI(() => { Window.LowPassFilter.Checked = false; Window.SideToneVolume.Value = 16; });
		short[] Voice = Tone(48000, 0.5, 15000, 8000);
		Call(Voice);
		short[] Sidetone = ReadWav(Played);
		for (int k = 0; k < Voice.Length; k++)
			Assert.InRange(Sidetone[k] - Voice[k] * 0.1, -1, 1);
	}

	[Fact]
	public void AutoGain_off_sends_the_voice_at_unity_gain_and_follows_the_box_during_a_call()
	{
		UI(() => Window.AutoGain.Checked = false);
		// Below the cut-off, so only unity gain sends it.
		short[] Received = Call(Tone(48000, 0.5, 1000, 300), () =>
		{
			Assert.False(Microphone.AGC.AutoGain);
			UI(() => Window.AutoGain.Checked = true);
			Assert.True(Microphone.AGC.AutoGain);
		});
		Assert.NotEmpty(Received);
		Assert.InRange(Peak(Received), 280, 310);
	}

	[Fact]
	public void Level_boxes_and_Skype_AGC_reach_the_code_at_once()
	{
		UI(() =>
		{
			Window.CutOffdB.Value = 40;
			Window.LowGaindB.Value = 55;
			Window.GaindB.Value = 70;
			Window.SkypeAutoGain.Checked = true;
		});
		Assert.Equal(new[] { 40.0, 55, 70 }, new[] { GainControl.CutOff_dB, GainControl.LowGain_dB, GainControl.TgtGain_dB });
		Assert.True(Microphone.skype.Settings.AGC);
	}

	[Fact]
	public void Saved_settings_come_back_at_the_next_start()
	{
		UI(() => Window.CutOffdB.Value = 60);
		Close();
		GainControl.CutOff_dB = 0;
		Settings.Default.Reload();
		using (Options Next = new Options())
			Assert.Equal(60, Next.CutOffdB.Value);
		Assert.Equal(60, GainControl.CutOff_dB);
	}
}
