/*
 * Runs one play session from the battle loop to the results screen, and keeps the three per-level
 * high scores in Highscore.dat. Main_Loop steps the world in fixed 25 ms ticks: it updates the
 * player, friendly fighters, enemy fighters and bombers, then bullets, the town and effects, then
 * renders, and only then runs scenario, sound and input checks. Hits and kills build up in shared
 * counters (myShotNum, myHitNum, deadNum, score). When the loop ends with gameEnd set,
 * Results_Loop turns those counters into a final score and, on a new record, rewrites the file.
 * The chkStage methods move the wave sequence on through the shared process and stageWait fields.
 */
using System;
using System.IO;
using System.Text;

using TrueVision3D;
using DxVBLibA;
using System.Windows.Forms;

namespace Flight
{
	public partial class MainForm : Form
	{
		#region ハイスコア
		private void loadHighscore()
		{
			// The initial array is replaced by the Split result whenever the file has at least one
			// line, so its ENE_MAX size does not limit how many fields are read.
			string[] token = new String[ENE_MAX];
			String file, separator, buffer;
			int count = 0;
			file = "Highscore.dat";
			separator = ",";
			// A missing file leaves the highscore entries as they are, so the first run starts
			// from whatever defaults they already hold.
			if (!System.IO.File.Exists(file)){ //ファイルがなければ終了
				return;
			}
			StreamReader reader = new StreamReader(file, Encoding.UTF8);
			// Each line replaces token, so only the fields of the last line survive; saveHighscore
			// writes a single comma-joined line, which matches this.
			while((buffer = reader.ReadLine()) != null){//ロード
				token = buffer.Split(separator.ToCharArray());
			}
			reader.Close();//全部読みだしたのでファイルを閉じる
			// The same count is passed by reference to all three entries in order, so each
			// setHighscore call sees the position left by the one before it.
			for(int i=0;i<3;i++){
				highscore[i].setHighscore(token,ref count);
			}
		}
		 
		/// <summary>
		/// ハイスコアセーブ
		/// </summary>
		private void saveHighscore()
		{
			String file, buffer;
			StreamWriter writer = null;
			file = "Highscore.dat";
			// Three entries joined by commas on one line, in index order 0..2; loadHighscore
			// splits on the same separator and reads them back in that order.
			buffer = highscore[0].getHighscore() + "," + highscore[1].getHighscore() + "," + highscore[2].getHighscore();
			try {
				// The append argument is false, so each save overwrites the whole file instead of
				// adding a line.
				writer = new StreamWriter(file, false,Encoding.UTF8);//ファイルをnewして書き込み
				writer.Write(buffer);
				writer.Flush();//セーブ
			} finally {
				if (writer != null) {
					writer.Close();//セーブしたのでファイルをクローズ
				}
			}
		}
		#endregion

		#region リザルトループ
		/// <summary>
		/// リザルトループ
		/// </summary>
		private void Results_Loop()
		{
			// Counts rendered frames; the click test below ignores clicks until it passes
			// ZANGAI_MAX, so the click that ended the battle does not also close the results at
			// once.
			int count = 0;//ループ回数
			int accuracy = 0;//命中率
			int acc_point = 0;//命中率加点
			int dead_point = 0;//撃墜失点
			int score_sum = 0;//リザルト合計点
			// Time of the next scheduled frame in milliseconds; the loop advances it by wait each
			// time it comes due, giving about 40 frames per second.
			double tick = System.Environment.TickCount;//wait管理
			float wait = 25.0f;//ループwait
			bool loop = true;//ループ判定
			//画像操作
			Sprite.SETTINGS_EnableAutoBackgroundRendering(true);//バックグラウンドレンダリング
			Sprite.LOAD_Background("Data\\resultsback.png",false);//ファイル読込
			//成績読込
			accuracy = (myShotNum == 0) ? 0 : myHitNum * 100 / myShotNum;
			// The accuracy bonus is paid only once the raw score reaches 10000; e.g. score 12000
			// with 75% adds 7500, while score 9999 adds nothing.
			acc_point = (score >= 10000)? 100 * accuracy : 0;
			// Each loss counted in deadNum[0] and deadNum[1] costs 1000 points; e.g. 2 losses
			// subtract 2000, so 12000 + 7500 - 2000 = 17500.
			dead_point = (deadNum[0] + deadNum[1]) *1000;
			score_sum = (score + acc_point - dead_point);
			if(score_sum < 0){//0以下にならないように
				score_sum = 0;
			}
			//ハイスコア判定
			DateTime dt = DateTime.Now;
			// The level enum is cast to an index into highscore, so each level keeps its own
			// record; the file is rewritten only when chkHighscore returns true.
			if (highscore[(byte)level].chkHighscore(score_sum, gameWin, stage, accuracy,dt)) {//ハイスコア判定
				saveHighscore();//ハイスコアセーブ
			}
			//成績表示
			while(loop){
				// Runs only when the scheduled time has come; the inner test skips drawing when
				// the frame is already a full wait late, but tick still moves on, so a stalled
				// loop catches up without drawing a burst of frames.
				if(tick <= System.Environment.TickCount){
					if(System.Environment.TickCount < tick + wait){
						Tv.Clear(false);//clear
						ScreenText.ACTION_BeginText();//text描画開始
						ScreenText.TextureFont_DrawText("" + deadNum[2],(int)(160.0f * screenRate),(int)(VIEW_ANGLE * screenRate),-1,"Arial11");
						ScreenText.TextureFont_DrawText("" + deadNum[3],(int)(375.0f * screenRate),(int)(VIEW_ANGLE * screenRate),-1,"Arial11");
						ScreenText.TextureFont_DrawText("" + deadNum[4],(int)(570.0f * screenRate),(int)(VIEW_ANGLE * screenRate),-1,"Arial11");
						ScreenText.TextureFont_DrawText("" + deadNum[5],(int)(160.0f * screenRate),(int)(150.0f * screenRate),-1,"Arial11");
						ScreenText.TextureFont_DrawText("" + deadNum[6],(int)(375.0f * screenRate),(int)(150.0f * screenRate),-1,"Arial11");
						ScreenText.TextureFont_DrawText("" + deadNum[0],(int)(160.0f * screenRate),(int)(245.0f * screenRate),-1,"Arial11");
						ScreenText.TextureFont_DrawText("" + deadNum[1],(int)(375.0f * screenRate),(int)(245.0f * screenRate),-1,"Arial11");
						ScreenText.TextureFont_DrawText("" + myHitNum,(int)(100.0f * screenRate),(int)(335.0f * screenRate),-1,"Arial11");
						ScreenText.TextureFont_DrawText("" + myShotNum,(int)(230.0f * screenRate),(int)(335.0f * screenRate),-1,"Arial11");
						ScreenText.TextureFont_DrawText("" + accuracy + " %",(int)(400.0f * screenRate),(int)(335.0f * screenRate),-1,"Arial11");
						// The colour is given as a signed int, so the 32-bit ARGB value is cast
						// with unchecked to avoid a compile-time overflow error.
						ScreenText.TextureFont_DrawText("" + score.ToString("000000"),(int)(115.0f * screenRate),(int)(407.0f * screenRate),unchecked((int)0xFFFFFF00),"Arial11");
						ScreenText.TextureFont_DrawText("" + acc_point.ToString("#####"),(int)(225.0f * screenRate),(int)(407.0f * screenRate),unchecked((int)0xFFFFFF00),"Arial11");
						ScreenText.TextureFont_DrawText("" + dead_point.ToString("#####"),(int)(WALL_Y_MAX * screenRate),(int)(407.0f * screenRate),unchecked((int)0xFFFFFF00),"Arial11");
						ScreenText.TextureFont_DrawText("" + score_sum.ToString("000000"),(int)(443.0f * screenRate),(int)(407.0f * screenRate),unchecked((int)0xFFFFFF00),"Arial11u");
						ScreenText.ACTION_EndText();//text描画終了

						Tv.RenderToScreen();//スクリーンレンダ
						InputEngine.GetMouseState(ref mouseX,ref mouseY,ref leftClick,ref rightClick,ref middleClick,ref mouseRoll);//マウス
						// Post-increment: count moves up on every drawn frame, and a click is
						// accepted only once it exceeds ZANGAI_MAX.
						if(ZANGAI_MAX < count++){//クリックされたらループを抜ける
							if(leftClick!= 0 || rightClick != 0){
								loop = false;
							}
						}
						if (InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_F12)){//スクリーンショット
							takePicture();
						}
					}
					tick += wait;
				}
				// Lets the form process window messages between ticks; without it the window would
				// stop responding while this loop spins.
				Application.DoEvents();
			}
		}
		#endregion

		#region メインループ
		/// <summary>
		/// メインループ
		/// </summary>
		private void Main_Loop()
		{
			// showStatus is stored as a delegate and called later inside the text-drawing block,
			// between BeginText and EndText.
			Callback clb = new Callback(showStatus);
			double tick = System.Environment.TickCount;
			float wait = 25.0f;
			// fm is the value frame is set to on a hit; frame counts up each tick and the flash
			// stops when it reaches 0, so a hit flash lasts 15 ticks. wl is how many ticks the
			// player stays down before respawning.
			int fm = -15, wl = 100;
			frame =shootFrame =0;
			DoMainLoop = true;
			
			while (DoMainLoop){
				//更新処理
				if(tick <= System.Environment.TickCount){
					if(System.Environment.TickCount < tick + wait){
						Tv.Clear(false);               //clear

						// deadFrame counts down while the player is down: at 99 the screen starts
						// fading out, and at 1 the plane is re-created and faded back in. A value
						// of 0 means no respawn is pending.
						if(0 < myPlane.deadFrame){
							if(myPlane.deadFrame == 99){
								GraphicEffect.FadeOut(3800.0f);//フェードアウト
							}
							if(myPlane.deadFrame == 1){
								myPlane.init(planeData[0].Armor, 1000f, 300f, 0, 0, 0, 0); ;
								GraphicEffect.FadeIn(1000.0f);//フェードイン
							}
							myPlane.deadFrame--;
							myPlane.camera(myPlane.cameraMode, 0f);
						}
						/*自機*/
						if(myPlane.flg){
							myPlane.Control(myPlane.pos);//コントロール
							myPlane.chkCollWall();					
							myPlane.Rolling();//ローリング処理
							myShot(myPlane);//射撃
							myPlane.fly();//飛行
							if(eneGun.chkHit(myPlane.mesh)){//機銃
								soundEffect(SoundKind.DAMAGE);
								GraphicEffect.Flash(0.9f,0.9f,0.6f,20.0f);//被弾エフェクト
								frame = fm;
								if(myPlane.damage()){//ダメージ判定ON
									setZangai(myPlane);//残骸処理
									myPlane.deadFrame = wl;
									myPlane.flg = false;
									// When no lives remain, deadFrame is cleared so no respawn
									// starts, and gameLost makes Main_Loop run defeatLoop and the
									// results after it exits.
									if(myPlane.life == 0){//ゲームオーバー処理(応急ルーチン))
										myPlane.deadFrame = 0;
										gameEnd =gameLost = true;
										DoMainLoop = false; //メインループを抜ける
									}
								}
							}
							if(bombGun.chkHit(myPlane.mesh)){//爆撃
								soundEffect(SoundKind.DAMAGE);
								GraphicEffect.Flash(0.9f,0.9f,0.6f,20.0f);//被弾エフェクト
								frame = fm;
								if(myPlane.damage()){//ダメージ判定ON
									setZangai(myPlane);//残骸処理
									myPlane.deadFrame = wl;
									myPlane.flg = false;
									if(myPlane.life == 0){//ゲームオーバー処理(応急ルーチン))
										myPlane.deadFrame = 0;
										gameEnd =gameLost = true;
										DoMainLoop = false; //メインループを抜ける
									}
								}
							}
							searchEneMeTarget();//追撃用ターゲットサーチ
						}
						//--------------------------------------------------------------------------------
						
						myPlane.aimed = false;//初期化
						float a2d_x = 0.0f, a2d_y = 0.0f;//3D空間→2D空間変換用一時変数
						DxVBLibA.D3DVECTOR bollet_pos;//球の座標格納用の一時変数
						
						/* 終了した敵機の情報を一旦初期化 */
						for (int i = 0; i < enePlane.Length; i++){
							enePlane[i].pursuited = false;
						}
						for (int i = 0; i < eneBomber.Length; i++){
							eneBomber[i].pursuited = false;
						}

						/*味方機*/
						for (int i = 0; i < frPlane.Length; i++){//1機づつ回して判定
							PlaneClass.Eneplane p = frPlane[i];
							if(p.flg){
								p.target = -1;
								p.pursuited = false;
								// A friendly plane steers only when it is not spinning; a wall
								// contact skips target search, avoidance, steering and shooting
								// for that tick, but controlCenter still runs.
								if (!p.spin){
									if (!p.chkCollWall()){
										searchFrFreeTarget(p, i);//敵機をサーチ
										if (!frAvoid(p, i)){
											frControl(p, i);//コントロール
										}
										p.Rolling();//ローリング処理
										frShot(p, i);//射撃
									}
									p.controlCenter();//基準値に戻る
								}
								else{
									p.controlSpin();//スピン
								}
								// A plane that has spun for SPIN_WAIT_MAX ticks is turned into
								// wreckage and removed. fly still runs on it later in this same
								// tick.
								if(p.spinWait == SPIN_WAIT_MAX && p.spin){//墜落判定
									setZangai(p);
									delFr(p);
								}
								p.fly();//飛行
								// The player's bullets can hit friendly planes; a kill is still
								// counted in deadNum and sets shootFrame to 150.
								if (myGun.chkHit(p.mesh,out bollet_pos)){//機銃
									bool del, exp;
									if (EneplaneDamage(p, out del, out exp)){
										deadNum[p.kind]++;
										shootFrame = 150;
										if (del) { //削除判定次第
											setZangai(p);//残骸処理
											delFr(p);
										}
									}
									if (exp){
										setExpMini(bollet_pos);//爆発エフェクト
									}
								}
								if (eneGun.chkHit(p.mesh,out bollet_pos) || bombGun.chkHit(p.mesh, out bollet_pos)){//機銃or爆弾
									bool del, exp;							
									if (EneplaneDamage(p, out del, out exp)){
										if (del) { //削除判定次第
											setZangai(p);//残骸処理
											delFr(p);
										}
									}
									// Enemy fire on friendly planes shows the small explosion only
									// when convert2D accepts the bullet position, unlike the
									// player's hits above.
									if (exp && convert2D(bollet_pos,ref a2d_x,ref a2d_y)){
										setExpMini(bollet_pos);//爆発エフェクト
									}
								}
								showEneplaneSmoke(p);//煙
							}
						}
						frReinforce();//味方機の増援
					
						for (int i = 0; i < enePlane.Length; i++){
							PlaneClass.Eneplane p = enePlane[i];
							if (p.flg){
								// An enemy fighter manoeuvres only once it has appeared, or while
								// it is crashing or spinning; before that it only flies straight
								// toward the play area.
								if (p.appear || p.crash || p.spin){//出現可能域か墜落中か、スピン中なら飛ぶ
									if (!p.crash && !p.spin){
										if (!p.chkCollWall()){
											searchEneFreeTarget(p, i);//敵機をサーチ
											if (!eneAvoid(p, i)){
												eneControl(p, i);//コントロール
											}
											p.Rolling();//ローリング処理
											eneShot(p, i);//射撃
										}
										p.controlCenter();//基準値に戻る
									}
									else{//墜落中
										if (p.crash){
											p.controlCrash();
										}
										if(p.spin){
											p.controlSpin();
										}
									}
								}
								if (p.spinWait == SPIN_WAIT_MAX && p.spin){//墜落判定
									setZangai(p);
									delEne(p);
								}
								// While hikiage is set, enemy rotation is zeroed every tick before
								// fly.
								if (hikiage){//退却中は画面回転を潰す
									p.mesh.SetRotation(0, 0, 0);
								}
								p.fly();//飛行
								/* 以下、攻撃を受けた場合の処理 */
								if (myGun.chkHit(p.mesh, out bollet_pos)){//機銃
									bool del, exp;
									// This overload takes myHitNum by reference, so player hits
									// feed the accuracy shown on the results screen; the
									// friendly-gun branch below uses the overload without it.
									if (EneplaneDamage(p, out del, ref myHitNum, out exp)){
										deadNum[p.kind]++;
										addScore(p.kind);//スコア加点
										// Only kind 3 gets the large explosion and sound when it
										// is killed; other kinds rely on wreckage and smoke.
										if (p.kind == 3){
											soundEffect(SoundKind.EXP, p.pos);
											setExp(p.pos);//撃墜時エフェクト
										}
										if (del){//削除判定&墜落開始
											delEne(p);
											setZangai(p);//残骸処理
										}
									}
									if (exp){
										setExpMini(bollet_pos);//爆発エフェクト
									}
								}
								if (frGun.chkHit(p.mesh, out bollet_pos)){//機銃
									bool del, exp;
									if (EneplaneDamage(p, out del, out exp)){
										if (del){//削除判定&残骸処理
											delEne(p);
											setZangai(p);
										}
									}
									if (exp&&convert2D(bollet_pos, ref a2d_x, ref a2d_y)){
										setExpMini(bollet_pos);//爆発エフェクト
									}
								}
								if (p.crash && p.chkCollGround(Landscape)){
									collGoundEne(p);//地面接触エフェクト
								}
								showEneplaneSmoke(p);//戦闘機煙
								showEneCrashSmoke(p);//墜落中の戦闘機煙
								// appear becomes true the first time z drops below 1000 and is
								// never cleared here, so it stays set once reached.
								if (p.pos.z < 1000.0f){//出現確認
									p.appear = true;
								}
							}
						}
						//--------------------------------------------------------------------------------

						foreach(var j in eneBomber){//インスタンスが入る前提(キャストエラー防止)
							PlaneClass.Enebomber p = j as PlaneClass.Enebomber;
							if (p.flg){					
								p.Control(myPlane.pos);//コントロール
								p.Rolling();//ローリング処理
								bombShot(p);//射撃
								myChkAim(p); //自機の攻撃対象判定
								// appear is worked out fresh each tick and is true only while 0 <
								// z < 2000.
								p.appear = ((0 < p.pos.z && p.pos.z < 2000.0f)) ? true : false;//出現可能域確認
								p.fly();
								//絶対領域判定
								if (myChkCollBomb(p)){
									// Three checks gate a ram: myChkCollBomb, at least EXP_MAX
									// ticks since myPlane.frame was reset, and a distance under 60
									// units.
									if (EXP_MAX < myPlane.frame){//判定時間に入ってるか
										if (myChkCollDistBomb(p)){
											soundEffect(SoundKind.DAMAGE);
											bool del;
											if (p.damage(out del)){//体当たり
												deadNum[p.kind]++;
												addScore(p.kind);//スコア加点
											}
											GraphicEffect.Flash(0.9f, 0.0f, 0.0f, 20.0f);//被弾エフェクト
											frame = fm;
											if (myPlane.damage()){//ダメージ判定ON
												setZangai(myPlane);//残骸処理
												myPlane.deadFrame = 100;
												myPlane.flg = false;
												if (myPlane.life == 0){//ゲームオーバー処理(応急ルーチン))
													myPlane.deadFrame = 0;
													gameEnd = gameLost = true;
													DoMainLoop = false;//メインループを抜ける
												}
											}
											else{
												// When the player survives a ram, it is pushed 100
												// units back along its own axis, its cached position
												// is refreshed, and frame is zeroed so another ram
												// cannot count until EXP_MAX ticks pass again.
												myPlane.mesh.MoveRelative(-100f, 0f, 0f);//大きく下がってから
												myPlane.getPos();//座標格納
												myPlane.frame = 0;//クールタイム初期化
											}
										}
									}
								}
								if (myGun.chkHit(p.mesh, out bollet_pos)){//機銃
									bool exp;
									if (p.damage(ref myHitNum, out exp)){
										deadNum[p.kind]++;
										addScore(p.kind);//スコア加点
										soundEffect(SoundKind.EXP, p.pos);//撃墜音
									}
									if (exp){
										setExpMini(bollet_pos);//爆発エフェクト
									}
								}
								if (frGun.chkHit(p.mesh, out bollet_pos)){//一応追加
									bool exp;
									if (p.damage(out exp)){
										if (p.mesh.IsVisible()){
											soundEffect(SoundKind.EXP,p.pos);//撃墜音
										}
										if (exp){
											setExpMini(bollet_pos);//爆発エフェクト
										}
									}
								}
								/*中破してない敵、音鳴らしてない敵なら爆撃時報で警告音*/
								if (!p.stuka && !p.crash){
									// The siren plays only from stage 5 on, once per bomber;
									// attack stays set so it does not repeat each tick.
									if (!p.attack && 5 <= stage && p.pos.z < 500.0f){
										soundEffect(SoundKind.SIREN);//警告音
										p.attack = true;
										p.kogeki = true;
									}
									bombing(p);
								}
								/*中破してていシュツーカなら急降下報でウイーングワングワン*/
								if (p.stuka && !p.crash){
									if (!p.diveFlg && p.pos.z < 500.0f){
										soundEffect(SoundKind.STUKA);//警告音
										p.diveFlg = true;
										p.kogeki = true;
									}
									if (!p.dropFlg && p.diveFlg && p.pos.y < 130.0f){
										bombingStuka(p);
										p.dropFlg = true;
									}
									if (p.dropFlg && 250.0f < p.pos.y){//投下したらひきあげる
										p.escapeFlg = true;
									}
								}
								if (p.crash && p.chkCollGround(Landscape)){
									collGroundBomb(p);//地面接触エフェクト
								}
								showBombSmoke(p);//爆弾機煙
								showBombCrashSmoke(p);//墜落中の爆弾機煙
								showBombCrashExp(p);//爆弾機自爆エフェクト
								// Called last so every effect and hit test above has already used
								// this bomber before it may be removed.
								delBomb(p,-300.0f);//削除
							}
						}
						/* 残骸のブレード */
						for (int i = 0; i < zangai.Length; i++){
							zangai[i].fly();
						}
						/* 銃弾の移動 */
						myGun.fly();//自機
						frGun.fly();//味方機
						eneGun.fly();//敵機
						bombGun.fly();//爆弾
						bakugeki.fly();
						/* 地形との接触判定 */
						if (bakugeki.chkHit(out bollet_pos)){
							soundEffect(SoundKind.EXP, bollet_pos);
							setExp(bollet_pos);
							if(TOWN_DAMAGE_MAX < ++town.damage){
								town.damage = TOWN_DAMAGE_MAX;
							}
							bollet_pos.y+=20.0f;
							setFire(bollet_pos);//炎エフェクト
						}
						//街が燃えたらゲームオーバー
						if (town.chkBurn()){
							setBurn(town.pos);//炎エフェクト
							myPlane.setBurnCamera();
							gameEnd =gameLost = true;
							DoMainLoop = false; //メインループを抜ける
						}
						town.render();//士櫓のレンダ
						/* 煙の描写位置・不要な物の消滅 */
						smoke.fly();
						smokeCrash.fly();
						/* 爆発 */
						showLargeExp();
						for(int i=0;i<expl.Length;i++){
							expl[i].showExplosion();
						}
						for(int i=0;i<explMini.Length;i++){
							explMini[i].showExplosion();
						}
						// burn is indexed with fire's bounds, so burn must have at least as many
						// elements as fire.
						for(int i=0;i<fire.Length;i++){
							fire[i].showFire();
							burn[i].showFire();//炎エフェクトレンダ
						}

						Atmosphere.Atmosphere_Render();// 大気
						Landscape.Render(false, false);

						// Drawing order: 3D objects and effects, sky and terrain, then 2D sprites,
						// then text, and a single RenderToScreen at the end presents the frame.
						Sprite.ACTION_Begin2D();//2D描画開始
						showMap();//マップ
						showShoot();//被弾リング
						Sprite.ACTION_End2D();//2D描画終了

						ScreenText.ACTION_BeginText(); //テキスト表示

						showMessage();//メッセージ
						clb();//制空表示
						ScreenText.ACTION_EndText(); //テキスト表示終了
						Tv.RenderToScreen();                        // 描画

						//ここまで描画処理//ここからゲーム管理処理

						/* シナリオ管理 チェック*/
						chkScenario(level);
						//ライフアップ監視
						chkLifeUp();
						playBGM();//BGM監視&再生
						//サウンド更新
						FmodSystem.update();
						//キー操作
						InputEngine.GetMouseState(ref mouseX, ref mouseY, ref leftClick, ref rightClick, ref middleClick, ref mouseRoll);
						if (InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_ESCAPE)){//Escでゲーム終了

							// Escape leaves the loop without setting gameEnd, so unless it was
							// already set, the victory, defeat and results screens are skipped.
							DoMainLoop = false; //メインループを抜ける
						}
						if (InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_F12)){//スクリーンショット
							takePicture();
						}				
						// Pause needs frame above CHANNEL_MAX, so holding Tab does not pause again
						// at once; frame is zeroed on resume to restart that wait.
						if (CHANNEL_MAX < frame && InputEngine.IsKeyPressed(CONST_TV_KEY.TV_KEY_TAB)){//一時停止とメッシュ退避
							bgmChannel.setPaused(true);//もし鳴ってたらポーズ
							soundEffect(SoundKind.PAUSE);

							pause();
							soundEffect(SoundKind.PAUSE);
							bgmChannel.setPaused(false);
							frame = 0;
						}
						/* 視点変更/リセット */
						if (rightClick != 0 && ZANGAI_MAX < frame){
							// Toggles cameraMode between 0 and 1; the frame guard and reset stop
							// one held click from flipping it every tick.
							myPlane.cameraMode = 1-myPlane.cameraMode;
							frame = 0;
						}

						// frame is pre-incremented, so a hit that set it to -15 reaches exactly 0
						// fifteen ticks later and stops the flash.
						if ((++frame) == 0){
							GraphicEffect.StopFlash();
						}
					}
					// tick moves forward even when drawing was skipped, so the loop keeps a 25 ms
					// cadence and does not drift.
					tick += wait;
				}
				Application.DoEvents();				
			} // END OF 主処理ループ
			bgmChannel.stop();
			// After a win or loss, the matching victory or defeat loop runs first, then the
			// results screen.
			if(gameEnd){
				if (gameWin){
					victoryLoop();//勝利ループ
				}
				if(gameLost){
					defeatLoop();//敗北ループ
				}
				Results_Loop();//リザルトループ
			} 
		}
		#endregion
		
		#region シナリオ
		/* ステージ3のシナリオ */
		private void chkStage3(Level l){
			// Each level runs its own copy of the stage 3 wave state machine; process selects the
			// phase, and each phase spawns a wave once the enemy count drops below a threshold.
			switch(l){
				case Level.NORMAL:
					switch(process){
						case 0://一回だけ通る
							// The equality test fires on the single tick when stageWait equals
							// 300.
							if(stageWait == 300 ){//wait終了で増援開始(雑魚敵を先に処理すると孤立する)
								frReinRate = 3;//味方の増援量が激増
								postEneWave110(1000.0f,3000.0f);//強制出現する
								process =1;
							}
							break;
						case 1://雑魚敵処理 敵8機以下になったら次フェイズ
							if(eneNum < 8 ){
								postEneWave109b(1000.0f,VIEW_DIST_MAX);
								process = 2;
							}
							break;
						case 2://雑魚敵処理 敵8機以下になったら次フェイズ
							if(eneNum < 8){
								postEneWave109(1000.0f,VIEW_DIST_MAX);
								postBombWave(5, false, 1000.0f, 270.0f, 2400.0f);//やられて怒った爆撃機の小隊を2陣投入
								process = 3;
							}
							break;
						case 3://雑魚敵処理 敵8機以下になったら次フェイズ
							if(eneNum < 8){
								postEneWave110b(1000.0f,VIEW_DIST_MAX);
								process = 4;
							}
							break;
						case 4://雑魚敵処理　敵VS敵判定　全滅したら回復して次のステージへ
							// The last phase needs fewer than 5 fighters and no bombers; it then
							// heals, moves to stage 4, resets process, and sets stageWait to 400.
							if(eneNum < 5 && bombNum == 0){
								recover();
								stage = 4;
								process = 0;
								stageWait = 400;
							}
							break;
					}
					break;
				case Level.HARD:
					switch(process){
						case 0://一回だけ通る
							if(stageWait == 300 ){//wait終了で増援開始(雑魚敵を先に処理すると孤立する)
								frReinRate = 3;//味方の増援量が激増
								// Only HARD sets eneMeAllNum here.
								eneMeAllNum = 1;
								postEneWave110(1000.0f,3000.0f);//強制出現する
								process =1;
							}
							break;
						case 1://雑魚敵処理 敵が減ったら次フェイズ
							if(eneNum < ZANGAI_MAX){
								postEneWave109b(1000.0f,VIEW_DIST_MAX);
								process = 2;
							}
							break;
						case 2://雑魚敵処理 敵が減ったら次フェイズ
							if(eneNum < ZANGAI_MAX){
								postEneWave109(1000.0f,VIEW_DIST_MAX);
								postBombWave(5, false, 1000.0f, 270.0f, 2400.0f);//やられて怒った爆撃機の小隊を2陣投入
								process = 3;
							}
							break;
						case 3://雑魚敵処理 敵8機以下になったら次フェイズ
							if(eneNum < 8){
								postEneWave110b(1000.0f,VIEW_DIST_MAX);
								process = 4;
							}
							break;
						case 4://雑魚敵処理　敵VS敵判定　全滅したら回復して次のステージへ
							if(eneNum < 5 && bombNum == 0){
								recover();
								stage = 4;
								process = 0;
								stageWait = 400;
							}
							break;
					}
					break;
				case Level.VERYHARD:
					switch(process){
						case 0://一回だけ通る
							if(stageWait == 300 ){//wait終了で増援開始(雑魚敵を先に処理すると孤立する)
								frReinRate = 2;//味方の増援量が激増
								postEneWave110(1000.0f,3000.0f);//強制出現する
								process = 1;
							}
							break;
						case 1://雑魚敵処理 敵8機以下になったら次フェイズ
							if(eneNum < ZANGAI_MAX){
								postEneWave109b(1000.0f,VIEW_DIST_MAX);
								process = 2;
							}
							break;
						case 2://雑魚敵処理 敵8機以下になったら次フェイズ
							if(eneNum < ZANGAI_MAX){
								postEneWave109(1000.0f,VIEW_DIST_MAX);
								postBombWave(5, false, 1000.0f, 270.0f, 2400.0f);//やられて怒った爆撃機の小隊を2陣投入
								process = 3;
							}
							break;
						case 3://雑魚敵処理 敵8機以下、爆撃部隊破壊時に次フェイズ
							// VERYHARD adds an extra phase that waits for all bombers to be
							// destroyed before sending another fighter and bomber wave, so it has
							// six phases instead of five.
							if(eneNum < ZANGAI_MAX && bombNum == 0 ){
								postEneWave109(1000.0f,VIEW_DIST_MAX);
								postBombWave(5, false, 1000.0f, 270.0f, 2400.0f);//やられて怒った爆撃機の小隊を2陣投入
								process = 4;
							}
							break;
						case 4://雑魚敵処理 敵8機以下になったら次フェイズ
							if(eneNum < 8){
								postEneWave110b(1000.0f,VIEW_DIST_MAX);
								process = 5;
							}
							break;
						case 5://雑魚敵処理　敵VS敵判定　全滅したら回復して次のステージへ
							if(eneNum < 5 && bombNum == 0){
								recover();
								stage = 4;
								process = 0;
								stageWait = 400;
							}
						break;
					}
					break;
			}
		}

		/* ステージ2のシナリオ */
		private void chkStage2(Level l){
			// Stage 2 has the same phase pattern per level; finishing it moves on to stage 3 and
			// also changes the scene.
			switch(l){
				case Level.NORMAL:
					switch(process){
						case 0://一回だけ通る
							if(stageWait == 300 ){//wait終了で増援開始(雑魚敵を先に処理すると孤立する)
								frReinRate = 1;//味方の増援量1.2倍
								eneMeAllNum = 0;
								postEneWave110(1000.0f,3000.0f);//強制出現する
								postBombWave(4, false, 1000.0f, 240.0f, 2400.0f);//爆撃機の小隊を一陣投入
								process =1;
							}
							break;
						case 1://雑魚敵処理 敵8機以下になったら次フェイズ
							if(eneNum < 8){
								postEneWave109b(1000.0f,3000.0f);
								process = 2;
							}
							break;
						case 2://雑魚敵処理 敵8機以下になったら次フェイズ
							if(eneNum < 8 && bombNum == 0){
								postEneWave110(1000.0f,VIEW_DIST_MAX);
								postBombWave(4, false, 1000.0f, 270.0f, 2400.0f);//やられて怒った爆撃機の小隊を2陣投入
								process = 3;
							}
							break;
						case 3://雑魚敵処理 敵8機以下になったら次フェイズ
							if(eneNum < 8 && bombNum == 0){
								postEneWave109b(1000.0f,VIEW_DIST_MAX);
								process = 4;
							}
							break;
						case 4://雑魚敵処理　敵VS敵判定　全滅したら回復して次のステージへ
							if(eneNum < 5 && bombNum == 0){
								recover();
								stage = 3;
								process = 0;
								stageWait = 400;
								// The terrain swap, evening skybox and light switch happen in the
								// same step as the stage change, so stage 3 starts on the coast
								// map at dusk.
								Landscape = LandscapeCoast;//陸地変更
								Atmosphere.SkyBox_SetTexture(Globals.GetTex("SkyFrontEvening"), Globals.GetTex("SkyBackEvening"), Globals.GetTex("SkyLeftEvening"), Globals.GetTex("SkyRightEvening"), Globals.GetTex("SkyTopEvening"), -1);//スカイボックス換装
								LightEngine.set_EnableLight(LightEngine.GetLightIndexByName("sunset"),true);//太陽光オン
								LightEngine.set_EnableLight(LightEngine.GetLightIndexByName("daylight"),false);//太陽光オフ
							}
							break;
					}
					break;
				case Level.HARD:
					switch(process){
						case 0://一回だけ通る
							if(stageWait == 300 ){//wait終了で増援開始(雑魚敵を先に処理すると孤立する)
								frReinRate = 1;//味方の増援量1.2倍
								eneMeAllNum = 0;
								postEneWave110(1000.0f,3000.0f);//強制出現
								postBombWave(4, false, 1000.0f, 240.0f, 2400.0f);//爆撃機の小隊を一陣投入
								process =1;
							}
							break;
						case 1://雑魚敵処理 敵8機以下になったら次フェイズ
							// HARD uses a threshold of 9 here, so the next wave comes one kill
							// earlier than on NORMAL.
							if(eneNum < 9){
								postEneWave109b(1000.0f,3000.0f);
								process = 2;
							}
							break;
						case 2://雑魚敵処理 敵8機以下になったら次フェイズ
							if(eneNum < 9 && bombNum == 0){
								postEneWave110(1000.0f,VIEW_DIST_MAX);
								postBombWave(4, false, 1000.0f, 270.0f, 2400.0f);//爆撃機の小隊を2陣投入
								process = 3;
							}
							break;
						case 3://雑魚敵処理 敵8機以下になったら次フェイズ
							if(eneNum < 8){
								postEneWave109b(1000.0f,VIEW_DIST_MAX);
								process = 4;
							}
							break;
						case 4://雑魚敵処理　敵VS敵判定　全滅したら回復して次のステージへ
							if(eneNum < 5 && bombNum == 0){
								recover();
								stage = 3;
								process = 0;
								stageWait = 400;
								Landscape = LandscapeCoast;//陸地変更
								Atmosphere.SkyBox_SetTexture(Globals.GetTex("SkyFrontEvening"), Globals.GetTex("SkyBackEvening"), Globals.GetTex("SkyLeftEvening"), Globals.GetTex("SkyRightEvening"), Globals.GetTex("SkyTopEvening"), -1);//スカイボックス換装
								LightEngine.set_EnableLight(LightEngine.GetLightIndexByName("sunset"),true);//太陽光オン
								LightEngine.set_EnableLight(LightEngine.GetLightIndexByName("daylight"),false);//太陽光オフ
							}
							break;
					}
					break;
				case Level.VERYHARD:
					switch(process){
						case 0://一回だけ通る
							if(stageWait == 300 ){//wait終了で増援開始(雑魚敵を先に処理すると孤立する)
								frReinRate = 1;//味方の増援量1.2倍
								postEneWave110(1000.0f,3000.0f);//強制出現
								postBombWave(4, false, 1000.0f, 240.0f, 2400.0f);//爆撃機の小隊を一陣投入
								process =1;
							}
							break;
						case 1://雑魚敵処理 敵8機以下になったら次フェイズ
							if(eneNum < ZANGAI_MAX){
								postEneWave109b(1000.0f,3000.0f);
								process = 2;
							}
							break;
						case 2://雑魚敵処理 敵8機以下になったら次フェイズ
							if(eneNum < ZANGAI_MAX && bombNum == 0){
								postEneWave110(1000.0f,VIEW_DIST_MAX);
								postBombWave(4, false, 1000.0f, 270.0f, 2400.0f);//爆撃機の小隊を2陣投入
								process = 3;
							}
							break;
						case 3:
							if(eneNum < 8){
								postEneWave109b(1000.0f,VIEW_DIST_MAX);
								process = 4;
							}
							break;
						case 4://雑魚敵処理　敵VS敵判定　全滅したら回復して次のステージへ
							if(eneNum < 5 && bombNum == 0){
								recover();
								stage = 3;
								process = 0;
								stageWait = 400;
								Landscape = LandscapeCoast;//陸地変更
								Atmosphere.SkyBox_SetTexture(Globals.GetTex("SkyFrontEvening"), Globals.GetTex("SkyBackEvening"), Globals.GetTex("SkyLeftEvening"), Globals.GetTex("SkyRightEvening"), Globals.GetTex("SkyTopEvening"), -1);//スカイボックス換装
								LightEngine.set_EnableLight(LightEngine.GetLightIndexByName("sunset"),true);//太陽光オン
								LightEngine.set_EnableLight(LightEngine.GetLightIndexByName("daylight"),false);//太陽光オフ
							}
							break;
					}
				break;
			}
		}
		#endregion
		
		#region 自機の被弾関数
		private bool myChkShotDist(PlaneClass.Eneplane p){/* この座標に自機があるなら被弾 */
			float dist = MathLibrary.GetDistance3D(myPlane.pos.x, myPlane.pos.y, myPlane.pos.z, p.pos.x, p.pos.y, p.pos.z);
			if(dist < SHOT_DIST_MY){
				return true;
			}
			return false;
		}

		/// <summary>
		/// The ram radius is 60 units and is used by the bomber pass in Main_Loop together with
		/// myChkCollBomb and the frame check.
		/// </summary>
		private bool myChkCollDistBomb(PlaneClass.Enebomber b){/* この座標に自機があるならクラッシュ半径にいる */
			float dist = MathLibrary.GetDistance3D(myPlane.pos.x,myPlane.pos.y,myPlane.pos.z,b.pos.x,b.pos.y,b.pos.z);
			if(dist < 60.0f){
				return true;
			}
			return false;
		}

		/// <summary>
		/// Bomber overload of the same test, with the same SHOT_DIST_MY radius.
		/// </summary>
		private bool myChkShotDist(PlaneClass.Enebomber b){/* この座標に自機がいるなら被弾 */
			float dist = MathLibrary.GetDistance3D(myPlane.pos.x,myPlane.pos.y,myPlane.pos.z,b.pos.x,b.pos.y,b.pos.z);
			if(dist <SHOT_DIST_MY){
				return true;
			}
			return false;
		}
				// 自機の射撃
		private void myShotReplay(PlaneClass.Myplane p)
		{ 
			soundEffect(SoundKind.SHOT);
			// The shot starts 10 units ahead of myPlane and uses myPlane's rotation, while
			// shotWait is reset on the plane passed in.
			DxVBLibA.D3DVECTOR p1 = myPlane.getTmpPos(10.0f);
			myGun.makeGun(p1, myPlane.rot);
			p.shotWait = 0;
			// Each shot raises the accuracy denominator used in Results_Loop.
			myShotNum++;
		}
		#endregion
	}
}
