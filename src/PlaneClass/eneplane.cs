/*
 * Enemy fighter that chases a target by yaw and can climb or sink. init sets its stats and
 * randomly picks signed directions for evasion yaw, crash roll and spin roll. Control turns toward
 * the target by at most yokoSpeed per call, or drifts sideways while aimed. fly moves the plane,
 * counts wait and shotWait, and clears speedY. When chkCollWall finds the plane outside the area,
 * it sets wait to -300; controlCenter then steers it back until fly's wait count reaches 0. damage
 * ends in a crash, removal or spin.
 */
using System;
using TrueVision3D;
using DxVBLibA;

namespace PlaneClass {
	public class Eneplane : Plane {
		private TVMathLibrary MathLibrary;
		// One generator for every plane, so planes set up or hit in the same clock tick still draw
		// different values.
		private static System.Random rnd = new System.Random();
		public struct Engine {
			public TVActor2 mesh;
			public float x;
		}

		public int skin,target;
		public TargetMode targetMode;
		public bool crash,spin;
		public int spinWait;
		public bool appear,over,aimed;
		/// <summary>
		/// kaihiSpeed is the signed yaw step used while aimed, and crashSpeed and spinSpeed are the
		/// signed roll steps; init picks each sign with even odds.
		/// </summary>
		private float speedNormal,kaihiSpeed,crashSpeed,spinSpeed;

		public D3DVECTOR hpos;
		private bool ace;
		public int shotRate;
		public Engine[] engine;

		private bool engineFlg;
		public enum TargetMode : byte
		{
			ENEMY,
			BOMBER
		}

		public Eneplane(float wall_x, float wall_min_y, float wall_max_y, float wall_z, int win_x, int win_y)
				: base(wall_x, wall_min_y, wall_max_y, wall_z, win_x , win_y) {
			MathLibrary = new TVMathLibraryClass();
			engine = new Engine[2];

			// The vertical step that each flyUp or flyDown call adds to speedY.
			ueSpeed = 0.05f;
		}

		public void init(TVActor2 mesh,
			int kind, int skin, int armor, int armorSmoke, float speed, float yokoSpeed, string name,
			float x, float y, float z, float rx, float ry, float rz,
			bool engineFlg, TVActor2 me0, TVActor2 me1, float ex
		) {
			flg = true;
			this.mesh = mesh;
			this.kind = kind;
			this.skin = skin;
			// An ace is kind 2 with skin 1 and gets yokoSpeed raised by 0.05.
			ace = (kind == 2 && skin == 1) ? true : false;
			armorMax = this.armor = armor;
			this.armorSmoke = armorSmoke;
			speedNormal = this.speed = speed;
			speedY=0;
			this.yokoSpeed = yokoSpeed;
			if(ace)	this.yokoSpeed += 0.05f;
			// Evasion uses the yokoSpeed argument, not the raised field, so an ace evades at the
			// base rate.
			kaihiSpeed = (rnd.Next(2) == 0) ? yokoSpeed : -yokoSpeed;
			crashSpeed = (rnd.Next(2) == 0) ? 0.04f : -0.04f;
			spinSpeed = (rnd.Next(2) == 0) ? 0.15f : -0.15f;
			wait = shotWait = 0;
			this.name = name;
			setPos(x, y, z);
			setRot(rx, ry, rz);

			// Kinds 0 and 2 get 0.7, kind 1 gets 0.5, and kind 3 gets 0.4; any other kind leaves
			// addZmax as it was.
			if(kind == 0 || kind == 2)
				addZmax = 0.7f;
			if(kind == 1)
				addZmax = 0.5f;
			if(kind == 3)
				addZmax = 0.4f;

			aimed = false;
			pursuited = false;
			smoke = false;
			crash = false;
			spin = false;
			appear = false;
			status = false;
			this.shotRate = 0;

			this.engineFlg = engineFlg;
			if(engineFlg) {
				engine[0].mesh = me0;
				engine[0].x = ex;
				engine[1].mesh = me1;
				engine[1].x = -ex;
			}

			getPos();
			getRot();
			// rotBef starts equal to rot, so the first Control turns from the spawn heading.
			rotBef = rot;
		}

		public void flyUp() {
			speedY += ueSpeed;
		}

		public void flyDown() {
			speedY -= ueSpeed;
		}

		/// <summary>
		/// Moves one ueSpeed step toward the target height and does nothing when the heights are
		/// equal. Steps add up in speedY until fly, so two calls give 0.1.
		/// </summary>
		public void control2(D3DVECTOR tarPos) {
			if(pos.y > tarPos.y) {
				flyDown();
				return;
			}
			if(pos.y < tarPos.y) {
				flyUp();
				return;
			}
		}

		/// <summary>
		/// Pitch rises by 0.007 per call until about 0.8, while roll keeps changing by crashSpeed
		/// (±0.04) with no limit.
		/// </summary>
		public void controlCrash() {
			float addRot = 0.007f;
			float maxRot = 0.8f;

			getRot();
			getPos();

			if(rot.x < maxRot)
				rot.x += addRot;
			rot.z += crashSpeed;

			setRot();
		}

		/// <summary>
		/// spinWait counts calls and is reset to 0 by damage when a spin starts.
		/// </summary>
		public void controlSpin() {
			getRot();
			getPos();

			rot.z += spinSpeed;

			setRot();

			spinWait++;
		}

		/// <summary>
		/// hpos copies the current position with only z replaced: 4000 here and -3000 in
		/// setHikiage2.
		/// </summary>
		public void setHikiage() {
			hpos = pos;
			hpos.z = 4000;
		}
		public void setHikiage2() {
			hpos = pos;
			hpos.z = -3000;
		}

		/// <summary>
		/// The turn is capped at yokoSpeed and snaps when the target is closer than that. For
		/// example, with heading 0, target 0.05 and yokoSpeed 0.1, the step of 0.1 would overshoot,
		/// so rot.y becomes 0.05. Only rot.y changes; fly applies it.
		/// </summary>
		public override void Control(D3DVECTOR tarPos) 
		{
			// rotBef keeps rot as it was before getRot refreshes it, and the step is measured from
			// that value.
			rotBef = rot;
			getRot();
			getPos();

			if(aimed) {
				// While aimed, the heading drifts by kaihiSpeed on every call instead of tracking
				// the target.
				rot.y = rotBef.y + kaihiSpeed;
				return;
			}

			float x = tarPos.x - pos.x;
			float z = tarPos.z - pos.z;
			// ATan2(x, z) gives the yaw with z as the forward axis, taken within pi of the heading
			// so the plane turns the short way.
			float rot_y = MathLibrary.ATan2(x, z);
			rot_y = rotBef.y + (float)Math.IEEERemainder(rot_y - rotBef.y, 2 * Math.PI);

			if(rot_y > rotBef.y)
			{
				rot.y = rotBef.y + yokoSpeed;
				if(rot_y < rot.y) {
					rot.y = rot_y;
					return;
				}
			}
			else if(rot_y < rotBef.y)
			{
				rot.y = rotBef.y - yokoSpeed;
				if(rot.y < rot_y) {
					rot.y = rot_y;
					return;
				}
			}
		}

		/// <summary>
		/// The engines take the body's position and rotation and then move along local z, so unlike
		/// the bomber's engines they follow turns and banking.
		/// </summary>
		public void renderEngine() {
			getPos();
			getRot();
			engine[0].mesh.SetPosition(pos.x, pos.y, pos.z);
			engine[0].mesh.SetRotation(rot.x, rot.y, rot.z);
			engine[0].mesh.MoveRelative(0, 0, engine[0].x);
			engine[1].mesh.SetPosition(pos.x, pos.y, pos.z);
			engine[1].mesh.SetRotation(rot.x, rot.y, rot.z);
			engine[1].mesh.MoveRelative(0, 0, -engine[0].x);

			engine[0].mesh.PlayAnimation(150);
			engine[0].mesh.Render();
			engine[1].mesh.PlayAnimation(150);
			engine[1].mesh.Render();
		}

		/// <summary>
		/// A smoking plane flies 0.2 slower.
		/// </summary>
		public void fly() {
			if(!flg) return;
			mesh.PlayAnimation(150);
			speed = (smoke) ? speedNormal - 0.2f : speedNormal;
			// A crashing or spinning plane only moves forward: rot is not pushed to the mesh,
			// speedY is ignored, and wait and shotWait stop counting.
			if(crash || spin)
			{
				mesh.MoveRelative(speed, 0, 0);
				mesh.Render();

				if(engineFlg)
					renderEngine();

				getPos();

				return;
			}
			if(over)
			{
				// Past the far x edge, the plane faces the area center at its own height at once,
				// and rot is reread from the mesh.
				mesh.Lookat(wall_center_x, pos.y, wall_center_z);
				getRot();
			}
			else
			{
				mesh.SetRotation(rot.x, rot.y, rot.z);
			}
			mesh.MoveRelative(speed, speedY, 0);
			mesh.Render();

			if(engineFlg)
				renderEngine();

			getPos();
			wait++;
			shotWait ++;

			// speedY is used up each frame, so a steady climb needs a flyUp call on every frame.
			speedY = 0f;
		}
		/// <summary>
		/// Clamps height into wall_min_y..wall_max_y and writes it back. Inside 0 ≤ x &lt; wall_x
		/// and 0 ≤ z &lt; wall_z it returns false. Otherwise it sets wait to -300 and sets over
		/// only past wall_x; over stays set until fly raises wait back to 0.
		/// </summary>
		public bool chkCollWall() {
			if(wait >= 0)
				over = false;

			getPos();
			if(pos.y < wall_min_y) {
				pos.y = wall_min_y;
			}
			if(pos.y > wall_max_y) {
				pos.y = wall_max_y;
			}
			setPos();

			if(pos.x >= 0 && pos.x < wall_x && pos.z >= 0 && pos.z < wall_z) return false;

			wait = -300;

			if(pos.x > wall_x)
				over = true;

			return true;
		}

		/// <summary>
		/// Runs only during the negative wait and not while over. It applies Control's capped turn
		/// toward the area center.
		/// </summary>
		public void controlCenter() {
			if(over || wait >= 0) return;

			rotBef = rot;
			getRot();
			getPos();

			float x = wall_center_x - pos.x;
			float z = wall_center_z - pos.z;
			float rot_y = MathLibrary.ATan2(x, z);
			rot_y = rotBef.y + (float)Math.IEEERemainder(rot_y - rotBef.y, 2 * Math.PI);

			if(rot_y > rotBef.y)
			{
				rot.y = rotBef.y + yokoSpeed;
				if(rot_y < rot.y) {
					rot.y = rot_y;
					return;
				}
			}
			else if(rot_y < rotBef.y)
			{
				rot.y = rotBef.y - yokoSpeed;
				if(rot.y < rot_y) {
					rot.y = rot_y;
					return;
				}
			}
		}

		/// <summary>
		/// flg2 is true for each counted hit. On the final hit, kind 3 goes into a crash. Other
		/// kinds have a 2-in-3 chance of returning flg true with mesh cleared; otherwise the plane
		/// pitches up 0.15, yaws ±0.2 and spins.
		/// </summary>
		public bool damage(out bool flg,out bool flg2) {
			flg = flg2 = false;

			if(armor == 0) return false;

			armor --;
			flg2 = true;

			if(armor <= armorSmoke) {
				smoke = true;
			}

			if(armor == 0) {
				if(kind == 3) {
					smoke = false;
					smokeWait = 0;
					crash = true;
					flg = false;
					return true;
				}

				// rnd.Next(3) yields 0, 1 or 2, and 0 and 1 take this branch.
				int i = rnd.Next(3);
				if(i < 2) {
					flg = false;
					mesh = null;
					flg = true;
					return true;
				}

				rot.x += 0.15f;
				if(rnd.Next(2) == 0)
					rot.y += 0.2f;
				else
					rot.y -= 0.2f;
				setRot();

				spin = true;
				spinWait = 0;
				flg = false;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Same as the two-out overload, plus it increments hit on each counted hit.
		/// </summary>
		public bool damage(out bool flg,ref int hit,out bool flg2) {
			flg = flg2 = false;

			if(armor == 0) return false;

			armor --;
			hit ++;
			flg2 = true;

			if(armor <= armorSmoke) {
				smoke = true;
			}

			if(armor == 0) {
				if(kind == 3) {
					smoke = false;
					smokeWait = 0;
					crash = true;
					flg = false;
					return true;
				}

				int i = rnd.Next(3);
				if(i < 2) {
					flg = false;
					mesh = null;
					flg = true;
					return true;
				}

				rot.x += 0.15f;
				if(rnd.Next(2) == 0)
					rot.y += 0.2f;
				else
					rot.y -= 0.2f;
				setRot();

				spin = true;
				spinWait = 0;
				flg = false;
				return true;
			}

			return false;
		}

		/// <summary>
		/// The same ground test as the bomber's, but with a shorter look-ahead of getTmpPos(10).
		/// </summary>
		public bool chkCollGround(TVLandscape land) {
			D3DVECTOR after = getTmpPos(10);
			TVCollisionResult collResult = land.AdvancedCollide(ref pos, ref after);
			if(collResult.IsCollision())
				return true;

			return false;
		}
	}
}
