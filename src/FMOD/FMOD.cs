namespace FMOD
{
    public class VERSION
    {
        /// <summary>
        /// FMOD packs its version as hex digits, major.minor.dev, which is compared against the
        /// version the loaded native library reports.
        /// </summary>
        public const int number = 0x00040420;
        /// <summary>
        /// The native FMOD Ex library name that the interop declarations bind to.
        /// </summary>
        public const string dll = "fmodex.dll";

    }

    public class REVERB_FLAGS
    {
        public const uint DECAYTIMESCALE = 0x00000001;  /* 'EnvDecayTime' parameter is scaled by 'DecayTimeScale' */
        public const uint REFLECTIONSSCALE = 0x00000002;  /* 'Reflections' parameter is scaled by 'ReflectionsScale' */
        public const uint REFLECTIONSDELAYSCALE = 0x00000004;  /* 'ReflectionsDelay' parameter is scaled by 'ReflectionsDelayScale' */
        public const uint REVERBSCALE = 0x00000008;  /* 'Reverb' parameter is scaled by 'ReverbScale' */
        public const uint REVERBDELAYSCALE = 0x00000010;  /* 'ReverbDelay' parameter is scaled by 'ReverbDelayScale' */
        public const uint DECAYHFLIMIT = 0x00000020;  /* 'DecayHFRatio' parameter is affected by 'DecayTime' */
        public const uint ECHOTIMESCALE = 0x00000040;  /* 'EchoTime' parameter is scaled by 'EchoTimeScale' */
        public const uint MODULATIONTIMESCALE = 0x00000080;  /* 'ModulationTime' parameter is scaled by 'ModulationTimeScale' */
        /// <summary>
        /// Every flag except ECHOTIMESCALE and MODULATIONTIMESCALE is set, so echo and modulation
        /// times are not scaled by default.
        /// </summary>
        public const uint DEFAULT = (DECAYTIMESCALE |
                                        REFLECTIONSSCALE |
                                        REFLECTIONSDELAYSCALE |
                                        REVERBSCALE |
                                        REVERBDELAYSCALE |
                                        DECAYHFLIMIT);

    }
}
