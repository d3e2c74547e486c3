/*
 * Gameplay helpers for the main form: player firing and bomber collision, a staged wave script per
 * difficulty, per-difficulty plane tables, FMOD sound and background music, a ring buffer of wreck
 * debris, friendly spawning and reinforcement, a demo sequence, pause, scoring and teardown. The
 * planeData table is the shared hub: setValue and setDemo2Value write it, and postFr and
 * postZangai read it when spawning. The loops in Result_Loop, Demo2_Loop and pause all use the
 * same fixed-step timing and call Application.DoEvents so the window stays responsive.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DxVBLibA;
using TrueVision3D;
using BaseData;
using PlaneClass;
using FMOD;

namespace Flight
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Fires only when Z or the left button is down and shotWait has grown past
		/// GUN_WAIT_BASE_MY. The bullet starts from myPlane's getTmpPos(10) along myPlane.rot,
		/// while the cooldown that is reset is the one on p. Returns true only when a shot was
		/// made.
		/// </summary>
		bool myShot(PlaneClass.Myplane p)
		{
			if ((InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_Z) || leftClick != 0) &&
				GUN_WAIT_BASE_MY < p.shotWait) {
				soundEffect(SoundKind.SHOT);
				D3DVECTOR tmp = myPlane.getTmpPos(10.0f);
				myGun.makeGun(tmp, myPlane.rot);
				p.shotWait = 0;
				myShotNum++;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Tests the segment between myPlane's getTmpPos(14) and getTmpPos(18) against the bomber
		/// mesh. A bomber already marked crash never counts as hit.
		/// </summary>
		bool myChkCollBomb(Enebomber b)
		{
			if (b.crash) {
				return false;
			}
			D3DVECTOR tmp = myPlane.getTmpPos(14.0f);
			D3DVECTOR tmp1 = myPlane.getTmpPos(18.0f);
			// Collide writes into this through its ref parameter; the result is not used here.
			float toi = 0;
			if (b.mesh.Collide(ref tmp, ref tmp1, CONST_TV_TESTTYPE.TV_COLLISION|CONST_TV_TESTTYPE.TV_CLOSEST, ref toi)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Per-tick wave script for stage 1, driven by the shared process counter. Case 0 runs once
		/// to set reinforcement limits and post the first wave. Cases 1 to 3 each wait until eneNum
		/// falls below a threshold, post the next wave and advance. Case 4 waits for eneNum under 5
		/// with no bombers left. A level not listed does nothing.
		/// </summary>
		void chkStage1(Level l)
		{
			switch (l) {
			case Level.NORMAL:
				switch (process) {
				case 0:
					// Reinforcement budget for the stage; frReinRate 0 means frReinforce only
					// sends kind 1 planes.
					frReinNum = ENE_MAX;
					frReinBase = CHANNEL_MAX;
					frReinRate = 0;
					eneMeAllNum = 0;
					stageWait = 400;
					postEneWave110(1000.0f, 2000.0f);
					process = 1;
					break;
				case 1:
					if (eneNum < 8) {
						postEneWave110b(1000.0f, VIEW_DIST_MAX);
						process = 2;
					}
					break;
				case 2:
					if (eneNum < 8) {
						postEneWave110(1000.0f, VIEW_DIST_MAX);
						// The only bomber wave of the stage goes out together with the third
						// fighter wave.
						postBombWave(4, false, 1000.0f, 270.0f, 2400.0f);
						process = 3;
					}
					break;
				case 3:
					if (eneNum < 8) {
						postEneWave110b(1000.0f, VIEW_DIST_MAX);
						process = 4;
					}
					break;
				case 4:
					// Ends the stage: heals every plane, moves to stage 2 and resets process to 0
					// so stage 2's script starts from its setup case.
					if (eneNum < 5 && bombNum == 0) {
						recover();
						stage = 2;
						process = 0;
						stageWait = 400;
					}
					break;
				}
				break;
			case Level.HARD:
				switch (process) {
				case 0:
					frReinNum = ENE_MAX;
					frReinBase = CHANNEL_MAX;
					frReinRate = 0;
					eneMeAllNum = 0;
					stageWait = 400;
					postEneWave110(1000.0f, 2000.0f);
					process = 1;
					break;
				case 1:
					// HARD differs from NORMAL only in waiting on ZANGAI_MAX instead of 8 at steps
					// 1 and 3.
					if (eneNum < ZANGAI_MAX) {
						postEneWave110b(1000.0f, VIEW_DIST_MAX);
						process = 2;
					}
					break;
				case 2:
					if (eneNum < 8) {
						postEneWave110(1000.0f, VIEW_DIST_MAX);
						postBombWave(4, false, 1000.0f, 270.0f, 2400.0f);
						process = 3;
					}
					break;
				case 3:
					if (eneNum < ZANGAI_MAX) {
						postEneWave110b(1000.0f, VIEW_DIST_MAX);
						process = 4;
					}
					break;
				case 4:
					if (eneNum < 5 && bombNum == 0) {
						recover();
						stage = 2;
						process = 0;
						stageWait = 400;
					}
					break;
				}
				break;
			case Level.VERYHARD:
				switch (process) {
				case 0:
					// VERYHARD also caps reinforcements at 32 and sets eneMeAllNum to 1.
					frReinNum = 32;
					frReinBase = CHANNEL_MAX;
					frReinRate = 0;
					eneMeAllNum = 1;
					stageWait = 400;
					postEneWave110(1000.0f, 2000.0f);
					process = 1;
					break;
				case 1:
					if (eneNum < ZANGAI_MAX) {
						postEneWave110b(1000.0f, VIEW_DIST_MAX);
						process = 2;
					}
					break;
				case 2:
					if (eneNum < 8) {
						postEneWave110(1000.0f, VIEW_DIST_MAX);
						postBombWave(4, false, 1000.0f, 270.0f, 2400.0f);
						process = 3;
					}
					break;
				case 3:
					if (eneNum < ZANGAI_MAX) {
						postEneWave110b(1000.0f, VIEW_DIST_MAX);
						process = 4;
					}
					break;
				case 4:
					if (eneNum < 5 && bombNum == 0) {
						recover();
						stage = 2;
						process = 0;
						stageWait = 400;
					}
					break;
				}
				break;
			}
		}

		/// <summary>
		/// Shows a cleared frame each tick, keeps FMOD updating and lets Space or a right click
		/// (only on frames where frame % 4 is 0) flip cameraMode between 0 and 1.
		/// </summary>
		public void Result_Loop()
		{
			int tkold = Environment.TickCount;
			const float timespan = (1.0f/FPS)*1000.0f;
			bool exitloop = true;
			while (exitloop) {
				// Fixed-step timing. Nothing runs until TickCount reaches tkold. Work runs only if
				// the tick lands inside the current window. tkold always advances by one step, so
				// a late loop skips work until it has caught up. If FPS were 60, the step would be
				// 16 ms after the int cast.
				if (Environment.TickCount >= tkold) {
					if (Environment.TickCount < tkold+timespan) {
						Tv.Clear();
						Tv.RenderToScreen();
						FmodSystem.update();

						InputEngine.GetMouseState(ref mouseX, ref mouseY, ref leftClick, ref rightClick, ref middleClick, ref mouseRoll);
						if (InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_SPACE) || 
							(rightClick != 0 && frame % 4 == 0)) {
							myPlane.cameraMode = 1-myPlane.cameraMode;
						}
					}
					tkold += (int)timespan;
				}
				Application.DoEvents();
			}
		}

		/// <summary>
		/// Drops the engine references first, then, only when disposing with a container present,
		/// frees each non-null sound and music object, then closes and releases the FMOD system in
		/// that order. Every FMOD result goes through fmodError.
		/// </summary>
		protected override void Dispose(System.Boolean disposing)
		{
			LightEngine = null;
			ScreenText = null;
			Sprite = null;
			MaterialFactory = null;
			TextureFactory = null;
			InputEngine = null;
			MathLibrary = null;
			GraphicEffect = null;
			Landscape = null;
			Atmosphere = null;
			Scene = null;
			Globals = null;
			Tv = null;
			if (disposing && components != null) {
				RESULT a;
				for (int i = 0; i < sound.Length; i++) {
					if (sound[i] != null) {
						a = sound[i].release();
						fmodError(a);
					}
				}
				for (int i = 0; i < bgm.Length; i++) {
					if (bgm[i] != null) {
						a = bgm[i].release();
						fmodError(a);
					}
				}
				if (FmodSystem != null) {
					a = FmodSystem.close();
					fmodError(a);
					a = FmodSystem.release();
					fmodError(a);
				}
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード 

		/// <summary>
		/// Designer layout: a borderless 700x500 window centred on screen with a black 640x480
		/// picture box at the origin, IME disabled and MainForm_Load hooked to Load.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Black;
			this.pictureBox1.InitialImage = null;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(640, 480);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(700, 500);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "英国本土航空戦";
			this.Load += new System.EventHandler(this.MainForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Loads the difficulty table into planeData. Indices 0 and 1 are friendly fighters, 2 and
		/// 3 are enemy fighters, and 4 to 6 are bombers. It must run again after setDemo2Value,
		/// because the demo overwrites entries 2 and 5.
		/// </summary>
		private void setValue(Level l)
		{
			switch (l) {
			case Level.NORMAL:
				// FR_REIN_WAIT_BASE sets how many frReinforce calls pass between friendly spawns.
				// TOWN_DAMAGE_MAX is passed to town.put.
				FR_REIN_WAIT_BASE = 800;
				TOWN_DAMAGE_MAX = 180;
				// 味方機
				// Fighter 0
				planeData[0].Name = "ｽﾋﾟｯﾄﾌｧｲｱ";
				// Armor and the zangaiModel indices are read by postFr and postZangai.
				// zangaiModel0/1 of kind 0 are replaced by skin in postZangai.
				planeData[0].Armor = 8;
				planeData[0].ArmorSmoke = 1;
				planeData[0].Speed = 1.8f;
				planeData[0].YokoSpeed = 0.03f;
				planeData[0].Engine = false;
				planeData[0].zangaiModel0 = 0;
				planeData[0].zangaiModel1 = 1;
				planeData[0].zangaiModel2 = 11;

				// Fighter 1
				planeData[1].Name = "ﾊﾘｹｰﾝ";
				planeData[1].Armor = 8;
				planeData[1].ArmorSmoke = 1;
				planeData[1].Speed = 1.7f;
				planeData[1].YokoSpeed = 0.02f;
				planeData[1].Engine = false;
				planeData[1].zangaiModel0 = 6;
				planeData[1].zangaiModel1 = 7;
				planeData[1].zangaiModel2 = 12;

				// 敵機
				// Fighter 0
				planeData[2].Name = "Bf-109";
				planeData[2].Armor = 3;
				planeData[2].ArmorSmoke = 1;
				planeData[2].Speed = 1.7f;
				planeData[2].YokoSpeed = 0.02f;
				planeData[2].zangaiModel0 = 8;
				planeData[2].zangaiModel1 = 9;
				planeData[2].zangaiModel2 = 10;
				planeData[2].Engine = false;

				// Fighter 1
				planeData[3].Name = "Bf-110";
				planeData[3].Armor = 4;
				planeData[3].ArmorSmoke = 1;
				planeData[3].Speed = 1.6f;
				planeData[3].YokoSpeed = 0.02f;
				planeData[3].Engine = true;
				planeData[3].EngineModel = 7;
				planeData[3].Ex = 8.0f;

				// Bomber 0
				planeData[4].Name = "Ju-87";
				planeData[4].Armor = 5;
				planeData[4].ArmorSmoke = 2;
				planeData[4].Speed = 0.3f;
				planeData[4].Size = 40.0f;
				// HotoNum gives how many of the x/y/z slots below are filled: one here, two for
				// the other bombers.
				planeData[4].HotoNum = 1;
				planeData[4].x[0] = 0.0f;
				planeData[4].y[0] = 2.0f;
				planeData[4].z[0] = 3.0f;
				planeData[4].Engine = false;

				// Bomber 1
				planeData[5].Name = "He-111";
				planeData[5].Armor = 6;
				planeData[5].ArmorSmoke = 2;
				planeData[5].Speed = 0.3f;
				planeData[5].Size = 60.0f;
				planeData[5].HotoNum = 2;
				planeData[5].x[0] = 0.0f;
				planeData[5].y[0] = 5.0f;
				planeData[5].z[0] = -5.0f;
				planeData[5].x[1] = 0.0f;
				planeData[5].y[1] = -5.0f;
				planeData[5].z[1] = 4.0f;
				planeData[5].Engine = true;
				planeData[5].EngineModel = 8;
				planeData[5].Ex = 15.0f;

				// Bomber 2
				planeData[6].Name = "Ju-88";
				planeData[6].Armor = 7;
				planeData[6].ArmorSmoke = 2;
				planeData[6].Speed = 0.4f;
				planeData[6].Size = 60.0f;
				planeData[6].HotoNum = 2;
				planeData[6].x[1] = 0.0f;
				planeData[6].y[1] = 4.0f;
				planeData[6].z[1] = -15.0f;
				planeData[6].x[0] = 0.0f;
				planeData[6].y[0] = -4.0f;
				planeData[6].z[0] = -18.0f;
				planeData[6].Engine = true;
				planeData[6].EngineModel = 9;
				planeData[6].Ex = 15.0f;
				break;
			case Level.HARD:
				// Same as NORMAL except TOWN_DAMAGE_MAX 110, a faster enemy fighter at index 2 and
				// one more armor on bombers 4 to 6.
				FR_REIN_WAIT_BASE = 800;
				TOWN_DAMAGE_MAX = 110;
				// 味方機
				// Fighter 0
				planeData[0].Name = "ｽﾋﾟｯﾄﾌｧｲｱ";
				planeData[0].Armor = 8;
				planeData[0].ArmorSmoke = 1;
				planeData[0].Speed = 1.8f;
				planeData[0].YokoSpeed = 0.03f;
				planeData[0].Engine = false;
				planeData[0].zangaiModel0 = 0;
				planeData[0].zangaiModel1 = 1;
				planeData[0].zangaiModel2 = 11;

				// Fighter 1
				planeData[1].Name = "ﾊﾘｹｰﾝ";
				planeData[1].Armor = 8;
				planeData[1].ArmorSmoke = 1;
				planeData[1].Speed = 1.7f;
				planeData[1].YokoSpeed = 0.02f;
				planeData[1].Engine = false;
				planeData[1].zangaiModel0 = 6;
				planeData[1].zangaiModel1 = 7;
				planeData[1].zangaiModel2 = 12;

				// 敵機
				// Fighter 0
				planeData[2].Name = "Bf-109";
				planeData[2].Armor = 3;
				planeData[2].ArmorSmoke = 1;
				planeData[2].Speed = 1.8f;
				planeData[2].YokoSpeed = 0.025f;
				planeData[2].Engine = false;
				planeData[2].zangaiModel0 = 8;
				planeData[2].zangaiModel1 = 9;
				planeData[2].zangaiModel2 = 10;

				// Fighter 1
				planeData[3].Name = "Bf-110";
				planeData[3].Armor = 4;
				planeData[3].ArmorSmoke = 1;
				planeData[3].Speed = 1.6f;
				planeData[3].YokoSpeed = 0.02f;
				planeData[3].Engine = true;
				planeData[3].EngineModel = 7;
				planeData[3].Ex = 8.0f;

				// Bomber 0
				planeData[4].Name = "Ju-87";
				planeData[4].Armor = 6;
				planeData[4].ArmorSmoke = 2;
				planeData[4].Speed = 0.3f;
				planeData[4].Size = 40.0f;
				planeData[4].HotoNum = 1;
				planeData[4].x[0] = 0.0f;
				planeData[4].y[0] = 2.0f;
				planeData[4].z[0] = 3.0f;
				planeData[4].Engine = false;

				// Bomber 1
				planeData[5].Name = "He-111";
				planeData[5].Armor = 7;
				planeData[5].ArmorSmoke = 2;
				planeData[5].Speed = 0.3f;
				planeData[5].Size = 60.0f;
				planeData[5].HotoNum = 2;
				planeData[5].x[0] = 0.0f;
				planeData[5].y[0] = 5.0f;
				planeData[5].z[0] = -5.0f;
				planeData[5].x[1] = 0.0f;
				planeData[5].y[1] = -5.0f;
				planeData[5].z[1] = 4.0f;
				planeData[5].Engine = true;
				planeData[5].EngineModel = 8;
				planeData[5].Ex = 15.0f;

				// Bomber 2
				planeData[6].Name = "Ju-88";
				planeData[6].Armor = 8;
				planeData[6].ArmorSmoke = 2;
				planeData[6].Speed = 0.4f;
				planeData[6].Size = 60.0f;
				planeData[6].HotoNum = 2;
				planeData[6].x[1] = 0.0f;
				planeData[6].y[1] = 4.0f;
				planeData[6].z[1] = -15.0f;
				planeData[6].x[0] = 0.0f;
				planeData[6].y[0] = -4.0f;
				planeData[6].z[0] = -18.0f;
				planeData[6].Engine = true;
				planeData[6].EngineModel = 9;
				planeData[6].Ex = 15.0f;
				break;
			case Level.VERYHARD:
				// Longer reinforcement wait (1000), TOWN_DAMAGE_MAX 50 and the index 2 fighter
				// turning at 0.03. The bomber values match HARD.
				FR_REIN_WAIT_BASE = 1000;
				TOWN_DAMAGE_MAX = 50;
				// 味方機
				// Fighter 0
				planeData[0].Name = "ｽﾋﾟｯﾄﾌｧｲｱ";
				planeData[0].Armor = 8;
				planeData[0].ArmorSmoke = 1;
				planeData[0].Speed = 1.8f;
				planeData[0].YokoSpeed = 0.03f;
				planeData[0].Engine = false;
				planeData[0].zangaiModel0 = 0;
				planeData[0].zangaiModel1 = 1;
				planeData[0].zangaiModel2 = 11;

				// Fighter 1
				planeData[1].Name = "ﾊﾘｹｰﾝ";
				planeData[1].Armor = 8;
				planeData[1].ArmorSmoke = 1;
				planeData[1].Speed = 1.7f;
				planeData[1].YokoSpeed = 0.02f;
				planeData[1].Engine = false;
				planeData[1].zangaiModel0 = 6;
				planeData[1].zangaiModel1 = 7;
				planeData[1].zangaiModel2 = 12;

				// 敵機
				// Fighter 0
				planeData[2].Name = "Bf-109";
				planeData[2].Armor = 3;
				planeData[2].ArmorSmoke = 1;
				planeData[2].Speed = 1.8f;
				planeData[2].YokoSpeed = 0.03f;
				planeData[2].Engine = false;
				planeData[2].zangaiModel0 = 8;
				planeData[2].zangaiModel1 = 9;
				planeData[2].zangaiModel2 = 10;

				// Fighter 1
				planeData[3].Name = "Bf-110";
				planeData[3].Armor = 4;
				planeData[3].ArmorSmoke = 1;
				planeData[3].Speed = 1.6f;
				planeData[3].YokoSpeed = 0.02f;
				planeData[3].Engine = true;
				planeData[3].EngineModel = 7;
				planeData[3].Ex = 8.0f;

				// Bomber 0
				planeData[4].Name = "Ju-87";
				planeData[4].Armor = 6;
				planeData[4].ArmorSmoke = 2;
				planeData[4].Speed = 0.3f;
				planeData[4].Size = 40.0f;
				planeData[4].HotoNum = 1;
				planeData[4].x[0] = 0.0f;
				planeData[4].y[0] = 2.0f;
				planeData[4].z[0] = 3.0f;
				planeData[4].Engine = false;

				// Bomber 1
				planeData[5].Name = "He-111";
				planeData[5].Armor = 7;
				planeData[5].ArmorSmoke = 2;
				planeData[5].Speed = 0.3f;
				planeData[5].Size = 60.0f;
				planeData[5].HotoNum = 2;
				planeData[5].x[0] = 0.0f;
				planeData[5].y[0] = 5.0f;
				planeData[5].z[0] = -5.0f;
				planeData[5].x[1] = 0.0f;
				planeData[5].y[1] = -5.0f;
				planeData[5].z[1] = 4.0f;
				planeData[5].Engine = true;
				planeData[5].EngineModel = 8;
				planeData[5].Ex = 15.0f;

				// Bomber 2
				planeData[6].Name = "Ju-88";
				planeData[6].Armor = 8;
				planeData[6].ArmorSmoke = 2;
				planeData[6].Speed = 0.4f;
				planeData[6].Size = 60.0f;
				planeData[6].HotoNum = 2;
				planeData[6].x[1] = 0.0f;
				planeData[6].y[1] = 4.0f;
				planeData[6].z[1] = -15.0f;
				planeData[6].x[0] = 0.0f;
				planeData[6].y[0] = -4.0f;
				planeData[6].z[0] = -18.0f;
				planeData[6].Engine = true;
				planeData[6].EngineModel = 9;
				planeData[6].Ex = 15.0f;
				break;
			}
		}

		/// <summary>
		/// Exchanges the two references held by the callers' variables.
		/// </summary>
		void swap(ref FMOD.Sound a, ref FMOD.Sound b)
		{
			FMOD.Sound t;
			t = a;
			a = b;
			b = t;
		}

		/// <summary>
		/// Plays on the slot channel[CHANNEL_MAX], kept apart from the effect channels. Demo2_Loop
		/// stops the theme through that same slot.
		/// </summary>
		void playTheme(SoundKind s)
		{
			FmodSystem.playSound(CHANNELINDEX.FREE, 
				sound[(int)s], false, ref channel[CHANNEL_MAX]);
			FmodSystem.update();
		}

		/// <summary>
		/// Chains music tracks when called repeatedly. It returns at once if music is off or the
		/// current track is still playing; otherwise it starts bgm[bgmIndex] and advances the index
		/// with wraparound. With three tracks the order is 0, 1, 2, 0.
		/// </summary>
		void playBGM()
		{
			bool ok = false;
			if (bgmFlg == false) {
				return;
			}
			bgmChannel.isPlaying(ref ok);
			if (ok == true) {
				return;
			}
			FmodSystem.playSound(CHANNELINDEX.FREE, 
				bgm[bgmIndex], false, ref bgmChannel);
			bgmIndex++;
			if (bgmIndex == bgm.Length) {
				bgmIndex = 0;
			}
		}

		/// <summary>
		/// Only an enemy that convert2D can place on screen gets the sound, explosion and debris;
		/// off-screen kills leave no wreck.
		/// </summary>
		void setZangai(Eneplane p)
		{
			float cx = 0;
			float cy = 0;
			if (convert2D(p.pos, ref cx, ref cy)) {  // 画面（正面）に残骸を描く
				soundEffect(SoundKind.EXP, p.pos);
				setExp(p.pos);
				postZangai(p.kind, p.skin, 
					p.speed, p.pos.x, p.pos.y, p.pos.z, p.rot.x, p.rot.y, p.rot.z);
			}
		}

		/// <summary>
		/// The player's wreck is always made, with the explosion placed at getTmpPos(25) and skin
		/// 0.
		/// </summary>
		void setZangai(Myplane p)
		{
			soundEffect(SoundKind.EXP);
			D3DVECTOR tmp = myPlane.getTmpPos(25.0f);
			setExp(tmp);
			postZangai(p.kind, 0, p.speed, p.pos.x, p.pos.y, p.pos.z, p.rot.x, p.rot.y, p.rot.z);
		}

		/// <summary>
		/// Builds three debris pieces from the kind's zangaiModel indices. zangai is a ring of
		/// ZANGAI_MAX slots, so a new wreck overwrites the oldest one once all slots have been
		/// used.
		/// </summary>
		void postZangai(int kind, int skin, float speed, float x, 
			float y, float z, float rx, float ry, float rz)
		{
			int m0 = planeData[kind].zangaiModel0;
			int m1 = planeData[kind].zangaiModel1;
			int m2 = planeData[kind].zangaiModel2;
			// Kind 0 swaps the first two debris models to match the skin: skin 1 uses 2 and 3,
			// skin 2 uses 4 and 5. The third piece stays as in the table.
			if (kind == 0) {  // 味方戦闘機
				if (skin == 1) {
					m0 = 2;
					m1 = 3;
				}
				if (skin == 2) {
					m0 = 4;
					m1 = 5;
				}
			}
			// The slot index in each Duplicate name keeps copies distinct per slot.
			zangai[zangaiIndex].init(zangaiModel[m0].Duplicate("Zangai0" + zangaiIndex), 
				zangaiModel[m1].Duplicate("Zangai1" + zangaiIndex), 
				zangaiModel[m2].Duplicate("Zangai2" + zangaiIndex), 
				speed, x, y, z, rx, ry, rz);
			zangaiIndex++;
			if (zangaiIndex == ZANGAI_MAX) {
				zangaiIndex = 0;
			}
		}

		/// <summary>
		/// Each threshold grants one life at most once, tracked in lifeUp. A score that jumps past
		/// several thresholds in one call earns them all: going from 29000 to 105000 gives two
		/// lives.
		/// </summary>
		void chkLifeUp()
		{
			if (score >= 30000 && lifeUp[0] == false) {
				soundEffect(SoundKind.ONEUP);
				myPlane.life++;
				lifeUp[0] = true;
			}
			if (score >= 100000 && lifeUp[1] == false) {
				soundEffect(SoundKind.ONEUP);
				myPlane.life++;
				lifeUp[1] = true;
			}
			if (score >= 200000 && lifeUp[2] == false) {
				soundEffect(SoundKind.ONEUP);
				myPlane.life++;
				lifeUp[2] = true;
			}
		}

		/// <summary>
		/// Restores the player and every friendly slot, used between stages.
		/// </summary>
		void recover()
		{
			myPlane.recover();
			for (int i = 0; i < frPlane.Length; i++) {
				frPlane[i].recover();
			}
		}

		/// <summary>
		/// Posts seven four-plane formations of kind 1, so 28 spawns, at z 100. WALL_Y_MIN also
		/// serves as the x offset for the side formations. Spawns beyond the free friendly slots
		/// are dropped by postFr.
		/// </summary>
		void FrWave(float x)
		{
			postFrFormation(1, x, WALL_Y_MAX, 100.0f, 0, 0, 0);
			postFrFormation(1, x, WALL_Y_MIN+30.0f, 100.0f, 0, 0, 0);
			postFrFormation(1, x, WALL_Y_MIN+80.0f, 100.0f, 0, 0, 0);
			postFrFormation(1, x + WALL_Y_MIN, WALL_Y_MIN+60.0f, 100.0f, 0, 0, 0);
			postFrFormation(1, x + WALL_Y_MIN, WALL_Y_MIN+110.0f, 100.0f, 0, 0, 0);
			postFrFormation(1, x - WALL_Y_MIN, WALL_Y_MIN+60.0f, 100.0f, 0, 0, 0);
			postFrFormation(1, x - WALL_Y_MIN, WALL_Y_MIN+110.0f, 100.0f, 0, 0, 0);
		}

		/// <summary>
		/// Called every tick. Once the wait counter reaches FR_REIN_WAIT_BASE, it spawns one
		/// friendly if budget remains (frReinNum) and fewer than frReinBase are active. The counter
		/// is reset only after a spawn, so a blocked spawn goes out on the first tick it becomes
		/// allowed.
		/// </summary>
		void frReinforce()
		{
			Random rand = random;
			int kind = 0;
			int skin = 0;
			
			frReinWait++;
			if (frReinWait < FR_REIN_WAIT_BASE) {  // 規定ウエイト以内はリターン
				return;
			}
			if (frReinNum == 0) {
				return;
			}
			if (frNum >= frReinBase) {
				return;
			}
			// Next(10) gives 0 to 9, so frReinRate is the chance in tenths of kind 0: 0 never
			// picks it and 10 always does.
			kind = (rand.Next(10) < frReinRate) ?0: 1;
			skin = rand.Next(3);
			postFr(kind, skin,   1000.0f, 300.0f, -300.0f,   0, 0, 0);
			frReinNum--;
			frReinWait = 0;
		}

		/// <summary>
		/// Four planes in a shallow V: an inner pair at x plus or minus 20 on the given point, and
		/// an outer pair at plus or minus 60 sitting 7 lower and 13 further back in z.
		/// </summary>
		void postFrFormation(int kind, float x, float y, float z, 
			float rx, float ry, float rz)
		{
			postFr(kind, 0, x-60.0f, y-7.0f, z-13.0f, rx, ry, rz);
			postFr(kind, 0, x-20.0f, y, z, rx, ry, rz);
			postFr(kind, 0, x+20.0f, y, z, rx, ry, rz);
			postFr(kind, 0, x+60.0f, y-7.0f, z-13.0f, rx, ry, rz);
		}

		/// <summary>
		/// Takes the first slot whose flg is false. If none is free, nothing spawns and frNum is
		/// unchanged.
		/// </summary>
		void postFr(int kind, int skin, float x, float y, float z, 
			float rx, float ry, float rz)
		{
			int m = kind;
			for (int i = 0; i < frPlane.Length; i++) {
				if (frPlane[i].flg == false) {
					// Kind 0 uses model 10 or 11 for skins 1 and 2; every other case uses
					// model[kind].
					if (kind == 0) {
						if (skin == 1) {
							m = 10;
						}
						if (skin == 2) {
							m = 11;
						}
					}
					frPlane[i].init(model[m].
						Duplicate("Frplane" + i), 
						kind, skin, 
						planeData[kind].Armor, 
						planeData[kind].ArmorSmoke, 
						planeData[kind].Speed, 
						planeData[kind].YokoSpeed, 
						planeData[kind].Name, 
						x,  y,  z,   rx, ry, rz, 
						planeData[kind].Engine, 
						model[planeData[kind].EngineModel].
						Duplicate("Frplaneengine0" + i), 
						model[planeData[kind].EngineModel].
						Duplicate("Frplaneengine1" + i), 
						planeData[kind].Ex);
					frNum++;
					break;
				}
			}
		}

		/// <summary>
		/// Demo sequence: music switches to the theme, the demo plane values load before initDemo2
		/// posts waves that read them, and up to 750 frames of enemy flight are shown with no
		/// collisions. A click ends it early.
		/// </summary>
		void Demo2_Loop()
		{
			TVCamera cam = new TVCameraClass();
			int tkold = Environment.TickCount;
			const float timespan = (1.0f/FPS)*1000.0f;
			int demoCount = 0;
			bgmChannel.stop();
			playTheme(SoundKind.DEMO);
			setDemo2Value();
			initDemo2();
			cam.SetPosition(900.0f, WALL_Y_MIN, 1500.0f);
			cam.SetRotation(0.0f, (float)Math.PI, 0);
			GraphicEffect.FadeIn(1000.0f);
			while (demoCount < 750) {
				if (Environment.TickCount >= tkold) {
					if (Environment.TickCount < tkold+timespan) {  // execute every 1/FPS sec
						Tv.Clear();
						for (int i = 0; i < enePlane.Length; i++) {
							if (enePlane[i].flg == true) {
								enePlane[i].fly();
							}
						}
						for (int i = 0; i < eneBomber.Length; i++) {
							if (eneBomber[i].flg == true) {
								eneBomber[i].fly();
							}
						}
						demoCount++;
						town.render();
						Atmosphere.Atmosphere_Render();
						Landscape.Render(false, false);
						Tv.RenderToScreen();
						
						InputEngine.GetMouseState(ref mouseX, ref mouseY, ref leftClick, ref rightClick, ref middleClick, ref mouseRoll);
						if (leftClick != 0 || rightClick != 0) {
							break;
						}
					}
					tkold += (int)timespan;
				}
				Application.DoEvents();
			}
			// Cleanup: stops the theme, deactivates all enemies, zeroes the counters and reloads
			// the level's plane table that setDemo2Value overwrote.
			channel[CHANNEL_MAX].stop();
			for (int i = 0; i < enePlane.Length; i++) {
				enePlane[i].flg = false;
			}
			for (int i = 0; i < eneBomber.Length; i++) {
				eneBomber[i].flg = false;
			}
			eneNum = eneMeNum = 0;
			bombNum = 0;
			setValue(level);
		}

		/// <summary>
		/// Sets up the daytime town scene and posts one fighter wave and one bomber wave. Only
		/// enemy fighters are cleared here; Demo2_Loop clears bombers afterwards.
		/// </summary>
		void initDemo2()
		{
			Globals.SetDefautRenderForLandscape();
			Landscape = LandscapeTown;
			Atmosphere.SkyBox_SetTexture(Globals.GetTex("SkyFront"), Globals.GetTex("SkyBack"), Globals.GetTex("SkyLeft"), 
				Globals.GetTex("SkyRight"), Globals.GetTex("SkyTop"), -1);
			LightEngine.set_EnableLight(LightEngine.GetLightIndexByName("sunset"), false);
			LightEngine.set_EnableLight(LightEngine.GetLightIndexByName("daylight"), true);
			town.put(TOWN_DAMAGE_MAX);
			for (int i = 0; i < enePlane.Length; i++) {
				enePlane[i].flg = false;
			}
			postEneWave109(900.0f, 1500.0f);
			postBombWave(5, false, 900.0f, 230.0f, 1700.0f);
		}

		/// <summary>
		/// Demo-only values for the index 2 fighter and the index 5 bomber, both at speed 1.0.
		/// Other fields of those entries keep whatever was set before.
		/// </summary>
		void setDemo2Value()
		{
			planeData[2].Name = "Bf-109";
			planeData[2].Armor = 3;
			planeData[2].ArmorSmoke = 1;
			planeData[2].Speed = 1.0f;
			planeData[2].YokoSpeed = 0.03f;
			planeData[2].Engine = false;
			planeData[2].zangaiModel0 = 8;
			planeData[2].zangaiModel1 = 9;

			// Bomber 1
			planeData[5].Name = "He-111";
			planeData[5].Armor = 8;
			planeData[5].ArmorSmoke = 2;
			planeData[5].Speed = 1.0f;
			planeData[5].Size = 60.0f;
			planeData[5].HotoNum = 2;
			planeData[5].x[0] = 0.0f;
			planeData[5].y[0] = 5.0f;
			planeData[5].z[0] = -5.0f;
			planeData[5].x[1] = 0.0f;
			planeData[5].y[1] = -5.0f;
			planeData[5].z[1] = 4.0f;
			planeData[5].Engine = true;
			planeData[5].EngineModel = 8;
			planeData[5].Ex = 15.0f;
		}

		/// <summary>
		/// Blocks with no rendering, polling input each tick. Tab ends it only after more than
		/// ZANGAI_MAX ticks, so a Tab already held on entry cannot end it at once.
		/// </summary>
		void pause()
		{
			int tkold = Environment.TickCount;
			const float timespan = (1.0f/FPS)*1000.0f;
			int cnt = 0;
			while (true) {
				if (Environment.TickCount >= tkold) {
					if (Environment.TickCount < tkold+timespan) {
						InputEngine.ForceUpdate();
						cnt++;
						if (cnt > ZANGAI_MAX &&
							InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_TAB)) {
							break;
						}
					}
					tkold += (int)timespan;
				}
				Application.DoEvents();
			}
		}

		/// <summary>
		/// Score by plane kind. Kinds 0 and 1, and any kind not listed, add nothing.
		/// </summary>
		void addScore(int kind)
		{
			switch (kind) {
			case 2:
				score += 200;
				break;
			case 3:
				score += 100;
				break;
			case 4:
				score += 1000;
				break;
			case 5:
				score += 2000;
				break;
			case 6:
				score += 2500;
				break;
			}
		}
	}
}
