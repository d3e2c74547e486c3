/*
 * Unit tests that call MainForm's scoring, reinforcement, life and targeting methods by name
 * through a Player helper, and check each result against fixed numbers.
 */
using System.Windows.Forms;
using PlaneClass;
using Xunit;

namespace Flight.Tests
{
	/// <summary>The rules in MainForm's own methods that the jobs rest on.</summary>
	public class GameRuleTests
	{
		[Fact]
		public void EachEnemyKindScoresItsPointsAndFriendsScoreNothing()
		{
			Player p = new Player();
			// Indexed by enemy kind in EnumPlane order: BF109 scores 200, BF110 100, JU87 1000,
			// HE111 2000 and JU88 2500, while kinds 0 and 1 score nothing.
			int[] points = { 0, 0, 200, 100, 1000, 2000, 2500 };
			for (int kind = 0; kind < points.Length; kind++) {
				p.Set("score", 0);
				p.Call("addScore", kind);
				Assert.Equal(points[kind], p.Get<int>("score"));
			}
		}

		[Fact]
		public void ADestroyedBomberBringsReinforcementsByLevelUpToTheMaximum()
		{
			Player p = new Player();
			Enebomber b = new Enebomber(2000, 200, 330, 2000, 640, 480);
			// Gain per level, indexed by the level's int value: two reinforcements on NORMAL and
			// HARD, one on VERYHARD. Starting from 24, a further bomber adds none.
			int[] gain = { 2, 2, 1 };
			foreach (MainForm.Level level in new[] { MainForm.Level.NORMAL, MainForm.Level.HARD, MainForm.Level.VERYHARD }) {
				p.Set("level", level);
				p.Set("frReinNum", 0);
				p.Set("bombNum", 1);
				p.Call("delBomb", b);
				Assert.Equal(gain[(int)level], p.Get<int>("frReinNum"));
				Assert.Equal(0, p.Get<int>("bombNum"));
				p.Set("frReinNum", 24);
				p.Call("delBomb", b);
				Assert.Equal(24, p.Get<int>("frReinNum"));
			}
			b.flg = true;
			b.pos.z = -200;
			p.Set("bombNum", 1);
			// With a limit of -300, a bomber at z -200 stays active, while one at -301 is taken
			// off and removed from bombNum.
			p.Call("delBomb", b, -300f);
			Assert.True(b.flg);
			b.pos.z = -301;
			p.Call("delBomb", b, -300f);
			Assert.False(b.flg);
			Assert.Equal(0, p.Get<int>("bombNum"));
			Assert.Equal(24, p.Get<int>("frReinNum"));
		}

		[Fact]
		public void ALifeComesAtEachScoreMarkOnce()
		{
			Player p = new Player();
			p.InMenu(() => {
				Myplane me = p.Get<Myplane>("myPlane");
				int lives = me.life;
				p.Set("score", 29999);
				p.Call("chkLifeUp");
				Assert.Equal(lives, me.life);
				p.Set("score", 30000);
				p.Call("chkLifeUp");
				// A second call at the same score adds nothing. The jump to 200000 then grants two
				// lives in one call, and each of the three lives plays se4.wav once.
				p.Call("chkLifeUp");
				Assert.Equal(lives + 1, me.life);
				p.Set("score", 200000);
				p.Call("chkLifeUp");
				Assert.Equal(lives + 3, me.life);
				Assert.Equal(3, p.Played("se4.wav"));
			}).Quit();
			p.Run();
		}

		[Fact]
		public void BomberGunnersAimAtTheNearestFriendOrThePlayerInRange()
		{
			Player p = new Player();
			p.InMenu(() => {
				Eneplane[] friends = p.Get<Eneplane[]>("frPlane");
				p.Get<Myplane>("myPlane").pos = RuleTests.V(0, 0, 0);
				friends[3].flg = friends[5].flg = true;
				friends[3].pos = RuleTests.V(30, 0, 0);
				friends[5].pos = RuleTests.V(0, 0, 60);
				// From z 40, friend 5 is 20 away, the player 40 and friend 3 50. From -10 the
				// player is nearest at 10, giving -2. From 30, friend 5 and the player tie at 30
				// and the friend is chosen. From 1000 nothing is in range, giving -1.
				Assert.Equal(5, p.Call("bombChkDist", RuleTests.V(0, 0, 40)));
				Assert.Equal(-2, p.Call("bombChkDist", RuleTests.V(0, 0, -10)));
				Assert.Equal(5, p.Call("bombChkDist", RuleTests.V(0, 0, 30)));
				Assert.Equal(-1, p.Call("bombChkDist", RuleTests.V(0, 0, 1000)));
				friends[3].flg = friends[5].flg = false;
			}).Quit();
			p.Run();
		}
	}
}
