/*
 * End-to-end tests that drive the real MainForm through a Player helper. Each test chains steps:
 * wait for a condition, click, move the mouse, press keys, or get, set and call members by name.
 * Run then plays the program until it quits. The steps check fields, the background file shown and
 * how often each sound file has started. Screen changes are read from those counts, for example
 * se8.wav when a vertical move changes the menu item and se9.wav when a sideways move changes a
 * setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using BaseData;
using DxVBLibA;
using PlaneClass;
using Xunit;

namespace Flight.Tests
{
	/// <summary>One test for each job of the game, run as the program runs it.</summary>
	public class JobTests
	{
		/// <summary>
		/// Music files counted through Played to tell the demo, menu, victory and defeat screens
		/// apart.
		/// </summary>
		const string DemoTheme = "maoudamasii-dungeon05.mid", MenuTheme = "fieldwinds.mid";
		const string VictoryTheme = "maoudamasii-f-dungeon04.mid", DefeatTheme = "maoudamasii-event-rock15.mid";

		readonly Player p = new Player();

		/// <summary>
		/// xUnit builds a new instance for each test, so every test starts with no saved settings,
		/// no high scores and no screenshots.
		/// </summary>
		public JobTests()
		{
			File.Delete("Config.ini");
			File.Delete("Highscore.dat");
			if (Directory.Exists("Shot")) Directory.Delete("Shot", true);
		}

		Myplane Me { get { return p.Get<Myplane>("myPlane"); } }
		int Int(string field) { return p.Get<int>(field); }
		bool Flag(string field) { return p.Get<bool>(field); }

		/// <summary>
		/// Counts only the battle music: every track started from Data\Music\ minus the four fixed
		/// themes.
		/// </summary>
		static int BattleTracks(Player q)
		{
			return q.Played(@"Data\Music\") - q.Played(DemoTheme) - q.Played(MenuTheme) - q.Played(VictoryTheme) - q.Played(DefeatTheme);
		}

		/// <summary>Clicks through the victory or defeat sequence and the results back to the menu.</summary>
		void ToMenuThroughResults(int menus)
		{
			// menus is the running total of menu-theme starts in the whole run, not a count for
			// this sequence alone.
			p.ClickUntil(() => Player.Background == @"Data\resultsback.png")
				.ClickUntil(() => p.Played(MenuTheme) == menus);
		}

		[Fact]
		public void StartRunsTheDemoUntilAClickThenTheMenu()
		{
			float z = 0;
			// The first bomber's z is taken when the demo theme starts. If it has changed 200 ms
			// later, the demo is moving before the click ends it.
			p.When(() => p.Played(DemoTheme) == 1, () => z = p.Get<Enebomber[]>("eneBomber")[0].pos.z)
				.Wait(200, () => {
					Assert.NotEqual(z, p.Get<Enebomber[]>("eneBomber")[0].pos.z);
					Assert.Equal(0, p.Played(MenuTheme));
					p.Click(MouseButtons.Left);
				})
				.When(() => p.Played(MenuTheme) == 1, () => Assert.Equal(@"Data\titleback.png", Player.Background))
				.Quit();
			p.Run();
			Assert.True(p.Form.IsDisposed);
		}

		[Fact]
		public void MenuMovesWithTheMouseChoosesWithAClickAndExitEndsTheProgram()
		{
			// The first left click opens the high scores and a right click returns to the title.
			// Two moves down then reach the exit item. The last ClickUntil never becomes true, so
			// clicking goes on until exit ends the program.
			p.InMenu(() => { })
				.MoveUntil(0, 60, "se8.wav")
				.ClickUntil(MouseButtons.Left, () => Player.Background == @"Data\highscoreback.png", () => p.Click(MouseButtons.Right))
				.When(() => Player.Background == @"Data\titleback.png")
				.MoveUntil(0, 60, "se8.wav")
				.MoveUntil(0, 60, "se8.wav")
				.ClickUntil(() => false);
			p.Run();
			Assert.Equal(3, p.Played("se8.wav"));
			Assert.True(p.Form.IsDisposed);
			Assert.False(Player.InGame);
		}

		[Fact]
		public void HighScoresShowEachLevelsThreeBestFromTheFile()
		{
			// Five fields per entry (score, cleared, stage reached, hit rate, time), three entries
			// per level in NORMAL, HARD, VERYHARD order. Cleared shows as "(Cleared)", otherwise
			// the stage is shown, and the score is padded to six digits.
			File.WriteAllText("Highscore.dat",
				"30000,True,6,80,2026/12/1 9:05,20000,False,4,60,2026/12/2 10:10,10000,False,2,40,2026/12/3 11:15," +
				"9000,False,3,50,2026/11/1 8:00,8000,False,2,40,2026/11/2 8:00,7000,False,1,30,2026/11/3 8:00," +
				"600,False,1,5,2026/10/1 7:00,500,False,1,4,2026/10/2 7:00,400,False,1,3,2026/10/3 7:00");
			p.InMenu(() => {
				HighScore[] h = p.Get<HighScore[]>("highscore");
				Assert.Equal("030000 (Cleared)\r\nHit rate 80%\r\n2026/12/1 9:05", h[0].getHighscore(0));
				Assert.Equal("020000 (Stage 4)\r\nHit rate 60%\r\n2026/12/2 10:10", h[0].getHighscore(1));
				Assert.Equal(new[] { 9000, 8000, 7000 }, h[1].highscore);
				Assert.Equal(new[] { 600, 500, 400 }, h[2].highscore);
			})
				.MoveUntil(0, 60, "se8.wav")
				.ClickUntil(() => Player.Background == @"Data\highscoreback.png")
				.ClickUntil(() => Player.Background == @"Data\titleback.png")
				.Quit();
			p.Run();
		}

		[Fact]
		public void SettingsAreChosenWithTheMouseSavedByALeftClickAndReadAtTheNextStart()
		{
			// Each sideways move after a vertical one changes the setting on the current row. The
			// saved file holds one number per row in menu order.
			p.InMenu(() => { })
				.MoveUntil(0, 60, "se8.wav").MoveUntil(0, 60, "se8.wav")
				.ClickUntil(() => Player.Background == @"Data\settingsback.png")
				.MoveUntil(60, 0, "se9.wav")                                  // 難易度 HARD
				.MoveUntil(0, 60, "se8.wav").MoveUntil(60, 0, "se9.wav")      // BGM off
				.MoveUntil(0, 60, "se8.wav").MoveUntil(60, 0, "se9.wav")      // 感度 4
				.MoveUntil(0, 60, "se8.wav").MoveUntil(60, 0, "se9.wav")      // 800x600
				.ClickUntil(MouseButtons.Left, () => Player.Background == @"Data\titleback.png", () => {
					Assert.Equal("1,1,3,1", File.ReadAllText("Config.ini"));
					Assert.Equal(MainForm.Level.HARD, p.Get<MainForm.Level>("level"));
					Assert.False(Flag("bgmFlg"));
					Assert.Equal(1.1f, p.Get<float>("sensivity"));
				})
				.ClickUntil(() => Player.Background == @"Data\settingsback.png")
				.MoveUntil(-60, 0, "se9.wav")
				.ClickUntil(MouseButtons.Right, () => Player.Background == @"Data\titleback.png",
					() => Assert.Equal("1,1,3,1", File.ReadAllText("Config.ini")))
				.Quit();
			p.Run();

			// A fresh Player reads Config.ini at start: the level, BGM off, sensitivity and the
			// 800x600 window all come back. With BGM off, no battle track starts.
			Player next = new Player();
			next.InMenu(() => {
				Assert.Equal(MainForm.Level.HARD, next.Get<MainForm.Level>("level"));
				Assert.False(next.Get<bool>("bgmFlg"));
				Assert.Equal(1.1f, next.Get<float>("sensivity"));
				Assert.Equal(new System.Drawing.Size(800, 600), next.Form.ClientSize);
			}).StartGame(() => Assert.Equal(0, BattleTracks(next))).Quit();
			next.Run();
		}

		[Fact]
		public void AGameSetsUpStageOneAndThePlayersFireShootsDownAnEnemy()
		{
			Eneplane target = null;
			int shots = 0, frames = 0;
			p.InMenu(() => { })
				.StartGame(() => {
					Assert.Equal(1, Int("stage"));
					Assert.Equal(28, Int("frNum"));
					Assert.Equal(24, Int("eneNum"));
					Assert.Equal(0, Int("bombNum"));
					Assert.Equal(3, Me.life);
					Assert.Equal(1, BattleTracks(p));
					p.KeyDown(Keys.Z);
				})
				.When(() => 0 < Int("myShotNum"), () => {
					Assert.Contains(p.Get<Gun>("myGun").bullet, b => b.flg);
					Assert.True(1 <= p.Played("se1.wav"));
					frames = Me.frame;
				})
				.When(() => frames + 39 <= Me.frame, () => {
					p.KeyUp(Keys.Z);
					Assert.InRange(Int("myShotNum"), 3, 5);    // 押し続けても GUN_WAIT_BASE_MY ごとに一発
				})
				.Wait(400, () => { shots = Int("myShotNum"); p.Press(MouseButtons.Left); })
				.When(() => shots < Int("myShotNum"), () => {
					p.Release(MouseButtons.Left);
					target = p.Get<Eneplane[]>("enePlane")[0];
					p.KeyDown(Keys.Z);
				})
				.When(() => {
					// Each poll puts the first enemy 70 ahead of the player, facing the same way,
					// so held fire hits it until it scores.
					if (target.mesh != null && !target.spin) {
						D3DVECTOR a = Me.getTmpPos(70);
						target.mesh.SetPosition(a.x, a.y, a.z);
						target.mesh.SetRotation(Me.rot.x, Me.rot.y, 0);
					}
					return 0 < Int("score");
				}, () => p.KeyUp(Keys.Z))
				.Quit();
			p.Run();
			// The 100 points and deadNum[3] show that the kill was a BF110, kind 3 in the scoring
			// table.
			Assert.Equal(100, Int("score"));
			Assert.Equal(1, p.Get<int[]>("deadNum")[3]);
			Assert.Equal(100, target.getDamage());
			Assert.True(4 <= Int("myHitNum"));
		}

		/// <summary>Shoots down every enemy in the sky, as far as the stage script can tell.</summary>
		void ClearSky()
		{
			// Clears both the active flags and the counters, because the stage script advances on
			// the counters.
			foreach (Eneplane e in p.Get<Eneplane[]>("enePlane")) e.flg = false;
			foreach (Enebomber b in p.Get<Enebomber[]>("eneBomber")) b.flg = false;
			p.Set("eneNum", 0);
			p.Set("bombNum", 0);
		}

		[Fact]
		public void TheStageScriptRunsStagesOneToSixOnEachLevel()
		{
			p.InMenu(() => {
				// Held down for the whole loop so that the second demo, started on reaching stage
				// 5, ends straight away.
				p.Press(MouseButtons.Left);    // 第二デモはクリックで終わる
				foreach (MainForm.Level level in new[] { MainForm.Level.NORMAL, MainForm.Level.HARD, MainForm.Level.VERYHARD }) {
					p.Set("level", level);
					p.Call("resetData");
					p.Call("setValue", level);
					p.Call("initStage");
					List<int> stages = new List<int> { 1 };
					int demos = p.Played(DemoTheme);
					// At most 5000 script steps per level, so a stage that never advances fails
					// the stage list check instead of hanging.
					for (int i = 0; i < 5000 && !Flag("gameWin"); i++) {
						// At stage 1 process 4, neither five enemies left nor four enemies with
						// one bomber may advance the stage.
						if (Int("stage") == 1 && Int("process") == 4) {
							p.Set("eneNum", 5);
							p.Call("chkScenario", level);
							p.Set("eneNum", 4);
							p.Set("bombNum", 1);
							p.Call("chkScenario", level);
							Assert.Equal(1, Int("stage"));
						}
						ClearSky();
						p.Call("chkScenario", level);
						if (Int("stage") == stages[stages.Count - 1]) continue;
						stages.Add(Int("stage"));
						// Stage 3 switches to the coast landscape. Stage 5 replays the demo theme
						// once and turns on the town.
						if (Int("stage") == 3) Assert.Same(p.Get<object>("LandscapeCoast"), p.Get<object>("Landscape"));
						if (Int("stage") == 5) {
							Assert.Equal(demos + 1, p.Played(DemoTheme));
							Assert.True(p.Get<Town>("town").Flg);
						}
					}
					Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, stages);
					Assert.True(Flag("gameEnd") && Flag("gameWin") && !Flag("DoMainLoop"));
				}
				p.Release(MouseButtons.Left);
			}).Quit();
			p.Run();
		}

		[Fact]
		public void BombersBombFromStageFive()
		{
			Enebomber bomber = null;
			p.InMenu(() => { })
				.StartGame(() => {
					// A bomber posted while at stage 4 does not attack within 300 ms. Setting
					// stage 5 makes it start its attack, which plays se3.wav.
					p.Set("stage", 4);
					p.Set("process", 9);
					p.Call("postBomb", 4, false, 1000f, 250f, 400f, 0f, (float)Math.PI, 0f);
					bomber = Array.Find(p.Get<Enebomber[]>("eneBomber"), b => b.flg);
				})
				.Wait(300, () => {
					Assert.False(bomber.attack);
					Assert.Equal(0, p.Played("se3.wav"));
					p.Set("stage", 5);
				})
				.When(() => bomber.attack, () => {
					Assert.Equal(1, p.Played("se3.wav"));
					Assert.DoesNotContain(p.Get<Bakugeki>("bakugeki").bakudan, b => b.flg);
					// Set here so that the test only has to wait for a bomb to appear.
					bomber.attackWait = 248;
				})
				.When(() => Array.Exists(p.Get<Bakugeki>("bakugeki").bakudan, b => b.flg))
				.Quit();
			p.Run();
		}

		[Fact]
		public void VictoryComesWhenTheLastBombersOfStageSixAreGoneThenTheResults()
		{
			p.InMenu(() => { })
				.StartGame(() => {
					// With stage 6 at process 4 and the sky empty from the start, the script finds
					// the last bombers gone and declares victory.
					p.Set("stage", 6);
					p.Set("process", 4);
				})
				.When(() => p.Played(VictoryTheme) == 1, () => Assert.True(Flag("gameWin") && !Flag("gameLost")));
			// 2 because the menu theme already started once before the game.
			ToMenuThroughResults(2);
			p.Quit();
			p.Run();
			Assert.Equal(0, p.Played(DefeatTheme));
		}

		[Fact]
		public void DefeatComesWhenTheAirBaseBurnsOrTheLivesRunOutThenTheResults()
		{
			p.InMenu(() => { })
				.StartGame(() => {
					// Filling the town's damage to TOWN_DAMAGE_MAX makes the air base burn and
					// triggers the defeat sequence.
					Town town = p.Get<Town>("town");
					town.put(Int("TOWN_DAMAGE_MAX"));
					town.damage = Int("TOWN_DAMAGE_MAX");
				})
				.When(() => p.Played(DefeatTheme) == 1, () => Assert.True(Flag("gameLost") && !Flag("gameWin")));
			ToMenuThroughResults(2);
			p.StartGame(() => {
				// One life and armor 1, with an enemy bullet placed on the player and already
				// marked as a hit, so one hit ends the game.
				Me.life = 1;
				typeof(Plane).GetField("armor", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(Me, 1);
				Gun gun = p.Get<Gun>("eneGun");
				gun.bullet[0].mesh.SetPosition(Me.pos.x, Me.pos.y, Me.pos.z);
				gun.bullet[0].pos = Me.pos;
				gun.bullet[0].flg = gun.bullet[0].hitFlg = true;
				gun.bullet[0].delCnt = 10;
			})
				.When(() => p.Played(DefeatTheme) == 2, () => Assert.Equal(0, Me.life));
			ToMenuThroughResults(3);
			p.Quit();
			p.Run();
			Assert.Equal(0, p.Played(VictoryTheme));
		}

		[Fact]
		public void ResultsAddTheAccuracyBonusLessTheLossesAndSaveARankingTotal()
		{
			// shown is raised after each Results_Loop call returns, and the ClickUntil steps below
			// click until it does, so each results screen waits for clicks.
			int shown = 0;
			p.InMenu(() => {
				p.Set("level", MainForm.Level.HARD);
				p.Set("score", 20000);
				p.Set("myShotNum", 100);
				p.Set("myHitNum", 77);
				p.Set("deadNum", new[] { 2, 1, 5, 0, 0, 0, 0 });
				p.Set("gameWin", true);
				p.Set("stage", 6);
				p.Call("Results_Loop");
				shown++;
				HighScore h = p.Get<HighScore[]>("highscore")[1];
				// On HARD, a score of 20000 with 77 hits from 100 shots and the losses in deadNum
				// gives a total of 24700, stored with its hit rate of 77. In the file, the NORMAL
				// list's three empty entries come first.
				Assert.Equal(new[] { 24700, 0, 0 }, h.highscore);
				Assert.Equal(77, h.rate[0]);
				Assert.StartsWith("0,False,0,0,,0,False,0,0,,0,False,0,0,,24700,True,6,77,", File.ReadAllText("Highscore.dat"));

				File.Delete("Highscore.dat");
				p.Set("score", 2000);
				p.Call("Results_Loop");
				shown++;
				// After the file is deleted, the second results with a score of 2000 write no new
				// Highscore.dat.
				Assert.False(File.Exists("Highscore.dat"));
			})
				.ClickUntil(() => shown == 1)
				.ClickUntil(() => shown == 2)
				.Quit();
			p.Run();
		}

		[Fact]
		public void InAGameRightClickSwitchesTheCameraF12SavesTabPausesAndEscLeaves()
		{
			int frames = 0;
			// Right click switches to camera mode 1, F12 saves Shot\shot0.bmp, and Tab pauses.
			// While paused the frame count stays fixed for 200 ms, a second Tab resumes, and
			// Escape returns to the menu without setting gameEnd.
			p.InMenu(() => { })
				.StartGame(() => { })
				.ClickUntil(MouseButtons.Right, () => Me.cameraMode == 1, () => p.Key(Keys.F12))
				.When(() => File.Exists(Path.Combine("Shot", "shot0.bmp")))
				.Then(() => p.Key(Keys.Tab))
				.When(() => p.Played("se7.wav") == 2, () => frames = Me.frame)
				.Wait(200, () => Assert.Equal(frames, Me.frame))
				.Then(() => p.Key(Keys.Tab))
				.When(() => frames < Me.frame, () => p.Key(Keys.Escape))
				.When(() => p.Played(MenuTheme) == 2, () => Assert.False(Flag("gameEnd")))
				.Quit();
			p.Run();
			// se7.wav counts three starts: the one already heard before the first Tab, then one
			// for each Tab.
			Assert.Equal(3, p.Played("se7.wav"));
		}
	}
}
