// Stand-in for Managed DirectX's Microsoft.DirectX.DirectSound, which drives a sound card that
// this machine does not have. The microphone is the 16-bit mono WAV named by
// DIRECTSOUND_CAPTURE_WAV, then silence; what a SecondaryBuffer plays is written to the WAV named
// by DIRECTSOUND_PLAYBACK_WAV. Only the members that Microphone.cs calls are here.
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;
using Stubs;

namespace Microsoft.DirectX.DirectSound
{
	public enum WaveFormatTag { Pcm = 1 }
	public enum LockFlag { None }
	public enum BufferPlayFlags { Looping }
	public enum CooperativeLevel { Priority }

	public class WaveFormat
	{
		public WaveFormatTag FormatTag;
		public int Channels, SamplesPerSecond, BitsPerSample, BlockAlign, AverageBytesPerSecond;
	}

	public struct BufferPositionNotify
	{
		public int Offset;
		public IntPtr EventNotifyHandle;
	}

	public class CaptureBufferDescription
	{
		public int BufferBytes;
		public WaveFormat Format;
	}

	public class BufferDescription
	{
		public int BufferBytes;
		public WaveFormat Format;
		public bool ControlPositionNotify, ControlPan, ControlFrequency, GlobalFocus, StickyFocus,
			ControlVolume, DeferLocation, CanGetCurrentPosition;

		public BufferDescription(WaveFormat Format)
		{
			this.Format = Format;
		}
	}

	public class Capture { }

	public class Device
	{
		public void SetCooperativeLevel(Control Owner, CooperativeLevel Level) { }
	}

	public class FullDuplex : IDisposable
	{
		public void Dispose() { }
	}

	public class CaptureBuffer : IDisposable
	{
		readonly WaveFormat Format;
		readonly byte[] Ring;
		internal BufferPositionNotify[] Positions;
		internal EventWaitHandle[] Events;
		Thread Writer;
		volatile bool Running;

		public CaptureBuffer(CaptureBufferDescription Description, Capture Device)
		{
			Format = Description.Format;
			Ring = new byte[Description.BufferBytes];
		}

		public void Start(bool Looping)
		{
			byte[] Voice = ReadVoice(Environment.GetEnvironmentVariable("DIRECTSOUND_CAPTURE_WAV"));
			Running = true;
			Writer = new Thread(() => Fill(Voice));
			Writer.IsBackground = true;
			Writer.Start();
		}

		/// <summary>
		/// Returns the samples of the WAV at Path, or none when no path is given.
		/// </summary>
		byte[] ReadVoice(string Path)
		{
			if (string.IsNullOrEmpty(Path))
				return new byte[0];
			byte[] File = System.IO.File.ReadAllBytes(Path);
			int Channels = 0, Rate = 0;
			for (int Chunk = 12; Chunk + 8 <= File.Length; Chunk += 8 + BitConverter.ToInt32(File, Chunk + 4))
			{
				string Id = Encoding.ASCII.GetString(File, Chunk, 4);
				if (Id == "fmt ")
				{
					Channels = BitConverter.ToInt16(File, Chunk + 10);
					Rate = BitConverter.ToInt32(File, Chunk + 12);
				}
				else if (Id == "data")
				{
					if (Channels != Format.Channels || Rate != Format.SamplesPerSecond)
						throw new InvalidDataException(string.Format(
							"{0} holds {1} channel(s) at {2} Hz; the microphone captures {3} channel(s) at {4} Hz.",
							Path, Channels, Rate, Format.Channels, Format.SamplesPerSecond));
					int Length = Math.Min(BitConverter.ToInt32(File, Chunk + 4), File.Length - Chunk - 8);
					byte[] Data = new byte[Length];
					Array.Copy(File, Chunk + 8, Data, 0, Length);
					return Data;
				}
			}
			throw new InvalidDataException(Path + " holds no WAV data.");
		}

		/// <summary>
		/// Once per block of real time, writes the next block of the voice into the ring and
		/// signals the notification position at its end, until the buffer is disposed.
		/// </summary>
		void Fill(byte[] Voice)
		{
			int Done = 0, Start = 0;
			while (true)
			{
				for (int k = 0; k < Events.Length; k++)
				{
					int End = Positions[k].Offset + 1;
					Thread.Sleep((End - Start) * 1000 / Format.AverageBytesPerSecond);
					if (!Running)
						return;
					int Count = Math.Max(0, Math.Min(End - Start, Voice.Length - Done));
					Array.Clear(Ring, Start, End - Start);
					Array.Copy(Voice, Done, Ring, Start, Count);
					Done += Count;
					Events[k].Set();
					Start = End % Ring.Length;
				}
			}
		}

		public Array Read(int Position, Type ReturnedType, LockFlag Flag, int Length)
		{
			byte[] Copy = new byte[Length];
			Array.Copy(Ring, Position, Copy, 0, Length);
			return Copy;
		}

		public void Dispose()
		{
			Running = false;
			if (Writer != null)
				Writer.Join();
		}
	}

	public class Notify : IDisposable
	{
		readonly CaptureBuffer Buffer;

		public Notify(CaptureBuffer Buffer)
		{
			this.Buffer = Buffer;
		}

		public void SetNotificationPositions(BufferPositionNotify[] Positions, int Count)
		{
			Buffer.Positions = Positions;
			Buffer.Events = new EventWaitHandle[Count];
			for (int k = 0; k < Count; k++)
			{
				Buffer.Events[k] = new EventWaitHandle(false, EventResetMode.AutoReset);
				Buffer.Events[k].SafeWaitHandle = new SafeWaitHandle(Positions[k].EventNotifyHandle, false);
			}
		}

		public void Dispose() { }
	}

	public class SecondaryBuffer : IDisposable
	{
		readonly int Rate;
		readonly FileStream Output;
		// Holds what is written before Play; null once playing.
		byte[] Held = new byte[0];
		/// <summary>Hundredths of a decibel, -10000 to 0.</summary>
		public int Volume;

		public SecondaryBuffer(BufferDescription Description, Device Device)
		{
			Rate = Description.Format.SamplesPerSecond;
			Output = Wav.Create(Environment.GetEnvironmentVariable("DIRECTSOUND_PLAYBACK_WAV"));
		}

		/// <summary>
		/// Appends the 16-bit samples in Data to the playback WAV at the buffer's volume. What is
		/// written before Play sounds when play starts, at the volume set by then.
		/// </summary>
		public void Write(int Position, byte[] Data, LockFlag Flag)
		{
			if (Held != null)
				Held = (byte[])Data.Clone();
			else if (Output != null)
			{
				double Factor = Math.Pow(10, Volume / 2000.0);
				byte[] Scaled = new byte[Data.Length];
				for (int k = 0; k + 1 < Data.Length; k += 2)
				{
					short Value = (short)Math.Round((short)(Data[k] | (Data[k + 1] << 8)) * Factor);
					Scaled[k] = (byte)Value;
					Scaled[k + 1] = (byte)(Value >> 8);
				}
				Output.Write(Scaled, 0, Scaled.Length);
			}
		}

		public void Play(int Position, BufferPlayFlags Flags)
		{
			byte[] Start = Held;
			Held = null;
			Write(Position, Start, LockFlag.None);
		}

		public void Stop() { }

		public void Dispose()
		{
			Wav.Finish(Output, Rate);
		}
	}
}
