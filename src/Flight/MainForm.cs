/*
 * Runs the mission logic of a TrueVision3D air-combat form. The stage scripts chkStage4, chkStage5
 * and chkStage6 step through a per-level process counter. At each step they spawn enemy fighter
 * waves and bomber waves once eneNum and bombNum fall below that step's threshold. Waves come from
 * formation helpers that all end in postEne, which fills the first free enePlane slot and counts
 * it in eneNum; delEne frees the slot and uncounts it. Enemy targets are the KARA or MYSELF
 * sentinels or an index into frPlane, and eneControl, eneShot and eneAvoid steer, fire and dodge
 * from that target. Stage 4 hands over to 5 and 5 to 6 by resetting process and stageWait, and
 * stage 6 ends the game with the win flags.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TrueVision3D;
using DxVBLibA;
using FMOD;
using BaseData;
using PlaneClass;

namespace Flight
{
	public partial class MainForm : Form
	{

		private System.ComponentModel.IContainer components;
        private PictureBox pictureBox1;

        //DLLオブジェクト
        private TVEngine Tv;
        private TVGlobals Globals;

        //Landscape
        private TVLandscape Landscape;   //陸地
        private TVLandscape LandscapeSea;//海
        private TVLandscape LandscapeCoast;//海岸線
        private TVLandscape LandscapeTown;//街

        //以下やや詳しく
        private TVTextureFactory TextureFactory;
        private TVMaterialFactory MaterialFactory;
        private TVAtmosphere Atmosphere;
        private TVGraphicEffect GraphicEffect;	//	style command
        private TVScene Scene;
        private TVInputEngine InputEngine;
        private TVMathLibrary MathLibrary;
        private Random random = new Random();//乱数（毎回作ると同じ時刻で同じ種になる）
        private TVLightEngine LightEngine;

        //プレイヤー飛行機
        private Myplane myPlane;
        private int myShotNum;//被撃墜回数

        //味方飛行機
        private int frNum;//現存数
        private int frReinBase;//リロードの基準値
        private int FR_REIN_WAIT_BASE;//リロードの速さ（WAIT値の内訳）
        private int frReinNum;//どのくらいリロードしたか
        private int frReinWait;//ウェイト
        /// <summary>
        /// Set by the stage scripts on entry to each stage. NORMAL and HARD use 4, 5 and 6 for
        /// stages 4, 5 and 6, and VERYHARD uses 3, 4 and 5.
        /// </summary>
        private int frReinRate;//基準に対しどれくらいの率でリロードするか

        /// <summary>
        /// One counter shared by every enemy whose target is MYSELF. eneShot increments it on each
        /// call for such an enemy and zeroes it after a shot, so all pursuers of the player
        /// together fire at most once per GUN_WAIT_ME_BASE increments.
        /// </summary>
        private int shotMeWait;//対プレイヤー用のウェイト
        private int myHitNum;

        //敵飛行機
        private int eneNum;//現存数
        /// <summary>
        /// Recounted from zero each time searchEneMeTarget runs. It ends below eneMeAllNum when
        /// fewer enemies are active than that limit.
        /// </summary>
        private int eneMeNum;//プレイヤーを追尾するよう仕向けた敵の数
        /// <summary>
        /// Upper limit read by searchEneMeTarget. chkStage5 sets it to 1 on VERYHARD, and chkStage6
        /// sets 1 on NORMAL and 2 on VERYHARD; HARD never sets it here, so it keeps whatever value
        /// it already holds.
        /// </summary>
        private int eneMeAllNum;//プレイヤーを追尾するよう仕向ける敵の総数

        //爆撃機
        private int[] deadNum;//各飛行機の死んだ数
        /// <summary>
        /// Every stage script checks this for zero before most waves and before ending its stage.
        /// </summary>
        private int bombNum;//現存数
        private bool[] lifeUp;//各機残機ボーナスのフラグ

        //味方飛行機のMAX数
        private const int FR_MAX = 28;

        //敵飛行機のMAX数
        private const int ENE_MAX = 40;

        //爆撃機のMAX数
        private const int BOMB_MAX = 30;

        //爆弾ゲージ
        private int zangaiIndex;//表示爆弾IDカウント
        /// <summary>
        /// Besides the gauge, the HARD and VERYHARD stage scripts compare eneNum with this value
        /// (10) as the threshold for sending the next wave.
        /// </summary>
        private const int ZANGAI_MAX = 10;//爆弾ゲージ

        //爆発エフェクト
        private int expIndex;//番号カウント
        private int expMiniIndex;//番号カウント
        private int largeExpIndex;//番号カウント
        private const int EXP_MAX = 60;

        //炎上エフェクト
        private int fireIndex;//火炎インデックス
        private int burnIndex;//燃焼インデックス
        private const int FIRE_MAX = 30;

        //スモーク
        private TVActor2 smokeBase;
        private Smoke smoke;

        //死亡時スモーク
        private TVActor2 smokeCrashBase;
        private Smoke smokeCrash;

        //銃撃
        private float SHOT_DIST;//射線の長さ
        private float SHOT_DIST_MY;//プレイヤー機の射線の長さ
        private float SHOT_DIST_BOMB;//爆弾の起爆範囲
        private Gun myGun;//プレイヤーの銃オブジェクト
        private Gun frGun;//味方の銃オブジェクト
        private Gun eneGun;//敵の銃オブジェクト
        private Gun bombGun;//爆撃機の銃オブジェクト

        //爆撃
        private TVActor2 bakudanBase;
        private Bakugeki bakugeki;//爆撃オブジェクト

        //スプライト
        private TVScreen2DImmediate Sprite;
        private TVScreen2DImmediate sight;
        private TVScreen2DImmediate targetBox;
        private TVScreen2DImmediate targetBoxB;
        private TVScreen2DImmediate aimedLamp;
        private TVScreen2DImmediate minimap;
        private TVScreen2DImmediate greenDot;
        private TVScreen2DImmediate redDot;
        private TVScreen2DImmediate magentaDot;
        private TVScreen2DImmediate greenTriangle;
        private TVScreen2DImmediate scale;
        private TVScreen2DImmediate indicator;
        private TVScreen2DImmediate lifeBar;
        private TVScreen2DImmediate lifeMark;
        private TVScreen2DImmediate yugun;//友軍
        private TVScreen2DImmediate jiki;//コントロール不能
        private TVScreen2DImmediate townDamage;//街被害
        private TVScreen2DImmediate jimaku;//字幕
        private TVScreen2DImmediate gekitui;//撃墜

        //スクリーン文字
        private TVScreen2DText ScreenText;
        private int[] fontID;

        //サウンド
        private const int SOUND_MAX = 14;
        private const int BGM_MAX = 17;
        private const int CHANNEL_MAX = 20;
        private int channelIndex;
        private int bgmIndex;
        private FMOD.Channel bgmChannel;

        //ピクチャ
        private int pictureIndex;

        //マウス入力
		public int mouseX;//マウスのＸ座標
		public int mouseY;//マウスのＹ座標
		public int mouseRoll;//ホイールの回転数
		public short leftClick;
		public short rightClick;
		public short middleClick;

        //gameEndにしてから他４種は暗転させるのでそこでtrue
        private bool gameEnd;

        //勝ち
        private bool gameWin;

        //負け
        private bool gameLost;

        //ゲームループ
        private bool DoMainLoop;

        //味方引き上げ
        private bool hikiage;

        //画面中央座標
		private int WIN_CENTER_X;
        private int WIN_CENTER_Y;

        //フレームカウント
        private int frame = 0;

        //発射音間隔
        private int shootFrame = 0;

        //有効視界距離
        private const float VIEW_DIST_MAX = 2500f;

        //視界角度（90度）
        private const float VIEW_ANGLE = 90f;

        //移動範囲
        private const float WALL_X = 2000f;
        private const float WALL_Z = 2000f;
        private const float WALL_Y_MIN = 200f;
        private const float WALL_Y_MAX = 330f;

        //フレームレート
        private const float FPS = 40f;

        //街の被害
        private Town town;
        private int TOWN_DAMAGE_MAX = 20;

        private TVActor2 gunBase1;
        private TVActor2 gunBase2;
        private TVActor2 gunBase3;
        private TVActor2 gunBase4;

		/// <summary>
		/// Target sentinel meaning no target. eneControl and eneShot do nothing for such a plane,
		/// and myChkAim never reports it as aimed at. Any non-negative target is used as an index
		/// into frPlane.
		/// </summary>
		private const int KARA = -1;
        //味方、敵のコントロールで出来る限り撃墜するプレイヤー機を追尾するフラグ
        private const int MYSELF = -2;

        //設定
        private Settings settings;

        //難易度
        private Level level;

        /// <summary>
        /// Each chkStage method switches on this value, and every level has its own process
        /// sequence and thresholds.
        /// </summary>
        public enum Level
        {
            NORMAL,
            HARD,
            VERYHARD,
        }

        //スクリーンアスペクト比
        private float screenRate;

        //ステータスフラグ
        public bool statusFlg = false;

        //楽勝、余裕、普通、強撃、苦戦
        public int statusKind = 0;

        //サブステータスフラグ
        public int statusNo = 0;

        //ステージ開始までのウェイト
        private int stageWait = 0;

        //フェーズ
        private int stage = 4;

        //プロセス用
        private int process = 0;

        //最終スコア
        private int score;

        /// <summary>
        /// Six postEneFormation109 groups, 24 fighters if enough slots are free. The centre column
        /// at x holds two groups at altitudes 240 and 300. The side columns at x−200 and x+200 each
        /// hold one group at 260 on the z line and one at 290 that is 200 further along z.
        /// </summary>
        private void postEneWave109(float x, float z)
        {
            postEneFormation109(x, 240, z, 0, (float)(Math.PI) / 1, 0);
            postEneFormation109(x, 300, z, 0, (float)(Math.PI) / 1, 0);
            postEneFormation109(x + 200, 260, z, 0, (float)(Math.PI) / 1, 0);
            postEneFormation109(x + 200, 290, z + 200, 0, (float)(Math.PI) / 1, 0);
            postEneFormation109(x - 200, 260, z, 0, (float)(Math.PI) / 1, 0);
            postEneFormation109(x - 200, 290, z + 200, 0, (float)(Math.PI) / 1, 0);
        }

        /// <summary>
        /// Lighter three-group version with 12 fighters, all on the same z line. The centre group
        /// is at altitude 240 and the two side groups at x±200 are at 260.
        /// </summary>
        private void postEneWave109b(float x, float z)
        {
            postEneFormation109(x, 240, z, 0, (float)(Math.PI) / 1, 0);
            postEneFormation109(x + 200, 260, z, 0, (float)(Math.PI) / 1, 0);
            postEneFormation109(x - 200, 260, z, 0, (float)(Math.PI) / 1, 0);
        }

        /// <summary>
        /// Same layout as postEneWave109 but built with postEneFormation110 (kind 3). The side
        /// columns sit at x±300 because that formation spans ±90 instead of ±60.
        /// </summary>
        private void postEneWave110(float x, float z)
        {
            postEneFormation110(x, 240, z, 0, (float)(Math.PI) / 1, 0);
            postEneFormation110(x, 300, z, 0, (float)(Math.PI) / 1, 0);
            postEneFormation110(x + 300, 260, z, 0, (float)(Math.PI) / 1, 0);
            postEneFormation110(x + 300, 290, z + 200, 0, (float)(Math.PI) / 1, 0);
            postEneFormation110(x - 300, 260, z, 0, (float)(Math.PI) / 1, 0);
            postEneFormation110(x - 300, 290, z + 200, 0, (float)(Math.PI) / 1, 0);
        }

        /// <summary>
        /// Four kind-3 groups, 16 planes. Two are stacked at x (altitudes 240 and 300) and two at
        /// x±300 at altitude 280, all on the same z line.
        /// </summary>
        private void postEneWave110b(float x, float z)
        {
            //x座標は正面で0とする。
            postEneFormation110(x, 240, z, 0, (float)(Math.PI) / 1, 0);
            postEneFormation110(x, 300, z, 0, (float)(Math.PI) / 1, 0);
            postEneFormation110(x + 300, 280, z, 0, (float)(Math.PI) / 1, 0);
            postEneFormation110(x - 300, 280, z, 0, (float)(Math.PI) / 1, 0);


        } 


        /// <summary>
        /// Four aces in the same spread as postEneFormation109 at altitude 300. For example x=1000,
        /// z=3100 gives (940,293,3113), (980,300,3100), (1020,300,3100) and (1060,293,3113).
        /// </summary>
        private void postEneFormation109Ace(float x, float z)
        {
            postEne109Ace(x - 60, 300 - 7, z + 13);
            postEne109Ace(x - 20, 300, z);
            postEne109Ace(x + 20, 300, z);
            postEne109Ace(x + 60, 300 - 7, z + 13);

        }

        //エース機
        private void postEne109Ace(float x, float y, float z)
        {
            // Kind 2 with skin 1 is the combination that postEne swaps to model 12. All stats
            // still come from planeData[2].
            postEne(2, 1, x, y, z, 0, (float)(Math.PI) / 1, 0);
        }

        //エース機  y＝300
        private void postEne109Ace(float x, float z)
        {
            // Same as the three-argument overload with y fixed at 300. The stage scripts use this
            // form for single aces.
            postEne(2, 1, x, 300, z, 0, (float)(Math.PI) / 1, 0);
        }

        /// <summary>
        /// Four kind-2 fighters: the inner pair at x±20 on the given altitude and z, and the outer
        /// pair at x±60, 7 lower and 13 further along z. For example (1000,240,3000) gives
        /// (940,233,3013), (980,240,3000), (1020,240,3000) and (1060,233,3013). Every call in this
        /// document passes a yaw of π and no pitch or roll.
        /// </summary>
        private void postEneFormation109(float x, float y, float z, float rx, float ry, float rz)
        {
            postEne(2, 0, x - 60, y - 7, z + 13, rx, ry, rz);
            postEne(2, 0, x - 20, y, z, rx, ry, rz);
            postEne(2, 0, x + 20, y, z, rx, ry, rz);
            postEne(2, 0, x + 60, y - 7, z + 13, rx, ry, rz);
        }

        /// <summary>
        /// Kind-3 version with a wider spread. The inner pair sits at x±30 and the outer pair at
        /// x±90, 10 lower and 20 further along z.
        /// </summary>
        private void postEneFormation110(float x, float y, float z, float rx, float ry, float rz)
        {
            postEne(3, 0, x - 90, y - 10, z + 20, rx, ry, rz);
            postEne(3, 0, x - 30, y, z, rx, ry, rz);
            postEne(3, 0, x + 30, y, z, rx, ry, rz);
            postEne(3, 0, x + 90, y - 10, z + 20, rx, ry, rz);
        }

        //空いている敵機に配置
        private void postEne(int kind, int skin, float x, float y, float z, float rx, float ry, float rz)
        {
            // Only the model index can differ from kind. Stats and engine models below are always
            // looked up with kind itself.
            int modelKind = kind;
            // Linear scan for the first slot whose flg is false; the break after init places
            // exactly one plane. If every slot is active, the request is dropped and eneNum is
            // left unchanged, so a wave can come out smaller than its group count.
            for (int i = 0; i < enePlane.Length; i++)
            {
                if (!enePlane[i].flg)
                {
                    //エース機は別モデル
                    if (kind == 2 && skin == 1)
                    {
                        modelKind = 12;
                    }
                    // The body is duplicated from model[modelKind], and the two engines are
                    // duplicated from planeData[kind].EngineModel. Each copy is named with the
                    // slot index appended, so the names are distinct per slot. Armour, smoke
                    // threshold, speeds and name all come from planeData[kind], so an ace differs
                    // from a normal kind-2 plane only in its body model.
                    enePlane[i].init(
                        (TVActor2)model[modelKind].Duplicate("Eneplane" + i),
                        kind,
                        skin,
                        planeData[kind].Armor,//装甲
                        planeData[kind].ArmorSmoke,
                        planeData[kind].Speed,
                        planeData[kind].YokoSpeed,
                        planeData[kind].Name,
                        x, y, z, rx, ry, rz,
                        planeData[kind].Engine,
                        (TVActor2)model[planeData[kind].EngineModel].Duplicate("Eneplaneengine0" + i),
                        (TVActor2)model[planeData[kind].EngineModel].Duplicate("Eneplaneengine1" + i),
                        planeData[kind].Ex);
                    enePlane[i].getRot();
                    // Pairs with the decrement in delEne. The stage scripts read eneNum to decide
                    // when the next wave may come.
                    eneNum++;
                    break;
                }
            }
        }

        /// <summary>
        /// Final stage script. Each process case fires once when its condition holds and then
        /// advances. The last case waits for every bomber to be gone, sets the end flags, and
        /// leaves process at 6, which the default case ignores on later calls.
        /// </summary>
        private void chkStage6(Level l)
        {
            switch (l)
            {
                case Level.NORMAL:
                    switch (process)
                    {
                        case 0:
                            // Exact equality: the opening wave starts on the call where stageWait
                            // is 300. chkStage5 sets stageWait to 400 when it switches to this
                            // stage, so the wave does not start immediately.
                            if (stageWait == 300)
                            {
                                frReinRate = 6;
                                // Only one enemy at a time is assigned to chase the player on
                                // NORMAL.
                                eneMeAllNum = 1;

                                postEneWave109(1000, 3000); 
                                postEne109Ace(1000, 3500);

                                postBombWave(6, true, 1000, 270, 2400);

                                process = 1;
                            }
                            break;
                        case 1:
                            // NORMAL waits for fewer than 8 fighters and no bombers. HARD and
                            // VERYHARD compare with ZANGAI_MAX (10) instead, so their waves arrive
                            // while more enemies are still flying.
                            if (eneNum < 8 && bombNum == 0)
                            {
                                postEneWave109b(1000, VIEW_DIST_MAX);

                                postBombWave(6, false, 1000, 250, 2400);

                                process = 2;
                            }
                            break;
                        case 2:
                            if (eneNum < 8 && bombNum == 0)
                            {
                                postEneWave109(1000, VIEW_DIST_MAX);

                                postBombWave(6, false, 1000, 230, 2400);

                                process = 3;
                            }
                            break;
                        case 3:
                            if (eneNum < 6 && bombNum == 0)
                            {
                                postEneWave109b(1000, VIEW_DIST_MAX);
                                // The last NORMAL step adds one ace on top of the lighter wave.
                                postEne109Ace(1000, 3500);

                                postBombWave(6, false, 1000, 270, 2400);

                                process = 4;
                            }
                            break;
                        case 4:
                            //爆撃機がいなくなったら
                            if (bombNum == 0)
                            {
                                process = 6;
                                //味方引き上げ
                                hikiage = true;
                                // The win path sets gameEnd and gameWin together and clears
                                // DoMainLoop, which is the loop flag. hikiage is set first so
                                // allies pull back.
                                gameEnd = true;
                                gameWin = true;
                                DoMainLoop = false;
                            }
                            break;
                        default:
                            break;
                    }
                    break;

                case Level.HARD:
                    switch (process)
                    {
                        case 0:
                            if (stageWait == 300)
                            {
                                frReinRate = 6;

                                postEneWave109(1000, 3000); 
                                postEne109Ace(1000, 3500);

                                postBombWave(6, true, 1000, 270, 2400);

                                process = 1;
                            }
                            break;
                        case 1:
                            // Same structure as NORMAL, with the looser ZANGAI_MAX threshold.
                            if (eneNum < ZANGAI_MAX && bombNum == 0)
                            {
                                postEneWave109b(1000, VIEW_DIST_MAX);

                                postBombWave(6, false, 1000, 250, 2400);

                                process = 2;
                            }
                            break;
                        case 2:
                            if (eneNum < ZANGAI_MAX && bombNum == 0)
                            {
                                postEneWave109(1000, VIEW_DIST_MAX);

                                postBombWave(6, false, 1000, 230, 2400);

                                process = 3;
                            }
                            break;
                        case 3:
                            if (eneNum < 6 && bombNum == 0)
                            {
                                postEneWave109b(1000, VIEW_DIST_MAX);
                                postEne109Ace(1000, 3000);

                                // The extra four-ace formation appears only while frNum is at
                                // least 16. VERYHARD lowers this to 14, so keeping more allies
                                // alive brings more aces.
                                if (16 <= frNum)
                                {
                                    postEneFormation109Ace(1000, 3100);
                                }

                                postBombWave(6, false, 1000, 270, 2400);

                                process = 4;
                            }
                            break;
                        case 4:
                            //爆撃機がいなくなったら
                            if (bombNum == 0)
                            {
                                process = 6;
                                //味方引き上げ
                                hikiage = true;
                                gameEnd = true;
                                gameWin = true;
                                DoMainLoop = false;
                            }
                            break;
                        default:
                            break;
                    }
                    break;

                case Level.VERYHARD:
                    switch (process)
                    {
                        case 0:
                            if (stageWait == 300)
                            {
                                // Two enemies are sent after the player on VERYHARD, against one
                                // on NORMAL.
                                eneMeAllNum = 2;
                                frReinRate = 5;

                                postEneWave109(1000, 3000); 
                                postEne109Ace(1000, 3500);

                                postBombWave(6, true, 1000, 270, 2400);

                                process = 1;
                            }
                            break;
                        case 1:
                            if (eneNum < ZANGAI_MAX && bombNum == 0)
                            {
                                postEneWave109b(1000, VIEW_DIST_MAX);

                                postBombWave(6, false, 1000, 250, 2400);

                                process = 2;
                            }
                            break;
                        case 2:
                            // VERYHARD cases 2 and 3 do not check bombNum, so fighter waves keep
                            // coming while bombers from the earlier wave are still alive.
                            if (eneNum < ZANGAI_MAX)
                            {
                                postEneWave109b(1000, VIEW_DIST_MAX);

                                process = 3;
                            }
                            break;
                        case 3:
                            if (eneNum < ZANGAI_MAX)
                            {
                                postEneWave109(1000, VIEW_DIST_MAX);

                                postBombWave(6, false, 1000, 230, 2400);

                                process = 4;
                            }
                            break;
                        case 4:
                            if (eneNum < 6 && bombNum == 0)
                            {
                                postEneWave109b(1000, VIEW_DIST_MAX);
                                postEne109Ace(1000, 3000);

                                if (14 <= frNum)
                                {
                                    postEneFormation109Ace(1000, 3100);
                                }
                                postBombWave(6, false, 1000, 270, 2400);

                                process = 5;
                            }
                            break;
                        case 5:
                            //爆撃機がいなくなったら
                            if (bombNum == 0)
                            {
                                process = 6;
                                //味方引き上げ
                                hikiage = true;
                                gameEnd = true;
                                gameWin = true;
                                DoMainLoop = false;
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }


        //敵機が地上に到達
        private void collGoundEne(Eneplane p)
        {
            //視界に見える敵に限り爆発
            if (p.mesh.IsVisible())
            {
                // Sound and explosion only when IsVisible reports the mesh on screen. The slot is
                // freed by delEne in both cases.
                soundEffect(MainForm.SoundKind.EXP, p.pos);
                setExp(p.pos);
            }

            delEne(p);
        }

        //墜落中の煙を作る
        private void showEneCrashSmoke(Eneplane p)
        {
            // Only for planes already crashing. The non-crash smoke is handled by
            // showEneplaneSmoke.
            if (!p.crash)
            {
                return;
            }

            // smokeWait is shared with showEneplaneSmoke, but each method returns early in the
            // opposite crash state, so only one of them advances it at a time. When the counter
            // reaches 10, a puff is made with the plane's rotation and the counter restarts from
            // 0.
            if (++p.smokeWait == 10)
            {
                smokeCrash.makeSmoke(3, p.pos, p.rot);
                p.smokeWait = 0;
            }
        }

        //煙を作る
        private void showEneplaneSmoke(Eneplane p)
        {
            // A crashing plane returns here so that it does not get both kinds of smoke.
            if (p.crash)
            {
                return;
            }

            //エンジンを潰された。
            if (!p.smoke)
            {
                return;
            }

            // Damaged, still-flying planes emit a puff each time the counter reaches 15, which is
            // a slower rate than the 10 used while crashing.
            if (++p.smokeWait == 15)
            {
                smoke.makeSmoke(0, p.pos);
                p.smokeWait = 0;
            }
        }

        //メッシュ削除するのみ
        private void delEne(Eneplane p)
        {
            // Reverses postEne's bookkeeping. Once flg is false, the slot is picked up by the next
            // postEne scan. The body and both engine mesh references become null, which is why
            // loops such as eneAvoid test flg before touching mesh.
            eneNum--;
            p.flg = false;
            p.mesh = null;
            p.engine[0].mesh = null;
            p.engine[1].mesh = null;
        }

        //プレイヤー機に近いものから順にプレイヤー機追尾にする
        private void searchEneMeTarget()
        {
            // Column 0 holds the slot index stored as a float, and column 1 holds the distance.
            // Inactive slots keep 9999, so they sort last and act as an end marker.
            float[,] arr = new float[enePlane.Length, 2];

            for (int i = 0; i < enePlane.Length; i++)
            {
                // Every enemy's target is cleared first, including those that were chasing a
                // friendly plane, so searchEneFreeTarget will choose for them again.
                enePlane[i].target= MainForm.KARA;

                //0に番号
                arr[i, 0] = i;
                //1に数値
                arr[i, 1] = 9999;

                if (enePlane[i].flg)
                {
                    arr[i, 1] = MathLibrary.GetDistance3D(
                        myPlane.pos.x, myPlane.pos.y, myPlane.pos.z,
                        enePlane[i].pos.x, enePlane[i].pos.y, enePlane[i].pos.z);
                }
            }

            // Exchange sort, ascending by distance, moving the index with its distance. For
            // example, distances [500, 9999, 200] become (2,200), (0,500), (1,9999). With
            // eneMeAllNum 2, slots 2 and 0 get MYSELF.
            for (int i = 0; i < enePlane.Length - 1; i++)
            {
                for (int j = i + 1; j < enePlane.Length; j++)
                {
                    if (arr[i, 1] > arr[j, 1])
                    {
                        swap(ref arr[j, 0], ref arr[i, 0]);
                        swap(ref arr[j, 1], ref arr[i, 1]);
                    }
                }
            }


            eneMeNum = 0;
            // Takes the nearest eneMeAllNum entries and stops at the first 9999 marker. When fewer
            // planes are active than the limit, every active one chases the player.
            for (int i = 0; i < eneMeAllNum; i++)
            {
                if (arr[i, 1] == 9999)
                {
                    break;
                }

                enePlane[(int)arr[i, 0]].target = MainForm.MYSELF;
                eneMeNum++;
            }
            
        }

        //最も近くにいる味方を目標とする
        private void searchEneFreeTarget(Eneplane p, int n)
        {
            // selectNum is used only when flg is true, so its initial 0 never picks frPlane[0] by
            // default.
            bool flg = false;
            float selectDist = 99999;
            int selectNum = 0;

            // Planes that already have a target, including MYSELF, keep it.
            if (p.target != MainForm.KARA)
            {
                return;
            }

            for (int i = 0; i < frPlane.Length; i++)
            {
                Eneplane plane = frPlane[i];
                // pursuited skips friendly planes that another enemy has already claimed through
                // this method.
                if (plane.flg && !plane.pursuited)
                {
                    // Also skips a friendly plane in ENEMY mode whose target is this enemy's index
                    // n. All other active, unclaimed friendly planes compete on distance.
                    if ((plane.targetMode != Eneplane.TargetMode.ENEMY || plane.target != n))
                    {
                        float kyori = MathLibrary.GetDistance3D(
                        p.pos.x, p.pos.y, p.pos.z,
                        plane.pos.x, plane.pos.y, plane.pos.z);

                        // Strict less-than means a tie keeps the lower index.
                        if (kyori < selectDist)
                        {
                            selectDist = kyori;
                            selectNum = i;
                            flg = true;
                        }
                    }
                }
            }

            // If nothing qualifies, target stays KARA, and eneControl and eneShot leave the plane
            // idle on that call.
            if (flg)
            {
                p.target = selectNum;
                frPlane[selectNum].pursuited = true;
            }
        }

        /// <summary>
        /// Thin wrapper that returns p.damage's result and passes both out flags back unchanged.
        /// </summary>
        private bool EneplaneDamage(Eneplane p, out bool flg, out bool flg2)
        {
            if (p.damage(out flg, out flg2))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same wrapper for the damage overload that also updates a hit count by reference.
        /// </summary>
        private bool EneplaneDamage(Eneplane p, out bool flg, ref int hit, out bool flg2)
        {
            if (p.damage(out flg, ref hit, out flg2))
            {
                return true;
            }

            return false;
        }

        //プレイヤー機の射線上にいるか
        private bool myChkAim(Eneplane p)
        {
            D3DVECTOR vec;
            float dist = 0;

            // Cleared on every call so that a flag from an earlier frame does not survive when the
            // plane leaves the line of fire.
            p.aimed = false;

            // Untargeted planes never count as aimed at, so they never dodge.
            if (p.target==MainForm.KARA)
            {
                return false;
            }


            //プレイヤー機について少し押し出したあたり
            vec = myPlane.getTmpPos(SHOT_DIST_MY * 0.75f);
            // Tests the segment from the player to three quarters of SHOT_DIST_MY ahead against
            // the enemy's bounding box. A box test is coarser than the accurate test used for
            // enemy fire, so near misses also count as aimed at.
            if (p.mesh.Collide(ref myPlane.pos, ref vec, CONST_TV_TESTTYPE.TV_TESTTYPE_BOUNDINGBOX, ref dist))
            {
                p.aimed = true;
                return true;
            }

            return false;
        }

        //退避
        private void EneplaneControlHikiage(Eneplane p)
        {
            // Hands Control the plane's stored hpos instead of any target.
            p.Control(p.hpos);
        }

        private void eneControl(Eneplane p, int n)
        {
            // Steers each enemy: it dodges when in the player's line of fire, otherwise it pursues
            // its target. control2 gets the target's position on every pursuing call. The Control
            // approach runs only once p.wait has reached WAIT_ME_BASE or WAIT_FREE_BASE. Because
            // eneShot zeroes p.wait after firing, later calls stop after control2 until wait is
            // back at the threshold.
            float dist = 0;

            //プレイヤー機に狙われている？
            if (myChkAim(p))
            {
                // Passing its own position gives Control no pursuit point on this call. The return
                // also skips all target logic.
                p.Control(p.pos);
                return;
            }

            if (p.target == MainForm.KARA)//目標がいなかったら何もしない
            {
                return;
            }

            switch (p.target)
            {
                case MainForm.MYSELF:
                    p.control2(myPlane.pos);
                    if (p.wait < WAIT_ME_BASE)
                    {
                        return;
                    }
                    
                    dist = MathLibrary.GetDistance3D(
                        p.pos.x, p.pos.y, p.pos.z,
                        myPlane.pos.x, myPlane.pos.y, myPlane.pos.z);

                    // Inside SHOT_DIST the plane is given getTmpPos(-SHOT_DIST/2), the opposite
                    // offset from the one used when it is farther out. myPlane.aimed is set true
                    // here and is not cleared in this method.
                    if (dist < SHOT_DIST)
                    {
                        //撃墜できそうなので限界接近
                        p.Control(myPlane.getTmpPos(-SHOT_DIST / 2));
                        myPlane.aimed = true;
                    }
                    else
                    {
                        p.Control(myPlane.getTmpPos(SHOT_DIST / 2));
                    }

                    break;
                default:
                    //味方機
                    p.control2(frPlane[p.target].pos);
                    if (p.wait < WAIT_FREE_BASE)
                    {
                        return;
                    }

                    dist = MathLibrary.GetDistance3D(
                        p.pos.x, p.pos.y, p.pos.z,
                        frPlane[p.target].pos.x, frPlane[p.target].pos.y, frPlane[p.target].pos.z);

                    // Same distance rule as for the player, but no aimed flag is set on the
                    // friendly plane.
                    if (dist < SHOT_DIST)
                    {
                        //撃墜できそうなので限界接近
                        p.Control(frPlane[p.target].getTmpPos(-SHOT_DIST / 2));
                    }
                    else
                    {
                        p.Control(frPlane[p.target].getTmpPos(SHOT_DIST / 2));
                    }
                    break;
            }
        }

        //プレイヤーと目の前の目標を撃つ
        private void eneShot(Eneplane p, int n)
        {
            // Stays false for shots at a friendly plane unless the rate counter below completes a
            // cycle.
            bool blt = false;
        
            if (p.target == MainForm.KARA)
            {
                return;
            }

            switch (p.target)
            {
                case MainForm.MYSELF:
                    // This is the shared counter, so enemies chasing the player take turns with
                    // one firing cadence.
                    if (++shotMeWait < GUN_WAIT_ME_BASE)
                    {
                        return;
                    }

                    //射線を確認
                    if (!eneChkRayMe(p))
                    {
                        return;
                    }

                    // Shots at the player always pass true as the third argument.
                    eneGun.makeGun(p.pos, p.rot, true);
                    shotMeWait = 0;
                    // Zeroing p.wait makes eneControl return after control2 on the following
                    // calls, so the plane holds off its close approach.
                    p.wait = 0;//連続で発砲しない

                    break;
                default:
                    // Friendly targets use the per-plane shotWait instead of the shared counter.
                    if (p.shotWait < GUN_WAIT_BASE)
                    {
                        return;
                    }

                    //射線を確認
                    if (!eneChkRay(p))
                    {
                        return;
                    }

                    // Only every SHOT_RATE_ENE-th shot at a friendly plane passes true to makeGun
                    // and zeroes p.wait; the shots in between pass false.
                    if (++p.shotRate == SHOT_RATE_ENE)
                    {
                        blt = true;
                        p.shotRate = 0;
                        p.wait = 0;//連続で発砲しない
                    }

                    eneGun.makeGun(p.pos, p.rot, blt);

                    // Zeroed after every shot at a friendly plane, whether or not it was the
                    // rate-counted one.
                    p.shotWait = 0;



                    break;
            }

        }

        //味方、プレイヤーを避けて通る。
        private bool eneAvoid(Eneplane p, int n)
        {
            float dist = 0;
            // A single probe segment from the plane's position to AVOID_PLANE_DIST ahead, tested
            // against bounding spheres.
            D3DVECTOR vec = p.getTmpPos(AVOID_PLANE_DIST);
            //プレイヤー
            if (myPlane.mesh.Collide(ref p.pos, ref vec, CONST_TV_TESTTYPE.TV_TESTTYPE_BOUNDINGSPHERE, ref dist))
            {
                // The plane climbs when the obstacle is at or below its altitude and dives when it
                // is above. Equal altitude climbs.
                if (myPlane.pos.y <= p.pos.y)
                {
                    p.flyUp();
                }
                else
                {
                    p.flyDown();
                }
                return true;
            }

            //味方
            for (int i = 0; i < enePlane.Length; i++)
            {
                // Skips the plane itself and inactive slots. Inactive slots have a null mesh after
                // delEne, so the flg test must come first.
                if (enePlane[i].flg && i != n)
                {

                    if (enePlane[i].mesh.Collide(ref p.pos, ref vec, CONST_TV_TESTTYPE.TV_TESTTYPE_BOUNDINGSPHERE, ref dist))
                    {
                        if (enePlane[i].pos.y <= p.pos.y)
                        {
                            p.flyUp();
                        }
                        else
                        {
                            p.flyDown();
                        }

                        // The first obstacle found decides, so at most one climb or dive happens
                        // per call. The player is always checked first.
                        return true;
                    }
                }
            }

            return false;
        }

        //目標の味方機に射線が届いているか？
        private bool eneChkRay(Eneplane p)
        {
            float dist = 0;

            //爆発処理で値が無くなるのでしょうがねぇ
            if (frPlane[p.target].mesh == null)
            {
                return false;
            }

            // Uses the accurate mesh test over SHOT_DIST, unlike the bounding box in myChkAim, so
            // a friendly plane is fired on only when the line really meets its mesh.
            D3DVECTOR vec = p.getTmpPos(SHOT_DIST);
            if (frPlane[p.target].mesh.Collide(ref p.pos, ref vec, CONST_TV_TESTTYPE.TV_TESTTYPE_ACCURATETESTING, ref dist))
            {
                return true;
            }

            return false;
        }

        //敵機からプレイヤー機に射線が届いているか？
        private bool eneChkRayMe(Eneplane p)
        {
            float dist = 0;

            // Same accurate test against the player, with no null guard for myPlane.mesh.
            D3DVECTOR vec = p.getTmpPos(SHOT_DIST);
            if (myPlane.mesh.Collide(ref p.pos, ref vec, CONST_TV_TESTTYPE.TV_TESTTYPE_ACCURATETESTING, ref dist))
            {
                return true;
            }

            return false;
        }



        /// <summary>
        /// Middle stage script. Unlike stages 4 and 6, its opening wave fires when stageWait is
        /// exactly 0. The final step calls recover and switches to stage 6 with process 0 and
        /// stageWait 400.
        /// </summary>
        private void chkStage5(Level l)
        {
            switch (l)
            {
                case Level.NORMAL:
                    switch (process)
                    {
                        case 0:
                            if (stageWait == 0)
                            {
                                frReinRate = 5;

                                postEneWave109(1000, 3000);
                                postEne109Ace(1000, 3500);

                                postBombWave(5, false, 1000, 250, 2400);

                                process = 1;
                            }
                            break;
                        case 1:
                            if (eneNum < 8 && bombNum == 0)
                            {
                                postEneWave109b(1000, VIEW_DIST_MAX);


                                // The second and third NORMAL steps pass true to postBombWave,
                                // unlike the first and fourth.
                                postBombWave(6, true, 1000, 270, 2400);

                                process = 2;
                            }
                            break;
                        case 2:
                            if (eneNum < 8 && bombNum == 0)
                            {
                                postEneWave109(1000, VIEW_DIST_MAX);
                                postEne109Ace(1000, 3000);

                                postBombWave(4, true, 1000, 270, 2400);

                                process = 3;
                            }
                            break;
                        case 3:
                            if (eneNum < 8 && bombNum == 0)
                            {
                                postEneWave109b(1000, VIEW_DIST_MAX);

                                postBombWave(6, false, 1000, 250, 2400);

                                process = 4;
                            }
                            break;
                        case 4:
                            // Ends the stage once fewer than 5 fighters remain and no bombers are
                            // left. recover runs before the stage fields change, and process
                            // restarts at 0 so chkStage6 begins at its case 0.
                            if (eneNum < 5 && bombNum == 0)
                            {
                                //今ここで回復させちゃう
                                recover();


                                stage = 6;
                                process = 0;
                                stageWait = 400;
                            }
                            break;
                        default:
                            break;
                    }
                    break;

                case Level.HARD:
                    switch (process)
                    {
                        case 0:
                            if (stageWait == 0)
                            {
                                frReinRate = 5;


                                postEneWave109(1000, 3000); 
                                postEne109Ace(1000, 3500);

                                postBombWave(5, false, 1000, 250, 2400);

                                process = 1;
                            }
                            break;
                        case 1:
                            // HARD follows NORMAL step for step, only with ZANGAI_MAX (10) in
                            // place of 8.
                            if (eneNum < ZANGAI_MAX && bombNum == 0)
                            {
                                postEneWave109b(1000, VIEW_DIST_MAX);


                                postBombWave(6, true, 1000, 270, 2400);

                                process = 2;
                            }
                            break;
                        case 2:
                            if (eneNum < ZANGAI_MAX && bombNum == 0)
                            {
                                postEneWave109(1000, VIEW_DIST_MAX);
                                postEne109Ace(1000, 3000);

                                postBombWave(4, true, 1000, 270, 2400);

                                process = 3;
                            }
                            break;
                        case 3:
                            if (eneNum < ZANGAI_MAX && bombNum == 0)
                            {
                                postEneWave109b(1000, VIEW_DIST_MAX);

                                postBombWave(6, false, 1000, 250, 2400);

                                process = 4;
                            }
                            break;
                        case 4:
                            if (eneNum < 5 && bombNum == 0)
                            {
                                //今ここで回復させちゃう
                                recover();


                                stage = 6;
                                process = 0;
                                stageWait = 400;
                            }
                            break;
                        default:
                            break;
                    }
                    break;

                case Level.VERYHARD:
                    switch (process)
                    {
                        case 0:
                            if (stageWait == 0)
                            {
                                // VERYHARD sends one enemy after the player and uses the fastest
                                // reinforcement value of this stage.
                                eneMeAllNum = 1;
                                frReinRate = 4;

                                postEneWave109(1000, 3000);
                                postEne109Ace(1000, 3500);

                                postBombWave(5, false, 1000, 250, 2400);

                                process = 1;
                            }
                            break;
                        case 1:
                            if (eneNum < ZANGAI_MAX && bombNum == 0)
                            {
                                postEneWave109b(1000, VIEW_DIST_MAX);


                                postBombWave(6, true, 1000, 270, 2400);

                                process = 2;
                            }
                            break;
                        case 2:
                            // VERYHARD cases 2 and 3 skip the bombNum check, so fighter waves
                            // overlap the bombers still in play.
                            if (eneNum < ZANGAI_MAX)
                            {
                                postEneWave109b(1000, VIEW_DIST_MAX);

                                process = 3;
                            }
                            break;
                        case 3:
                            if (eneNum < ZANGAI_MAX)
                            {
                                postEneWave109(1000, VIEW_DIST_MAX);
                                postEne109Ace(1000, 3000);

                                // The extra ace formation comes only while frNum is at least 14.
                                if (14 <= frNum)
                                {
                                    postEneFormation109Ace(1000, 3100);
                                }

                                postBombWave(4, true, 1000, 270, 2400);

                                process = 4;
                            }
                            break;
                        case 4:
                            if (eneNum < ZANGAI_MAX && bombNum == 0)
                            {
                                postEneWave109b(1000, VIEW_DIST_MAX);

                                postBombWave(6, false, 1000, 250, 2400);

                                process = 5;
                            }
                            break;
                        case 5:
                            if (eneNum < 5 && bombNum == 0)
                            {
                                //今ここで回復させちゃう
                                recover();


                                stage = 6;
                                process = 0;
                                stageWait = 400;
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// First stage script; the stage field starts at 4. The final step calls recover and moves
        /// to stage 5 with process 0. It sets stageWait to 300, or 400 on VERYHARD, and calls
        /// Demo2_Loop after the stage fields have already been switched.
        /// </summary>
        private void chkStage4(Level l)
        {
            switch (l)
            {
                case Level.NORMAL:
                    switch (process)
                    {
                        case 0:
                            if (stageWait == 300)
                            {
                                frReinRate = 4;

                                postEneWave109(1000, 3000);

                                postBombWave(5, false, 1000, 270, 2400);

                                process = 1;
                            }
                            break;
                        case 1:
                            // This step checks only eneNum, so the second fighter wave can arrive
                            // while the first bombers are still alive.
                            if (eneNum < 8)
                            {
                                postEneWave109b(1000, VIEW_DIST_MAX);


                                process = 2;
                            }
                            break;
                        case 2:
                            if (eneNum < 8 && bombNum == 0)
                            {
                                postEneWave109(1000, VIEW_DIST_MAX);

                                postBombWave(5, false, 1000, 280, 2400);

                                process = 3;
                            }
                            break;
                        case 3:
                            if (eneNum < 5 && bombNum == 0)
                            {
                                //今ここで回復させちゃう
                                recover();


                                stage = 5;
                                process = 0;
                                stageWait = 300;
                                // Demo2_Loop is called inside this stage check, after stage,
                                // process and stageWait already hold stage 5's starting values.
                                Demo2_Loop();
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                case Level.HARD:
                    switch (process)
                    {
                        case 0:
                            if (stageWait == 300)
                            {
                                frReinRate = 4;

                                postEneWave109(1000, 3000);
                                // HARD adds an ace to the opening wave that NORMAL lacks.
                                postEne109Ace(1000, 3500);

                                postBombWave(5, false, 1000, 270, 2400);

                                process = 1;
                            }
                            break;
                        case 1:
                            if (eneNum < ZANGAI_MAX)
                            {
                                postEneWave109b(1000, VIEW_DIST_MAX);

                                process = 2;
                            }
                            break;
                        case 2:
                            if (eneNum < ZANGAI_MAX && bombNum == 0)
                            {
                                postEneWave109(1000, VIEW_DIST_MAX);

                                postBombWave(5, false, 1000, 230, 2400);

                                process = 3;
                            }
                            break;
                        case 3:
                            if (eneNum < 5 && bombNum == 0)
                            {
                                //今ここで回復させちゃう
                                recover();


                                stage = 5;
                                process = 0;
                                stageWait = 300;
                                Demo2_Loop();
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                case Level.VERYHARD:
                    switch (process)
                    {
                        case 0:
                            if (stageWait == 300)
                            {
                                frReinRate = 3;

                                postEneWave109(1000, 3000);
                                postEne109Ace(1000, 3500);

                                postBombWave(5, false, 1000, 270, 2400);

                                process = 1;
                            }
                            break;
                        case 1:
                            // VERYHARD cases 1 and 2 each add a light wave without waiting for
                            // bombers, so fighters build up faster than on the other levels.
                            if (eneNum < ZANGAI_MAX)
                            {
                                postEneWave109b(1000, VIEW_DIST_MAX);


                                process = 2;
                            }
                            break;
                        case 2:
                            if (eneNum < ZANGAI_MAX)
                            {
                                postEneWave109b(1000, VIEW_DIST_MAX);

                                process = 3;
                            }
                            break;
                        case 3:
                            if (eneNum < ZANGAI_MAX && bombNum == 0)
                            {
                                postEneWave109(1000, VIEW_DIST_MAX);

                                postBombWave(5, false, 1000, 230, 2400);

                                process = 4;
                            }
                            break;
                        case 4:
                            // This extra step uses 8 rather than ZANGAI_MAX and does not wait for
                            // bombers.
                            if (eneNum < 8)
                            {
                                postEneWave109b(1000, VIEW_DIST_MAX);

                                process = 5;
                            }
                            break;
                        case 5:
                            // VERYHARD needs fewer than 4 fighters to finish, stricter than the 5
                            // used on the other levels.
                            if (eneNum < 4 && bombNum == 0)
                            {
                                //今ここで回復させちゃう
                                recover();


                                stage = 5;
                                process = 0;
                                // VERYHARD sets stageWait to 400 rather than 300 on the switch to
                                // stage 5.
                                stageWait = 400;
                                Demo2_Loop();
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
