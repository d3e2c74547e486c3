/*
 * Managed-side declarations for calling the FMOD audio library. They include delegate signatures
 * that native code calls back for file I/O, channel events, 3D rolloff and custom DSP units. They
 * also include parameter index enums, capability bit flags, and structs laid out to match native
 * memory. Callbacks that return RESULT report their status back to FMOD. Marshalling attributes
 * fix array sizes and field order so that the managed and native layouts agree.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace FMOD
{
	/// <summary>
	/// src is marshalled as a native array of exactly 3000 floats.
	/// </summary>
	public delegate void                DSP_DOFFTAMODEL_CALLBACK    (IntPtr dsp, IntPtr channel, [MarshalAs(UnmanagedType.LPArray, SizeConst = 3000)] float[] src, [Out] float[] dest, int initialised, int length, int srcoffset, int destoffset);
	public delegate RESULT              CHANNEL_CALLBACK            (IntPtr channelraw, CHANNEL_CALLBACKTYPE type, int command, uint commanddata1, uint commanddata2);
	/// <summary>
	/// The callback hands back the opened file's size and handle through the ref parameters, and
	/// the read, seek and close callbacks then receive a handle.
	/// </summary>
	public delegate RESULT              FILE_OPENCALLBACK           ([Out] IntPtr name, ref uint filesize, ref IntPtr handle, IntPtr userdata);
	public delegate RESULT              FILE_CLOSECALLBACK          (uint handle, IntPtr userdata);
	/// <summary>
	/// bytesread reports how many of the requested sizebytes were actually read.
	/// </summary>
	public delegate RESULT              FILE_READCALLBACK           (uint handle, [Out] IntPtr buffer, int sizebytes, out uint bytesread, IntPtr userdata);
	public delegate RESULT              FILE_SEEKCALLBACK           (uint handle, uint pos, IntPtr userdata);
	public delegate void                FMOD_3D_ROLLOFFCALLBACK     (IntPtr channel, float distance);
	public delegate RESULT              DSP_CREATECALLBACK          ([MarshalAs(UnmanagedType.Struct)] ref DSP_STATE dsp_state);
	public delegate RESULT              DSP_RESETCALLBACK           (IntPtr dsp_state);
	public delegate RESULT              DSP_READCALLBACK            (IntPtr dsp_state, IntPtr inbuffer, out IntPtr outbuffer, out uint length, int inchannels, int outchannels);
	public delegate RESULT              DSP_SHOULDIPROCESSCALLBACK  (IntPtr dsp_state, bool inputSilence, int length, int channels, DSP_PROCESS_OPERATION op);
	public delegate RESULT              DSP_SETPOSITIONCALLBACK     (IntPtr dsp_state, IntPtr pos, uint postype);

    public enum DSP_CHORUS
    {
        DRYMIX                  = 0,
        WETMIX1                 = 1,
        WETMIX2                 = 2,
        WETMIX3                 = 3,
        DELAY                   = 4,
        RATE                    = 5,
        DEPTH                   = 6,
        FEEDBACK                = 7,
    }

    public enum DSP_COMPRESSOR
    {
        THRESHOLD              = 0,
        ATTACK                 = 1,
        RELEASE                = 2,
        GAINMAKEUP             = 3,
    }

    public struct CDTOC
    {
        public int numtracks;
        /// <summary>
        /// Each array is inlined as exactly 100 ints, which gives the native struct a fixed size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
		public int[] min;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public int[] sec;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
		public int[] frame;
    }

    /// <summary>
    /// Negative sentinels that are passed in place of a real channel index.
    /// </summary>
    public enum CHANNELINDEX : int
    {
        FREE = -1,
        REUSE = -2,
    };

    public enum CHANNEL_CALLBACKTYPE
    {
        /// <summary>
        /// The values run from 0 to 3 implicitly.
        /// </summary>
        END           ,
        VIRTUALVOICE  ,
        SYNCPOINT     ,
        MAX           ,
    }

    /// <summary>
    /// Each value is a distinct single bit, so capabilities combine with bitwise OR and are tested
    /// with (caps &amp; CAPS.X) != 0.
    /// </summary>
    public enum CAPS : int
    {
        NONE                    = 0x00000000,

        HARDWARE                = 0x00000001,
        HARDWARE_EMULATED       = 0x00000002,

        OUTPUT_MULTICHANNEL     = 0x00000004,
        OUTPUT_FORMAT_PCM8      = 0x00000008,
        OUTPUT_FORMAT_PCM16     = 0x00000010,
        OUTPUT_FORMAT_PCM24     = 0x00000020,
        OUTPUT_FORMAT_PCM32     = 0x00000040,
        OUTPUT_FORMAT_PCMFLOAT  = 0x00000080,

        REVERB_EAX2             = 0x00000100,
        REVERB_EAX3             = 0x00000200,
        REVERB_EAX4             = 0x00000400,
        REVERB_I3DL2            = 0x00000800,
        REVERB_LIMITED          = 0x00001000,
    }

	/// <summary>
	/// Sequential layout keeps the native field order, and the bool fields marshal as 4-byte Win32
	/// BOOLs by default.
	/// </summary>
	[StructLayout (LayoutKind.Sequential)]
    public struct DSP_STATE
    {
		public IntPtr functions;
        public int             channels;
        public uint     samplerate;
        public uint     block_length;
        public uint     speakermask;
		public IntPtr plugindata;
		public bool             processing;
		public bool             inputSilence;
	}

	
    public enum DSP_RESAMPLER
    {
        FMOD_DSP_RESAMPLER_NOINTERP      = 0,
        FMOD_DSP_RESAMPLER_LINEAR        = 1,
        FMOD_DSP_RESAMPLER_CUBIC         = 2,
        FMOD_DSP_RESAMPLER_SPLINE        = 3,

        /// <summary>
        /// MAX shares the value 3 with SPLINE, so both names denote the same value and ToString may
        /// print either one.
        /// </summary>
        FMOD_DSP_RESAMPLER_MAX           = 3,
    }
}
