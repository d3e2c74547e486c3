/*
 * Runs the settings screen, the defeat scene and the victory scene, and holds helpers that act on
 * one bomber for bombing, turret fire, crash effects and removal. Each screen loop paces itself on
 * Environment.TickCount in 25 ms steps. It draws a frame only when it is not behind schedule and
 * calls Application.DoEvents on every pass so the form keeps handling messages. The bomber helpers
 * keep their timing in counters stored on the bomber (attackWait, smokeWait, crashExpWait, and
 * each turret's wait and shotRate), so their intervals are counted in calls. All of this code
 * reads and changes form state shared with the rest of MainForm, such as level, myPlane, frPlane,
 * bombNum and frReinNum.
 */
using System;
using System.Windows.Forms;


using DxVBLibA;
using Microsoft;
using TrueVision3D;

using FMOD;


namespace Flight
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		#region 設定画面ループ

		/// <summary>
		/// Shows a four-row menu (difficulty, BGM, sensitivity, screen size) driven only by the
		/// mouse until a left click saves or a right click leaves. Each row's current value is kept
		/// as an index in nazo. When the loop ends, the title background is restored.
		/// </summary>
		private void Settings_Loop()
		{
			// One immediate-mode 2D drawer per row label, indexed like selecting.
			TVScreen2DImmediate[] spAction = new TVScreen2DImmediateClass[4];
			for (int i=0; i<spAction.Length; i++) spAction[i] = new TVScreen2DImmediateClass();

			// Every label has a plain texture and a "2" texture; the "2" one is drawn for the
			// highlighted row. The names passed here are the keys later given to Globals.GetTex.
			TextureFactory.LoadTexture("Data\\level.png", "Difficulty", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\level2.png", "Difficulty2", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\bgm.png", "Bgm", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\bgm2.png", "Bgm2", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\sensivity.png", "Sensivity", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\sensivity2.png", "Sensivity2", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\size.png", "Screensize", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\size2.png", "Screensize2", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);

			// One drawer per option image: three difficulties, On/Off, and three screen sizes.
			// Sensitivity has no images because it is drawn as a number.
			TVScreen2DImmediate[] spAction2 = new TVScreen2DImmediateClass[8];
			for (int i=0; i<spAction2.Length; i++) spAction2[i] = new TVScreen2DImmediateClass();

			TextureFactory.LoadTexture("Data\\normal.png", "Normal", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\hard.png", "Hard", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\veryhard.png", "Veryhard", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\on.png", "On", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\off.png", "Off", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\640.png", "640", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\800.png", "800", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\1024.png", "1024", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);

			// The "2" variants mark the option that is currently chosen in its row.
			TextureFactory.LoadTexture("Data\\normal2.png", "Normal2", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\hard2.png", "Hard2", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\veryhard2.png", "Veryhard2", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\on2.png", "On2", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\off2.png", "Off2", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\640-2.png", "640-2", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\800-2.png", "800-2", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);
			TextureFactory.LoadTexture("Data\\1024-2.png", "1024-2", -1, -1, CONST_TV_COLORKEY.TV_COLORKEY_BLACK, true, true);

			Sprite.LOAD_Background("Data\\settingsback.png", false);

			// tick holds the time at which the next frame is due; it moves forward by sleepTime on
			// every due pass, whether or not a frame was drawn.
			double tick = Environment.TickCount;
			int sleepTime = 25;
			bool loop = true;
			int selecting = 0;			//現在選択している場所
			int[] nazo = new int[4]{0,0,2,0};					//現在選んでいるところ（デフォ：通常・オン・感度3・640）
			// Upper bound of each entry of nazo, used for clamping. Sensitivity ranges from 0 to 4
			// and is shown as 1 to 5.
			int[] nazo2 = new int[4]{2,1,4,2};					//各項目の最大値
			int mouseXTmp = 0;
			int mouseYTmp = 0;
			// Counts drawn frames; left clicks are ignored until it exceeds ZANGAI_MAX.
			int zangai = 0;

			// nazo is passed by ref, so the stored settings can replace the defaults above before
			// the first frame.
			settings.readSettings(ref nazo);

			while (loop) {
				if (Environment.TickCount >= tick) {
					// If the loop has fallen more than sleepTime behind, the frame is skipped and
					// only tick advances. Example: with tick at 1025 and the clock at 1060, the
					// pass skips and tick becomes 1050; the next pass draws, since 1060 is below
					// 1075.
					if (Environment.TickCount < tick + sleepTime) {
						Tv.Clear(false);
						Sprite.ACTION_Begin2D();

						// Positions scale with screenRate, but the 256x32 label size is added
						// unscaled. For example, with screenRate 1.25 the first label spans x 62.5
						// to 318.5.
						if (selecting != 0) { spAction[0].DRAW_Texture(Globals.GetTex("Difficulty"), 50 * screenRate, 100 * screenRate, 50 * screenRate + 256, 100 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f);
						} else { spAction[0].DRAW_Texture(Globals.GetTex("Difficulty2"), 50 * screenRate, 100 * screenRate, 50 * screenRate + 256, 100 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f); }
						if (selecting != 1) { spAction[1].DRAW_Texture(Globals.GetTex("Bgm"), 50 * screenRate, 170 * screenRate, 50 * screenRate + 256, 170 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f);
						} else { spAction[1].DRAW_Texture(Globals.GetTex("Bgm2"), 50 * screenRate, 170 * screenRate, 50 * screenRate + 256, 170 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f); }
						if (selecting != 2) { spAction[2].DRAW_Texture(Globals.GetTex("Sensivity"), 50 * screenRate, 240 * screenRate, 50 * screenRate + 256, 240 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f);
						} else { spAction[2].DRAW_Texture(Globals.GetTex("Sensivity2"), 50 * screenRate, 240 * screenRate, 50 * screenRate + 256, 240 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f); }
						if (selecting != 3) { spAction[3].DRAW_Texture(Globals.GetTex("Screensize"), 50 * screenRate, 310 * screenRate, 50 * screenRate + 256, 310 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f);
						} else { spAction[3].DRAW_Texture(Globals.GetTex("Screensize2"), 50 * screenRate, 310 * screenRate, 50 * screenRate + 256, 310 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f); }

						// nazo[0] selects the difficulty image: 0, 1 or 2 highlights Normal, Hard
						// or Veryhard. Exactly one of the three is drawn highlighted.
						if (nazo[0] != 0) { spAction2[0].DRAW_Texture(Globals.GetTex("Normal"), 220 * screenRate, 100 * screenRate, 220 * screenRate + 128, 100 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f);
						} else { spAction2[0].DRAW_Texture(Globals.GetTex("Normal2"), 220 * screenRate, 100 * screenRate, 220 * screenRate + 128, 100 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f); }
						if (nazo[0] != 1) { spAction2[1].DRAW_Texture(Globals.GetTex("Hard"), 360 * screenRate, 100 * screenRate, 360 * screenRate + 128, 100 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f);
						} else { spAction2[1].DRAW_Texture(Globals.GetTex("Hard2"), 360 * screenRate, 100 * screenRate, 360 * screenRate + 128, 100 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f); }
						if (nazo[0] != 2) { spAction2[2].DRAW_Texture(Globals.GetTex("Veryhard"), 500 * screenRate, 100 * screenRate, 500 * screenRate + 128, 100 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f);
						} else { spAction2[2].DRAW_Texture(Globals.GetTex("Veryhard2"), 500 * screenRate, 100 * screenRate, 500 * screenRate + 128, 100 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f); }
						// In nazo[1], 0 highlights On and 1 highlights Off.
						if (nazo[1] != 0) { spAction2[3].DRAW_Texture(Globals.GetTex("On"), 220 * screenRate, 170 * screenRate, 220 * screenRate + 128, 170 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f);
						} else { spAction2[3].DRAW_Texture(Globals.GetTex("On2"), 220 * screenRate, 170 * screenRate, 220 * screenRate + 128, 170 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f); }
						if (nazo[1] != 1) { spAction2[4].DRAW_Texture(Globals.GetTex("Off"), 360 * screenRate, 170 * screenRate, 360 * screenRate + 128, 170 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f);
						} else { spAction2[4].DRAW_Texture(Globals.GetTex("Off2"), 360 * screenRate, 170 * screenRate, 360 * screenRate + 128, 170 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f); }
						// In nazo[3], 0, 1 and 2 highlight 640, 800 and 1024.
						if (nazo[3] != 0) { spAction2[5].DRAW_Texture(Globals.GetTex("640"), 220 * screenRate, 310 * screenRate, 220 * screenRate + 128, 310 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f);
						} else { spAction2[5].DRAW_Texture(Globals.GetTex("640-2"), 220 * screenRate, 310 * screenRate, 220 * screenRate + 128, 310 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f); }
						if (nazo[3] != 1) { spAction2[6].DRAW_Texture(Globals.GetTex("800"), 360 * screenRate, 310 * screenRate, 360 * screenRate + 128, 310 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f);
						} else { spAction2[6].DRAW_Texture(Globals.GetTex("800-2"), 360 * screenRate, 310 * screenRate, 360 * screenRate + 128, 310 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f); }
						if (nazo[3] != 2) { spAction2[7].DRAW_Texture(Globals.GetTex("1024"), 500 * screenRate, 310 * screenRate, 500 * screenRate + 128, 310 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f);
						} else { spAction2[7].DRAW_Texture(Globals.GetTex("1024-2"), 500 * screenRate, 310 * screenRate, 500 * screenRate + 128, 310 * screenRate + 32, -1, -1, -1, -1, 0.0f, 0.0f, 1.0f, 1.0f); }

						Sprite.ACTION_End2D();
						ScreenText.ACTION_BeginText();
						// The sensitivity row shows the index plus one. For example, the default
						// nazo[2] of 2 is drawn as "3".
						ScreenText.TextureFont_DrawTextFontID((nazo[2]+1) + "", (int)(220 * screenRate), (int)(237 * screenRate), Globals.RGBA(1,0,1,1), fontID[2]);
						ScreenText.ACTION_EndText();
						Tv.RenderToScreen();
						
						// Input is read after the frame is shown, so any change appears on the
						// next drawn frame.
						InputEngine.GetMouseState(ref mouseX, ref mouseY, ref leftClick, ref rightClick, ref middleClick, ref mouseRoll);
						// Vertical mouse motion collects in mouseXTmp and moves the highlighted
						// row. Every 45 units of movement change the row by one, and the row is
						// clamped to 0 through 3. The sound plays only when the row can actually
						// move.
						mouseXTmp += mouseY;
						if (mouseXTmp < -45) {
							if (0 < selecting) { soundEffect(SoundKind.SELECT); }
							mouseXTmp = 0;
							selecting -= 1;
							if (selecting < 0) { selecting = 0; }
						}
						if (45 < mouseXTmp) {
							if (selecting < 3) { soundEffect(SoundKind.SELECT); }
							mouseXTmp = 0;
							selecting += 1;
							if (3 < selecting) { selecting = 3; }
						}

						// Horizontal mouse motion collects in mouseYTmp and steps the highlighted
						// row's value. It is clamped to 0 through nazo2[selecting], and the sound
						// plays only if the value is not already at that limit.
						mouseYTmp += mouseX;
						if (mouseYTmp < -45) {
							if (0 < nazo[selecting]) { soundEffect(SoundKind.SWITCH); }
							mouseYTmp = 0;
							nazo[selecting] -= 1;
							if (nazo[selecting] < 0) { nazo[selecting] = 0; }
						}
						if (45 < mouseYTmp) {
							if (nazo[selecting] < nazo2[selecting]) { soundEffect(SoundKind.SWITCH); }
							mouseYTmp = 0;
							nazo[selecting] += 1;
							if (nazo2[selecting] < nazo[selecting]) { nazo[selecting] = nazo2[selecting]; }
						}
						// ++zangai runs on every drawn frame because it is the left operand. A
						// left click therefore counts from the frame where zangai first exceeds
						// ZANGAI_MAX, the (ZANGAI_MAX+1)th frame.
						if (ZANGAI_MAX < ++zangai && leftClick != 0) {
							soundEffect(SoundKind.OK);
							settings.saveSettings(nazo);
							// level, bgmFlg and sensivity are read back through the settings
							// object after saving, not taken from nazo directly.
							if (settings[0] == 0) { level = Level.NORMAL; }
							if (settings[0] == 1) { level = Level.HARD; }
							if (settings[0] == 2) { level = Level.VERYHARD; }
							bgmFlg = settings.getBgmFlg();
							sensivity = settings.getSensivity();
							myPlane.setSensivity(sensivity);
							loop = false;
						}
						// A right click ends the loop without calling saveSettings or changing
						// level, bgmFlg or sensivity.
						if (rightClick != 0) {
							loop = false;
						}
					}
					tick += sleepTime;
				}
				// Runs on every pass, including passes that draw nothing, so the window keeps
				// responding while the loop waits.
				Application.DoEvents();
			}
			// Restores the background that the title screen uses, in place of the settings
			// background loaded above.
			Sprite.LOAD_Background("Data\\titleback.png", false);
		}

		#endregion

		#region 爆撃機が爆撃するメソッド

		/// <summary>
		/// Drops one bomb at once, with no attack or appear check and no wait, unless the bomber
		/// has crashed; it then restarts the bomber's attack timer.
		/// </summary>
		private void bombingStuka(PlaneClass.Enebomber b)
		{
			if (b.crash) return;

			bakugeki.makeBakudan(b.pos, b.rot, true);
			b.attackWait = 0;
		}

		/// <summary>
		/// Drops a bomb only for a bomber that may attack, has appeared and has not crashed.
		/// </summary>
		private void bombing(PlaneClass.Enebomber b)
		{
			if (!b.attack || !b.appear) return;
			if (b.crash) return;
			// The pre-increment makes the bomb fall on the 250th call after attackWait was last
			// reset to 0.
			if (++b.attackWait < 250) return;

			bakugeki.makeBakudan(b.pos, b.rot);
			b.attackWait = 0;
		}

		#endregion

		#region 爆発、煙表示メソッド

		/// <summary>
		/// While the player's aim line passes through this bomber, raises its speed by 0.3 on each
		/// call. It does nothing for a crashed bomber, when kogeki is set, or when myChkShotDist
		/// rejects it.
		/// </summary>
		private void myChkAim(PlaneClass.Enebomber b)
		{
			D3DVECTOR pos2;
			float dist2 = 0.0f;
			if (b.kogeki || b.crash) return;
			if (!myChkShotDist(b)) return;

			// The ray runs from the player's position to a point SHOT_DIST_MY ahead of the plane.
			pos2 = myPlane.getTmpPos(SHOT_DIST_MY);
			if (b.mesh.Collide(ref myPlane.pos, ref pos2, (CONST_TV_TESTTYPE)1, ref dist2) == true) b.speed += 0.3f;
		}

		/// <summary>
		/// Fires the bomber's turrets, one after another, at whichever target is nearest. Turrets
		/// do not fire at Normal difficulty, from a crashed bomber, or from one that has not
		/// appeared.
		/// </summary>
		private void bombShot(PlaneClass.Enebomber b)
		{
			bool shot;

			if (level == Level.NORMAL) return;
			if (b.crash || !b.appear) return;
			for (int i=0; i<b.hotoNum; i++) {
				// Once a turret's wait reaches GUN_WAIT_BASE_BOMB, it checks for a target on every
				// call. wait is reset only when the turret fires, so a turret with no target in
				// range keeps checking.
				if (++b.hoto[i].wait >= GUN_WAIT_BASE_BOMB) {
					int l = bombChkDist(b.hoto[i].pos);
					if (l != -1) {
						shot = false;
						// Every SHOT_RATE_BOMB-th firing of a turret passes shot as true; the
						// firings between pass false.
						if (++b.hoto[i].shotRate == SHOT_RATE_BOMB) {
							shot = true;
							b.hoto[i].shotRate = 0;
						}
						// -2 from bombChkDist means the player's plane is the target; any other
						// value other than -1 is an index into frPlane.
						if (l == -2) {
							myPlane.getPos();
							bombGun.makeGun(b.hoto[i].pos, myPlane.pos, shot);
							b.hoto[i].wait = 0;
						} else {
							frPlane[l].getPos();
							bombGun.makeGun(b.hoto[i].pos, frPlane[l].pos, shot);
							b.hoto[i].wait = 0;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the index of the nearest active friendly plane, -2 if the player's plane is
		/// strictly nearer, or -1 if no candidate is closer than SHOT_DIST_BOMB.
		/// </summary>
		private int bombChkDist(D3DVECTOR pos)
		{
			float min = 9999.0f;
			float dist = 0.0f;
			int point = -1;             // 見つからないと-1（するとしない）

			for (int i=0; i<frPlane.Length; i++) {
				if (!frPlane[i].flg) continue;
				dist = MathLibrary.GetDistance3D(pos.x, pos.y, pos.z, frPlane[i].pos.x, frPlane[i].pos.y, frPlane[i].pos.z);
				if (dist < min) { min = dist; point = i; }
			}
			// The player is compared last with a strict less-than, so a friendly plane at the same
			// distance keeps the target. The player's flg is not checked here.
			dist = MathLibrary.GetDistance3D(pos.x, pos.y, pos.z, myPlane.pos.x, myPlane.pos.y, myPlane.pos.z);
			if (dist < min) { min = dist; point = -2; }
			// This check also covers an empty or fully inactive frPlane. In that case min stays at
			// 9999, and the method returns -1 whenever SHOT_DIST_BOMB is not above 9999.
			if (!(min < SHOT_DIST_BOMB)) return -1;
			return point;
		}

		/// <summary>
		/// Sets off explosions on a crashed bomber every 30 calls, at random points along its body.
		/// </summary>
		private void showBombCrashExp(PlaneClass.Enebomber b)
		{
			Random r = random;
			float rand = 0.0f;
			float x = 0.0f;
			float y = 0.0f;
			if (!b.crash) return;
			if (++b.crashExpWait < 30) return;

			// Runs only when convert2D reports the bomber as on screen; the x and y it fills are
			// not used. Otherwise crashExpWait is not reset, so the bomber is retried on every
			// later call.
			if (convert2D(b.pos, ref x, ref y)) {
				// Gives an offset in the range from -size/2 up to size/2. Example: size 20 and
				// NextDouble 0.75 give 15 - 10 = 5.
				rand = (float)r.NextDouble() * b.size;
				rand -= b.size / 2;
				D3DVECTOR pos2 = b.getTmpPos(rand);
				setExp(pos2);
				b.crashExpWait = 0;
			}
		}

		/// <summary>
		/// Emits type-2 crash smoke behind a crashed bomber when its smokeWait count equals
		/// CHANNEL_MAX. It shares smokeWait with showBombSmoke, which stops counting once the
		/// bomber has crashed.
		/// </summary>
		private void showBombCrashSmoke(PlaneClass.Enebomber b)
		{
			if (!b.crash) return;
			if (++b.smokeWait == CHANNEL_MAX) {
				smokeCrash.makeSmoke(2, b.pos, b.rot);
				b.smokeWait = 0;
			}
		}

		/// <summary>
		/// Handles a bomber hitting the ground: it plays the explosion sound and shows a large
		/// blast at the bomber's position, then removes it with reinforcements.
		/// </summary>
		private void collGroundBomb(PlaneClass.Enebomber b)
		{
			soundEffect(SoundKind.EXP, b.pos);
			setLargeExp(b.pos);
			delBomb(b);
		}

		/// <summary>
		/// Removes a destroyed bomber and frees the meshes of its body and both engines. It also
		/// grants friendly reinforcements: 2 at Normal or Hard and 1 at Veryhard.
		/// </summary>
		private void delBomb(PlaneClass.Enebomber b)
		{
			b.flg = false;
			b.mesh = null;
			b.engine[0].mesh = null;
			b.engine[1].mesh = null;
			bombNum--;

			if (level == Level.NORMAL) frReinNum += 2;
			if (level == Level.HARD) frReinNum += 2;
			if (level == Level.VERYHARD) frReinNum++;
			// Caps the reinforcement count. For example, a count of FR_REIN_MAX - 1 plus 2 is cut
			// back to FR_REIN_MAX.
			if (FR_REIN_MAX < frReinNum) frReinNum = FR_REIN_MAX;
		}

		/// <summary>
		/// Removes a bomber only once its z is below the given limit. This overload clears only the
		/// body mesh and grants no reinforcements.
		/// </summary>
		private void delBomb(PlaneClass.Enebomber b, float z)
		{
			if (b.pos.z < z) {
				b.flg = false;
				b.mesh = null;
				bombNum--;
			}
		}

		/// <summary>
		/// Emits type-1 smoke from a damaged bomber every 90 calls, and only while smoke is set and
		/// it has not crashed.
		/// </summary>
		private void showBombSmoke(PlaneClass.Enebomber b)
		{
			if (!b.smoke) return;
			if (b.crash) return;
			if (++b.smokeWait == 90) {
				smoke.makeSmoke(1, b.pos);
				b.smokeWait = 0;
			}
		}

		#endregion

		#region defeatLoop

		/// <summary>
		/// Plays the defeat scene: friendly planes pull up while enemy planes keep fighting. After
		/// the click delay, either mouse button ends the scene.
		/// </summary>
		private void defeatLoop()
		{
			double tick = Environment.TickCount;
			int sleepTime = 25;
			bool loop = true;
			int zangai = 0;

			playTheme(SoundKind.DEFEAT);

			while (loop) {
				if (Environment.TickCount >= tick) {
					if (Environment.TickCount < tick + sleepTime) {
						Tv.Clear(false);

						// The player's plane is not flown here; only the camera is updated.
						myPlane.defeatCamera();

						// Friendly planes stop fighting and only run the pull-up manoeuvre and
						// smoke effects.
						for (int i=0; i<frPlane.Length; i++) {
							PlaneClass.Eneplane f = frPlane[i];
							if (!f.flg) continue;
							f.setHikiage2();
							EneplaneControlHikiage(f);
							f.Rolling();
							f.fly();
							showEneplaneSmoke(f);
						}
						for (int i=0; i<enePlane.Length; i++) {
							PlaneClass.Eneplane e = enePlane[i];
							if (!e.flg) continue;
							e.target = -1;
							// Enemy planes that are neither crashed nor spinning keep their full
							// behaviour. They check the wall first, then either avoid or steer,
							// then roll and fire. controlCenter runs even when a wall hit skips
							// the rest.
							if (! e.crash && !e.spin) {
								if (! e.chkCollWall()) {
									if (! eneAvoid(e, i)) {
										eneControl(e, i);
									}
									e.Rolling();
									eneShot(e, i);
								}
								e.controlCenter();
							} else {
								if (e.crash) e.controlCrash();
								if (e.spin) e.controlSpin();
							}
							// A spinning enemy is scored through setZangai and removed once its
							// spin counter reaches SPIN_WAIT_MAX; fly still runs for it afterwards
							// on this frame.
							if (e.spinWait == SPIN_WAIT_MAX && e.spin) {
								setZangai(e);
								delEne(e);
							}
							e.fly();
							showEneplaneSmoke(e);
							showEneCrashSmoke(e);
						}

						// Every bullet group and smoke group is still advanced, so shots fired at
						// the moment of defeat finish their flight.
						town.render();
						myGun.fly();
						frGun.fly();
						eneGun.fly();
						bombGun.fly();
						smoke.fly();
						smokeCrash.fly();


						showLargeExp();
						for (int i=0; i<expl.Length; i++) expl[i].showExplosion();
						for (int i=0; i<explMini.Length; i++) explMini[i].showExplosion();
						for (int i=0; i<fire.Length; i++) {
							fire[i].showFire();
							burn[i].showFire();
						}

						// Atmosphere and landscape are rendered before the 2D map and the text, so
						// the overlays are drawn on top of the 3D scene.
						Atmosphere.Atmosphere_Render();
						Landscape.Render(false ,true);
						Sprite.ACTION_Begin2D();
						showMap();							// マップ上機体表示
						Sprite.ACTION_End2D();
						ScreenText.ACTION_BeginText();
						showMessage();
						showStatus();						// ステータス表示
						ScreenText.ACTION_EndText();
						Tv.RenderToScreen();

						// Lets FMOD process its work once per drawn frame while the theme plays.
						FmodSystem.update();
						InputEngine.GetMouseState(ref mouseX, ref mouseY, ref leftClick, ref rightClick, ref middleClick, ref mouseRoll);
						// Post-increment: clicks count from the frame where zangai, before the
						// increment, is already above ZANGAI_MAX, the (ZANGAI_MAX+2)th drawn
						// frame.
						if (zangai++ > ZANGAI_MAX) {
							if (leftClick != 0 || rightClick != 0) {
								loop = false;
							}
						}
						// Ends any flash effect on each drawn frame.
						GraphicEffect.StopFlash();
					}
					tick += sleepTime;
				}
				Application.DoEvents();
			}
			// The theme is stopped on channel CHANNEL_MAX, where playTheme started it.
			channel[CHANNEL_MAX].stop();
		}

		#endregion

		#region victoryLoop

		/// <summary>
		/// Plays the victory scene: the player's plane flies on its own, friendly planes keep
		/// fighting, and enemy planes pull up. After the click delay, either mouse button ends the
		/// scene.
		/// </summary>
		private void victoryLoop()
		{
			double tick = Environment.TickCount;
			int sleepTime = 25;
			bool loop = true;
			int zangai = 0;

			playTheme(SoundKind.VICTORY);

			// Switches the camera mode before the first frame; the player's camera input is not
			// read in this loop.
			myPlane.cameraMode = 2;

			while (loop) {
				if (Environment.TickCount >= tick) {
					if (Environment.TickCount < tick + sleepTime) {
						Tv.Clear(false);

						// The player's own position is given as the steering target, so the plane
						// keeps flying without input. It is still kept off the walls.
						myPlane.Control(myPlane.pos);
						myPlane.chkCollWall();
						myPlane.Rolling();
						myPlane.fly();

						// Friendly planes keep their full fighting behaviour. A spinning one is
						// scored through setZangai and removed with delFr once its spin counter
						// reaches SPIN_WAIT_MAX.
						for (int i=0; i<frPlane.Length; i++) {
							PlaneClass.Eneplane f = frPlane[i];
							if (!f.flg) continue;
							f.target = -1;
							if (! f.spin) {
								if (! f.chkCollWall()) {
									if (!frAvoid(f, i)) {
										frControl(f, i);
									}
									f.Rolling();
									frShot(f, i);
								}
								f.controlCenter();
							} else {
								f.controlSpin();
							}
							if (f.spinWait == SPIN_WAIT_MAX && f.spin) {
								setZangai(f);
								delFr(f);
							}
							f.fly();
						}
						// Enemy planes break off with the setHikiage pull-up; only their smoke
						// effects continue.
						for (int i=0; i<enePlane.Length; i++) {
							PlaneClass.Eneplane e = enePlane[i];
							if (!e.flg) continue;
							e.setHikiage();
							EneplaneControlHikiage(e);
							e.Rolling();
							e.fly();
							showEneplaneSmoke(e);
							showEneCrashSmoke(e);
						}

						town.render();
						// Only the friendly bullets and the smoke move here. Other bullets fired
						// before victory are no longer advanced.
						frGun.fly();
						smoke.fly();
						smokeCrash.fly();

						showLargeExp();
						for (int i=0; i<expl.Length; i++) expl[i].showExplosion();
						for (int i=0; i<explMini.Length; i++) explMini[i].showExplosion();
						for (int i=0; i<fire.Length; i++) {
							fire[i].showFire();
							burn[i].showFire();
						}

						Atmosphere.Atmosphere_Render();
						Landscape.Render(false ,true);
						Sprite.ACTION_Begin2D();
						showMap();							// マップ上機体表示
						Sprite.ACTION_End2D();
						ScreenText.ACTION_BeginText();
						showMessage();
						showStatus();						// ステータス表示
						ScreenText.ACTION_EndText();
						Tv.RenderToScreen();

						FmodSystem.update();
						InputEngine.GetMouseState(ref mouseX, ref mouseY, ref leftClick, ref rightClick, ref middleClick, ref mouseRoll);
						// Uses the same post-increment click delay as defeatLoop: clicks count
						// from the (ZANGAI_MAX+2)th drawn frame.
						if (zangai++ > ZANGAI_MAX) {
							if (leftClick != 0 || rightClick != 0) {
								loop = false;
							}
						}
						

						GraphicEffect.StopFlash();
					}
					tick += sleepTime;
				}
				Application.DoEvents();
			}
			channel[CHANNEL_MAX].stop();
		}

		#endregion
		
	}
}
