/*
 * Helpers for the tests that make sine tones, measure their peak and move 16-bit samples to and
 * from WAV files through Wav.Create and Wav.Finish.
 */
using System;
using System.IO;
using System.Linq;
using Stubs;

static class Audio
{
	internal static short[] Tone(int Rate, double Seconds, double Hz, double Amplitude)
	{
		return Enumerable.Range(0, (int)Math.Round(Rate * Seconds))
			.Select(i => (short)(Amplitude * Math.Sin(2 * Math.PI * Hz * i / Rate))).ToArray();
	}

	internal static int Peak(short[] Samples)
	{
		return Samples.Max(s => Math.Abs((int)s));
	}

	/// <summary>
	/// Ofs skips a header, which is 44 bytes for files from Wav.Create; a trailing odd byte is
	/// dropped.
	/// </summary>
	internal static short[] Samples(byte[] Bytes, int Ofs)
	{
		short[] Samples = new short[(Bytes.Length - Ofs) / 2];
		Buffer.BlockCopy(Bytes, Ofs, Samples, 0, Samples.Length * 2);
		return Samples;
	}

	internal static short[] ReadWav(string Path)
	{
		return Samples(File.ReadAllBytes(Path), 44);
	}

	internal static void WriteWav(string Path, int Rate, short[] Samples)
	{
		FileStream File = Wav.Create(Path);
		byte[] Bytes = new byte[Samples.Length * 2];
		Buffer.BlockCopy(Samples, 0, Bytes, 0, Bytes.Length);
		File.Write(Bytes, 0, Bytes.Length);
		Wav.Finish(File, Rate);
	}
}
