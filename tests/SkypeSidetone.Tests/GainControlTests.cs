/*
 * Drives GainControl.Process on single windows of tone and checks which windows it squelches, what
 * gain it applies and how it resamples 48 kHz input. The levels are static fields shared by every
 * GainControl, so each test sets them first through Levels. The static counters are compared with
 * their value before the test rather than with zero.
 */
using System;
using System.Linq;
using Xunit;
using static Audio;

public class GainControlTests
{
	/// <summary>
	/// One 10 ms window of a tone behind the ten samples of history that Process reads.
	/// </summary>
	static short[] Window(int Rate, double Amplitude)
	{
		// At 16 kHz this is (10 + 160) / 16000 s, which is 170 samples.
		return Tone(Rate, (10 + Rate / 100) / (double)Rate, 1000, Amplitude);
	}

	static short[] Process(GainControl AGC, short[] In, int Rate, out int Bytes)
	{
		// Rate / 50 bytes holds one window of 16-bit samples: 320 at 16 kHz and 960 at 48 kHz.
		byte[] Out = new byte[Rate / 50];
		Bytes = AGC.Process(In, 10, Out);
		return Samples(Out, 0);
	}

	static void Levels(double CutOff, double Low, double Target)
	{
		GainControl.CutOff_dB = CutOff;
		GainControl.LowGain_dB = Low;
		GainControl.TgtGain_dB = Target;
	}

	[Fact]
	public void Squelches_a_quiet_window_at_the_start_and_a_silent_one()
	{
		Levels(50, 63, 74);
		// The amplitude-100 window runs first on its own instance and sends nothing. A loud window
		// then sends all 320 bytes, after which an all-zero window is squelched as well.
		int Squelched = GainControl.Squelched, Bytes;
		Process(new GainControl(16000, 160), Window(16000, 100), 16000, out Bytes);
		Assert.Equal(0, Bytes);
		GainControl AGC = new GainControl(16000, 160);
		Process(AGC, Window(16000, 3000), 16000, out Bytes);
		Assert.Equal(320, Bytes);
		Process(AGC, new short[170], 16000, out Bytes);
		Assert.Equal(0, Bytes);
		Assert.Equal(Squelched + 2, GainControl.Squelched);
	}

	[Fact]
	public void Quiet_speech_is_raised_to_the_low_gain_and_louder_speech_to_the_target()
	{
		Levels(0, 40, 70);
		foreach (var (Amplitude, Target, Low) in new[] { (60.0, 40, true), (3000.0, 70, false) })
		{
			short[] In = Window(16000, Amplitude);
			double MaxGain, Level = new GainControl(16000, 160).Analyze(In, 10, out MaxGain);
			double LowCount = GainControl.LowCount, HiCount = GainControl.HiCount;
			int Bytes;
			short[] Out = Process(new GainControl(16000, 160), In, 16000, out Bytes);
			// The first window blends 0.4 of its gain with none before it.
			double Gain = 0.4 * Math.Pow(10, (Target - Level) / 20);
			for (int k = 0; k < 160; k++)
				Assert.InRange(Out[k] - In[10 + k] * Gain, -1, 1);
			Assert.Equal(Low, GainControl.LowCount != LowCount);
			Assert.Equal(!Low, GainControl.HiCount != HiCount);
		}
	}

	[Fact]
	public void The_gain_is_capped_where_the_peak_sample_would_clip()
	{
		// A 200 dB target asks for far more gain than 16 bits can hold, so the peak lands just
		// under full scale only if the gain is capped.
		Levels(0, 0, 200);
		int Bytes;
		short[] Out = Process(new GainControl(16000, 160), Window(16000, 3000), 16000, out Bytes);
		Assert.InRange(Peak(Out), 32700, 32767);
	}

	[Fact]
	public void AutoGain_off_passes_16k_through_and_decimates_48k_toward_16k()
	{
		int Bytes;
		short[] In = Window(16000, 1000);
		short[] Out = Process(new GainControl(16000, 160) { AutoGain = false }, In, 16000, out Bytes);
		Assert.Equal(320, Bytes);
		Assert.Equal(In.Skip(10), Out);

		Out = Process(new GainControl(48000, 480) { AutoGain = false }, Window(48000, 1000), 48000, out Bytes);
		// 480 samples at a step of 2979/1024 from the first make 165.
		Assert.Equal(330, Bytes);
		Assert.InRange(Peak(Out.Take(Bytes / 2).ToArray()), 900, 1200);

		// The low-pass overshoots a full-scale step; the overshoot is held at the top, not wrapped.
		Out = Process(new GainControl(48000, 480) { AutoGain = false }, Enumerable.Repeat(short.MaxValue, 490).ToArray(), 48000, out Bytes);
		Assert.DoesNotContain(Out.Take(Bytes / 2), Value => Value < 0);
	}
}
