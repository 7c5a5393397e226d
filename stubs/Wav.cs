// Part of the stand-ins: writes the 16-bit mono WAV files that take the place of the speakers and
// of the far end of a Skype call.
using System.IO;
using System.Text;

namespace Stubs
{
	public static class Wav
	{
		/// <summary>
		/// Opens Path with room for the header, or returns null when no path is given.
		/// </summary>
		public static FileStream Create(string Path)
		{
			if (string.IsNullOrEmpty(Path))
				return null;
			FileStream File = new FileStream(Path, FileMode.Create);
			File.Write(new byte[44], 0, 44);
			return File;
		}

		/// <summary>
		/// Writes the header for all that follows it, then closes the file.
		/// </summary>
		public static void Finish(FileStream File, int Rate)
		{
			if (File == null)
				return;
			int Length = (int)File.Length - 44;
			File.Position = 0;
			BinaryWriter Header = new BinaryWriter(File);
			Header.Write(Encoding.ASCII.GetBytes("RIFF"));
			Header.Write(36 + Length);
			Header.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			Header.Write(16);
			Header.Write((short)1);
			Header.Write((short)1);
			Header.Write(Rate);
			Header.Write(Rate * 2);
			Header.Write((short)2);
			Header.Write((short)16);
			Header.Write(Encoding.ASCII.GetBytes("data"));
			Header.Write(Length);
			Header.Close();
		}
	}
}
