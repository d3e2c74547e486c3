/*
 * Keeps four integer options, reads them from a comma-separated line in Config.ini and writes them
 * back, and maps them to a BGM flag, a mouse sensitivity factor and a screen size. loadSettings
 * returns false and marks a first run when the file is absent; until saveSettings stores values,
 * readSettings then leaves the caller's array as it was so the caller keeps its own defaults.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Flight
{
    public sealed class Settings
    {
        /// <summary>
        /// Option values are used directly as array indexes by getSensivity and getScreensize, so
        /// out-of-range values from the file throw there.
        /// </summary>
        int[] option = new int[4];
        private const string fileName = "Config.ini";
        /// <summary>
        /// Indexed by option 2; e.g. 2 gives 1.0.
        /// </summary>
        private float[] sensivityBase = new float[] { 0.8f, 0.9f, 1f, 1.1f, 1.2f };
        int[,] size = { { 640, 480 }, { 800, 600 }, { 1024, 768 } };
        // 第一引数　添え字
        // 0 : Directx rendering
        // 1 : BGM on
        // 2 : マウス感度
        // 3 : 画面サイズ

        /* 第一引数の値
        【Directx】
        0 HAL
        1 REF
        その他は不正値(def:0)

        【BGM】
        0 ON
        1 OFF

        【マウス感度】
        現状5段階　0~4

        【画面サイズ】
        0 640*480
        1 800*600
        2 1024*768
        */

        private bool first = false;

        public bool loadSettings()
        {
            string[] listLines = new string[4];

            // A relative path, resolved against the current working directory.
            if (!File.Exists(fileName)) {
                first = true;
                return false;
            }

            string line;
            StreamReader reader = new StreamReader(fileName, Encoding.UTF8);
            // Only the last line read is kept, so a multi-line file uses its final line.
            while ((line = reader.ReadLine()) != null) {
                listLines = line.Split(new Char[] { ',' });
            }
            reader.Close();
            for (int i = 0; i < option.Length; i++) {
                // Fewer than four fields or a non-numeric field throws; fields past the fourth are
                // ignored. An empty file leaves four nulls, which Convert turns into 0.
                option[i] = Convert.ToInt32(listLines[i]);
            }
            return true;
        }

        public void saveSettings(int[] tmp)
        {
            // Copies only the first four values; a shorter tmp throws.
            Array.Copy(tmp, option, option.Length);
            string stream;
            StreamWriter writer;

            stream = ""
                + option[0] + ","
                + option[1] + "," 
                + option[2] + "," 
                + option[3];

            // Clearing first lets later readSettings calls hand out the saved values.
            first = false;

            writer = null;
            // The finally block closes the file even if writing throws.
            try {
                writer = new StreamWriter(fileName, false, Encoding.UTF8);
                writer.Write(stream);
                writer.Flush();
            }
            finally {
                if (writer != null)
                    writer.Close();
            }
        }
        public int this[int i]
        {
            get { return option[i]; }
            set { option[i] = value; }
        }
        public bool getBgmFlg()
        {
            // 0 means on; any other value counts as off.
            if (option[1] == 0) {
                return true;
            }
            else {
                return false;
            }
        }
        public float getSensivity()
        {
            return sensivityBase[option[2]];
        }

        public void getScreensize(ref int x, ref int y)
        {
            // e.g. option 3 set to 1 gives 800 by 600.
            x = size[option[3], 0];
            y = size[option[3], 1];
        }
        public void readSettings(ref int[] tmp)
        {
            // On a first run option still holds zeros, so tmp is left as supplied.
            if (!first) {
                Array.Copy(option, tmp, option.Length);
            }
        }
    }
}
