// Stand-in for the rest of the FMOD Ex sound library, which can't be had here (src/FMOD holds
// the part of its C# wrapper that the game ships): only the members that the game calls. It
// plays nothing: it opens each sound file that it is given and prints a line naming the file
// whenever a sound starts.
using System;
using System.IO;

namespace FMOD
{
	public enum RESULT { OK, ERR_FILE_NOTFOUND }

	[Flags]
	public enum MODE : uint { LOOP_NORMAL = 0x2, HARDWARE = 0x20 }

	public enum INITFLAG { NORMAL }

	public enum DSP_PROCESS_OPERATION { PROCESS_PERFORM, PROCESS_QUERY }

	public class Factory
	{
		public static RESULT System_Create(ref System system)
		{
			system = new System();
			return RESULT.OK;
		}
	}

	public class Error
	{
		public static string String(RESULT result)
		{
			return result == RESULT.OK ? "No error." : "The sound file could not be found.";
		}
	}

	public class System
	{
		public RESULT init(int maxChannels, INITFLAG flags, IntPtr extraDriverData) { return RESULT.OK; }

		public RESULT createSound(string name, MODE mode, ref Sound sound)
		{
			try {
				File.OpenRead(name).Close();
			}
			catch (IOException) {
				return RESULT.ERR_FILE_NOTFOUND;
			}
			sound = new Sound { name = name };
			return RESULT.OK;
		}

		public RESULT playSound(CHANNELINDEX index, Sound sound, bool paused, ref Channel channel)
		{
			if (channel == null) channel = new Channel();
			channel.playing = true;
			Console.WriteLine("FMOD play " + sound.name);
			return RESULT.OK;
		}

		public RESULT update() { return RESULT.OK; }
		public RESULT close() { return RESULT.OK; }
		public RESULT release() { return RESULT.OK; }
	}

	public class Sound
	{
		internal string name;

		public RESULT release() { return RESULT.OK; }
	}

	public class Channel
	{
		internal bool playing;

		public RESULT setVolume(float volume) { return RESULT.OK; }
		public RESULT setPaused(bool paused) { return RESULT.OK; }

		public RESULT stop()
		{
			playing = false;
			return RESULT.OK;
		}

		public RESULT isPlaying(ref bool isplaying)
		{
			isplaying = playing;
			return RESULT.OK;
		}
	}
}
