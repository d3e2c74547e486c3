/*
 * Holds a three-entry high-score table as parallel arrays, with index 0 the best, and converts it
 * to and from a flat comma-separated list of 15 fields. setHighscore parses five fields per entry
 * starting at a caller-supplied offset, getHighscore() writes them back in the same order,
 * chkHighscore inserts a new result, and getHighscore(int) formats one entry for display.
 */
using System;
using System.Windows.Forms;


namespace BaseData
{
    public sealed class HighScore
    {
        /// <summary>
        /// The five arrays share one index, so an entry has to be moved in all of them together.
        /// </summary>
        public int[] highscore = new int[3];
        public bool[] clear = new bool[3];
        public int[] stage = new int[3];
        public int[] rate = new int[3];
        public string[] date = new string[3];

        // ハイスコアのセット
        public void setHighscore(string[] list, ref int a)
        {
            // Reads score, clear flag, stage, rate and date for each entry; a ends past all 15
            // fields so the caller can keep parsing. A malformed field makes Convert throw, and a
            // short list throws out of range.
            for (int i = 0; i < 3; i++) {
                highscore[i] = Convert.ToInt32(list[a++]);
                clear[i] = Convert.ToBoolean(list[a++]);
                stage[i] = Convert.ToInt32(list[a++]);
                rate[i] = Convert.ToInt32(list[a++]);
                date[i] = list[a++];
            }
        }

        // 記録出力用文字列作成
        public string getHighscore()
        {
            const char d = ',';
            string[] tmp;
            tmp = new string[3];

            for (int i = 0; i < tmp.Length; i++) {
                // Same field order that setHighscore reads, so its output can be parsed back.
                tmp[i] = "" + highscore[i] + d + clear[i] + d + stage[i] + d + rate[i] + d + date[i];
            }
            
            // Entries are joined with the same separator, giving one line of 15 fields.
            return tmp[0] + d + tmp[1] + d + tmp[2];
        }

        //// string型文字列をstring型に代入する関数
        private void shift(ref string a, string b)
        {
            a = b;
        }

        public string getHighscore(int n)
        {
            // 出力用文字列
            string str;

            if (clear[n]) {
                // e.g. score 1234 prints as "001234 (Cleared)", then the rate line and the date
                // line.
                str = highscore[n].ToString("000000") + " (Cleared)"
                    + "\r\nHit rate " + rate[n] + "%"
                    + "\r\n" + date[n];
            }
            else {
                str = highscore[n].ToString("000000") + stage[n].ToString(" (Stage #)")
                    + "\r\nHit rate " + rate[n] + "%"
                    + "\r\n" + date[n];
            }

            return str;
        }

        // ハイスコア更新の有無
        public bool chkHighscore(int total, bool cl, int st, int rt, DateTime dt)
        {
            bool flg = false;

            // Scans from best to worst and inserts at the first entry strictly below total, so a
            // tie keeps the existing entry; if total beats none, nothing changes and false is
            // returned.
            for (int i = 0; i < 3; i++) {
                if (highscore[i] < total) {
                    flg = true;
                    // Shifts entries down one place from the bottom, dropping the old third entry;
                    // inserting at i=1 copies only entry 1 to 2.
                    for (int j = 2; i < j; j--) {
                        highscore[j] = highscore[j - 1];
                        clear[j]     = clear[j - 1];
                        stage[j]     = stage[j - 1];
                        rate[j]      = rate[j - 1];
                        shift(ref date[j], date[j - 1]);
                    }
                    highscore[i] = total;
                    clear[i]     = cl;
                    stage[i]     = st;
                    rate[i]      = rt;
                    // Only minutes are zero-padded, so 9 hours 7 minutes appears as 9:07.
                    date[i] = "" + dt.Year + "/" + dt.Month + "/" + dt.Day + " " + dt.Hour + ":" + dt.Minute.ToString("00");
                    break;
                }
            }
            return flg; ;
        }

        public enum Level : byte
        {
            NORMAL,
            HARD,
            VERYHARD
        }
    }
}
