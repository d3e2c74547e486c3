/*
 * Checks the game's rules by building its objects directly, with no window or game loop: the high
 * score table's order, text and saved form; the settings file and its lookup tables; when bullets
 * and bombs hit; when a town burns; and how enemy planes fly, take damage and recover. Every mesh
 * comes from one shared scene, and bullets and bombs get their meshes before anything fires or
 * flies them.
 */
using System;
using System.IO;
using System.Threading;
using BaseData;
using DxVBLibA;
using PlaneClass;
using TrueVision3D;
using Xunit;

namespace Flight.Tests
{
	/// <summary>The rules that the jobs rest on.</summary>
	public class RuleTests
	{
		static readonly TVScene Scene = new TVSceneClass();
		/// <summary>
		/// A fixed time keeps the expected high score lines the same on every run.
		/// </summary>
		static readonly DateTime When = new DateTime(2026, 12, 13, 9, 5, 0);

		internal static D3DVECTOR V(float x, float y, float z)
		{
			D3DVECTOR v;
			v.x = x; v.y = y; v.z = z;
			return v;
		}

		/// <summary>
		/// The table has three rows. An equal score ranks below the one already there, so when the
		/// table is full a fourth 100 is refused. A 200 then goes second, shifting the first 100 to
		/// third and dropping the stage 3 row.
		/// </summary>
		[Fact]
		public void HighScoreInsertsAboveLowerScoresShiftsTheRestAndRanksAnEqualScoreBelow()
		{
			HighScore h = new HighScore();
			Assert.True(h.chkHighscore(100, false, 2, 50, When));
			Assert.True(h.chkHighscore(300, true, 6, 80, When));
			Assert.True(h.chkHighscore(100, false, 3, 40, When));
			Assert.Equal(new[] { 300, 100, 100 }, h.highscore);
			Assert.Equal(new[] { 6, 2, 3 }, h.stage);
			Assert.False(h.chkHighscore(100, false, 1, 1, When));
			Assert.True(h.chkHighscore(200, false, 4, 60, When));
			Assert.Equal(new[] { 300, 200, 100 }, h.highscore);
			Assert.Equal(new[] { 6, 4, 2 }, h.stage);
			Assert.Equal(new[] { true, false, false }, h.clear);
		}

		[Fact]
		public void HighScoreLinesShowClearedOrTheStageReached()
		{
			HighScore h = new HighScore();
			h.chkHighscore(300, true, 6, 80, When);
			h.chkHighscore(200, false, 4, 60, When);
			// Each line is the score padded to six digits, then Cleared or the stage, the hit rate
			// and the time, joined by CRLF.
			Assert.Equal("000300 (Cleared)\r\nHit rate 80%\r\n2026/12/13 9:05", h.getHighscore(0));
			Assert.Equal("000200 (Stage 4)\r\nHit rate 60%\r\n2026/12/13 9:05", h.getHighscore(1));
		}

		[Fact]
		public void HighScoreSavesAndLoadsEveryField()
		{
			HighScore a = new HighScore(), b = new HighScore();
			a.chkHighscore(300, true, 6, 80, When);
			a.chkHighscore(200, false, 4, 60, When);
			b.chkHighscore(50, false, 1, 5, When);
			// Both tables are saved into one comma list. Each setHighscore call reads from n and
			// moves it on, so a final n of 30 means each table took 15 fields, five for each of
			// its three rows.
			string[] list = (a.getHighscore() + "," + b.getHighscore()).Split(',');
			HighScore a2 = new HighScore(), b2 = new HighScore();
			int n = 0;
			a2.setHighscore(list, ref n);
			b2.setHighscore(list, ref n);
			Assert.Equal(30, n);
			Assert.Equal(a.getHighscore(), a2.getHighscore());
			Assert.Equal(b.getHighscore(), b2.getHighscore());
		}

		[Fact]
		public void SettingsWithNoFileLeaveTheDefaultsThenSaveAndLoadTheFourOptions()
		{
			// With no file, loadSettings returns false and readSettings leaves the caller's
			// choices as they were.
			File.Delete("Config.ini");
			Settings s = new Settings();
			int[] chosen = { 0, 0, 2, 0 };
			Assert.False(s.loadSettings());
			s.readSettings(ref chosen);
			Assert.Equal(new[] { 0, 0, 2, 0 }, chosen);

			// The file holds the four options, comma separated, with no line break.
			s.saveSettings(new[] { 2, 1, 4, 2 });
			Assert.Equal("2,1,4,2", File.ReadAllText("Config.ini"));
			Settings loaded = new Settings();
			Assert.True(loaded.loadSettings());
			loaded.readSettings(ref chosen);
			Assert.Equal(new[] { 2, 1, 4, 2 }, chosen);
			Assert.False(loaded.getBgmFlg());
			// The tests share one working folder, so the file is removed again.
			File.Delete("Config.ini");
		}

		[Fact]
		public void SettingsTablesGiveTheSensitivityAndTheScreenSize()
		{
			Settings s = new Settings();
			float[] sensitivity = { 0.8f, 0.9f, 1f, 1.1f, 1.2f };
			for (int i = 0; i < sensitivity.Length; i++) {
				// Option 2 picks the sensitivity in steps of 0.1 from 0.8, so index 2 gives 1.
				s[2] = i;
				Assert.Equal(sensitivity[i], s.getSensivity());
			}
			int[,] size = { { 640, 480 }, { 800, 600 }, { 1024, 768 } };
			for (int i = 0; i < 3; i++) {
				int x = 0, y = 0;
				// Option 3 picks one of the three screen sizes.
				s[3] = i;
				s.getScreensize(ref x, ref y);
				Assert.Equal(new[] { size[i, 0], size[i, 1] }, new[] { x, y });
			}
			Assert.True(s.getBgmFlg());
		}

		/// <summary>
		/// Gives each of the GUN_MAX bullets a mesh before makeGun and fly use them.
		/// </summary>
		static Gun Armed(Gun gun)
		{
			for (int i = 0; i < Gun.GUN_MAX; i++) gun.bullet[i].mesh = Scene.CreateActorTVM("bullet");
			return gun;
		}

		/// <summary>Flies the gun's bullets, keeping the target on the first one, until a hit or the bullet's end.</summary>
		static int FramesToHit(Gun gun, TVActor2 target)
		{
			// The target is moved onto the first bullet every frame, so only the gun's own rule
			// decides the hit. The result is -1 if the bullet ends first.
			for (int frame = 1; gun.bullet[0].flg; frame++) {
				gun.fly();
				target.SetPosition(gun.bullet[0].pos.x, gun.bullet[0].pos.y, gun.bullet[0].pos.z);
				if (gun.chkHit(target)) return frame;
			}
			return -1;
		}

		[Fact]
		public void GunBulletsHitOnlyFromTheirTenthFrameAndOnlyWithHitFlg()
		{
			TVActor2 target = Scene.CreateActorTVM("target");
			Gun gun = Armed(new Gun(6.2f, 58));
			gun.makeGun(V(0, 0, 0), V(0, 0, 0));
			// The first hit comes on frame 10, and that hit ends the bullet.
			Assert.Equal(10, FramesToHit(gun, target));
			Assert.False(gun.bullet[0].flg);

			gun = Armed(new Gun(6.2f, 58));
			gun.makeGun(V(0, 0, 0), V(0, 0, 0), false);
			Assert.Equal(-1, FramesToHit(gun, target));

			gun = Armed(new Gun(6.2f, 58));
			gun.makeGun(V(0, 0, 0), V(0, 0, 0));
			// After twelve frames the bullet can hit. A target at z 200 is missed, and a target on
			// the bullet is hit, with the reported point at the bullet.
			for (int i = 0; i < 12; i++) gun.fly();
			D3DVECTOR at;
			target.SetPosition(0, 0, 200);
			Assert.False(gun.chkHit(target, out at));
			target.SetPosition(gun.bullet[0].pos.x, gun.bullet[0].pos.y, gun.bullet[0].pos.z);
			Assert.True(gun.chkHit(target, out at));
			Assert.Equal(gun.bullet[0].pos.z, at.z);
		}

		[Fact]
		public void BombGunBulletsFlyAtTheirTargetAndHitOnlyWithHitFlg()
		{
			TVActor2 target = Scene.CreateActorTVM("target");
			target.SetPosition(100, 50, 100);
			Gun gun = Armed(new BombGun(4.5f, 50));
			// Two bullets are fired at the same target, one with hitFlg true and one with false.
			// Over 50 frames only one hit is counted.
			gun.makeGun(V(0, 0, 0), target.GetPosition(), true);
			gun.makeGun(V(0, 0, 0), target.GetPosition(), false);
			int hits = 0;
			for (int i = 0; i < 50; i++) {
				gun.fly();
				if (gun.chkHit(target)) hits++;
			}
			Assert.Equal(1, hits);
			Assert.False(gun.bullet[0].flg);
		}

		[Fact]
		public void BombsHitTheGroundBelowHeightTwentyOneAtATime()
		{
			// Bombs start at heights 25 and 22. After one frame neither has landed. After four
			// frames both have, and each chkHit call reports one bomb until none is left.
			Bakugeki b = new Bakugeki();
			for (int i = 0; i < Bakugeki.BAKUDAN_MAX; i++) b.bakudan[i].mesh = Scene.CreateActorTVM("bomb");
			b.makeBakudan(V(10, 25, 30), V(0, 0, 0));
			b.makeBakudan(V(50, 22, 60), V(0, 0, 0));
			D3DVECTOR at;
			b.fly();
			Assert.False(b.chkHit(out at));
			for (int i = 0; i < 3; i++) b.fly();
			Assert.True(b.chkHit(out at));
			Assert.Equal(new[] { 10f, 49f, 30f }, new[] { at.x, at.y, at.z });
			Assert.True(b.chkHit(out at));
			Assert.Equal(50f, at.x);
			Assert.False(b.chkHit(out at));
		}

		[Fact]
		public void TheTownBurnsOnceEachTimeItIsPut()
		{
			// put sets the damage the town can take. It burns once when damage reaches that level,
			// and putting it again allows one more burn.
			Town town = new Town(Scene.CreateActorTVM("a"), Scene.CreateActorTVM("b"), Scene.CreateActorTVM("c"), V(0, 0, 0));
			Assert.False(town.chkBurn());
			town.put(3);
			town.damage = 2;
			Assert.False(town.chkBurn());
			town.damage = 3;
			Assert.True(town.chkBurn());
			Assert.False(town.chkBurn());
			town.put(3);
			Assert.False(town.chkBurn());
			town.damage = 4;
			Assert.True(town.chkBurn());
		}

		static Eneplane Fighter(int kind, int armor, float x = 0, float z = 0, float ry = 0)
		{
			Eneplane e = new Eneplane(2000, 200, 330, 2000, 640, 480);
			e.init(Scene.CreateActorTVM("e"), kind, 0, armor, 1, 1.7f, 0.02f, "e", x, 250, z, 0, ry, 0, false, null, null, 0);
			return e;
		}

		[Fact]
		public void AFighterBeyondTheFarWallComesBackAndTurnsTheShortWayAcrossPi()
		{
			// The plane starts at z 2600, beyond the 2000 edge. After 600 frames of wall checks it
			// is back inside on both axes.
			Eneplane e = Fighter(0, 3, 1010, 2600);
			for (int i = 0; i < 600; i++) {
				e.chkCollWall();
				e.controlCenter();
				e.fly();
			}
			Assert.InRange(e.pos.z, 0, 2000);
			Assert.InRange(e.pos.x, 0, 2000);

			// The heading is 3.0 and the target lies at -3.0, which equals about 3.28 once 2π is
			// added. Turning the short way raises rot.y past 3.0 instead of turning down through
			// zero.
			e = Fighter(0, 3, 1000, 1000, 3.0f);
			e.Control(V(1000 + 100 * (float)Math.Sin(-3.0), 250, 1000 + 100 * (float)Math.Cos(-3.0)));
			Assert.True(e.rot.y > 3.0f);
		}

		[Fact]
		public void AFighterSmokesThenTheBf110CrashesAndIsNotKilledTwice()
		{
			// The first hit is counted with no smoke and the second starts smoke. The third
			// crashes the plane, keeping its mesh and stopping the smoke. A fourth hit is not
			// counted, so hits ends at 3.
			Eneplane e = Fighter(3, 3);
			bool del, counted;
			int hits = 0;
			Assert.False(e.damage(out del, ref hits, out counted));
			Assert.True(counted && !e.smoke);
			Assert.False(e.damage(out del, ref hits, out counted));
			Assert.True(e.smoke);
			Assert.True(e.damage(out del, ref hits, out counted));
			Assert.True(e.crash && !del && !e.smoke && e.mesh != null);
			Assert.False(e.damage(out del, ref hits, out counted));
			Assert.False(counted);
			Assert.Equal(3, hits);
		}

		[Fact]
		public void AShotDownFighterIsEitherRemovedOrSpins()
		{
			bool removed = false, spun = false;
			// Planes built the same way end differently when shot down, so new ones are made, 1 ms
			// apart, until both endings are seen or 2000 tries pass.
			for (int i = 0; i < 2000 && !(removed && spun); i++) {
				Eneplane e = Fighter(2, 1);
				bool del, counted;
				Assert.True(e.damage(out del, out counted));
				if (del) {
					Assert.Null(e.mesh);
					removed = true;
				}
				else {
					Assert.True(e.spin && Math.Abs(e.rot.x - 0.15f) < 1e-6);
					spun = true;
				}
				Thread.Sleep(1);
			}
			Assert.True(removed && spun);
		}

		[Fact]
		public void ABomberSmokesThenCrashesOnceWithItsExplosionCountdown()
		{
			Enebomber b = new Enebomber(2000, 200, 330, 2000, 640, 480);
			b.init(Scene.CreateActorTVM("b"), 5, 3, 2, 0.3f, "He-111", 60, false, 0, new float[3], new float[3], new float[3],
				0, 250, 0, 0, 0, 0, false, null, null, 0);
			bool counted;
			int hits = 0;
			// Only the calls that take hits add to it. The middle call does not, and the fourth is
			// not counted, so hits ends at 2.
			Assert.False(b.damage(ref hits, out counted));
			Assert.True(b.smoke);
			Assert.False(b.damage(out counted));
			Assert.True(b.damage(ref hits, out counted));
			Assert.True(b.crash && !b.smoke);
			Assert.Equal(Enebomber.CRASH_EXP_WAIT_BASE, b.crashExpWait);
			Assert.False(b.damage(ref hits, out counted));
			Assert.False(counted);
			Assert.Equal(2, hits);
		}

		[Fact]
		public void APlaneRecoversOneArmorUpToItsMaximumAndReportsItsDamage()
		{
			// Two hits out of 8 armor report 25. One recovery leaves 1 of 8, reported as 13, and
			// more recoveries stop at 0.
			Eneplane e = Fighter(0, 8);
			bool del, counted;
			e.damage(out del, out counted);
			e.damage(out del, out counted);
			Assert.Equal(25, e.getDamage());
			e.recover();
			Assert.Equal(13, e.getDamage());
			e.recover();
			e.recover();
			Assert.Equal(0, e.getDamage());
		}
	}
}
