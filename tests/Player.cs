using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Flight.Tests
{
	/// <summary>
	/// Runs the game as its start does, in the test's folder, with a player who acts from a timer
	/// while the game's loops poll: each step waits for its condition, then acts. The player's
	/// mouse and keys reach the game through the window's own events, which the engine reads.
	/// </summary>
	sealed class Player
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Assembly Game = typeof(MainForm).Assembly;
		static readonly Type Input = Game.GetType("TrueVision3D.Input");

		public readonly MainForm Form;
		readonly StringWriter output = new StringWriter();
		readonly List<KeyValuePair<Func<bool>, Action>> steps = new List<KeyValuePair<Func<bool>, Action>>();
		int next, last, acting;
		Exception failure;

		public Player()
		{
			// A start begins with no input held and at the screen size the game starts with.
			Input.GetField("Held").SetValue(null, MouseButtons.None);
			Input.GetField("Pressed").SetValue(null, MouseButtons.None);
			((HashSet<Keys>)Input.GetField("KeysHeld").GetValue(null)).Clear();
			((HashSet<Keys>)Input.GetField("KeysPressed").GetValue(null)).Clear();
			typeof(MainForm).GetField("WIN_X", Any).SetValue(null, 640);
			typeof(MainForm).GetField("WIN_Y", Any).SetValue(null, 480);
			Form = new MainForm();
		}

		static object Engine(string field) { return Game.GetType("TrueVision3D.Engine").GetField(field).GetValue(null); }

		/// <summary>The background that the game's 2D screen last loaded.</summary>
		public static string Background { get { return (string)Engine("Background"); } }

		/// <summary>A game runs where the screens' automatic background is off.</summary>
		public static bool InGame { get { return !(bool)Engine("AutoBackground"); } }

		public T Get<T>(string field) { return (T)typeof(MainForm).GetField(field, Any).GetValue(Form); }
		public void Set(string field, object value) { typeof(MainForm).GetField(field, Any).SetValue(Form, value); }

		public object Call(string method, params object[] args)
		{
			foreach (MethodInfo m in typeof(MainForm).GetMethods(Any)) {
				ParameterInfo[] ps = m.GetParameters();
				if (m.Name != method || ps.Length != args.Length) continue;
				if (Array.TrueForAll(ps, p => args[p.Position] == null || p.ParameterType.IsInstanceOfType(args[p.Position]))) {
					return m.Invoke(Form, args);
				}
			}
			throw new MissingMethodException(method);
		}

		/// <summary>How many times the sound file has started.</summary>
		public int Played(string file) { return Regex.Matches(output.ToString(), Regex.Escape(file)).Count; }

		public Point Pointer { get { return (Point)Input.GetField("Pos").GetValue(null); } }

		void Raise(string handler, EventArgs e)
		{
			typeof(Control).GetMethod(handler, Any).Invoke(Form, new object[] { e });
		}

		public void Move(int dx, int dy)
		{
			Point p = Pointer;
			Raise("OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, p.X + dx, p.Y + dy, 0));
		}

		public void Press(MouseButtons b) { Raise("OnMouseDown", new MouseEventArgs(b, 1, Pointer.X, Pointer.Y, 0)); }
		public void Release(MouseButtons b) { Raise("OnMouseUp", new MouseEventArgs(b, 1, Pointer.X, Pointer.Y, 0)); }
		public void Click(MouseButtons b) { Press(b); Release(b); }
		public void KeyDown(Keys k) { Raise("OnKeyDown", new KeyEventArgs(k)); }
		public void KeyUp(Keys k) { Raise("OnKeyUp", new KeyEventArgs(k)); }
		public void Key(Keys k) { KeyDown(k); KeyUp(k); }

		public Player When(Func<bool> condition, Action act)
		{
			steps.Add(new KeyValuePair<Func<bool>, Action>(condition, act));
			return this;
		}

		public Player When(Func<bool> condition) { return When(condition, () => { }); }
		public Player Then(Action act) { return When(() => true, act); }

		/// <summary>Waits this long after the previous step, then acts.</summary>
		public Player Wait(int ms, Action act) { return When(() => ms <= Environment.TickCount - last, act); }

		/// <summary>
		/// Clicks, one click at a time as the game reads them, until the game shows that it took
		/// one (screens take clicks only after some frames), then acts.
		/// </summary>
		public Player ClickUntil(MouseButtons b, Func<bool> done, Action act)
		{
			return When(() => {
				if (done()) return true;
				if ((MouseButtons)Input.GetField("Pressed").GetValue(null) == MouseButtons.None) Click(b);
				return false;
			}, act);
		}

		public Player ClickUntil(Func<bool> done) { return ClickUntil(MouseButtons.Left, done, () => { }); }

		/// <summary>Moves the mouse once the previous step is done, then waits for the sound of the screen's answer.</summary>
		public Player MoveUntil(int dx, int dy, string sound)
		{
			int heard = 0;
			return Then(() => { heard = Played(sound); Move(dx, dy); }).When(() => heard < Played(sound));
		}

		/// <summary>Clicks through the demo, then acts in the menu.</summary>
		public Player InMenu(Action act)
		{
			When(() => Played("maoudamasii-dungeon05.mid") == 1, () => Click(MouseButtons.Left));
			return When(() => Played("fieldwinds.mid") == 1, act);
		}

		/// <summary>From the menu, starts a game and acts once it runs.</summary>
		public Player StartGame(Action act)
		{
			return ClickUntil(MouseButtons.Left, () => InGame, act);
		}

		/// <summary>
		/// Once no other step is acting, leaves whatever screen the game is on and chooses Exit: Esc
		/// leaves a game, clicks end the demo and the other screens, and the mouse moves the menu
		/// down to Exit.
		/// </summary>
		public Player Quit()
		{
			return Wait(300, () => { }).When(() => {
				if (0 < acting) return false;
				Key(Keys.Escape);
				Move(0, 60);
				Click(MouseButtons.Left);
				Click(MouseButtons.Right);
				return false;
			}, () => { });
		}

		/// <summary>
		/// Runs the game to its end; fails on the first failure in a step, or when a step never
		/// comes. Each act is posted to the window, so that an act that runs one of the game's
		/// loops lets the next steps go on while it runs.
		/// </summary>
		public void Run()
		{
			TextWriter console = Console.Out;
			Console.SetOut(output);
			int start = last = Environment.TickCount;
			bool posted = false;
			Timer timer = new Timer { Interval = 20 };
			timer.Tick += (s, e) => {
				if (90000 < Environment.TickCount - start) {
					console.WriteLine("The game never left; sounds:\n" + output);
					Environment.Exit(1);
				}
				if (posted || next == steps.Count) return;
				try {
					if (failure == null && 20000 < Environment.TickCount - last) {
						throw new TimeoutException("Step " + next + " never came; sounds:\n" + output);
					}
					if (!steps[next].Key()) return;
				}
				catch (Exception ex) {
					Fail(ex);
					return;
				}
				Action act = steps[next++].Value;
				last = Environment.TickCount;
				posted = true;
				Form.BeginInvoke((Action)(() => {
					posted = false;
					acting++;
					try {
						act();
					}
					catch (Exception ex) {
						Fail(ex);
					}
					finally {
						acting--;
					}
				}));
			};
			timer.Start();
			try {
				Application.Run(Form);
			}
			finally {
				timer.Dispose();
				Console.SetOut(console);
			}
			if (failure != null) throw new Exception("A step failed", failure);
		}

		void Fail(Exception ex)
		{
			if (failure != null) return;
			failure = ex is TargetInvocationException ? ex.InnerException : ex;
			next = steps.Count;
			last = Environment.TickCount;
			Quit();
		}
	}
}
