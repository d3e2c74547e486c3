/*
 * Runs the title menu and the high-score screen it opens as frame-paced loops on the main form.
 * Each loop renders and reads the mouse only while the current tick falls inside a 25 ms slot
 * starting at nStartTime; it then moves the slot forward by 25 and pumps Windows messages.
 * Menu_Loop turns vertical mouse movement into a choice among four items and calls Highscore_Loop
 * or Settings_Loop inside its own frame. Both loops share the form's mouse fields and use a frame
 * counter checked against ZANGAI_MAX before a left click counts. Menu_Loop returns true only when
 * it ends on the fourth item.
 */
using System;
using System.Windows.Forms;
using BaseData;
using TrueVision3D;
using FMOD;

namespace Flight
{
    //メインのフォームです
    public partial class MainForm : System.Windows.Forms.Form
    {
        //ハイスコア表示のループ
        private void Highscore_Loop()
        {
            Sprite.LOAD_Background("Data\\highscoreback.png", false);

            // Start of the current 25 ms frame slot; each pass adds Interval to it, so the slots
            // follow one fixed schedule.
            double nStartTime = System.Environment.TickCount;

            float Interval = 25;
            bool Zangai = true;
            // Counts drawn frames; a left click is ignored until more than ZANGAI_MAX frames have
            // been drawn, so a button still held down when this screen opens does not close it at
            // once.
            int counter = 0;

            //ループ
            while (Zangai)
            {
                // Before the slot begins, nothing is drawn and the loop only calls DoEvents, so it
                // waits here.
                if (System.Environment.TickCount >= nStartTime)
                {
                    // If a stall has pushed the tick past the slot's end, that frame is skipped
                    // but the slot still advances. Example: slot 1000, tick 1060 skips slots 1000
                    // and 1025 and draws in slot 1050.
                    if (System.Environment.TickCount < (nStartTime + Interval))
                    {
                        Tv.Clear(false);

                        // Table of three entries per difficulty: index 0 to 2 go down at y 153,
                        // 226 and 306, and difficulties go across at x 50, 280 and 480, all scaled
                        // by screenRate.
                        ScreenText.ACTION_BeginText();

                        //easy
                        ScreenText.TextureFont_DrawText(highscore[0].getHighscore(0), (int)(50 * screenRate), (int)(153 * screenRate), unchecked((int)0xFFFFFF00), "Arial11");
                        ScreenText.TextureFont_DrawText(highscore[0].getHighscore(1), (int)(50 * screenRate), (int)(226 * screenRate), unchecked((int)0xFFFFFF00), "Arial11");
                        ScreenText.TextureFont_DrawText(highscore[0].getHighscore(2), (int)(50 * screenRate), (int)(306 * screenRate), unchecked((int)0xFFFFFF00), "Arial11");

                        //normal
                        ScreenText.TextureFont_DrawText(highscore[1].getHighscore(0), (int)(280 * screenRate), (int)(153 * screenRate), unchecked((int)0xFFFFFF00), "Arial11");
                        ScreenText.TextureFont_DrawText(highscore[1].getHighscore(1), (int)(280 * screenRate), (int)(226 * screenRate), unchecked((int)0xFFFFFF00), "Arial11");
                        ScreenText.TextureFont_DrawText(highscore[1].getHighscore(2), (int)(280 * screenRate), (int)(306 * screenRate), unchecked((int)0xFFFFFF00), "Arial11");

                        //hard
                        ScreenText.TextureFont_DrawText(highscore[2].getHighscore(0), (int)(480 * screenRate), (int)(153 * screenRate), unchecked((int)0xFFFFFF00), "Arial11");
                        ScreenText.TextureFont_DrawText(highscore[2].getHighscore(1), (int)(480 * screenRate), (int)(226 * screenRate), unchecked((int)0xFFFFFF00), "Arial11");
                        ScreenText.TextureFont_DrawText(highscore[2].getHighscore(2), (int)(480 * screenRate), (int)(306 * screenRate), unchecked((int)0xFFFFFF00), "Arial11");


                        ScreenText.ACTION_EndText();

                        Tv.RenderToScreen();

                        // Fills the form-level mouse fields that the exit checks below read;
                        // Menu_Loop uses the same fields.
                        InputEngine.GetMouseState(ref mouseX, ref mouseY, ref leftClick, ref rightClick, ref middleClick, ref mouseRoll);

                        if (ZANGAI_MAX < ++counter)
                        {
                            if (leftClick != 0) Zangai = false;
                        }
                        // A right click leaves at any time, without waiting for the frame counter.
                        if (rightClick != 0) Zangai = false;
                    }
                    nStartTime += Interval;
                }
                Application.DoEvents();
            }

            Sprite.LOAD_Background("Data\\titleback.png", false);
        }

        private bool Menu_Loop()
        {
            // Separate immediate-mode 2D drawers for the menu items, used between ACTION_Begin2D
            // and ACTION_End2D.
            TVScreen2DImmediate tvPauseStart = new TVScreen2DImmediateClass();
            TVScreen2DImmediate tvPauseStart2;
            TVScreen2DImmediate tvPauseConfigure = new TVScreen2DImmediateClass();
            TVScreen2DImmediate tvPauseYameru = new TVScreen2DImmediateClass();
            tvPauseStart2 = new TVScreen2DImmediateClass();

            //各画像の読込
            TextureFactory.LoadTexture("Data\\start.png", "Start", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
            TextureFactory.LoadTexture("Data\\highscore.png", "Highscore", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
            TextureFactory.LoadTexture("Data\\setting.png", "Settings", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
            TextureFactory.LoadTexture("Data\\exit.png", "Exit", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
            TextureFactory.LoadTexture("Data\\start2.png", "Start2", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
            TextureFactory.LoadTexture("Data\\highscore2.png", "Highscore2", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
            TextureFactory.LoadTexture("Data\\setting2.png", "Settings2", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
            TextureFactory.LoadTexture("Data\\exit2.png", "Exit2", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);

            // The textures above are stored under names that Globals.GetTex looks up while
            // drawing.
            Sprite.LOAD_Background("Data\\titleback.png", false);

            double nStartTime = System.Environment.TickCount;

            //それぞれの変数の初期化
            float Interval = 25;
            bool Zangai = true;
            // option_kettei is the selected item, 0 to 3 from top to bottom; option_mouse adds up
            // vertical mouse movement until it passes a threshold.
            int option_kettei = 0, option_mouse = 0, counter = 0;

            playTheme(SoundKind.MENU);

            //ループ開始
            while (Zangai)
            {
                if (System.Environment.TickCount >= nStartTime)
                {
                    if (System.Environment.TickCount < (nStartTime + Interval))
                    {
                        Tv.Clear(false);
                        Sprite.ACTION_Begin2D();

                        // The selected item is drawn with its texture whose name ends in "2", and
                        // the others with the plain texture.
                        if (option_kettei != 0)
                        {
                            tvPauseStart2.DRAW_Texture(Globals.GetTex("Start"), 240 * screenRate, 250 * screenRate, 240 * screenRate + 256, 250 * screenRate + 32, -1, -1, -1, -1);
                        }
                        else tvPauseStart2.DRAW_Texture(Globals.GetTex("Start2"), 240 * screenRate, 250 * screenRate, 240 * screenRate + 256, 250 * screenRate + 32, -1, -1, -1, -1);

                        if (option_kettei != 1)
                        {
                            tvPauseStart.DRAW_Texture(Globals.GetTex("Highscore"), 240 * screenRate, 300 * screenRate, 240 * screenRate + 256, 300 * screenRate + 32, -1, -1, -1, -1);
                        }
                        else tvPauseStart.DRAW_Texture(Globals.GetTex("Highscore2"), 240 * screenRate, 300 * screenRate, 240 * screenRate + 256, 300 * screenRate + 32, -1, -1, -1, -1);

                        if (option_kettei != 2)
                        {
                            tvPauseConfigure.DRAW_Texture(Globals.GetTex("Settings"), 240 * screenRate, 350 * screenRate, 240 * screenRate + 256, 350 * screenRate + 32, -1, -1, -1, -1);
                        }
                        else tvPauseStart.DRAW_Texture(Globals.GetTex("Settings2"), 240 * screenRate, 350 * screenRate, 240 * screenRate + 256, 350 * screenRate + 32, -1, -1, -1, -1);

                        if (option_kettei != 3)
                        {
                            tvPauseYameru.DRAW_Texture(Globals.GetTex("Exit"), 240 * screenRate, 400 * screenRate, 240 * screenRate + 256, 400 * screenRate + 32, -1, -1, -1, -1);
                        }
                        else tvPauseYameru.DRAW_Texture(Globals.GetTex("Exit2"), 240 * screenRate, 400 * screenRate, 240 * screenRate + 256, 400 * screenRate + 32, -1, -1, -1, -1);

                        Sprite.ACTION_End2D();
                        Tv.RenderToScreen();

                        InputEngine.GetMouseState(ref mouseX, ref mouseY, ref leftClick, ref rightClick, ref middleClick, ref mouseRoll);

                        //メニューで選択
                        option_mouse += mouseY;
                        // Movement adds up across frames. Example: -20, -20, -10 make -50, which
                        // is below -45, so the selection moves up one and the sum resets to 0. The
                        // index is clamped to 0..3, and the select sound plays only when the index
                        // can still move.
                        if (option_mouse < (-45))
                        {
                            if (0 < option_kettei)
                            {
                                soundEffect(SoundKind.SELECT);
                            }
                            option_mouse = 0;
                            if ((option_kettei -= 1) < 0)
                                option_kettei = 0;
                        }
                        if ((45) < option_mouse)
                        {
                            if (option_kettei < 3)
                            {
                                soundEffect(SoundKind.SELECT);
                            }
                            option_mouse = 0;
                            if (3 < (option_kettei += 1))
                                option_kettei = 3;
                        }

                        // Same held-button guard as in Highscore_Loop.
                        if (ZANGAI_MAX < ++counter)
                        {
                            if (leftClick != 0)
                            {
                                // Items 0 and 3 end the loop. Items 1 and 2 run their screens to
                                // completion inside this frame, then resume the menu.
                                if (option_kettei == 0) Zangai = false;
                                if (option_kettei == 3) Zangai = false;

                                if (option_kettei == 1)
                                {
                                    Highscore_Loop();
                                    // Resetting the counter makes the click that left the
                                    // high-score screen count as held, so it does not pick a menu
                                    // item at once.
                                    counter = 0;
                                }

                                if (option_kettei == 2)
                                {
                                    Settings_Loop();
                                    counter = 0;
                                }
                            }
                        }
                    }
                    nStartTime += Interval;
                }
                Application.DoEvents();
            }
            // Stops the channel at index CHANNEL_MAX before control leaves the menu.
            channel[CHANNEL_MAX].stop();

            // The caller gets true only for the fourth item and false for the first.
            if (option_kettei == 3) return true;
            return false;
        }
    }
}
