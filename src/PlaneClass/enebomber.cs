/*
 * Enemy bomber that flies straight and can optionally dive-bomb. init loads its stats, places up
 * to three gun mounts at fixed offsets from the body, and optionally attaches two engine meshes
 * mirrored across x. Each frame, Control sets speed and pitch from the state flags, and fly then
 * moves and draws the body and engines and recomputes the gun positions from the new pos. damage
 * lowers armor, turns on smoke, and on the last hit starts the crash that Control then flies.
 */
using TrueVision3D;
using DxVBLibA;

namespace PlaneClass {
	public class Enebomber : Plane {
		public const int CRASH_EXP_WAIT_BASE = 30;
		public const int ATTACK_WAIT_BASE = 250;

		public struct Engine {
			public TVActor2 mesh;
			public float x;
		}
		public struct Gunhouse {
			public int wait;
			public D3DVECTOR pos;
			public D3DVECTOR hpos;
			public int shotRate;
		}

		public bool crash;
		public int crashExpWait;
		public bool appear,over;
		public float size;
		private float speedNormal;

		public bool attack;
		public int attackWait;
		public bool kogeki;
		public int hotoNum;
		public Gunhouse[] hoto;

		public bool stuka,diveFlg,dropFlg,escapeFlg;
		public Engine[] engine;

		public bool engineFlg;

		public Enebomber(float wall_x, float wall_min_y, float wall_max_y, float wall_z, int win_x, int win_y)
				: base(wall_x, wall_min_y, wall_max_y, wall_z, win_x, win_y) {

			hoto = new Gunhouse[3];
			engine = new Engine[2];
		}

		/// <summary>
		/// hotoNum must be at most 3 because hoto has three slots, and xx, yy and zz need at least
		/// hotoNum entries each.
		/// </summary>
		public void init(TVActor2 mesh,
			int kind, int armor, int armorSmoke, float speed, string name, float size, bool stuka, 
			int hotoNum, float[] xx,float[] yy,float[] zz,
			float x, float y, float z, float rx, float ry, float rz,
			bool engineFlg, TVActor2 me0, TVActor2 me1, float ex
		) {
			flg = true;

			this.mesh = mesh;
			this.mesh.SetScale(0.9f, 0.9f, 0.9f);

			this.kind = kind;
			armorMax = this.armor = armor;
			this.armorSmoke = armorSmoke;
			speedNormal = this.speed = speed;
			shotWait = attackWait = 0;
			this.name = name;
			this.size = size;
			setPos(x, y, z);
			setRot(rx, ry, rz);

			pursuited = false;
			crash = false;
			appear = false;
			attack = false;
			this.stuka = stuka;
			this.diveFlg = this.dropFlg = this.escapeFlg = false;
			kogeki = false;
			smoke = false;
			status = false;

			this.hotoNum = hotoNum;
			for(int i=0;i<this.hotoNum;i++) {
				hoto[i].hpos.x = xx[i];
				hoto[i].hpos.y = yy[i];
				hoto[i].hpos.z = zz[i];

				// A gun's world position is the body position plus the mount offset; for example,
				// pos.x 100 with hpos.x -5 gives 95.
				hoto[i].pos.x = pos.x + hoto[i].hpos.x;
				hoto[i].pos.y = pos.y + hoto[i].hpos.y;
				hoto[i].pos.z = pos.z + hoto[i].hpos.z;
					
				hoto[i].shotRate = 0;
			}

			this.engineFlg = engineFlg;
			if(engineFlg) {
				engine[0].mesh = me0;
				engine[0].mesh.SetScale(0.9f, 0.9f, 0.9f);
				engine[0].x = ex;
				engine[1].mesh = me1;
				engine[1].mesh.SetScale(0.9f, 0.9f, 0.9f);
				// The second engine is mirrored, so ex 3 puts the engines at +3 and -3 along x
				// from the body.
				engine[1].x = -ex;
			}
		}

		private void getHotoPos() {
			for(int i=0;i<hotoNum;i++) {
				hoto[i].pos.x = pos.x + hoto[i].hpos.x;
				hoto[i].pos.y = pos.y + hoto[i].hpos.y;
				hoto[i].pos.z = pos.z + hoto[i].hpos.z;
			}
		}

		/// <summary>
		/// Branch priority is crash, then non-stuka (no change), then escape, drop and dive. Each
		/// branch nudges rot.x one step toward its limit and returns.
		/// </summary>
		public override void Control(D3DVECTOR p) 
		{
			getPos();
			getRot();

			// Speed is reset on every call, so the drop and dive boosts last only while that flag
			// stays set.
			speed = speedNormal;

			float addRot = 0.001f;
			float maxRot = 0.9f;

			float escapeRot = 0.7f;

			// While crashing, pitch rises 0.001 per call until it reaches 0.9, which is about 900
			// calls from level flight.
			if(crash) {
				speed = escapeRot;
				if(rot.x < maxRot) {
					rot.x += addRot;
					setRot();
				}
				return;
			}

			// Bombers that do not dive keep the base speed and attitude.
			if(!stuka) return;

			// Pitch climbs back by 0.003 per call and stops once rot.x is no longer below 0.
			if(escapeFlg) {
				addRot = 0.003f;
				maxRot = 0;

				speed = speedNormal;

				if(rot.x < maxRot) {
					rot.x += addRot;
					setRot();
				}
				return;
			}

			// Starting from 0, pitch drops 0.03 per call and takes 14 calls to pass -0.4 (0 to
			// -0.42).
			if(dropFlg) {
				addRot = 0.03f;
				maxRot = -0.4f;

				speed = speedNormal + 0.5f;

				if(rot.x > maxRot) {
					rot.x -= addRot;
					setRot();
				}
				return;
			}

			// Starting from 0, about 91 steps of 0.011 carry pitch past 1, flown at base speed
			// plus 1.
			if(diveFlg) {
				addRot = 0.011f;
				maxRot = 1;

				speed = speedNormal + 1;

				if(rot.x < maxRot) {
					rot.x += addRot;
					setRot();
				}
				return;
			}


		}

		/// <summary>
		/// The engines copy the body's rotation but are offset only along world x, so the offset
		/// does not turn with the body.
		/// </summary>
		private void renderEngine() {
			getRot();

			engine[0].mesh.SetRotation(rot.x, rot.y, rot.z);
			engine[1].mesh.SetRotation(rot.x, rot.y, rot.z);

			engine[0].mesh.SetPosition(pos.x + engine[0].x, pos.y, pos.z);
			engine[1].mesh.SetPosition(pos.x + engine[1].x, pos.y, pos.z);

			engine[0].mesh.PlayAnimation(150);
			engine[0].mesh.Render();
			engine[1].mesh.PlayAnimation(150);
			engine[1].mesh.Render();
		}

		/// <summary>
		/// Control's speed and rot take effect here. Gun positions are rebuilt after getPos, so
		/// they follow this frame's move.
		/// </summary>
		public void fly() {
			mesh.MoveRelative(speed, 0, 0);
			mesh.PlayAnimation(150);
			mesh.Render();

			if(engineFlg)
				renderEngine();

			getPos();
			getHotoPos();
		}

		/// <summary>
		/// Returns true only on the hit that brings armor to zero, and flg is true for every
		/// counted hit. Hits on zero armor are ignored. For example, with armor 3 and armorSmoke 1,
		/// smoke starts at armor 1 and the crash at 0.
		/// </summary>
		public bool damage(out bool flg) {
			flg = false;

			if(armor == 0) return false;

			armor --;
			flg = true;

			if(armor <= armorSmoke) {
				smoke = true;
			}

			if(armor == 0) {
				crash = true;
				crashExpWait = Enebomber.CRASH_EXP_WAIT_BASE;
				smoke = false;
				smokeWait = 0;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Same as the overload above, but it also increments the caller's hit counter for each
		/// counted hit.
		/// </summary>
		public bool damage(ref int hit,out bool flg) {
			flg = false;

			if(armor == 0) return false;

			armor --;
			hit ++;
			flg = true;

			if(armor <= armorSmoke) {
				smoke = true;
			}

			if(armor == 0) {
				crash = true;
				crashExpWait = Enebomber.CRASH_EXP_WAIT_BASE;
				smoke = false;
				smokeWait = 0;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Tests the segment from pos to getTmpPos(15) against the landscape.
		/// </summary>
		public bool chkCollGround(TVLandscape land) {
			D3DVECTOR after = getTmpPos(15);

			TVCollisionResult collResult = land.AdvancedCollide(ref pos, ref after);
			if(collResult.IsCollision())
				return true;

			return false;
		}

	}
}
