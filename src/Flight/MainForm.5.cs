/*
 * Draws the flight HUD each frame and holds game-session helpers. The HUD part is a heading-up
 * radar centred on the player, with markers for the town, friendly fighters, enemy fighters and
 * bombers pulled in to the radar rim when out of range, plus an altitude marker, life and
 * town-damage bars, remaining-life icons, a gun sight and an aimed-warning lamp. The session part
 * starts a game (initStage), clears every entity, effect and sound channel (resetData), dispatches
 * one stage handler per call (chkScenario), and saves screenshots. Bomber spawning nests three
 * levels: postBombWave places four formations, each formation places three bombers through
 * postBomb, and postBomb fills a free slot of the eneBomber pool.
 */
using System;
using System.IO;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DxVBLibA;
using TrueVision3D;
using FMOD;
using BaseData;
using PlaneClass;

namespace Flight
{
	/// <summary>
	/// メインフォーム
	/// </summary>
	public partial class MainForm : System.Windows.Forms.Form
	{

		/// <summary>
		/// 地図表示処理
		/// </summary>
		void showMap() {
			// WIDTH is the radar radius in pixels. The 128-pixel radar square starts 63 px left of
			// and 64 px below screen centre, and EX,EY is the point SX+63, SY+63 that every marker
			// is offset from.
			float WIDTH = 63.0f;			// 一辺の横幅
			float SX = WIN_CENTER_X - WIDTH;
			float SY = WIN_CENTER_Y + 64;
			float EX = WIDTH * 1 + SX;
			float EY = WIDTH * 1 + SY;
			float tmpX = 0;
			float tmpY = 0;

			float lifeMarkSizeX = 16.0f;
			float lifeMarkSizeY = 16.0f;

			float indicatorSccaleX = 16.0f;

			float lifeBarX = WIN_CENTER_X - WIDTH - 10;

			float townDamageX = WIN_CENTER_X - 60;
			float townDamageY = 40;

			// This is the full pixel width of the town bar, separate from the damage limit
			// TOWN_DAMAGE_MAX.
			float townDamageMax = 128.0f;

			D3DVECTOR tmp3D;
			float length2;
			// レーダー
            minimap.DRAW_Texture(Globals.GetTex("Rader"), SX, SY, SX + 128, SY + 128);
			// スケール
            scale.DRAW_Texture(Globals.GetTex("Scale"), SX + 128, SY, SX + 128 + 16, SY + 128);

			// インジケーター
            float y2 = 125.0f - ((myPlane.pos.y - WALL_Y_MIN) / 130.0f) * 125.0f;
            // y2 maps altitude onto the 125-pixel scale: at WALL_Y_MIN it is 125 (bottom), at
            // WALL_Y_MIN+130 it is 0 (top), and 65 above the minimum gives 62.5. Heights outside
            // that band put the marker off the scale.
            indicator.DRAW_Texture(Globals.GetTex("Indicator"), SX + 128, y2 + SY - 2, SX + 128 + indicatorSccaleX, y2 + SY + 8 - 2);

			// 自機体のライフバー
            float hiritu = myPlane.getHiritu(128.0f);
            // The bar runs from SY+hiritu down to SY+128, so its height is 128 minus hiritu and a
            // larger hiritu gives a shorter bar.
            lifeBar.DRAW_Texture(Globals.GetTex("Life"), lifeBarX, (float)(SY + hiritu), lifeBarX + 16, (float)(SY + 128.0f));

			// 遊軍アイコン
			yugun.DRAW_Texture(Globals.GetTex("Yugun"), 0, (float)(WIN_Y-16-18), 128, (float)(WIN_Y-16));
			// 自機アイコン
			jiki.DRAW_Texture(Globals.GetTex("Jiki"), 0, (float)(WIN_Y-16), 128/2, (float)(WIN_Y));

			// 市街地
            if (town.Flg)
            {
                // プレーヤとの差分
                float sa = ((town.pos.x - myPlane.pos.x) / 7);
                // Offsets are divided by 7, so one radar pixel is 7 world units; a target 700
                // units away sits 100 px out before clamping. The z term is player minus target
                // because screen y grows downward.
                float sa2 = ((myPlane.pos.z - town.pos.z) / 7);

                // 回転する
                float rot = -myPlane.rot.y;
                // A 2D rotation by minus the player's yaw turns the radar with the heading, so the
                // player's forward direction stays fixed on screen.
                float temp1 = sa * (float)Math.Cos(rot) - sa2 * (float)Math.Sin(rot);
                float temp2 = sa2 * (float)Math.Cos(rot) + sa * (float)Math.Sin(rot);
                tmp3D.x = temp1;
                tmp3D.y = 0;
                tmp3D.z = temp2;

                // 長さを計る
                length2 = MathLibrary.TVVec3Length(ref tmp3D);	// 短辺取得

                // レーダの範囲外
                if (WIDTH < length2)
                {
                    // レーダー枠におさめる
                    MathLibrary.TVVec3Normalize(ref tmp3D, ref tmp3D);
                    // An out-of-range marker is moved onto the rim: an offset of (90, 0) has
                    // length 90 > 63 and becomes (64, 0). The town uses WIDTH+1, while the plane
                    // markers below use WIDTH.
                    MathLibrary.TVVec3Scale(ref tmp3D, ref tmp3D, WIDTH + 1);
                    temp1 = tmp3D.x;
                    temp2 = tmp3D.z;
                }

                // 描画
                greenTriangle.DRAW_Texture(Globals.GetTex("Greentriangle"), temp1 + EX - 2, temp2 + EY - 3, temp1 + EX + 8 - 2, temp2 + EY + 8 - 3);

                // 耐久状況バー
                float xx = ((TOWN_DAMAGE_MAX - town.damage) * townDamageMax) / TOWN_DAMAGE_MAX;
                // The bar shrinks linearly with damage: 0 damage gives 128 px, TOWN_DAMAGE_MAX
                // gives 0, and half of it gives 64.
                townDamage.DRAW_Texture(Globals.GetTex("Towndamage"), townDamageX, townDamageY, townDamageX + xx, townDamageY + 16.0f);
            }
            // 敵も味方も終了している
            if (!gameEnd)
            {
                // 友軍
                for (int n = 0; n < frPlane.Length; n++)
                {
                    // Everything from here on is drawn only while gameEnd is false, whereas the
                    // radar frame, scale, life bar and town marker above are drawn regardless.
                    // Friendly planes need only flg to be shown, with no crash or spin filter.
                    Eneplane a = frPlane[n];
                    if (a.flg)
                    {
                        // プレーヤとの差分
                        float sa = ((a.pos.x - myPlane.pos.x) / 7);
                        float sa2 = ((myPlane.pos.z - a.pos.z) / 7);

                        // 回転する
                        float rot = -myPlane.rot.y;
                        float temp1 = sa * (float)Math.Cos(rot) - sa2 * (float)Math.Sin(rot);
                        float temp2 = sa2 * (float)Math.Cos(rot) + sa * (float)Math.Sin(rot);
                        tmp3D.x = temp1;
                        tmp3D.y = 0;
                        tmp3D.z = temp2;

                        // 長さを計る
                        length2 = MathLibrary.TVVec3Length(ref tmp3D);	// 短辺取得

                        // レーダの範囲外
                        if (WIDTH < length2)
                        {
                            // レーダー枠におさめる
                            MathLibrary.TVVec3Normalize(ref tmp3D, ref tmp3D);
                            // Plane dots are clamped to exactly WIDTH, one pixel inside the town
                            // triangle's rim distance.
                            MathLibrary.TVVec3Scale(ref tmp3D, ref tmp3D, WIDTH);
                            temp1 = tmp3D.x;
                            temp2 = tmp3D.z;
                        }

                        // 描画
                        greenDot.DRAW_Texture(Globals.GetTex("Greendot"), temp1 + EX, temp2 + EY, temp1 + EX + 2, temp2 + EY + 2);
                    }
                }

                // 敵機
                for (int n = 0; n < enePlane.Length; n++)
                {
                    Eneplane a = enePlane[n];
                    // Enemy fighters vanish from the radar as soon as they crash or spin, even
                    // while flg is still set.
                    if (a.flg && !a.crash && !a.spin)
                    {
                        // プレーヤとの差分
                        float sa = ((a.pos.x - myPlane.pos.x) / 7);
                        float sa2 = ((myPlane.pos.z - a.pos.z) / 7);

                        // 回転する
                        float rot = -myPlane.rot.y;
                        float temp1 = sa * (float)Math.Cos(rot) - sa2 * (float)Math.Sin(rot);
                        float temp2 = sa2 * (float)Math.Cos(rot) + sa * (float)Math.Sin(rot);
                        tmp3D.x = temp1;
                        tmp3D.y = 0;
                        tmp3D.z = temp2;

                        // 長さを計る
                        length2 = MathLibrary.TVVec3Length(ref tmp3D);	// 短辺取得

                        // レーダの範囲外
                        if (WIDTH < length2)
                        {
                            // レーダー枠におさめる
                            MathLibrary.TVVec3Normalize(ref tmp3D, ref tmp3D);
                            MathLibrary.TVVec3Scale(ref tmp3D, ref tmp3D, WIDTH);
                            temp1 = tmp3D.x;
                            temp2 = tmp3D.z;
                        }

                        // 描画
                        redDot.DRAW_Texture(Globals.GetTex("Reddot"), temp1 + EX, temp2 + EY, temp1 + EX + 2, temp2 + EY + 2);

                        // ターゲットの判定。操縦席だけ。
                        if ((myPlane.cameraMode == 0)
                            && myChkShotDist(a)
                            && convert2D(a.pos, ref tmpX, ref tmpY))
                        {
                            // A 16-pixel box is centred on the enemy's screen point only in camera
                            // mode 0, only when myChkShotDist accepts it, and only when convert2D
                            // projects it. tmpX and tmpY are shared by all iterations and are
                            // overwritten by each projection.
                            targetBox.DRAW_Texture(Globals.GetTex("TargetBox"),
                                tmpX - 8, tmpY - 8, tmpX + 8, tmpY + 8);
                        }
                    }
                }

                // 敵爆撃機
                for (int n = 0; n < eneBomber.Length; n++)
                {
                    Enebomber a = eneBomber[n];
                    // Bombers additionally need appear set before they show on the radar or get a
                    // target box.
                    if (a.flg && !a.crash && a.appear)
                    {
                        // プレーヤとの差分
                        float sa = ((a.pos.x - myPlane.pos.x) / 7);
                        float sa2 = ((myPlane.pos.z - a.pos.z) / 7);

                        // 回転する
                        float rot = -myPlane.rot.y;
                        float temp1 = sa * (float)Math.Cos(rot) - sa2 * (float)Math.Sin(rot);
                        float temp2 = sa2 * (float)Math.Cos(rot) + sa * (float)Math.Sin(rot);
                        tmp3D.x = temp1;
                        tmp3D.y = 0;
                        tmp3D.z = temp2;

                        // 長さを計る
                        length2 = MathLibrary.TVVec3Length(ref tmp3D);	// 短辺取得

                        // レーダの範囲外
                        if (WIDTH < length2)
                        {
                            // レーダー枠におさめる
                            MathLibrary.TVVec3Normalize(ref tmp3D, ref tmp3D);
                            MathLibrary.TVVec3Scale(ref tmp3D, ref tmp3D, WIDTH);
                            temp1 = tmp3D.x;
                            temp2 = tmp3D.z;
                        }

                        // 描画
                        magentaDot.DRAW_Texture(Globals.GetTex("Magentadot"), temp1 + EX, temp2 + EY, temp1 + EX + 2, temp2 + EY + 2);

                        // ターゲットの判定。操縦席だけ。
                        if ((myPlane.cameraMode == 0)
                            && myChkShotDist(a)
                            && convert2D(a.pos, ref tmpX, ref tmpY))
                        {
                            // This is the same targeting test as for fighters, drawn with the
                            // bomber's own box texture.
                            targetBoxB.DRAW_Texture(Globals.GetTex("TargetBoxB"),
                                tmpX - 8, tmpY - 8, tmpX + 8, tmpY + 8);
                        }
                    }
                }

                // 味方機体の残数
                for (int n = 0; n < myPlane.life; n++)
                {
                    // One 16x16 mark is drawn per remaining life along the bottom edge, starting
                    // at x = 55; with life 3 the marks start at x 55, 71 and 87. Zero or negative
                    // life draws none.
                    lifeMark.DRAW_Texture(Globals.GetTex("Lifemark"),
                        n * lifeMarkSizeX + 55, WIN_Y - lifeMarkSizeY,
                        n * lifeMarkSizeX + 55 + lifeMarkSizeX, WIN_Y);
                }

                // 十字線
                if (myPlane.cameraMode == 0)
                {
                    sight.DRAW_Texture(Globals.GetTex("Sight"), WIN_CENTER_X - 16, WIN_CENTER_Y - 16, WIN_CENTER_X + 16, WIN_CENTER_Y + 16);
                }

                // 報知機能
                if (myPlane.aimed)
                {
                    // The lamp sits directly under the radar square and switches between the lit
                    // and off textures on myPlane.aimed.
                    aimedLamp.DRAW_Texture(Globals.GetTex("Aimedlamp"), WIN_CENTER_X - 16, SY + 128, WIN_CENTER_X + 16, SY + 128 + 32);
                }
                else
                {
                    aimedLamp.DRAW_Texture(Globals.GetTex("Aimedlampoff"), WIN_CENTER_X - 16, SY + 128, WIN_CENTER_X + 16, SY + 128 + 32);
                }
            }
        }






		#region 2D座標を切り替える BOOL convert2D(D3DVECTOR tmp, ref float x, ref float y)
		/// <summary>
		/// 2D座標を切り替える
		/// </summary>
		bool convert2D(D3DVECTOR tmp, ref float x, ref float y) {
			// The world point is projected to screen coordinates, and a result with x or y exactly
			// 0 is reported as false. Callers then skip drawing for that point.
			Sprite.MATH_3DPointTo2D(ref tmp, ref x, ref y, true);
			if(x != 0f && y != 0f) {
				return true;
			}

			return false;
		}
		#endregion
		
		#region 値の入れ替え SWAP swap(...)
		/// <summary>
		/// 値の入れ替え
		/// </summary>
		void swap(ref float a, ref float b)
		{
			float tmp;

			tmp = a;
			a = b;
			b = tmp;
		}
		#endregion

		#region エラーデバッグ VOID fmodError(RESULT result)
		/// <summary>
		/// エラーデバッグ
		/// </summary>
		/// <param name="result"></param>
		void fmodError(RESULT result) {
			// Any result other than OK shows the code and its Error.String text, then ends the
			// process with exit code -1, so the caller never continues after a failure.
			if(result != RESULT.OK) {
				MessageBox.Show("FMOD error! " + result + " - " + Error.String(result));
				Environment.Exit(-1);
			}
		}
		#endregion


	
		#region 画像保存 VOID takePicture()
		/// <summary>
		/// 画像保存
		/// </summary>
		void takePicture() {
			soundEffect(SoundKind.PAUSE);

			// The Shot folder is resolved against the current working directory and created on
			// first use.
			if(Directory.Exists(@"Shot") == false) {
				Directory.CreateDirectory(@"Shot");
			}

			// pictureIndex is post-incremented, so successive calls write shot0.bmp, shot1.bmp and
			// so on.
			Tv.ScreenShot(@"Shot\shot" + (pictureIndex++) + ".bmp");
		}
		#endregion



		/// <summary>
		/// シナリオ管理
		/// </summary>
		void chkScenario(Level l) {
			// ステージ 1
			if(stage == 1) {
				// At most one handler runs per call; a stage outside 1–6 runs none.
				chkStage1(l);
			}
			// ステージ 2
			if(stage == 2) {
				chkStage2(l);
			}
			// ステージ 3
			if(stage == 3) {
				chkStage3(l);
			}
			// ステージ 4
			if(stage == 4) {
				chkStage4(l);
			}
			// ステージ 5
			if(stage == 5) {
				chkStage5(l);
			}
			// ステージ 6
			if(stage == 6) {
				chkStage6(l);
			}

			// The wait counter drops by one on every call, whatever the stage.
			stageWait--;
		}



		/// <summary>
		/// 総合init処理
		/// </summary>
		void initStage() {
			// Result flags are cleared so the previous game's win or loss state is not carried
			// over.
			gameEnd = false;
			gameWin = false;
			gameLost = false;
			hikiage = false;

			stage = 1;
			process = 0;
			score = 0;
			statusFlg = false;
			
			myShotNum = 0;
			myHitNum = 0;

			// 各機体ごとの再装填用Waitタイマーをクリア
			myPlane.shotWait = GUN_WAIT_BASE_MY;

			int n;
			// Every slot of deadNum and lifeUp is cleared, whatever the length of each array.
			for(n = 0;n < deadNum.Length;n++) {
				deadNum[n] = 0;
			}

			for(n = 0;n < lifeUp.Length;n++) {
				lifeUp[n] = false;
			}

			frNum = 0;
			frReinWait = 0;

			eneNum = 0;
			eneMeNum = 0;
			eneMeAllNum = 0;

			shotMeWait = 0;

			bombNum = 0;
		


			// 変数の初期化
			myPlane.init(model[(int)MODEL.MYPLANE].Duplicate("myplane"), (int)MODEL.MYPLANE,
				planeData[(int)MODEL.MYPLANE].Armor, planeData[(int)MODEL.MYPLANE].Speed,
				1000.0f, 300.0f, 0.0f, 0.0f, 0.0f, 0.0f);
			// The friendly wave is generated only after the player plane has been initialised from
			// its model duplicate and planeData entry.
			FrWave(1000.0f);	// 友軍機ウェーブ 生成

			// マウス入力設定
			InputEngine.SetMousePosition(WIN_CENTER_X, WIN_CENTER_Y);

			// スカイボックスの設定
			Atmosphere.SkyBox_SetTexture(Globals.GetTex("SkyFront"), Globals.GetTex("SkyBack"), Globals.GetTex("SkyLeft"), Globals.GetTex("SkyRight"), Globals.GetTex("SkyTop"), -1);
			// New games start over the sea landscape.
			Landscape = LandscapeSea;

			// 太陽光の設定
			LightEngine.set_EnableLight(LightEngine.GetLightIndexByName("sunset"), false);	// 太陽ライトOFF
			// Sunset is switched off and daylight is switched off and then on, which leaves
			// daylight as the only one of these two lights enabled.
			LightEngine.set_EnableLight(LightEngine.GetLightIndexByName("daylight"), false);
			LightEngine.set_EnableLight(LightEngine.GetLightIndexByName("daylight"), true);
		}


		/// <summary>
		/// リセット関数
		/// </summary>
		void resetData() {
            // 各勢力の表示フラグリセット
            for(int n = 0;n < frPlane.Length;n++) {
                // Only visibility flags, weapon pools, effects and sounds are reset here. Counters
                // such as bombNum and eneNum are reset in initStage.
                frPlane[n].flg = false;
            }
            for (int n = 0; n < enePlane.Length; n++)
            {
                enePlane[n].flg = false;
            }
            for(int n = 0;n < eneBomber.Length;n++) {
                eneBomber[n].flg = false;
            }
            for (int n = 0; n < zangai.Length; n++)
            {
                zangai[n].flg = false;
            }

            town.Flg = false;

            // 固定の弾の挙動
            myGun.reset();
           
            frGun.reset();

            eneGun.reset();

            bombGun.reset();

			bakugeki.reset();
			
			// 煙
            // 普通
            smoke.reset();
			smokeCrash.reset();				// 墜落

			// 爆発エフェクト
			for(int n = 0;n < expl.Length;n++) {
				expl[n].flg = false;				// 爆発
				// explMini is indexed with expl.Length, so it must be at least as long as expl;
				// likewise burn must be at least as long as fire.
				explMini[n].flg = false;			// 爆発ミニ

            }
			
			// 炎
			for(int n = 0;n < fire.Length;n++ ){
				fire[n].flg = false;				// 炎
				burn[n].flg = false;				// 焼くやつ
			}


			// すべてのサウンドを解除
			for(int n = 0;n < channel.Length;n++ ){
				// Every sound channel is stopped, including any that are looping.
				channel[n].stop();					// サウンドストップ
			}
		}



		/// <summary>
		/// 爆撃機の編隊を登録
		/// </summary>
		void postBombWave(int kind, bool stuka, float x, float y, float z){
			// 爆撃機の編隊を登録   　順に並べる感覚
			postBombFormation(kind, stuka, x + 150, y + 0, z + 150, 0.0f, (float)Math.PI, 0);
			// With the call above, the wave forms four formations facing yaw π, 12 bombers
			// requested in all. Two are at z+150 (at x+150 and x-450), and two are 50 higher at
			// z+500 (at x-150 and x+450).
			postBombFormation(kind, stuka, x - 450, y + 0, z + 150, 0.0f, (float)Math.PI, 0);
			postBombFormation(kind, stuka, x - 150, y + 50, z + 500, 0.0f, (float)Math.PI, 0);
			postBombFormation(kind, stuka, x + 450, y + 50, z + 500, 0.0f, (float)Math.PI, 0);
		}
		/// <summary>
		/// Each formation has its leader at the given point and two wingmen 150 to either side, 25
		/// lower and 30 further in z. For the wave's first formation at x+150, the wingmen land at
		/// x and x+300.
		/// </summary>
		void postBombFormation(int kind, bool stuka, float x, float y, float z, float rx, float ry, float rz){
			// 爆撃機の編隊を登録   　並列の感覚
			// 1個目
			postBomb(kind, stuka, x,         y,      z,       rx, ry, rz);
			// 2個目
			postBomb(kind, stuka, x - 150,   y - 25, z + 30,  rx, ry, rz);
			// 3個目
			postBomb(kind, stuka, x + 150,   y - 25, z + 30,  rx, ry, rz);
		}


		/// <summary>
		/// Only the first 30 slots of eneBomber are scanned, so the pool must hold at least 30. The
		/// first slot with flg false is filled with fresh duplicates of the body and two engine
		/// models, named with the slot index; if all 30 slots are busy, nothing spawns.
		/// </summary>
		void postBomb(int kind, bool stuka, float x, float y, float z, float rx, float ry, float rz){
			// bomber プレーンの登録
			for(int n = 0; n < 30; n++ ){
				// 登録しているのがなかった
				if(!eneBomber[n].flg){
					// 登録
					eneBomber[n].init(model[kind].Duplicate("Enebomber" + n), kind,
						planeData[kind].Armor,
						planeData[kind].ArmorSmoke,
						planeData[kind].Speed,
						planeData[kind].Name, planeData[kind].Size,
						stuka,
						planeData[kind].HotoNum,
						planeData[kind].x, planeData[kind].y, planeData[kind].z,
						x, y, z,
						rx, ry, rz,
						planeData[kind].Engine,
						model[planeData[kind].EngineModel].Duplicate("Enebomberengine0" + n),
						model[planeData[kind].EngineModel].Duplicate("Enebomberengine1" + n),
						planeData[kind].Ex			// エフェクトのNo
					);
					
					// bombNum counts successful registrations, and the break keeps each call to a
					// single slot.
					bombNum++;

					break;
				}
			}
		}

	}
}
