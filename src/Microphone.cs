/*
 * Captures mono 16-bit PCM in ten-millisecond chunks and handles each chunk on a dedicated thread.
 * There it can be played back as a sidetone and sent, gain-controlled, over a loopback TCP
 * connection. Start opens the devices, listens on MicOutPort and attaches to Skype. When a call
 * goes in progress its input is pointed at that port, an accepted connection starts the
 * microphone, and the call's end stops it. The capture buffer holds eight chunks, each with its
 * own notification event, and the sidetone buffer holds four, played in a loop. SampleRate must be
 * set before StartMicrophone, and Start must run before ReferenceControl is assigned.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.DirectX.DirectSound;
using System.Windows.Forms;
using SKYPE4COMLib;
using Settings = SkypeSidetone.Properties.Settings;

static class Microphone
{
	const double WindowDuration = 0.01;
	const int _bufferPositions = 8;
	const int Protocol = 8;
 	const int MicOutPort = 3755;

	internal static int SampleRate;

	static int _Volume;
	/// <summary>
	/// Setting it stores the value for when playback starts. If a sidetone buffer exists, the value
	/// is applied at once, raised to -10000 if lower, and errors from the buffer are ignored.
	/// </summary>
	internal static int Volume
	{
		set
		{
			_Volume = value;
			if (null != playbackBuffer){
				try 
				{
					playbackBuffer.Volume = (value > -10000) ? value : -10000;
				}
				catch { } 
			}
		}
	}

	static Control _ReferenceControl;
	internal static Control ReferenceControl
	{
		set
		{
			// Needs playbackDevice, so Start must have run first.
			playbackDevice.SetCooperativeLevel(_ReferenceControl = value, CooperativeLevel.Priority);
		}
	}

	static int bufferSize;
	static Thread echoThread = null;

	static AutoResetEvent[] notificationEvent = new AutoResetEvent[_bufferPositions];
	/// <summary>
	/// Read by MicrophoneLoop on its own thread and cleared by StopMicrophone on another, hence
	/// volatile.
	/// </summary>
	static volatile bool Runnable;
	static FullDuplex fullDuplex = null;
	static Capture captureDevice;
	internal static CaptureBuffer captureBuffer = null;
	static Device playbackDevice;
	internal static SecondaryBuffer playbackBuffer = null;

	internal static GainControl AGC;

	/// <summary>
	/// Applies a two-pole filter with coefficients laid out like GainControl's LP tables, writing
	/// clamped little-endian 16-bit samples to OutBuffer. The two previous inputs come from
	/// InBuffer[Ofs-1] and InBuffer[Ofs-2], which the loop fills from the last chunk. The output
	/// history sits in O_1 and O_2, so filtering continues across chunks. OutBuffer needs two bytes
	/// for each sample from Ofs to the end.
	/// </summary>
	static void Butterworth(short[] InBuffer, int Ofs, byte[] OutBuffer, double[] Coefs)
	{
		double a0 = Coefs[0];
		double a1 = Coefs[1];
		double b1 = Coefs[2];
		double b2 = Coefs[3];
		double fIn1 = InBuffer[Ofs - 1];
		double fIn2 = InBuffer[Ofs - 2];

		int End = InBuffer.Length;
		int Out = 0;

		for (int I = Ofs; I < End; I++)
		{
			double fIn0 = InBuffer[I];

			double fOut0 = (fIn0 + fIn2) * a0 + fIn1 * a1;

			fIn2 = fIn1;
			fIn1 = fIn0;
			fOut0 = fOut0 - O_1 * b1 - O_2 * b2;
			O_2 = O_1;
			O_1 = fOut0;

			short iOut;

			if (fOut0 < -32767)
				iOut = -32767;
			else if (fOut0 > short.MaxValue) 
				iOut = short.MaxValue;
			else
				iOut = (short)fOut0;

			OutBuffer[Out++] = (byte)(iOut & 255);
			OutBuffer[Out++] = (byte)(((ushort)iOut >> 8)&255);
		}
	}

	/// <summary>
	/// Output history of Butterworth, kept between chunks and between connections.
	/// </summary>
	static double O_1 = 0, O_2 = 0;

	/// <summary>
	/// Runs on echoThread until Runnable is cleared. InBuffer keeps ten samples of the previous
	/// chunk ahead of the current one, and Butterworth and GainControl read them as filter history.
	/// </summary>
	static void MicrophoneLoop()
	{
		int PlayPosition = 0;
		short[] InBuffer = new short[10 + bufferSize/2];
		byte[] OutBuffer = new byte[bufferSize];

		double[] LP = null;

		// Any other rate leaves LP null, which matters only when the low-pass setting is on.
		switch (SampleRate)
		{

			case 44100:
				LP = GainControl.LP_1k_44k;
				break;
			case 16000:
				LP = GainControl.LP_1k_16k;
				break;
			case 48000:
				LP = GainControl.LP_1k_48k;
				break;
		}

		bool Started = false;

		captureBuffer.Start(true);

		try
		{
			while (Runnable)
			{
				int i = 0;
				int CapturePosition = 0;

				while (Runnable && i < _bufferPositions)
				{
					// Chunk i is read after its event is set, when capture passes the chunk's last
					// byte. Runnable is checked only between chunks, so stopping takes effect
					// after the next notification.
					notificationEvent[i].WaitOne(Timeout.Infinite, true);

					byte[] Data = (byte[]) captureBuffer.Read(CapturePosition, typeof(byte), LockFlag.None, bufferSize);

					int Length = Data.Length;
					int x = 10;
					// Bytes are little-endian pairs; at 48000 Hz a 960-byte chunk fills
					// InBuffer[10..489].
					for (int k = 0; k < Length; k += 2)
					{
						InBuffer[x++] = (short)(Data[k] | (Data[k + 1] << 8));
					}

					if (null != playbackBuffer)
					{
						if (Settings.Default.LowPassFilter)
							Butterworth(InBuffer, 10, OutBuffer, LP);
						else
							Array.Copy(Data, OutBuffer, Length);

						playbackBuffer.Write(PlayPosition, OutBuffer, LockFlag.None);

						PlayPosition += Data.Length;
						// The sidetone buffer holds four chunks, so writes wrap; at 48000 Hz they
						// go to 0, 960, 1920 and 2880, then back to 0.
						if (PlayPosition >= 4 * bufferSize)
						{
							PlayPosition -= 4 * bufferSize;
						}

						// Playback starts after the first chunk is written, using the stored
						// volume.
						if (!Started)
						{
							playbackBuffer.Volume = _Volume;
							playbackBuffer.Play(0, BufferPlayFlags.Looping);
							Started = true;
						}
					}

					if (outStream != null)
					{
						// Data has already been copied or played by this point, so it is reused
						// for the bytes to send; a squelched window sends nothing.
						int SendLength = AGC.Process(InBuffer, 10, Data);
						if (SendLength != 0)
							outStream.BeginSend(Data, 0, SendLength, SocketFlags.None, SendCallback, outStream);
					}

					// Keeps the last ten samples as history for the next chunk.
					for (int k = 0, Src = InBuffer.Length - 10; k < 10; k++, Src++)
					{
						InBuffer[k] = InBuffer[Src];
					}

					i++;
					CapturePosition += bufferSize;
				}
			}
		}
		catch { }

		// Any error ends the loop silently. The steps below release the buffers and events and
		// null them, so StartMicrophone can build them again.
		if (null != playbackBuffer)
		{
			playbackBuffer.Stop();
			playbackBuffer.Dispose();
		}
		playbackBuffer = null;

		if (null != captureBuffer)
		{
			captureBuffer.Dispose();
		}
		captureBuffer = null;

		for (int i = 0; i < notificationEvent.Length; i++)
		{
			if (notificationEvent[i] != null)
			{
				notificationEvent[i].Close();
				notificationEvent[i] = null;
			}
		}

		if (null != fullDuplex)
		{
			fullDuplex.Dispose();
		}
		fullDuplex = null;
	}

	volatile static Socket MicOutServerSocket;

	// The send's own socket comes in the state: by the time a send completes, the call may have
	// ended, or the far end may have dropped the port, and neither must end the program.
	static void SendCallback(IAsyncResult ar)
	{
		try
		{
			((Socket)ar.AsyncState).EndSend(ar);
		}
		catch (SocketException) { }
		catch (ObjectDisposedException) { }
	}

	static WaveFormat WFormat()
	{
		WaveFormat wfx = new WaveFormat();

		wfx.Channels = 1;

		wfx.FormatTag = WaveFormatTag.Pcm;
		wfx.SamplesPerSecond = SampleRate;
		wfx.BitsPerSample = 16;
		wfx.BlockAlign = 2;
		// Mono 16-bit PCM at SampleRate, so each frame is two bytes.
		wfx.AverageBytesPerSecond = wfx.BlockAlign * wfx.SamplesPerSecond;
		return wfx;
	}

	public static void StartMicrophone(bool UseSideTones)
	{
		WaveFormat Format = WFormat();

		// Bytes per WindowDuration: 882 at 44100 Hz and 320 at 16000 Hz; rounded up to even so a
		// chunk holds whole samples.
		bufferSize = (int)(Format.AverageBytesPerSecond * WindowDuration);

		if (bufferSize % 2 != 0)
			bufferSize++;

		// A new GainControl for each start, so the filter state and level queue begin fresh for
		// each connection.
		AGC = new GainControl(SampleRate, bufferSize / 2);
		AGC.AutoGain = Settings.Default.AutoGain;

		CaptureBufferDescription CaptureDescr = new CaptureBufferDescription();
		CaptureDescr.BufferBytes = _bufferPositions * bufferSize;
		CaptureDescr.Format = Format;

		BufferDescription PlaybackDescr =  null;

		if (UseSideTones)
		{
			PlaybackDescr = new BufferDescription(Format);
			PlaybackDescr.BufferBytes = 4 * bufferSize;
			PlaybackDescr.ControlPositionNotify = true;
			PlaybackDescr.ControlPan = true;
			PlaybackDescr.ControlFrequency = true;
			PlaybackDescr.GlobalFocus = true;
			PlaybackDescr.StickyFocus = true;
			PlaybackDescr.ControlVolume = true;
			PlaybackDescr.DeferLocation = true;
			PlaybackDescr.CanGetCurrentPosition = true;
		}
		captureBuffer = new CaptureBuffer(CaptureDescr, captureDevice);

		if (UseSideTones)
			playbackBuffer = new SecondaryBuffer(PlaybackDescr, playbackDevice);

		BufferPositionNotify[] PositionNotify = new BufferPositionNotify[9];

		for (int i = 0; i < _bufferPositions; i++)
		{
			// Notification i fires on the last byte of chunk i, matching the order in which
			// MicrophoneLoop waits on the events.
			PositionNotify[i].Offset = (bufferSize * (i + 1)) - 1;
			notificationEvent[i] = new AutoResetEvent(false);
			PositionNotify[i].EventNotifyHandle = notificationEvent[i].SafeWaitHandle.DangerousGetHandle();
		}

		Notify notify = new Notify(captureBuffer);
		notify.SetNotificationPositions(PositionNotify, _bufferPositions);
		notify.Dispose();

		Runnable = true;
		echoThread = new Thread(MicrophoneLoop);
		echoThread.Priority = ThreadPriority.Highest;
		echoThread.Start();
	}

	/// <summary>
	/// Returns at once when nothing is running; otherwise it waits for the loop to finish its
	/// cleanup.
	/// </summary>
	internal static void StopMicrophone()
	{
		if (!Runnable || echoThread == null)
			return;

		Runnable = false;
		echoThread.Join();
		echoThread = null;
	}

	internal static void Start()
	{
		captureDevice = new Capture();
		playbackDevice = new Device();

		// Listens only on the loopback address with a backlog of one; OnMicConnect handles each
		// connection.
		MicOutServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		MicOutServerSocket.Bind(new IPEndPoint(IPAddress.Loopback, MicOutPort));
		MicOutServerSocket.Listen(1);
		MicOutServerSocket.BeginAccept(OnMicConnect, null);

		skype = new Skype();
		skype.AttachmentStatus += OnSkypeAttachmentStatus;
		skype.CallStatus += OnSkypeCallStatus;
		skype.Attach(Protocol, false);
	}

	internal static void Stop()
	{
		if (Pre_Set)
		{
			skype.Settings.AGC = Pre_SkypeAutoGain;
		}
		// The field is cleared before closing, so OnMicConnect, which runs when closing ends the
		// pending accept, sees null and returns.
		Socket SocketToClose = MicOutServerSocket;
		MicOutServerSocket = null;
		SocketToClose.Close();
		StopMicrophone();
	}

	internal static SKYPE4COMLib.Skype skype = null;

	static void OnMicConnect(IAsyncResult e)
	{
		if (MicOutServerSocket == null)
			return;
		// Keeps the accepted connection as outStream, starts the microphone for it and then
		// accepts again.
		outStream = MicOutServerSocket.EndAccept(e);

		outStream.NoDelay = true;
		Program.Options.CallStart();
		StartMicrophone(Settings.Default.SideTone);
		MicOutServerSocket.BeginAccept(OnMicConnect, null);
	}

	static bool Pre_SkypeAutoGain;
	internal static bool Pre_Set;

	static void OnSkypeAttachmentStatus(TAttachmentStatus status)
	{
		if (status == TAttachmentStatus.apiAttachAvailable)
			skype.Attach(Protocol, false);
		else if (status == TAttachmentStatus.apiAttachSuccess)
		{
			// Skype's own AGC setting is recorded only on the first successful attach, so Stop
			// restores the value from before any change made here.
			if (!Pre_Set)
			{
				Pre_Set = true;
				Pre_SkypeAutoGain = skype.Settings.AGC;
			}
			skype.Settings.AGC = Settings.Default.SkypeAutoGain;
		}
	}

	static Socket outStream = null;

	static void OnSkypeCallStatus(Call call, TCallStatus status)
	{
		if (status == TCallStatus.clsInProgress)
		{
			// Points the call's input away from the sound card and to MicOutPort, where Start
			// listens.
			call.set_InputDevice(TCallIoDeviceType.callIoDeviceTypeSoundcard, "");
			call.set_InputDevice(TCallIoDeviceType.callIoDeviceTypePort, MicOutPort.ToString());
		}
		else if (status == TCallStatus.clsFinished)
		{
			// Capture is stopped before outStream is closed, so the loop no longer sends on it.
			StopMicrophone();
			if (outStream != null)
				outStream.Close();
			outStream = null;
			Program.Options.CallEnd();
		}
	}

}
