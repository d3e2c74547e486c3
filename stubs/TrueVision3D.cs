// Stand-in for the TrueVision3D engine, which can't be had here: only the types and members that
// the game calls. It renders no 3D model and reads no file under Data\. It keeps the transforms,
// the collisions, the camera and its projection, the names and ids, and the player's mouse and
// keys, which the game's logic runs on; it draws the 2D boxes, the backgrounds and the text into
// the game's window, each box labelled with its texture's name.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using DxVBLibA;

namespace TrueVision3D
{
	public enum CONST_TV_BILLBOARDTYPE { TV_BILLBOARD_OFF, TV_BILLBOARD_FREEROTATION }
	public enum CONST_TV_BLENDINGMODE { TV_BLEND_ALPHA }
	[Flags]
	public enum CONST_TV_TESTTYPE
	{
		TV_TESTTYPE_TRIANGLES = 0, TV_TESTTYPE_BOUNDINGSPHERE = 1, TV_TESTTYPE_BOUNDINGBOX = 2,
		TV_TESTTYPE_ACCURATETESTING = 4, TV_COLLISION = 8, TV_CLOSEST = 16
	}
	public enum CONST_TV_KEY
	{
		TV_KEY_TAB = (int)Keys.Tab, TV_KEY_ESCAPE = (int)Keys.Escape, TV_KEY_SPACE = (int)Keys.Space,
		TV_KEY_Z = (int)Keys.Z, TV_KEY_F12 = (int)Keys.F12
	}
	public enum CONST_TV_COLORKEY { TV_NO_COLORKEY, TV_COLORKEY_BLACK }
	public enum CONST_TV_DEPTHMODE { TV_AUTODETECT }
	public enum CONST_TV_STAGE { TV_STAGE_ALL = -1 }
	public enum CONST_TV_TEXTUREFILTER { TV_FILTER_BILINEAR }
	public enum CONST_TV_TEXTUREMODE { TV_TEXTUREMODE_HARDWARE }
	public enum CONST_TV_LANDSCAPE_PRECISION { TV_PRECISION_LOW }
	public enum CONST_TV_LAND_CLOUDMODE { TV_CLOUD_2D }

	/// <summary>
	/// What the engine's objects share: the window and its frame, the one camera, the names of
	/// textures and materials, and the vector maths.
	/// </summary>
	static class Engine
	{
		public static Control Window;
		public static Bitmap Frame = new Bitmap(640, 480);
		public static Graphics Canvas = Graphics.FromImage(Frame);
		public static readonly Font Label = new Font(FontFamily.GenericSansSerif, 8);
		public static string Background;
		public static bool AutoBackground;

		public static D3DVECTOR CameraPos, CameraRot;
		public static float Fov = 90, Far = 2500;

		public static readonly List<string> Textures = new List<string>();
		public static readonly List<string> Materials = new List<string>();

		public static int Register(List<string> names, string name)
		{
			if (!names.Contains(name)) names.Add(name);
			return names.IndexOf(name);
		}

		public static D3DVECTOR V(float x, float y, float z)
		{
			D3DVECTOR v;
			v.x = x; v.y = y; v.z = z;
			return v;
		}

		public static D3DVECTOR Add(D3DVECTOR a, D3DVECTOR b) { return V(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static D3DVECTOR Sub(D3DVECTOR a, D3DVECTOR b) { return V(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static D3DVECTOR Scale(D3DVECTOR a, float s) { return V(a.x * s, a.y * s, a.z * s); }
		public static float Dot(D3DVECTOR a, D3DVECTOR b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static float Length(D3DVECTOR a) { return (float)Math.Sqrt(Dot(a, a)); }

		/// <summary>
		/// Turns a vector given in an object's own axes (x right, y up, z front) into world axes:
		/// roll about z, then pitch about x (positive noses down), then yaw about y (0 faces +z),
		/// left-handed.
		/// </summary>
		public static D3DVECTOR Turn(D3DVECTOR rot, float x, float y, float z)
		{
			float c = (float)Math.Cos(rot.z), s = (float)Math.Sin(rot.z);
			float x1 = x * c - y * s, y1 = x * s + y * c;
			c = (float)Math.Cos(rot.x); s = (float)Math.Sin(rot.x);
			float y2 = y1 * c - z * s, z2 = y1 * s + z * c;
			c = (float)Math.Cos(rot.y); s = (float)Math.Sin(rot.y);
			return V(x1 * c + z2 * s, y2, z2 * c - x1 * s);
		}

		/// <summary>The rotation that faces from one point to another, level in roll.</summary>
		public static D3DVECTOR Facing(D3DVECTOR from, D3DVECTOR to)
		{
			D3DVECTOR d = Sub(to, from);
			return V(-(float)Math.Atan2(d.y, Math.Sqrt(d.x * d.x + d.z * d.z)), (float)Math.Atan2(d.x, d.z), 0);
		}

		/// <summary>
		/// Projects a point through the camera onto the frame; false (and 0, 0) where it is behind
		/// the camera, past the far distance or off the screen.
		/// </summary>
		public static bool Project(D3DVECTOR p, out float x, out float y)
		{
			x = y = 0;
			D3DVECTOR d = Sub(p, CameraPos);
			float depth = Dot(d, Turn(CameraRot, 0, 0, 1));
			if (depth <= 0 || Far < Length(d)) return false;
			float focal = Frame.Width / 2 / (float)Math.Tan(Fov * Math.PI / 360);
			float sx = Frame.Width / 2 + Dot(d, Turn(CameraRot, 1, 0, 0)) / depth * focal;
			float sy = Frame.Height / 2 - Dot(d, Turn(CameraRot, 0, 1, 0)) / depth * focal;
			if (sx < 0 || sy < 0 || Frame.Width <= sx || Frame.Height <= sy) return false;
			x = sx;
			y = sy;
			return true;
		}
	}

	/// <summary>
	/// The mouse and the keys that reach the game's window and its child controls. A button or key
	/// pressed and let go between two reads still counts as pressed on the next read.
	/// </summary>
	static class Input
	{
		public static Point Pos, Read;
		public static MouseButtons Held, Pressed;
		public static int Wheel;
		public static readonly HashSet<Keys> KeysHeld = new HashSet<Keys>(), KeysPressed = new HashSet<Keys>();

		public static void Hook(Control c)
		{
			c.MouseMove += (s, e) => Pos = Engine.Window.PointToClient(c.PointToScreen(e.Location));
			c.MouseDown += (s, e) => { Held |= e.Button; Pressed |= e.Button; };
			c.MouseUp += (s, e) => Held &= ~e.Button;
			c.MouseWheel += (s, e) => Wheel += e.Delta;
			c.KeyDown += (s, e) => { KeysHeld.Add(e.KeyCode); KeysPressed.Add(e.KeyCode); };
			c.KeyUp += (s, e) => KeysHeld.Remove(e.KeyCode);
			foreach (Control child in c.Controls) Hook(child);
		}

		public static void Buttons(ref short left, ref short right, ref short middle)
		{
			MouseButtons b = Held | Pressed;
			left = (short)((b & MouseButtons.Left) != 0 ? 1 : 0);
			right = (short)((b & MouseButtons.Right) != 0 ? 1 : 0);
			middle = (short)((b & MouseButtons.Middle) != 0 ? 1 : 0);
		}
	}

	public class TVEngine
	{
		public void SetSearchDirectory(string path) { }

		/// <summary>Sizes the window to the screen size and takes the player's input from it.</summary>
		public void Init3DFullscreen(int width, int height, int bpp, bool vsync, bool tnl,
			CONST_TV_DEPTHMODE depth, float gamma, int hwnd)
		{
			// Unlike the engine's own fullscreen start, this leaves an ordinary window and ignores
			// bpp, vsync, tnl, depth and gamma.
			Engine.Window = Control.FromHandle(new IntPtr(hwnd));
			Engine.Window.ClientSize = new Size(width, height);
			// The game shows its window from inside its Load handler, where Mono does not map it
			// yet: showing it afresh does.
			Engine.Window.Hide();
			Engine.Window.Show();
			Engine.Frame = new Bitmap(width, height);
			Engine.Canvas = Graphics.FromImage(Engine.Frame);
			Input.Hook(Engine.Window);
		}

		public void Clear(bool zBufferOnly = false)
		{
			Engine.Canvas.Clear(Color.Black);
			if (Engine.AutoBackground && Engine.Background != null) {
				Engine.Canvas.DrawString(Engine.Background, Engine.Label, Brushes.Gray, 0, 0);
			}
		}

		public void RenderToScreen()
		{
			using (Graphics g = Engine.Window.CreateGraphics()) g.DrawImageUnscaled(Engine.Frame, 0, 0);
			foreach (Control c in Engine.Window.Controls) {
				using (Graphics g = c.CreateGraphics()) g.DrawImageUnscaled(Engine.Frame, -c.Left, -c.Top);
			}
		}

		public void ScreenShot(string file)
		{
			using (FileStream s = File.Create(file)) Engine.Frame.Save(s, ImageFormat.Bmp);
		}
	}
	public class TVEngineClass : TVEngine { }

	public class TVActor2
	{
		internal D3DVECTOR pos, rot, scale = Engine.V(1, 1, 1);

		public void Load(string file, string name, bool a, bool b) { }
		public void SetMaterial(int material, int group) { }
		public void SetTexture(int texture, int group) { }
		public void PlayAnimation(float speed) { }
		public void Render() { }

		/// <summary>
		/// The name argument is ignored here, while the engine's Duplicate gives the new actor that
		/// name.
		/// </summary>
		public TVActor2 Duplicate(string name) { return (TVActor2)MemberwiseClone(); }

		public void SetPosition(float x, float y, float z) { pos = Engine.V(x, y, z); }
		public D3DVECTOR GetPosition() { return pos; }
		public void SetRotation(float x, float y, float z) { rot = Engine.V(x, y, z); }
		public void GetRotation(ref float x, ref float y, ref float z)
		{
			x = rot.x; y = rot.y; z = rot.z;
		}
		public void SetScale(float x, float y, float z) { scale = Engine.V(x, y, z); }

		public void MoveRelative(float front, float up, float right)
		{
			pos = Engine.Add(pos, Engine.Turn(rot, right, up, front));
		}

		public void Lookat(float x, float y, float z) { rot = Engine.Facing(pos, Engine.V(x, y, z)); }

		/// <summary>
		/// Every test type is one test: whether the segment passes within the bounding sphere,
		/// radius 10 times the scale; dist is how far along the segment it comes closest.
		/// </summary>
		public bool Collide(ref D3DVECTOR from, ref D3DVECTOR to, CONST_TV_TESTTYPE type, ref float dist)
		{
			D3DVECTOR seg = Engine.Sub(to, from);
			float len2 = Engine.Dot(seg, seg);
			float t = len2 > 0 ? Math.Max(0, Math.Min(1, Engine.Dot(Engine.Sub(pos, from), seg) / len2)) : 0;
			D3DVECTOR near = Engine.Add(from, Engine.Scale(seg, t));
			if (10 * scale.x < Engine.Length(Engine.Sub(pos, near))) return false;
			dist = t * (float)Math.Sqrt(len2);
			return true;
		}

		public bool IsVisible()
		{
			float x, y;
			return Engine.Project(pos, out x, out y);
		}
	}

	public class TVMesh
	{
		internal D3DVECTOR pos;

		public void SetPosition(float x, float y, float z) { pos = Engine.V(x, y, z); }
		public void SetBillboardType(CONST_TV_BILLBOARDTYPE type) { }
		public void SetBlendingMode(CONST_TV_BLENDINGMODE mode, int group) { }
		public void SetAlphaTest(bool enable, int reference, bool depthWrite, int group) { }
		public void Render() { }
	}

	public class TVCollisionResult
	{
		private readonly bool hit;

		internal TVCollisionResult(bool hit) { this.hit = hit; }

		public bool IsCollision() { return hit; }
	}

	public class TVScene
	{
		public TVActor2 CreateActorTVM(string name) { return new TVActor2(); }

		public TVMesh CreateBillboard(int texture, float x, float y, float z, float width, float height,
			string name, bool centered)
		{
			TVMesh m = new TVMesh();
			m.SetPosition(x, y, z);
			return m;
		}

		public int LoadTexture(string file, int width, int height, string name)
		{
			return Engine.Register(Engine.Textures, name);
		}

		public void SetViewFrustum(float fov, float far)
		{
			Engine.Fov = fov;
			Engine.Far = far;
		}

		public void SetTextureFilter(CONST_TV_TEXTUREFILTER filter) { }
	}
	public class TVSceneClass : TVScene { }

	/// <summary>Every camera object moves the engine's one camera.</summary>
	public class TVCamera
	{
		public void SetPosition(float x, float y, float z) { Engine.CameraPos = Engine.V(x, y, z); }
		public void SetRotation(float x, float y, float z) { Engine.CameraRot = Engine.V(x, y, z); }
		public void SetLookAt(float x, float y, float z)
		{
			Engine.CameraRot = Engine.Facing(Engine.CameraPos, Engine.V(x, y, z));
		}

		/// <summary>Puts the camera at the offset in the actor's axes, looking at the look point.</summary>
		public void ChaseCameraActor2(ref TVActor2 actor, ref D3DVECTOR offset, ref D3DVECTOR look,
			int speed, bool a, int b, bool c, float d)
		{
			Engine.CameraPos = Engine.Add(actor.pos, Engine.Turn(actor.rot, offset.x, offset.y, offset.z));
			D3DVECTOR at = Engine.Add(actor.pos, Engine.Turn(actor.rot, look.x, look.y, look.z));
			SetLookAt(at.x, at.y, at.z);
		}
	}
	public class TVCameraClass : TVCamera { }

	public class TVMathLibrary
	{
		public float GetDistance3D(float x1, float y1, float z1, float x2, float y2, float z2)
		{
			return Engine.Length(Engine.V(x2 - x1, y2 - y1, z2 - z1));
		}

		public float ATan2(float x, float z) { return (float)Math.Atan2(x, z); }
		public float TVVec3Length(ref D3DVECTOR v) { return Engine.Length(v); }
		public void TVVec3Normalize(ref D3DVECTOR result, ref D3DVECTOR v) { result = Engine.Scale(v, 1 / Engine.Length(v)); }
		public void TVVec3Scale(ref D3DVECTOR result, ref D3DVECTOR v, float s) { result = Engine.Scale(v, s); }
	}
	public class TVMathLibraryClass : TVMathLibrary { }

	public class TVGlobals
	{
		public int GetTex(string name) { return Engine.Textures.IndexOf(name); }
		public int GetMat(string name) { return Engine.Materials.IndexOf(name); }
		public int RGBA(float r, float g, float b, float a)
		{
			return Color.FromArgb((int)(a * 255), (int)(r * 255), (int)(g * 255), (int)(b * 255)).ToArgb();
		}
		public void SetDefautRenderForLandscape() { }
	}
	public class TVGlobalsClass : TVGlobals { }

	public class TVTextureFactory
	{
		public int LoadTexture(string file, string name, int width, int height, CONST_TV_COLORKEY colorKey,
			bool a, bool b)
		{
			return Engine.Register(Engine.Textures, name);
		}

		public void SetTextureMode(CONST_TV_TEXTUREMODE mode) { }
	}
	public class TVTextureFactoryClass : TVTextureFactory { }

	public class TVMaterialFactory
	{
		public int CreateMaterial(string name) { return Engine.Register(Engine.Materials, name); }
		public int CreateLightMaterial(float r, float g, float b, float a, float ambient, string name)
		{
			return Engine.Register(Engine.Materials, name);
		}
		public void SetAmbient(int material, float r, float g, float b, float a) { }
		public void SetDiffuse(int material, float r, float g, float b, float a) { }
		public void SetSpecular(int material, float r, float g, float b, float a) { }
		public void SetEmissive(int material, float r, float g, float b, float a) { }
		public void SetPower(int material, float power) { }
	}
	public class TVMaterialFactoryClass : TVMaterialFactory { }

	public class TVLightEngine
	{
		private readonly List<string> names = new List<string>();
		private readonly List<bool> enabled = new List<bool>();

		public int CreateQuickDirectionalLight(ref D3DVECTOR direction, float r, float g, float b,
			string name, float specular)
		{
			names.Add(name);
			enabled.Add(true);
			return names.Count - 1;
		}

		public int GetLightIndexByName(string name) { return names.IndexOf(name); }
		public void set_EnableLight(int light, bool enable) { enabled[light] = enable; }
	}
	public class TVLightEngineClass : TVLightEngine { }

	public class TVScreen2DImmediate
	{
		public void ACTION_Begin2D() { }
		public void ACTION_End2D() { }

		/// <summary>An outlined box over the rectangle, with the texture's name in it where it fits.</summary>
		public void DRAW_Texture(int texture, float x1, float y1, float x2, float y2,
			int c1 = -1, int c2 = -1, int c3 = -1, int c4 = -1, float u1 = 0, float v1 = 0, float u2 = 1, float v2 = 1)
		{
			Engine.Canvas.DrawRectangle(Pens.White, x1, y1, x2 - x1, y2 - y1);
			string name = texture < 0 ? "" : Engine.Textures[texture];
			SizeF size = Engine.Canvas.MeasureString(name, Engine.Label);
			if (size.Width <= x2 - x1 && size.Height <= y2 - y1) {
				Engine.Canvas.DrawString(name, Engine.Label, Brushes.White, x1, y1);
			}
		}

		public void LOAD_Background(string file, bool a) { Engine.Background = file; }
		public void SETTINGS_EnableAutoBackgroundRendering(bool enable) { Engine.AutoBackground = enable; }

		public void MATH_3DPointTo2D(ref D3DVECTOR point, ref float x, ref float y, bool a)
		{
			Engine.Project(point, out x, out y);
		}
	}
	public class TVScreen2DImmediateClass : TVScreen2DImmediate { }

	public class TVScreen2DText
	{
		private readonly List<string> names = new List<string>();
		private readonly List<Font> fonts = new List<Font>();

		public void ACTION_BeginText() { }
		public void ACTION_EndText() { }

		public int TextureFont_Create(string name, string family, int size, bool bold, bool italic,
			bool underline, bool international)
		{
			FontStyle style = (bold ? FontStyle.Bold : 0) | (italic ? FontStyle.Italic : 0)
				| (underline ? FontStyle.Underline : 0);
			names.Add(name);
			fonts.Add(new Font(FontFamily.GenericSansSerif, size, style));
			return fonts.Count - 1;
		}

		public void TextureFont_DrawText(string text, float x, float y, int color, string font)
		{
			TextureFont_DrawTextFontID(text, x, y, color, names.IndexOf(font));
		}

		public void TextureFont_DrawTextFontID(string text, float x, float y, int color, int font)
		{
			using (Brush b = new SolidBrush(Color.FromArgb(color))) Engine.Canvas.DrawString(text, fonts[font], b, x, y);
		}
	}
	public class TVScreen2DTextClass : TVScreen2DText { }

	public class TVInputEngine
	{
		/// <summary>The mouse's movement since the previous call, its buttons and its wheel.</summary>
		public void GetMouseState(ref int x, ref int y, ref short b1, ref short b2, ref short b3, ref int roll)
		{
			x = Input.Pos.X - Input.Read.X;
			y = Input.Pos.Y - Input.Read.Y;
			Input.Read = Input.Pos;
			Input.Buttons(ref b1, ref b2, ref b3);
			Input.Pressed = MouseButtons.None;
			roll = Input.Wheel;
			Input.Wheel = 0;
		}

		/// <summary>The pointer's position in the window, and the buttons.</summary>
		public void GetAbsMouseState(ref int x, ref int y, ref short b1, ref short b2, ref short b3)
		{
			x = Input.Pos.X;
			y = Input.Pos.Y;
			Input.Buttons(ref b1, ref b2, ref b3);
		}

		public bool IsKeyPressed(CONST_TV_KEY key)
		{
			return Input.KeysPressed.Remove((Keys)key) | Input.KeysHeld.Contains((Keys)key);
		}

		public void SetMousePosition(int x, int y)
		{
			Input.Pos = Input.Read = new Point(x, y);
			Cursor.Position = Engine.Window.PointToScreen(Input.Pos);
		}

		public void ForceUpdate() { Application.DoEvents(); }
	}
	public class TVInputEngineClass : TVInputEngine { }

	public class TVAtmosphere
	{
		public void SkyBox_SetTexture(int front, int back, int left, int right, int top, int bottom) { }
		public void SkyBox_Enable(bool enable, bool a) { }
		public void Sun_SetTexture(int texture) { }
		public void Sun_SetBillboardSize(float size) { }
		public void Sun_SetPosition(float x, float y, float z) { }
		public void Sun_Enable(bool enable) { }
		public void LensFlare_SetLensNumber(int number) { }
		public void LensFlare_Enable(bool enable) { }
		public void LensFlare_SetLensParams(int lens, int texture, float size, float position, int color, int color2) { }
		public void Atmosphere_Render() { }
	}
	public class TVAtmosphereClass : TVAtmosphere { }

	public class TVGraphicEffect
	{
		public void FadeIn(float duration) { }
		public void FadeOut(float duration) { }
		public void Flash(float r, float g, float b, float duration) { }
		public void StopFlash() { }
	}
	public class TVGraphicEffectClass : TVGraphicEffect { }

	/// <summary>Flat ground at height 0: no height map is read.</summary>
	public class TVLandscape
	{
		public void SetFactorY(float factor) { }
		public void GenerateHugeTerrain(string file, CONST_TV_LANDSCAPE_PRECISION precision, int x, int z,
			float posX, float posZ, bool a) { }
		public void ExpandTexture(int texture, int x, int z, int width, int height, bool a) { }
		public void SetTextureScale(float x, float z) { }
		public void SetTexture(int texture) { }
		public void InitClouds(int texture, CONST_TV_LAND_CLOUDMODE mode, float altitude, int a, int b,
			float c, float d, int size) { }
		public void SetCloudVelocity(int layer, float x, float z) { }
		public void Render(bool a, bool b) { }

		public TVCollisionResult AdvancedCollide(ref D3DVECTOR from, ref D3DVECTOR to)
		{
			return new TVCollisionResult(from.y <= 0 || to.y <= 0);
		}
	}
	public class TVLandscapeClass : TVLandscape { }
}
