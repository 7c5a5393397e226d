using System;
using System.Windows.Forms;

static class Program
{
	internal static Options Options;

	[STAThread]
	internal static void Main()
	{
		Microphone.SampleRate = 48000;
		// The window exists before a call can reach it; it hands itself to DirectSound when it
		// loads, after Start has made the devices.
		Options = new Options();
		Microphone.Start();
		Application.Run(Options);
		Microphone.Stop();
	}
}
