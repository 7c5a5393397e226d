// Stand-in for SKYPE4COMLib, the COM library of the Skype client, which is the host program and
// can't be had here. It acts as a running client: a person types "call" or "hangup" on standard
// input (a hang-up raises the call's end, then closes this end of its audio connection); the
// call's audio that arrives on a port is saved to the 16 kHz WAV named by SKYPE_CALL_WAV. Only the
// members that Microphone.cs calls are here.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Stubs;

namespace SKYPE4COMLib
{
	public enum TAttachmentStatus { apiAttachAvailable, apiAttachSuccess }
	public enum TCallStatus { clsInProgress, clsFinished }
	public enum TCallIoDeviceType { callIoDeviceTypeSoundcard, callIoDeviceTypePort }

	public class SkypeSettings
	{
		bool _AGC = true;

		public bool AGC
		{
			get { return _AGC; }
			set
			{
				_AGC = value;
				Console.WriteLine("Skype AGC: " + value);
			}
		}
	}

	public class Skype
	{
		public event Action<TAttachmentStatus> AttachmentStatus;
		public event Action<Call, TCallStatus> CallStatus;
		public readonly SkypeSettings Settings = new SkypeSettings();
		Call Current;

		public Skype()
		{
			Thread Reader = new Thread(ReadCommands);
			Reader.IsBackground = true;
			Reader.Start();
		}

		void ReadCommands()
		{
			string Line;
			while ((Line = Console.In.ReadLine()) != null)
			{
				if (Line.Trim() == "call")
					PlaceCall();
				else if (Line.Trim() == "hangup")
					HangUp();
			}
		}

		public void Attach(int Protocol, bool Wait)
		{
			AttachmentStatus(TAttachmentStatus.apiAttachSuccess);
		}

		public void PlaceCall()
		{
			Current = new Call();
			CallStatus(Current, TCallStatus.clsInProgress);
		}

		public void HangUp()
		{
			if (Current == null)
			{
				Console.WriteLine("There is no call to hang up.");
				return;
			}
			Call Ended = Current;
			Current = null;
			CallStatus(Ended, TCallStatus.clsFinished);
			Ended.Close();
		}
	}

	public class Call
	{
		Socket Input;
		FileStream Output;
		Thread Receiver;

		public void set_InputDevice(TCallIoDeviceType Type, string Value)
		{
			if (Type != TCallIoDeviceType.callIoDeviceTypePort)
				return;
			Input = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			Input.Connect(IPAddress.Loopback, int.Parse(Value));
			Output = Wav.Create(Environment.GetEnvironmentVariable("SKYPE_CALL_WAV"));
			Receiver = new Thread(Receive);
			Receiver.IsBackground = true;
			Receiver.Start();
		}

		void Receive()
		{
			byte[] Block = new byte[4096];
			try
			{
				int Length;
				while ((Length = Input.Receive(Block)) > 0)
				{
					if (Output != null)
						Output.Write(Block, 0, Length);
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
		}

		/// <summary>
		/// Closes this end of the audio connection and completes the call's WAV.
		/// </summary>
		internal void Close()
		{
			if (Input == null)
				return;
			Input.Close();
			Receiver.Join();
			Wav.Finish(Output, 16000);
		}
	}
}
