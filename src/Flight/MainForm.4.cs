/*
 * Partial game-form logic that spawns visual and sound effects, drives allied aircraft AI, runs
 * the attract-mode demo and draws on-screen text. Effects go into fixed-size arrays used as ring
 * buffers, each with its own wrapping index, so a new effect reuses the oldest slot. Allied planes
 * first get a target from searchFrFreeTarget, which marks the chosen enemy as pursuited so no
 * other ally takes it. frControl and frShot then steer and fire at that target, and both do
 * nothing while target is -1. showStatus shares statusKind and statusNo across frames to keep one
 * label on the aircraft most recently under the screen centre.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DxVBLibA;
using FMOD;
using PlaneClass;
using BaseData;

namespace Flight
{
	// フライトゲーム メインフォーム
	public partial class MainForm : System.Windows.Forms.Form
	{
		#region setBurn - 炎を設定する
		/// <summary>
		/// 炎を設定する
		/// </summary>
		private void setBurn(D3DVECTOR pos) 
		{
			// Ten flames are laid out around pos at a fixed height of 170, whatever pos.y is. Two
			// sit at x-200 with z-170 and z-110. Four sit at x+100 and x+160 with z-120 and z-270,
			// and four more at x+280 and x+370 with the same two z offsets.
			D3DVECTOR p = pos;
			D3DVECTOR p2 = pos;
			p.x = pos.x - 200;
			p.y = 170f;
			p.z = pos.z - 60 - 110;
			burn[burnIndex].setFlame(p);
			// The burn pool has 30 slots. After slot 29 the index wraps to 0, so each call
			// overwrites the ten oldest flames.
			if (++burnIndex == 30) burnIndex = 0;
			p.z += 60f;
			burn[burnIndex].setFlame(p);
			if (++burnIndex == 30) burnIndex = 0;
			p2.x = pos.x + 100;
			p2.y = 170f;
			p2.z = pos.z - 120;
			burn[burnIndex].setFlame(p2);
			if (++burnIndex == 30) burnIndex = 0;
			p2.x = pos.x + 160;
			burn[burnIndex].setFlame(p2);
			if (++burnIndex == 30) burnIndex = 0;
			p2.x = pos.x + 100;
			p2.y = 170f;
			p2.z = pos.z - 120 - 150;
			burn[burnIndex].setFlame(p2);
			if (++burnIndex == 30) burnIndex = 0;
			p2.x = pos.x + 160;
			burn[burnIndex].setFlame(p2);
			if (++burnIndex == 30) burnIndex = 0;
			p2.x = pos.x + 280;
			p2.z = pos.z - 120;
			burn[burnIndex].setFlame(p2);
			if (++burnIndex == 30) burnIndex = 0;
			p2.x = pos.x + 370;
			burn[burnIndex].setFlame(p2);
			if (++burnIndex == 30) burnIndex = 0;
			p2.x = pos.x + 280;
			p2.z = pos.z - 120 - 150;
			burn[burnIndex].setFlame(p2);
			if (++burnIndex == 30) burnIndex = 0;
			p2.x = pos.x + 370;
			burn[burnIndex].setFlame(p2);
			if (++burnIndex == 30) burnIndex = 0;
		}
		#endregion
		#region soundEffect - 効果音を鳴らす　距離無関係
		/// <summary>
		/// 効果音を鳴らす　距離無関係
		/// </summary>
		private void soundEffect(SoundKind s) 
		{
			// Effect channels are reused round-robin. The index wraps when it reaches CHANNEL_MAX,
			// so this overload never plays on channel[CHANNEL_MAX].
			FmodSystem.playSound(FMOD.CHANNELINDEX.FREE, sound[(int)s], false, ref channel[channelIndex]);
			channel[channelIndex].setVolume(1.0f);
			if (++channelIndex == CHANNEL_MAX) channelIndex = 0; 
		}
		#endregion
		#region soundEffect - 効果音を鳴らす　距離によって音量が変わる
		/// <summary>
		/// 効果音を鳴らす　距離によって音量が変わる
		/// </summary>
		private void soundEffect(SoundKind s, D3DVECTOR pos)
		{
			FmodSystem.playSound(FMOD.CHANNELINDEX.FREE, sound[(int)s], false, ref channel[channelIndex]);
			// Volume depends on distance from the player's plane to pos.
			float Dist = MathLibrary.GetDistance3D(myPlane.pos.x, myPlane.pos.y, myPlane.pos.z,
				pos.x, pos.y, pos.z);
			// The checks below run in order and later ones overwrite earlier ones, so the smallest
			// matching threshold decides the volume. For example, at Dist 30 the volume goes
			// through 0.5, 0.6, 0.7 and 0.8 and ends at 0.9, because 30 is not below 20.
			if (Dist > 0f && Dist < 800f)
			{
				if (Dist < 400f) channel[channelIndex].setVolume(0.5f);
				if (Dist < 300f) channel[channelIndex].setVolume(0.6f);
				if (Dist < WALL_Y_MIN) channel[channelIndex].setVolume(0.7f);
				if (Dist < 100f) channel[channelIndex].setVolume(0.8f);
				if (Dist < 50f) channel[channelIndex].setVolume(0.9f);
				if (Dist < 20f) channel[channelIndex].setVolume(1.0f); 
			}
			else
			{
				// A distance of 800 or more is muted. So is a distance of exactly 0.
				channel[channelIndex].setVolume(0f);
			}
			if (++channelIndex == CHANNEL_MAX) channelIndex = 0; 
		}
		#endregion

		private void setFire(D3DVECTOR pos)
		{
			// Fire uses its own 30-slot ring, separate from the burn pool.
			fire[fireIndex].setFlame(pos);
			if (++fireIndex == 30) fireIndex = 0;
		}

		#region showLargeExp - 大爆発を表示する
		private void showLargeExp()
		{
			Random r = random;
			D3DVECTOR pos;
			pos.x = pos.y = pos.z = 0f;
			for (int i = 0; i < largeExpl.Length; i++)
			{
				// wait drops on every call. A large explosion is active only while wait is still 0
				// or more after the decrement.
				if (--largeExpl[i].wait < 0) continue;
				// While active, it emits one ring explosion every fifth frame. With wait at 20,
				// spawns happen as it reaches 15, 10, 5 and 0.
				if (largeExpl[i].wait % 5 != 0) continue;

				// Each spawn lands at a random point within ±50 of the centre in x and z, keeping
				// the centre's height.
				pos.x = (float)r.NextDouble() * 100f - 50f + largeExpl[i].pos.x;
				pos.y = largeExpl[i].pos.y;
				pos.z = (float)r.NextDouble() * 100f - 50f + largeExpl[i].pos.z;
				setExp(pos);
			}
		}
		#endregion
		#region setLargeExp - 大爆発を設定する
		private void setLargeExp(D3DVECTOR pos)
		{
			// setLargeExp, setExpMini and setExp each use their own pool of EXP_MAX entries, with
			// a separate wrapping index.
			largeExpl[largeExpIndex].setLargeExplosion(pos);
			if (++largeExpIndex == EXP_MAX) largeExpIndex = 0;
		}
		#endregion
		#region setExpMini - 小さな爆発を設定する
		private void setExpMini(D3DVECTOR pos)
		{
			explMini[expMiniIndex].setExplosion(pos);
			if (++expMiniIndex == EXP_MAX) expMiniIndex = 0;
		}
		#endregion
		#region setExp - 輪っか爆発を設定する
		private void setExp(D3DVECTOR pos)
		{
			expl[expIndex].setExplosion(pos);
			if (++expIndex == EXP_MAX) expIndex = 0;
		}
		#endregion
		#region delFr - 自機を削除する
		private void delFr(Eneplane p)
		{
			// The caller must call this only once per plane. Each call lowers the allied count
			// shown in showStatus.
			frNum--;							// 自機の機数が減った
			p.flg = false;						// 機体情報無効とする
			// A null mesh makes frChkRayEne and frChkRayBomb return false for this plane.
			p.mesh = null;						// 実体を削除
		}
		#endregion
		#region searchFrFreeTarget - 未ターゲティングの敵機を探す
		private void searchFrFreeTarget(Eneplane p, int n)
		{
			int eneNo;
			int bomberNo;
			float distEne;
			float distBom;
			// 戦隊・爆撃隊から未ターゲティングの機体を探す
			bool fEne = searchFrFreeTarget(p, n, out eneNo, out distEne);
			bool fBom = searchFrFreeTarget(p, out bomberNo, out distBom);
			if (fEne && fBom)
			{
				if (distEne < distBom)
				{
					p.target = eneNo;
					p.targetMode = Eneplane.TargetMode.ENEMY;
					// Setting pursuited keeps other allies from choosing the same aircraft. If
					// neither search finds anything, p.target is left as it was.
					enePlane[eneNo].pursuited = true;
				}
				else
				{
					p.target = bomberNo;
					p.targetMode = Eneplane.TargetMode.BOMBER;
					eneBomber[bomberNo].pursuited = true;
				}
			}
			else if (fEne)
			{
				p.target = eneNo;
				p.targetMode = Eneplane.TargetMode.ENEMY;
				enePlane[eneNo].pursuited = true;
			}
			else if (fBom)
			{
				p.target = bomberNo;
				p.targetMode = Eneplane.TargetMode.BOMBER;
				eneBomber[bomberNo].pursuited = true;
			}
		}
		/// <summary>
		/// This linear scan finds the nearest enemy fighter that is live, has appeared, is not
		/// pursuited and whose own target is not n. Any candidate 9999 or more away is never
		/// chosen.
		/// </summary>
		private bool searchFrFreeTarget(Eneplane p, int n, out int result, out float dist)
		{
			bool f=false;
			result = -1;
			dist = 9999f;
			for (int i = 0; i < enePlane.Length; i++)
			{
				Eneplane t = enePlane[i];
				if (!t.flg) continue;
				if (!t.appear) continue;
				if (t.pursuited) continue;
				if (t.target == n) continue;
				float d = MathLibrary.GetDistance3D(t.pos.x, t.pos.y, t.pos.z,
							p.pos.x, p.pos.y, p.pos.z);
				
				if (d < dist)
				{
					dist = d;
					result = i;
					f=true;
				}
			}
			return f;
		}
		/// <summary>
		/// The same nearest search over bombers, except that crashed bombers are skipped and there
		/// is no target filter.
		/// </summary>
		private bool searchFrFreeTarget(Eneplane p, out int result, out float dist)
		{
			bool f = false;
			dist = 9999f;
			result = -1;
			for (int i = 0; i < eneBomber.Length; i++)
			{
				Enebomber t = eneBomber[i];
				if (!t.flg) continue;
				if (!t.appear) continue;
				if (t.pursuited) continue;
				if (t.crash) continue;
				float d = MathLibrary.GetDistance3D(t.pos.x, t.pos.y, t.pos.z,
							p.pos.x, p.pos.y, p.pos.z);
				
				if (d < dist)
				{
					dist = d;
					result = i;
					f = true;
				}
			}
			return f;
		}
		#endregion
		#region frControl - 味方機の動き
		private void frControl(Eneplane p, int n)
		{
			float dist = 0f;
			if (p.target == -1) return;
			// The first steering pass always aims at the target's current position.
			if (p.targetMode == Eneplane.TargetMode.ENEMY) p.control2(enePlane[p.target].pos);
			if (p.targetMode == Eneplane.TargetMode.BOMBER) p.control2(eneBomber[p.target].pos);
			switch (p.targetMode)
			{
				case Eneplane.TargetMode.ENEMY:
					// A second, finer pass runs only after p.wait reaches its threshold. frShot
					// resets wait on some shots, which suspends this pass for a while.
					if (p.wait < WAIT_FREE_BASE) return;

					dist = MathLibrary.GetDistance3D(p.pos.x, p.pos.y, p.pos.z, enePlane[p.target].pos.x,
						enePlane[p.target].pos.y, enePlane[p.target].pos.z);
					// Within SHOT_DIST the plane steers toward getTmpPos(-SHOT_DIST/2) of the
					// target. Farther out it steers toward getTmpPos(+SHOT_DIST/2).
					if (dist < SHOT_DIST)
					{
						p.Control(enePlane[p.target].getTmpPos(-SHOT_DIST / 2f));
					}
					else
					{
						p.Control(enePlane[p.target].getTmpPos(SHOT_DIST / 2f));
					}
					break;
				case Eneplane.TargetMode.BOMBER:
					if (p.wait < WAIT_FREE_BOMB_BASE) return;
					dist = MathLibrary.GetDistance3D(p.pos.x, p.pos.y, p.pos.z, eneBomber[p.target].pos.x,
						eneBomber[p.target].pos.y, eneBomber[p.target].pos.z);
					// For bombers, a close plane aims straight at the bomber's position. A far one
					// aims at the getTmpPos(-SHOT_DIST) point.
					if (dist < SHOT_DIST)
					{
						p.Control(eneBomber[p.target].pos);
					}
					else
					{
						p.Control(eneBomber[p.target].getTmpPos(-SHOT_DIST));
					}
					break;
				default: 
					break;
			}
		}
		#endregion
		#region frShot - 味方機の行動(射撃)
		private void frShot(Eneplane p, int n)
		{
			bool toku = false;
			if (p.target == -1) return;
			// A shot is fired only when every gate passes. The plane needs a target, shotWait must
			// have reached GUN_WAIT_BASE, wait must have reached the mode's threshold and the
			// forward ray must hit the target.
			if (p.shotWait < GUN_WAIT_BASE) return;

			switch (p.targetMode)
			{
				case Eneplane.TargetMode.ENEMY:
					if (p.wait < WAIT_FREE_BASE) return;
					if (!frChkRayEne(p)) return;
					// 指定回数に１回はとっくん弾
					if (++p.shotRate == SHOT_RATE_ENE)
					{
						toku = true;
						p.shotRate = 0;
						p.wait = 0;
					}
					frGun.makeGun(p.pos, p.rot, toku);
					// Zeroing shotWait enforces the gap between shots. Firing resumes only after
					// shotWait climbs back to GUN_WAIT_BASE.
					p.shotWait = 0;
					break;
				case Eneplane.TargetMode.BOMBER:
					if (p.wait < WAIT_FREE_BOMB_BASE) return;
					if (!frChkRayBomb(p)) return;
					frGun.makeGun(p.pos, p.rot, toku);
					p.shotWait = 0;
					// Against bombers, every shot resets wait, not just every SHOT_RATE_ENE-th
					// one.
					p.wait = 0;
					break;
				default: break;
			}
			
		}
		#endregion
		#region frAvoid - 味方機の衝突回避
		private bool frAvoid(Eneplane p, int n)
		{
			float Acos = 0f;
			// A segment from the plane to the getTmpPos(AVOID_PLANE_DIST) point is tested against
			// bounding spheres.
			D3DVECTOR to = p.getTmpPos(AVOID_PLANE_DIST);
			// The player is tested first, then other allies, then bombers. The first hit decides
			// the move: climb if the obstacle is at or below this plane, otherwise dive. Enemy
			// fighters are not tested.
			if (myPlane.mesh.Collide(ref p.pos, ref to, TrueVision3D.CONST_TV_TESTTYPE.TV_TESTTYPE_BOUNDINGSPHERE, ref Acos))
			{
				if (myPlane.pos.y <= p.pos.y) p.flyUp(); else p.flyDown();
				return true;
			}
			for (int i = 0; i < frPlane.Length; i++)
			{
				if (!frPlane[i].flg) continue;
				// Index n is skipped so the plane does not collide with itself.
				if (i == n) continue;
				if (frPlane[i].mesh.Collide(ref p.pos, ref to,
						TrueVision3D.CONST_TV_TESTTYPE.TV_TESTTYPE_BOUNDINGSPHERE, ref Acos))
				{
					if (frPlane[i].pos.y <= p.pos.y) p.flyUp(); else p.flyDown();
					return true;
				}
			}
			for (int i = 0; i < eneBomber.Length; i++)
			{
				if (!eneBomber[i].flg) continue;
				if (eneBomber[i].mesh.Collide(ref p.pos, ref to, TrueVision3D.CONST_TV_TESTTYPE.TV_TESTTYPE_BOUNDINGSPHERE, ref Acos))
				{
					if (eneBomber[i].pos.y <= p.pos.y) p.flyUp(); else p.flyDown();
					return true;
				}
			}
			return false;
		}
		#endregion
		#region frChkRay - 射線上にターゲットがいるか調べる
		private bool frChkRayEne(Eneplane p)
		{
			float Acos = 0f;
			// A deleted target has a null mesh. The check returns false before Collide is called
			// on it.
			if (enePlane[p.target].mesh == null) return false;
			D3DVECTOR to = p.getTmpPos(SHOT_DIST);
			// Accurate mesh testing is used here, unlike the bounding spheres in frAvoid. A shot
			// needs the forward segment of length SHOT_DIST to hit the target's actual geometry.
			if (enePlane[p.target].mesh.Collide(ref p.pos, ref to, TrueVision3D.CONST_TV_TESTTYPE.TV_TESTTYPE_ACCURATETESTING, ref Acos))
			{
				return true;
			}
			return false;
		}
		private bool frChkRayBomb(Eneplane p)
		{
			float Acos = 0f;
			if (eneBomber[p.target].mesh == null) return false;

			D3DVECTOR to = p.getTmpPos(SHOT_DIST);
			if (eneBomber[p.target].mesh.Collide(ref p.pos, ref to, TrueVision3D.CONST_TV_TESTTYPE.TV_TESTTYPE_ACCURATETESTING, ref Acos))
			{
				return true;
			}
			return false;
		}
		#endregion

		#region DemoInit - デモの初期化
		private void initDemo()
		{
			Landscape = LandscapeSea;
			// The near clip plane is set to 100 and the far one to 2800 for the demo. Demo_Loop
			// puts back VIEW_ANGLE and VIEW_DIST_MAX when it ends.
			Scene.SetViewFrustum(100f, 2800f);
			postEneWave110(900f, VIEW_DIST_MAX);
			// Two bomber waves of four are posted, differing only in the last argument, 3200 and
			// 3400.
			postBombWave(4, false, 900f, 250f, 3200f);
			postBombWave(4, false, 900f, 250f, 3400f);
		}
		private void setDemoValue()
		{
			// Bf_110
			planeData[3].Name = "Bf-110";
			planeData[3].Armor = 4;
			planeData[3].ArmorSmoke = 1;
			planeData[3].Speed = 3f;
			planeData[3].YokoSpeed = 0.02f;
			planeData[3].Engine = true;
			planeData[3].EngineModel = 7;
			planeData[3].Ex = 8f;
			// JU-87
			planeData[4].Name = "Ju-87";
			planeData[4].Armor = 6;
			planeData[4].ArmorSmoke = 2;
			planeData[4].Speed = 3f;
			planeData[4].Size = FPS;
			planeData[4].HotoNum = 1;
			planeData[4].x[0] = 0f;
			planeData[4].y[0] = 2f;
			planeData[4].z[0] = 3f;
			planeData[4].Engine = false;

		}
		#endregion
		#region DemoLoop - デモループ
		private void Demo_Loop()
		{// 制御されるカメラ
			TrueVision3D.TVCamera Cam = new TrueVision3D.TVCameraClass();
			// 時間行動チェック
			double time = Environment.TickCount;
			// Each step is 25 ms, which gives 40 steps a second.
			float wait = 25f; // ループ感覚 40f == 25fps  20f == 50fps 10f == 100fps
			bool f = true;
			int timer = 0;

			bool sub = false;
			// テーマ曲
			playTheme(MainForm.SoundKind.DEMO);
			setDemoValue();
			// ゲームで使うモノ初期化
			initDemo();
			// カメラを初期位置へ
			Cam.SetPosition(900f, 180f, 1000f);
			GraphicEffect.FadeIn(1500f);
			// ループ
			while (f)
			{
				// time advances by 25 every step. A frame is drawn only when the current tick is
				// in [time, time+25). If the loop falls behind, steps are skipped without drawing
				// or advancing timer until time catches up.
				if (Environment.TickCount >= time)
				{
					if (Environment.TickCount < time + wait)
					{
						Tv.Clear(false);
						// カメラの注視方法を指定
						if (timer < 1000)
						{
							eneBomber[0].getPos();
							Cam.SetLookAt(eneBomber[0].pos.x, eneBomber[0].pos.y, eneBomber[0].pos.z);
						}
						if (timer < 1000)
						{
							for (int i = 0; i < enePlane.Length; i++)
							{
								if (!enePlane[i].flg) continue;
								if (!sub) enePlane[i].fly();
								enePlane[i].mesh.Render();
							}
							for (int i = 0; i < eneBomber.Length; i++)
							{
								if (!eneBomber[i].flg) continue;
								if (!sub) eneBomber[i].fly();
								eneBomber[i].mesh.Render();
							}
						}
						// At frame 1000 the stage switches to the town. The player's plane is
						// created there and the camera is repositioned.
						if (timer == 1000)
						{
							Landscape = LandscapeTown;
							town.put(0);
							// Playerの初期化
							myPlane.init(model[0].Duplicate("myplane"), 0, planeData[0].Armor,
								2.5f, 600f, town.pos.y + 22f, town.pos.z, 0f, (float)(Math.PI / 4f), 0f);
							Cam.SetPosition(900f, 200f, 700f);
							Cam.SetLookAt(900f, 200f, town.pos.z);
						}
						D3DVECTOR wayPos;
						
						wayPos.x = 2000f; wayPos.y = 100f; wayPos.z = town.pos.z;
						// Frames 1001 to 1149 climb toward (2000, 100, town z). From frame 1151
						// the plane heads for (900, 100, 700). At exactly 1150 neither branch
						// runs, so the plane stays still for that frame.
						if (timer > 1000 && timer < 1150)
						{
							myPlane.flyUp(wayPos);
							myPlane.controlDemo(wayPos);
							myPlane.fly();
						}
						if (timer > 1150)
						{
							wayPos.x = 900f; wayPos.y = 100f; wayPos.z = 700f;
							myPlane.controlDemo(wayPos);
							myPlane.fly();
						}
						// timer is compared before the increment. The loop stops after the frame
						// where timer equals 1350, which is 1351 drawn frames in all.
						if (timer++ == 1350) f = false;
						// スカイボックスレンダリング
						Atmosphere.Atmosphere_Render();
						// ステージレンダリング
						Landscape.Render(false, false);
						town.render();
						if (timer < 1000)
						{
							Sprite.ACTION_Begin2D();
							// The caption texture is drawn at 640×128 at the top-left only during
							// the first phase.
							jimaku.DRAW_Texture(Globals.GetTex("Jimaku"), 0f, 0f, 640f, 128f, -1, -1, -1, -1, 0, 0, 1, 1);
							Sprite.ACTION_End2D();
						}
						Tv.RenderToScreen();
						// マウスの状態を取得
						InputEngine.GetMouseState(ref mouseX, ref mouseY, ref leftClick, ref rightClick,
							ref middleClick, ref mouseRoll);
						// クリックで終了
						if (leftClick != 0 || rightClick != 0) f = false;
						
					}
					time += wait;		// 行動確認用
				}
				// DoEvents runs on every pass, including skipped ones, so the window keeps
				// processing messages during the busy loop.
				System.Windows.Forms.Application.DoEvents();
			}
			// 音を止める
			channel[CHANNEL_MAX].stop();
			Scene.SetViewFrustum(VIEW_ANGLE, VIEW_DIST_MAX);
			// resetData runs last, after the view distance is restored, so the game starts from
			// clean state.
			resetData();
		}
		#endregion
		#region showMessageFont - 特殊メッセージを表示する
		private void showMessage()
		{
			if (0 < stageWait)
			{
				// Each message is drawn twice. A grey copy one pixel right and down acts as a
				// shadow under the red text.
				ScreenText.TextureFont_DrawTextFontID("Stage " + stage, WIN_CENTER_X - 44, 81, Globals.RGBA(0.8f, 0.8f, 0.8f, 1.0f), fontID[2]);
				ScreenText.TextureFont_DrawTextFontID("Stage " + stage, WIN_CENTER_X - 45, 80, Globals.RGBA(1.0f, 0, 0, 1.0f), fontID[2]);
			}
			if (gameWin)
			{
				ScreenText.TextureFont_DrawTextFontID("Victory!", WIN_CENTER_X - 49, 81, Globals.RGBA(0.8f, 0.8f, 0.8f, 1.0f), fontID[2]);
				ScreenText.TextureFont_DrawTextFontID("Victory!", WIN_CENTER_X - 50, 80, Globals.RGBA(1.0f, 0, 0, 1.0f), fontID[2]);
			}
			if (gameLost)
			{
				ScreenText.TextureFont_DrawTextFontID(" Defeat", WIN_CENTER_X - 49, 81, Globals.RGBA(0.8f, 0.8f, 0.8f, 1.0f), fontID[2]);
				ScreenText.TextureFont_DrawTextFontID(" Defeat", WIN_CENTER_X - 50 , 80, Globals.RGBA(1.0f, 0, 0, 1.0f), fontID[2]);
			}
		}
		#endregion
		#region showShoot - 撃墜表示
		/// <summary>
		/// 撃墜表示を指定フレーム数の間表示する
		/// </summary>
		private void showShoot()
		{
			// shootFrame is decremented before it is checked. Setting it to N shows the banner for
			// N frames: with 3, it draws at 2, 1 and 0.
			if (0 <= --shootFrame)
			{
				gekitui.DRAW_Texture(Globals.GetTex("Gekitui"), WIN_CENTER_X - 115, 121, WIN_CENTER_X - 115 + 256, 153, -1, -1, -1, -1, 0, 0, 1, 1);
			}
		}
		#endregion
		#region showStatus - ステータスを表示する
		private void showStatus()
		{
			int offset = 12;
			float x = 0f; float y = 0f;
			float di = 20f;
			// Aircraft count as aimed at only when they project inside a 40×40 pixel box centred
			// on the screen.
			float minx = WIN_CENTER_X - di;
			float miny = WIN_CENTER_Y - di;
			float maxx = WIN_CENTER_X + di;
			float maxy = WIN_CENTER_Y + di;
			
			// The custom numeric format zero-pads the score to six digits. A score of 1234 shows
			// as Score  001234.
			ScreenText.TextureFont_DrawTextFontID(score.ToString("Score  000000"), WIN_CENTER_X - 65, 0, Globals.RGBA(1.0f, 1.0f, 0.0f, 1.0f), fontID[4]);
			ScreenText.TextureFont_DrawTextFontID("Stage  " + stage, 0, 0, Globals.RGBA(1.0f, 1.0f, 0.0f, 1.0f), fontID[4]);
			// The allied count turns magenta once it reaches ZANGAI_MAX.
			if (frNum >= ZANGAI_MAX)
			{
				ScreenText.TextureFont_DrawTextFontID(frNum.ToString("00"), 55, WIN_Y - 37, Globals.RGBA(1.0f, 0.0f, 1.0f, 1.0f), fontID[4]);
			}
			else
			{
				ScreenText.TextureFont_DrawTextFontID(frNum.ToString("00"), 55, WIN_Y - 37, Globals.RGBA(1.0f, 1.0f, 1.0f, 1.0f), fontID[4]);
			}
			ScreenText.TextureFont_DrawTextFontID(frReinNum.ToString("(00)"), 80, WIN_Y - 37, Globals.RGBA(1.0f, 0.0f, 1.0f, 1.0f), fontID[4]);
			if (town.Flg) ScreenText.TextureFont_DrawTextFontID("Air base", WIN_CENTER_X - 15, 25, Globals.RGBA(1, 1, 0, 1.0f), fontID[1]);
			if (!gameEnd)
			{
				int dmg;
				// 自機
				for (int i = 0; i < frPlane.Length; i++)
				{
					Eneplane p = frPlane[i];
					
					if (!p.flg) continue;
					if (p.crash) continue;
					if (p.spin) continue;

					#region 標的に定められそう???
					// Leaving range or failing the 2D projection clears status. Once an aircraft
					// has entered the centre box, status stays true until that happens.
					if (!myChkShotDist(p))
					{
						p.status = false;
						continue;
					}
					if (!convert2D(p.pos, ref x, ref y))
					{
						p.status = false;
						continue;
					}
					// Each aircraft in the box overwrites statusKind and statusNo. Loop order is
					// allies, then fighters, then bombers, so the last one found in the box that
					// frame holds the selection.
					if (minx < x && x < maxx && miny < y && y < maxy)
					{
						p.status = true;
						statusKind = 0;
						statusNo = i;
					}
					#endregion

					if (!p.status) continue;
					dmg = p.getDamage();
					// Damage is read for every aircraft whose status is set. The label, though, is
					// drawn only for the one matching the current selection, 12 pixels below its
					// screen point.
					if (statusKind != 0 || statusNo != i) continue;
					// Ally labels are green. Kind 0 adds a suffix for skins 1 and 2, and kind 1
					// shows only its name and damage.
					if (p.kind == 0 && p.skin == 0) ScreenText.TextureFont_DrawTextFontID(p.name + "\r\nﾀﾞﾒｰｼﾞ: " + dmg + "%", (int)x - 8, (int)y + offset, Globals.RGBA(0.0f, 1.0f, 0.0f, 1.0f), fontID[1]);
					if (p.kind == 0 && p.skin == 1) ScreenText.TextureFont_DrawTextFontID(p.name + ": ﾁｪｺ\r\nﾀﾞﾒｰｼﾞ: " + dmg + "%", (int)x - 8, (int)y + offset, Globals.RGBA(0.0f, 1.0f, 0.0f, 1.0f), fontID[1]);
					if (p.kind == 0 && p.skin == 2) ScreenText.TextureFont_DrawTextFontID(p.name + ": ﾎﾟｰﾗﾝﾄﾞ\r\nﾀﾞﾒｰｼﾞ: " + dmg + "%", (int)x - 8, (int)y + offset, Globals.RGBA(0.0f, 1.0f, 0.0f, 1.0f), fontID[1]);
					if (p.kind == 1) ScreenText.TextureFont_DrawTextFontID(p.name + "\r\nﾀﾞﾒｰｼﾞ: " + dmg + "%", (int)x - 8, (int)y + offset, Globals.RGBA(0.0f, 1.0f, 0.0f, 1.0f), fontID[1]);
				}

				for (int i = 0; i < enePlane.Length; i++)
				{
					Eneplane p = enePlane[i];
					if (!p.flg) continue;
					if (p.crash) continue;
					if (p.spin) continue;
					#region 標的に定められそう???
					if (!myChkShotDist(p))
					{
						p.status = false;
						continue;
					}
					if (!convert2D(p.pos, ref x, ref y))
					{
						p.status = false;
						continue;
					}
					if (minx < x && x < maxx && miny < y && y < maxy)
					{
						p.status = true;
						statusKind = 1;
						statusNo = i;
					}
					#endregion

					if (!p.status) continue;

					dmg = p.getDamage();
					if (statusKind != 1 || statusNo != i) continue;
					// Enemy fighter labels are red. Kind 2 with skin 1 gets an extra suffix.
					if (p.kind == 2 && p.skin == 1) ScreenText.TextureFont_DrawTextFontID(p.name + ": ｴｰｽ\r\nﾀﾞﾒｰｼﾞ: " + dmg + "%", (int)x - 8, (int)y + offset, Globals.RGBA(1.0f, 0.0f, 0.0f, 1.0f), fontID[1]);
					else ScreenText.TextureFont_DrawTextFontID(p.name + "\r\nﾀﾞﾒｰｼﾞ: " + dmg + "%", (int)x - 8, (int)y + offset, Globals.RGBA(1.0f, 0.0f, 0.0f, 1.0f), fontID[1]);
				}

				for (int i = 0; i < eneBomber.Length; i++)
				{
					Enebomber p = eneBomber[i];
					if (!p.flg) continue;
					if (p.crash) continue;
					// Unlike fighters, bombers are filtered by appear rather than spin.
					if (!p.appear) continue;
					#region 標的に定められそう???
					if (!myChkShotDist(p))
					{
						p.status = false;
						continue;
					}
					if (!convert2D(p.pos, ref x, ref y))
					{
						p.status = false;
						continue;
					}
					if (minx < x && x < maxx && miny < y && y < maxy)
					{
						p.status = true;
						statusKind = 2;
						statusNo = i;
					}
					#endregion

					if (!p.status) continue;
					dmg = p.getDamage();
					if (statusKind != 2 || statusNo != i) continue;
					// Bomber labels are magenta.
					ScreenText.TextureFont_DrawTextFontID(p.name + "\r\nﾀﾞﾒｰｼﾞ: " + dmg + "%", (int)x -8, (int)y + offset, Globals.RGBA(1.0f, 0.0f, 1.0f, 1.0f), fontID[1]);
				}
			}
		} 
		#endregion
	}
}
