/*
 * Loads the saved settings, builds the whole 3D scene, sound and HUD, and then runs the menu and
 * game loops until the player quits. While a logo window is up, it picks difficulty, music, mouse
 * sensitivity and screen size from the settings and derives the screen scale and center. It then
 * starts the engine in full screen and loads, in order: sky, terrain, sun, flares, clouds,
 * material, aircraft, wrecks, town, bullets, bombs, smoke, explosions, fire, HUD images and fonts.
 * After that come FMOD sounds and shuffled battle music, the lights and the high scores. Textures
 * and materials are registered by name and fetched later by the same name, so each load has to
 * come before its lookup.
 */
using System;
using System.Windows.Forms;
using TrueVision3D;
using DxVBLibA;
using FMOD;

namespace Flight
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		#region Forms event handlers (Load, Paint, Click, KeyDown, etc...)

		/// <summary>
		/// Runs once when the form loads. It does not return until the menu loop ends and Main_Quit
		/// has run, so it holds all setup and the whole session.
		/// </summary>
		private void MainForm_Load(object sender, System.EventArgs e)
		{
      //ロゴ画面の表示
      LogoForm logo = new LogoForm();
      // The logo stays on screen through all of the loading. It is closed only after the high
      // scores are read, just before the main form is shown.
      logo.Show();

      //設定データのロード
      settings = new Settings();
      
      // When loadSettings returns false, level, bgmFlg, sensivity and the window size keep
      // whatever values the fields already held. A stored difficulty other than 0, 1 or 2 also
      // leaves level unchanged.
      if (settings.loadSettings() == true)
      {
          //難易度設定
          if (settings[0] == 0)
          {
              level = Level.NORMAL;
          }
          else if (settings[0] == 1)
          {
              level = Level.HARD;
          }
          else if (settings[0] == 2)
          {
              level = Level.VERYHARD;
          }

          //BGM設定
          bgmFlg = settings.getBgmFlg();

          //マウス感度設定
          sensivity = settings.getSensivity();

          //スクリーンサイズの設定
          settings.getScreensize(ref WIN_X, ref WIN_Y);
      } 
      // These are derived after the settings so they follow the final window size. For an 800 by
      // 600 window, screenRate is 800 / 640 = 1.25 and the center is (400, 300).
      screenRate = WIN_X / 640f;
      WIN_CENTER_X = WIN_X / 2;
      WIN_CENTER_Y = WIN_Y / 2;
		
      /* 3Dエンジンの準備 */
      Tv = new TVEngineClass();
			Tv.SetSearchDirectory(Application.StartupPath);			// ディレクトリパスを指定
			// Full-screen init uses WIN_X, WIN_Y and this form's window handle, so the screen size
			// has to be settled before this call.
			Tv.Init3DFullscreen(WIN_X, WIN_Y, 32, true, true, CONST_TV_DEPTHMODE.TV_AUTODETECT, 1.0f, this.Handle.ToInt32());	// フルスクリーン初期化
			// エンジンオブジェクトを作成
			Globals = new TVGlobalsClass();		// グローバルテクスチャオブジェクト
			InputEngine = new TVInputEngineClass();	// キー入力オブジェクト
			MathLibrary = new TVMathLibraryClass();	// 数学オブジェクト
			GraphicEffect = new TVGraphicEffectClass();	// エフェクトオブジェクト
			Scene = new TVSceneClass();
			Atmosphere = new TVAtmosphereClass();	// 大気オブジェクト
			TextureFactory = new TVTextureFactoryClass();
			MaterialFactory = new TVMaterialFactoryClass();

			/* 空作成 */
			Scene.LoadTexture("Data\\Sky\\up.png", -1, -1, "SkyTop");
			Scene.LoadTexture("Data\\Sky\\left.png", -1, -1, "SkyLeft");
			Scene.LoadTexture("Data\\Sky\\right.png", -1, -1, "SkyRight");
			Scene.LoadTexture("Data\\Sky\\front.png", -1, -1, "SkyFront");
			Scene.LoadTexture("Data\\Sky\\back.png", -1, -1, "SkyBack");
      Scene.LoadTexture("Data\\Sky\\upevening.png", -1, -1, "SkyTopEvening");
      Scene.LoadTexture("Data\\Sky\\leftevening.png", -1, -1, "SkyLeftEvening");
      Scene.LoadTexture("Data\\Sky\\rightevening.png", -1, -1, "SkyRightEvening");
      Scene.LoadTexture("Data\\Sky\\frontevening.png", -1, -1, "SkyFrontEvening");
      Scene.LoadTexture("Data\\Sky\\backevening.png", -1, -1, "SkyBackEvening");
			Atmosphere.SkyBox_SetTexture(Globals.GetTex("SkyFront"), Globals.GetTex("SkyBack"), Globals.GetTex("SkyLeft"), Globals.GetTex("SkyRight"), Globals.GetTex("SkyTop"), (int)CONST_TV_STAGE.TV_STAGE_ALL);
			Atmosphere.SkyBox_Enable(true, false);			// 空を表示
  
			/* 地形をシーンに読み込ませる */
			Landscape = new TVLandscapeClass();
			Scene.SetTextureFilter(CONST_TV_TEXTUREFILTER.TV_FILTER_BILINEAR); //テクスチャフィルタリングをバイリニアに設定

			/* 海 */
			LandscapeSea = new TVLandscapeClass();
			// The sea, coast and town terrains are each generated from a heightmap image over
			// CHANNEL_MAX by CHANNEL_MAX, all at the same origin of -1500, -1500. They differ in
			// vertical scale: 0.6, 0.8 and 0.4.
			LandscapeSea.SetFactorY(0.6f);					// スケールY
			LandscapeSea.GenerateHugeTerrain("Data\\landsea.jpg", CONST_TV_LANDSCAPE_PRECISION.TV_PRECISION_LOW, CHANNEL_MAX, CHANNEL_MAX, -1500f, -1500f, true);
			TextureFactory.LoadTexture("Data\\landseatex.jpg", "Landsea", 1024, 1024, CONST_TV_COLORKEY.TV_NO_COLORKEY, true, true);
			// A single 1024 by 1024 texture is spread across the whole sea terrain. The coast
			// below does the same with its own texture.
			LandscapeSea.ExpandTexture(Globals.GetTex("Landsea"), 0, 0, (short)CHANNEL_MAX, (short)CHANNEL_MAX, true);

			/* 海岸線 */
			LandscapeCoast = new TVLandscapeClass();
			LandscapeCoast.SetFactorY(0.8f);					// スケールY
			LandscapeCoast.GenerateHugeTerrain("Data\\landcoast.jpg", CONST_TV_LANDSCAPE_PRECISION.TV_PRECISION_LOW, CHANNEL_MAX, CHANNEL_MAX, -1500f, -1500f, true);
			TextureFactory.LoadTexture("Data\\landcoasttex.jpg", "Landcoast", 1024, 1024, CONST_TV_COLORKEY.TV_NO_COLORKEY, true, true);
			LandscapeCoast.ExpandTexture(Globals.GetTex("Landcoast"), 0, 0, (short)CHANNEL_MAX, (short)CHANNEL_MAX, true);

			/* 街 */
			LandscapeTown = new TVLandscapeClass();
			LandscapeTown.SetFactorY(0.4f);					// スケールY
			LandscapeTown.GenerateHugeTerrain("Data\\landtown.jpg", CONST_TV_LANDSCAPE_PRECISION.TV_PRECISION_LOW, CHANNEL_MAX, CHANNEL_MAX, -1500f, -1500f, true);
			TextureFactory.LoadTexture("Data\\grass9.jpg", "Landtown", -1, -1, CONST_TV_COLORKEY.TV_NO_COLORKEY, true, true);
			// The town terrain instead repeats its grass texture five times in each direction.
			LandscapeTown.SetTextureScale(5, 5);
			LandscapeTown.SetTexture(Globals.GetTex("Landtown"));

			/* 太陽 */
			TextureFactory.LoadTexture("Data\\Sky\\sun.jpg", "Sun", -1, -1, CONST_TV_COLORKEY.TV_NO_COLORKEY, true, true);
			Atmosphere.Sun_SetTexture(Globals.GetTex("Sun"));			 // ビルボードのテクスチャ
			Atmosphere.Sun_SetBillboardSize(0.1f);					// ビルボードの大きさ
			Atmosphere.Sun_SetPosition(-1000.0f, 570.0f, 0.0f);
			Atmosphere.Sun_Enable(true);							// 描画を有効にする

			/* レンズフレア */
			TextureFactory.LoadTexture("Data\\Sky\\flare1.jpg", "Flare1", -1, -1, CONST_TV_COLORKEY.TV_NO_COLORKEY, true, true);
			TextureFactory.LoadTexture("Data\\Sky\\flare2.jpg", "Flare2", -1, -1, CONST_TV_COLORKEY.TV_NO_COLORKEY, true, true);
			TextureFactory.LoadTexture("Data\\Sky\\flare3.jpg", "Flare3", -1, -1, CONST_TV_COLORKEY.TV_NO_COLORKEY, true, true);
			TextureFactory.LoadTexture("Data\\Sky\\flare4.jpg", "Flare4", -1, -1, CONST_TV_COLORKEY.TV_NO_COLORKEY, true, true);
			// The lens count is set to 4 so that the four SetLensParams calls below, indexed 1 to
			// 4, each configure one lens.
			Atmosphere.LensFlare_SetLensNumber(4);
			Atmosphere.LensFlare_Enable(true);
			Atmosphere.LensFlare_SetLensParams(1, Globals.GetTex("Flare1"), 10.0f, FPS, Globals.RGBA(1, 1, 1, 0.5f), Globals.RGBA(1, 1, 1, 0.5f));
			Atmosphere.LensFlare_SetLensParams(2, Globals.GetTex("Flare2"), 2, 18, Globals.RGBA(1, 1, 1, 0.5f), Globals.RGBA(1, 1, 1, 0.5f));
			Atmosphere.LensFlare_SetLensParams(3, Globals.GetTex("Flare3"), 3.6f, 15, Globals.RGBA(1, 1, 1, 0.5f), Globals.RGBA(0.7f, 1, 1, 0.5f));
			Atmosphere.LensFlare_SetLensParams(4, Globals.GetTex("Flare4"), 2, 6, Globals.RGBA(1, 0.1f, 0, 0.5f), Globals.RGBA(0.5f, 1, 1, 0.5f));

			/* 雲 */
			TextureFactory.LoadTexture("Data\\Sky\\cloud1.dds", "Clouds", -1, -1, unchecked((CONST_TV_COLORKEY)0xFF000000),
			 true, true);
			// The clouds hang on Landscape, which gets no terrain of its own in this method.
			Landscape.InitClouds(Globals.GetTex("Clouds"), CONST_TV_LAND_CLOUDMODE.TV_CLOUD_2D, 600, 1, 1, 2, 2, 1024);
			Landscape.SetCloudVelocity(1, 0.01f, 0.01f);

			/* マテリアル */
			int matA = MaterialFactory.CreateMaterial("Mat");		// マテリアル作成
			MaterialFactory.SetAmbient(matA, 0.25f, 0.25f, 0.25f, 0.0f);
			MaterialFactory.SetDiffuse(matA, 1.0f, 1.0f, 1.0f, 1.0f);
			MaterialFactory.SetSpecular(matA, 0.2f, 0.2f, 0.2f, 0.0f);
			MaterialFactory.SetEmissive(matA, 0.3f, 0.3f, 0.3f, 0.0f);
			MaterialFactory.SetPower(matA, 1.0f);

			/* 機体モデルロード */
			string path = @"Data\Mesh\";	//モデルパス

			//機体
      for (int i = 0; i < model.Length; i++)
      {
          // Each actor gets a distinct name built from its index, such as "model0".
          model[i] = Scene.CreateActorTVM("model" + i);
      }

			TextureFactory.SetTextureMode(CONST_TV_TEXTUREMODE.TV_TEXTUREMODE_HARDWARE);
			// Loads are addressed by EnumPlane constants, so the array slots have to match those
			// constants.
			model[EnumPlane.SPITFIRE].Load(path + "spitfire0075.x", "Model0", false, true);
			model[EnumPlane.HURRICANE].Load(path + "hurricane0075.x", "Model1", false, true);
			model[EnumPlane.BF109].Load(path + "bf1090075.x", "Model2", false, true);		
			model[EnumPlane.BF110].Load(path + "bf1100075.x", "Model3", false, true);
			model[EnumPlane.JU87].Load(path + "ju8701.x", "Model4", false, true);
			model[EnumPlane.HE111].Load(path + "he11101.x", "Model5", false, true);
			model[EnumPlane.JU88].Load(path + "ju8801.x", "Model6", false, true);
			model[EnumPlane.BF110_ENGINE].Load(path + "bf110engine075.x", "Model7", false, true);		
			model[EnumPlane.HE111_ENGINE].Load(path + "he111engine01.x", "Model8", false, true);
			model[EnumPlane.JU88_ENGINE].Load(path + "ju88engine01.x", "Model9", false, true);
			
			//機体(ポーランド飛行隊)
			model[EnumPlane.SPITFIRE_CZ] = model[EnumPlane.SPITFIRE].Duplicate("sp-cz");
			model[EnumPlane.SPITFIRE_PO] = model[EnumPlane.SPITFIRE].Duplicate("sp-po");	
			model[12] = model[EnumPlane.BF109].Duplicate("ace");

		    for (int i = 0; i < model.Length; i++)
		    {
	            // This runs after the copies are made, so the duplicated slots also get material
	            // 0.
	            model[i].SetMaterial(0, -1);
            }

			//テクスチャロード			
			TextureFactory.LoadTexture(path + "spitfireCzech.png", "spitfireCzech", -1, -1, CONST_TV_COLORKEY.TV_NO_COLORKEY, true, true);
			TextureFactory.LoadTexture(path + "spitfirePol.png", "spitfirePol", -1, -1, CONST_TV_COLORKEY.TV_NO_COLORKEY, true, true);
			TextureFactory.LoadTexture(path + "bf109ace.png", "bf109Ace", -1, -1, CONST_TV_COLORKEY.TV_NO_COLORKEY, true, true);

			model[EnumPlane.SPITFIRE_CZ].SetTexture(Globals.GetTex("spitfireCzech"), -1);
			model[EnumPlane.SPITFIRE_PO].SetTexture(Globals.GetTex("spitfirePol"), -1);
			model[12].SetTexture(Globals.GetTex("bf109Ace"), -1);


			//残骸
			for (int i = 0; i < zangaiModel.Length; i++)
			{
				zangaiModel[i] = Scene.CreateActorTVM("zangaimodel" + i);
			}
	
			// Wreck slots 2 to 5 are copies of the first two Spitfire wrecks, alternating 0, 1, 0,
			// 1. Below, slots 2 and 3 get the Czech texture and 4 and 5 the Polish one; slots 6 to
			// 12 load their own files.
			zangaiModel[0].Load(path + "zangaiSpitfire0075.x", "Zangaimodel0", false, true);
			zangaiModel[1].Load(path + "zangaiSpitfire2-0075.x", "Zangaimodel1", false, true);
			
			zangaiModel[2] = zangaiModel[0].Duplicate("z2");
			zangaiModel[3] = zangaiModel[1].Duplicate("z3");
			zangaiModel[4] = zangaiModel[0].Duplicate("z4");
			zangaiModel[5] = zangaiModel[1].Duplicate("z5");

			zangaiModel[6].Load(path + "zangaiHurricane0075.x", "Zangaimodel6", false, true);
			zangaiModel[7].Load(path + "zangaiHurricane2-0075.x", "Zangaimodel7", false, true);

			zangaiModel[8].Load(path + "zangaibf109-0075.x", "Zangaimodel8", false, true);
			zangaiModel[9].Load(path + "zangaibf109-2-0075.x", "Zangaimodel9", false, true);
			zangaiModel[10].Load(path + "zangaibf109-3-0075.x", "Zangaimodel10", false, true);

			zangaiModel[11].Load(path + "zangaiSpitfire3-0075.x", "Zangaimodel11", false, true);
			zangaiModel[12].Load(path + "zangaiHurricane3-0075.x", "Zangaimodel12", false, true);

	    for (int i = 0; i < zangaiModel.Length; i++)
	    {
	        zangaiModel[i].SetMaterial(0,-1);
	    }

			zangaiModel[2].SetTexture(Globals.GetTex("spitfireCzech"), -1);
			zangaiModel[3].SetTexture(Globals.GetTex("spitfireCzech"), -1);
			zangaiModel[4].SetTexture(Globals.GetTex("spitfirePol"), -1);
			zangaiModel[5].SetTexture(Globals.GetTex("spitfirePol"), -1);

			//PlaneClass初期化
			for (int i = 0; i < planeData.Length; i++)
			{
                // The plane data entries are created before any plane objects.
                planeData[i] = new PlaneClass.PlaneData();
            }

			// The player, friendly and enemy fighters and the bombers all take the same 2000f
			// values, the WALL_Y_MIN and WALL_Y_MAX limits and the window size. Only the player
			// plane also takes the mouse sensitivity read from the settings.
			myPlane = new PlaneClass.Myplane(2000f, WALL_Y_MIN, WALL_Y_MAX, 2000f, WIN_X, WIN_Y, sensivity);
			lifeUp = new bool[3];
            deadNum = new int[7];

			for (int i = 0; i < FR_MAX; i++)
			{
                frPlane[i] = new PlaneClass.Eneplane(2000f, WALL_Y_MIN, WALL_Y_MAX, 2000f, WIN_X, WIN_Y);
            }

			for (int i = 0; i < ENE_MAX; i++)
			{
                enePlane[i] = new PlaneClass.Eneplane(2000f, WALL_Y_MIN, WALL_Y_MAX, 2000f, WIN_X, WIN_Y);
            }

			for (int i = 0; i < 30; i++)
			{
                // The bomber loop fills a fixed 30 slots rather than following a named maximum.
                eneBomber[i] = new PlaneClass.Enebomber(2000f, WALL_Y_MIN, WALL_Y_MAX, 2000f, WIN_X, WIN_Y);
            }

			//BaseData
			//残骸
			for (int i = 0; i < ZANGAI_MAX; i++)
			{
                zangai[i] = new BaseData.Zangai();
            }

			//街
	        TVActor2 Kassoro = Scene.CreateActorTVM("kassoro");									// メッシュ作成
			Kassoro.Load(path + "kassoro1.x", "Kassoro", false, true);		    // メッシュロード
			Kassoro.SetMaterial(Globals.GetMat("Mat"), -1);
        
	        TVActor2 Kakunoko = Scene.CreateActorTVM("kakunoko");								// メッシュ作成
			Kakunoko.Load(path + "kakunoko1.x", "Kakunoko", false, true);		// メッシュロード
			Kakunoko.SetMaterial(Globals.GetMat("Mat"), -1);
        
	        TVActor2 Kanseto = Scene.CreateActorTVM("kanseto");								// メッシュ作成
			Kanseto.Load(path + "kanseto1.x", "Kanseto", false, true);		// メッシュロード
			Kanseto.SetMaterial(Globals.GetMat("Mat"), -1);
		
			D3DVECTOR kbPos;
			kbPos.x = 1000f;
			kbPos.y = 3f;
			kbPos.z = 300f;

			// The town receives its three building actors and one position, (1000, 3, 300).
			town = new BaseData.Town(Kassoro, Kakunoko, Kanseto, kbPos);

			//弾丸
	        gunBase1 = Scene.CreateActorTVM("gun1");							// メッシュ作成
			gunBase1.Load(path + "gunE1005.x", "Gun1", false, true);			// メッシュロード
			gunBase1.SetMaterial(0,-1);
        
	        gunBase2 = Scene.CreateActorTVM("gun2");
			gunBase2.Load(path + "gun2005.x", "Gun2", false, true);
			gunBase2.SetMaterial(0,-1);
        
	        gunBase3 = Scene.CreateActorTVM("gun3");
			gunBase3.Load(path + "gun3005.x", "Gun3", false, true);
			gunBase3.SetMaterial(0,-1);
        
	        gunBase4 = Scene.CreateActorTVM("gune2");
			gunBase4.Load(path + "gunE3005.x", "GunE3", false, true);
			gunBase4.SetMaterial(0,-1);

			// Each gun takes a float and a count. The player's gun uses 58 as the count, while the
			// friendly and enemy guns use EXP_MAX.
			myGun = new BaseData.Gun(6.2f, 58);
			frGun = new BaseData.Gun(5.5f, EXP_MAX);
			eneGun = new BaseData.Gun(5.5f, EXP_MAX);
			bombGun = new BaseData.BombGun(4.5f, 50);

			for (int i = 0; i < 70; i++)
			{
				// Every bullet gets its own duplicate of the matching base mesh, with unique names
				// such as "Mygun0" to "Mygun69". The four base actors remain as templates.
				myGun.bullet[i].mesh = gunBase2.Duplicate("Mygun" + i);				// 複製	
				frGun.bullet[i].mesh = gunBase3.Duplicate("Frgun" + i);				// 複製	
				eneGun.bullet[i].mesh = gunBase4.Duplicate("Enegun" + i);			// 複製	
				bombGun.bullet[i].mesh = gunBase1.Duplicate("Bombgun" + i);		// 複製	
			}

			// 各弾丸の射程
			SHOT_DIST_MY = myGun.getShotDist();
			SHOT_DIST = frGun.getShotDist();
			SHOT_DIST_BOMB = bombGun.getShotDist();


			//爆弾
			bakudanBase = Scene.CreateActorTVM("bomb");							// メッシュ作成
			bakudanBase.Load(path + "bomb01.x", "Bomb", false, true);			// メッシュロード
			bakudanBase.SetMaterial(Globals.GetMat("Mat"), -1);

			bakugeki = new BaseData.Bakugeki();

			for (int i = 0; i < 30; i++)
			{
                // Each of the 30 bombs gets its own copy of bakudanBase, named "Bomb0" to
                // "Bomb29".
                bakugeki.bakudan[i].mesh = bakudanBase.Duplicate("Bomb" + i);				// 複製
			}

			//煙
	        smokeBase = Scene.CreateActorTVM("smoke");									// メッシュ作成
			// The smoke mesh gets "SmokeMat" only after that light material is created below,
			// because GetMat looks the material up by name.
			smokeBase.Load(path + "smoke005.x", "Smoke", false, true);		    // メッシュロード
			
			// ライトマテリアル作成
			MaterialFactory.CreateLightMaterial(1f, 1f, 1f, 0.8f, 0.5f, "SmokeMat");
		
			// マテリアルを適用
			smokeBase.SetMaterial(Globals.GetMat("SmokeMat"), -1);
        
			smoke = new BaseData.Smoke();

			for (int i = 0; i < 200; i++)
			{
				// Each smoke slot, from 0 to 199, is set up through init with its index and its
				// own duplicate mesh. The crash smoke pool below is filled the same way.
				smoke.init(i, smokeBase.Duplicate("Smoke" + i));
			}

			//煙（墜落時）
			smokeCrashBase = Scene.CreateActorTVM("smokecrash");											// メッシュ作成
			smokeCrashBase.Load(path + "smoke03.x", "SmokeCrash", false, true);		// メッシュロード
			smokeCrashBase.SetMaterial(Globals.GetMat("SmokeMat"), -1);     // マテリアルを適用

			smokeCrash = new BaseData.Smoke();

			for (int i = 0; i < 200; i++)
			{
		    smokeCrash.init(i, smokeCrashBase.Duplicate("SmokeCrash" + i));	// 複製
			}

			//爆発
			for (int i = 0; i < 15; i++)
			{
                // Fifteen explosion frames are registered as "Explosion0" to "Explosion14". The
                // billboard loops below fetch them by these names, so both counts have to agree.
                TextureFactory.LoadTexture(@"Data\Explosion\exp" + i + ".png", "Explosion" + i, -1, -1, unchecked((CONST_TV_COLORKEY)0xFFF9F9FB), true, true);
            }

	    for (int i = 0; i < expl.Length; i++)
	    {
	        expl[i] = new BaseData.Explosion();
	        
			    for (int j = 0; j < 15; j++)
			    {
	                // Each explosion gets its own 15 billboards, one per frame, at SIZE_EXP. The
	                // mini version reuses the same frame textures at an eighth of that size.
	                expl[i].init(j, Scene.CreateBillboard(Globals.GetTex("Explosion" + j), 0, 0, 0, SIZE_EXP, SIZE_EXP, "explosion" + j, true));
                }
            
	        explMini[i] = new BaseData.Explosion();
            
			    for (int j = 0; j < 15; j++)
			    {
                explMini[i].init(j, Scene.CreateBillboard(Globals.GetTex("Explosion" + j), 0, 0, 0, SIZE_EXP/8, SIZE_EXP/8, "miniexplosion" + j, true));
                }
            
	        // The large explosions are created here without any billboards.
	        largeExpl[i] = new BaseData.LargeExplosion();
        }

			//炎
			for (int i = 0; i < 8; i++)
			{
                // The eight fire frames, "Fire0" to "Fire7", are shared by the fire and burn
                // billboards. Fire billboards are 100 by 150, and burn billboards are WALL_Y_MIN
                // by 450.
                TextureFactory.LoadTexture(@"Data\Fire\flame" + i + ".png", "Fire" + i, -1, -1, unchecked((CONST_TV_COLORKEY)0xFFF9F9FB), true, true);
            }

	    for (int i = 0; i < fire.Length; i++)
	    {
	        fire[i] = new BaseData.Fire();
	        
			    for (int j = 0; j < 8; j++)
			    {
	                fire[i].init(j, Scene.CreateBillboard(Globals.GetTex("Fire" + j), 0, 0, 0, 100f, 150f, "fire" + j, true));
                }
            
	        burn[i] = new BaseData.Burn();
            
			    for (int j = 0; j < 8; j++)
			    {
			        burn[i].init(j, Scene.CreateBillboard(Globals.GetTex("Fire" + j), 0, 0, 0, WALL_Y_MIN, 450f, "burn" + j, true));
                }
            }

			//画像ロード

			//2D画像スプライト
			Sprite = new TVScreen2DImmediateClass();

			//レーダー画像
			minimap = new TVScreen2DImmediateClass();
			TextureFactory.LoadTexture(@"Data\rader.png", "Rader", -1, -1, unchecked((CONST_TV_COLORKEY)0xFFF9F9FB), true, true);
			
			//緑点
			greenDot = new TVScreen2DImmediateClass();
			TextureFactory.LoadTexture(@"Data\greendot.png", "Greendot", -1, -1, 0, true, true);

			//赤点
			redDot = new TVScreen2DImmediateClass();
			TextureFactory.LoadTexture(@"Data\reddot.png", "Reddot", -1, -1, 0, true, true);

			//マゼンタ点
			magentaDot = new TVScreen2DImmediateClass();
			TextureFactory.LoadTexture(@"Data\magentadot.png", "Magentadot", -1, -1, 0, true, true);			

			//緑の三角
			greenTriangle = new TVScreen2DImmediateClass();
			TextureFactory.LoadTexture(@"Data\greentriangle.png", "Greentriangle", -1, -1, unchecked((CONST_TV_COLORKEY)0xFF000000), true, true);

			//ランプ
			aimedLamp = new TVScreen2DImmediateClass();
			TextureFactory.LoadTexture(@"Data\lampon.png", "Aimedlamp", -1, -1, unchecked((CONST_TV_COLORKEY)0xFF000000), true, true);			
			TextureFactory.LoadTexture(@"Data\lampoff.png", "Aimedlampoff", -1, -1, unchecked((CONST_TV_COLORKEY)0xFF000000), true, true);

			//照星
			sight = new TVScreen2DImmediateClass();
			TextureFactory.LoadTexture(@"Data\sight.png", "Sight", -1, -1, unchecked((CONST_TV_COLORKEY)0xFF000000), true, true);

			//目標箱
			targetBox = new TVScreen2DImmediateClass();
			TextureFactory.LoadTexture(@"Data\targetbox.png", "TargetBox", -1, -1, unchecked((CONST_TV_COLORKEY)0xFF000000), true, true);

			//目標箱（動く）
			targetBoxB = new TVScreen2DImmediateClass();
			TextureFactory.LoadTexture(@"Data\targetboxB.png", "TargetBoxB", -1, -1, unchecked((CONST_TV_COLORKEY)0xFF000000), true, true);

			//目盛り
			scale = new TVScreen2DImmediateClass();
			TextureFactory.LoadTexture(@"Data\scale.png", "Scale", -1, -1, unchecked((CONST_TV_COLORKEY)0xFF000000), true, true);

			//目盛り指し
			indicator = new TVScreen2DImmediateClass();
			TextureFactory.LoadTexture(@"Data\scaleindicator.png", "Indicator", -1, -1, unchecked((CONST_TV_COLORKEY)0xFF000000), true, true);

			//体力バー
			lifeBar = new TVScreen2DImmediateClass();
			TextureFactory.LoadTexture(@"Data\life.png", "Life", -1, -1, unchecked((CONST_TV_COLORKEY)0xFF000000), true, true);

			//体力マーク
			lifeMark = new TVScreen2DImmediateClass();
			TextureFactory.LoadTexture(@"Data\lifemark.png", "Lifemark", -1, -1, 0, true, true);

			//街の被害状況
			townDamage = new TVScreen2DImmediateClass();
			TextureFactory.LoadTexture(@"Data\towndamage.png", "Towndamage", -1, -1, unchecked((CONST_TV_COLORKEY)0xFF000000), true, true);

			//字幕
			jimaku = new TVScreen2DImmediateClass();
			TextureFactory.LoadTexture(@"Data\jimaku.png", "Jimaku", -1, -1, unchecked((CONST_TV_COLORKEY)0xFF000000), true, true);

			//友軍被害
			yugun = new TVScreen2DImmediateClass();
			TextureFactory.LoadTexture(@"Data\yugun.png", "Yugun", -1, -1, unchecked((CONST_TV_COLORKEY)0xFFF9F9FB), true, true);

			//自機やられ
			jiki = new TVScreen2DImmediateClass();
			TextureFactory.LoadTexture(@"Data\jiki.png", "Jiki", -1, -1, unchecked((CONST_TV_COLORKEY)0xFFF9F9FB), true, true);

			//撃墜メッセージ
			gekitui = new TVScreen2DImmediateClass();
			TextureFactory.LoadTexture(@"Data\gekitui.png", "Gekitui", -1, -1, unchecked((CONST_TV_COLORKEY)0xFF000000), true, true); 										
								
			//テキスト表示
			ScreenText = new TVScreen2DTextClass();
			const int TEXT_MAX = 5;
			fontID = new int[TEXT_MAX];
			// Fonts are addressed by their index in fontID, so the order of creation here fixes
			// which index means which font.
			fontID[0] = ScreenText.TextureFont_Create("Arial11", "Arial", 11, false, false, false, true);
			fontID[1] = ScreenText.TextureFont_Create("MS10", "ＭＳＰ ゴシック", 10, false, false, false, true);
			fontID[2] = ScreenText.TextureFont_Create("Brush24", "BrushScrD", 24, false, false, false, true);
			fontID[3] = ScreenText.TextureFont_Create("Arial11u", "Arial", 11, false, false, true, true);
			fontID[4] = ScreenText.TextureFont_Create("Arial16", "Arial", 16, false, false, false, true);
									

			//FMODシステムの作成
			FMOD.RESULT result;
			// The result of each FMOD call goes straight to fmodError. The system is opened with
			// up to 32 channels.
			result = FMOD.Factory.System_Create(ref FmodSystem);
			fmodError(result);
			result = FmodSystem.init(32, INITFLAG.NORMAL, IntPtr.Zero);
			fmodError(result);

			/* サウンドファイルオブジェクトの配列作成 */
			for (int i = 0; i < sound.Length; i++)
			{
                // The sound, channel and music arrays are filled with empty FMOD objects before
                // createSound writes into them by ref.
                sound[i] = new FMOD.Sound();
			}

			/* チャンネルオブジェクトの配列作成 */
			for (int i = 0; i < channel.Length; i++)
			{
                channel[i] = new FMOD.Channel();
			}

			/* BGMサウンドファイルオブジェクトの配列作成 */
			for (int i = 0; i < bgm.Length; i++)
			{
                bgm[i] = new FMOD.Sound();
			}
			/* BGMチャンネルオブジェクト作成 */
            bgmChannel = new FMOD.Channel(); 

			
			//SEファイルのロード
			const string SePath = @"Data\Sound\";			//SEパス

			for (int i = 0; i < ZANGAI_MAX; i++)
			{
                // Effect files are read by index as "se0.wav", "se1.wav" and so on, one for each
                // slot from 0 to ZANGAI_MAX minus 1.
                result = FmodSystem.createSound(SePath + @"se" + i + @".wav", FMOD.MODE.HARDWARE, ref sound[i]);
                fmodError(result);
			}

			//MIDIファイルのロード
			string MusicPath = @"Data\Music\";			//MIDIパス
            // Scene music goes into sound slots named by SE constants. Only ADV1 and ADV2 are
            // opened with looping.
            result = FmodSystem.createSound(MusicPath + "fieldwinds.mid", FMOD.MODE.HARDWARE, ref sound[SE.BGM]);
            fmodError(result);
            result = FmodSystem.createSound(MusicPath + @"maoudamasii-f-dungeon04.mid", FMOD.MODE.LOOP_NORMAL | FMOD.MODE.HARDWARE, ref sound[SE.ADV1]);
            fmodError(result);
            result = FmodSystem.createSound(MusicPath + @"maoudamasii-event-rock15.mid", FMOD.MODE.LOOP_NORMAL | FMOD.MODE.HARDWARE, ref sound[SE.ADV2]);
            fmodError(result);
            result = FmodSystem.createSound(MusicPath + @"maoudamasii-dungeon05.mid", FMOD.MODE.HARDWARE, ref sound[SE.BOSS]);
            fmodError(result);

			//バトル時のBGMファイルのロード
            result = FmodSystem.createSound(MusicPath + @"synwind.mid", FMOD.MODE.HARDWARE, ref bgm[BGM.SYNWIND]);
            fmodError(result);
            result = FmodSystem.createSound(MusicPath + @"scadv.mid", FMOD.MODE.HARDWARE, ref bgm[BGM.SCADV]);
            fmodError(result);
            result = FmodSystem.createSound(MusicPath + @"cbeat.mid", FMOD.MODE.HARDWARE, ref bgm[BGM.CBEAT]);
            fmodError(result);
            result = FmodSystem.createSound(MusicPath + @"cosmicbattle.mid", FMOD.MODE.HARDWARE, ref bgm[BGM.COSMICBATTLE]);
            fmodError(result);
            result = FmodSystem.createSound(MusicPath + @"crisis.mid", FMOD.MODE.HARDWARE, ref bgm[BGM.CRISIS]);
            fmodError(result);
            result = FmodSystem.createSound(MusicPath + @"digigun.mid", FMOD.MODE.HARDWARE, ref bgm[BGM.DIGIGUN]);
            fmodError(result);
            result = FmodSystem.createSound(MusicPath + @"enemyraid.mid", FMOD.MODE.HARDWARE, ref bgm[BGM.ENEMYRAID]);
            fmodError(result);
            result = FmodSystem.createSound(MusicPath + @"enmplant.mid", FMOD.MODE.HARDWARE, ref bgm[BGM.ENMPLANT]);
            fmodError(result);
            result = FmodSystem.createSound(MusicPath + @"fateful.mid", FMOD.MODE.HARDWARE, ref bgm[BGM.FATEFUL]);
            fmodError(result);
            result = FmodSystem.createSound(MusicPath + @"heaven.mid", FMOD.MODE.HARDWARE, ref bgm[BGM.HEAVEN]);
            fmodError(result);
            result = FmodSystem.createSound(MusicPath + @"meteor.mid", FMOD.MODE.HARDWARE, ref bgm[BGM.METEOR]);
            fmodError(result);
            result = FmodSystem.createSound(MusicPath + @"operation.mid", FMOD.MODE.HARDWARE, ref bgm[BGM.OPERATION]);
            fmodError(result);
            result = FmodSystem.createSound(MusicPath + @"rapidfire.mid", FMOD.MODE.HARDWARE, ref bgm[BGM.RAPIDFIRE]);
            fmodError(result);
            result = FmodSystem.createSound(MusicPath + @"maoudamasii-battle03.mid", FMOD.MODE.HARDWARE, ref bgm[BGM.BATTLE2]);
            fmodError(result);
            result = FmodSystem.createSound(MusicPath + @"maoudamasii-battle04.mid", FMOD.MODE.HARDWARE, ref bgm[BGM.BATTLE3]);
            fmodError(result);
            result = FmodSystem.createSound(MusicPath + @"maoudamasii-medley02.mid", FMOD.MODE.HARDWARE, ref bgm[BGM.MEDLEY2]);
            fmodError(result);
            result = FmodSystem.createSound(MusicPath + @"maoudamasii-medley01.mid", FMOD.MODE.HARDWARE, ref bgm[BGM.THE_END]);
            fmodError(result);

			//BGMをシャッフル
			System.Random rnd = new Random();
			// There are 100 passes, and each swaps every slot with a randomly chosen one.
			// Afterwards the BGM constants no longer tell which track sits in which slot, and the
			// order is random.
			for (int j = 0; j < 100; j++)
			{
				for (int i = 0; i < bgm.Length; i++)
				{
                    swap(ref bgm[i], ref bgm[rnd.Next(bgm.Length)]);
				}
			}

			//ライトエンジン作成
			LightEngine = new TVLightEngineClass();
			D3DVECTOR vec;
			vec.x = -1;
			vec.y = -1;
			vec.z = -1;
			// Both lights point along (-1, -1, -1). "daylight" is white, and "sunset" is mostly
			// red and is switched off right after, so only daylight is lit at start.
			LightEngine.CreateQuickDirectionalLight(ref vec, 1f, 1f, 1f, "daylight", 0.2f);
			LightEngine.CreateQuickDirectionalLight(ref vec, 1f, 0.1f, 0.1f, "sunset", 0.25f);
			LightEngine.set_EnableLight(LightEngine.GetLightIndexByName("sunset"), false);

			/* ハイスコア */
			for (int i = 0; i < highscore.Length; i++)
			{
				// The entries have to exist before loadHighscore fills them.
				highscore[i] = new BaseData.HighScore();
			}
			loadHighscore();

            logo.Close();
			// The main form is shown and brought to the front only after the logo window has
			// closed.
			base.Show();
			Activate();

			// The menu loop starts only once Demo_Loop returns.
			Demo_Loop();				// デモ画面からメインループへ移行

			//メニュー画面
            while (true)
            {

                // Automatic background rendering is on while the menu runs and is turned off for
                // gameplay.
                Sprite.SETTINGS_EnableAutoBackgroundRendering(true);

                // A true result from Menu_Loop leaves the loop. Any other result starts a new game
                // with the chosen level.
                if (Menu_Loop())
                {
                    break;
                }

                Sprite.SETTINGS_EnableAutoBackgroundRendering(false);
                // State is reset, values are set for the current level and the stage is built
                // before Main_Loop runs. When Main_Loop returns, control goes back to the menu.
                resetData();
                setValue(level);//値を入れる
                initStage();
                Main_Loop();
            }
		 
			// This is reached only after Menu_Loop has returned true.
			Main_Quit();				// 全リソースを解放して終了


		}			// MainForm_Load
		#endregion
	} // class MainForm
} // Flight
