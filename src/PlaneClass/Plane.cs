/*
 * Base for the planes. It keeps a mesh together with cached position and rotation fields. getPos
 * and getRot copy the mesh state into those fields, and setPos and setRot write it back, so mesh
 * must be set before any of them run. Rolling banks the plane from the change in yaw between
 * rotBef and rot, and getTmpPos finds a point along the plane's forward axis.
 */
using TrueVision3D;
using DxVBLibA;

namespace PlaneClass
{
	public abstract class Plane
	{
        protected const float ANIME_SPEED = 150;
        public const float avoidSpeed = 0.005f;   // 振り向く速さ（攻撃で追われない時に振り向く速さ）

        public TVActor2 mesh;    //飛行機の３Ｄモデル
		public bool flg;         //飛行機が空中でぶつかり合ったというフラグ
        public bool pursuited;    //追われているかどうか

		//飛行機が身にまとう鎧（装甲）
		protected int armor, armorMax, armorSmoke;

        //飛行機の種類（飛行機が複数種類になったときに識別）
        public int kind;
        public string name;  //種別？名前

        //一定時間考え中とかにするときに使用
        public int wait;
        public int shotWait;

		//飛び方
		protected float ueSpeed, yokoSpeed;  //上下と左右の速さ
        public float speed;      //前に飛ぶ速さ
		protected float speedY;

		//位置座標
		public D3DVECTOR pos;
		
		//飛行機の向いている方向
		public D3DVECTOR rot;
		public D3DVECTOR rotBef;

		//飛行機の傾き
		protected float addZmax;

		//煙吐き出し
		public bool smoke;
		public int smokeWait;

        //スタック時の状態
        public bool status;

		//左右上下の接近範囲
        protected readonly float wall_x, wall_min_y, wall_max_y, wall_z;
        protected readonly float wall_center_x, wall_center_z;

		//ウインドウの上下左右
        protected readonly int win_x, win_y, win_center_x, win_center_y;

        //飛行機の生存時間
        public int frame;

        public Plane(float wall_x, float wall_min_y, float wall_max_y, float wall_z,
                        int win_x, int win_y)
		{
			this.wall_x = wall_x;
			this.wall_min_y = wall_min_y;
			this.wall_max_y = wall_max_y;
			this.wall_z = wall_z;
			this.wall_center_x = this.wall_x / 2;
			this.wall_center_z = this.wall_z / 2;

			this.win_x = win_x;
			this.win_y = win_y;
			// Integer division, so a window 801 pixels wide has its centre at 400.
			this.win_center_x = this.win_x / 2;
			this.win_center_y = this.win_y / 2;
		}

		public void getPos()
		{
			this.pos = this.mesh.GetPosition();
		}

		public void getRot()
		{
			this.mesh.GetRotation(ref this.rot.x, ref this.rot.y, ref this.rot.z);
		}
	
		public void setPos()
		{
			this.mesh.SetPosition(this.pos.x, this.pos.y, this.pos.z);
		}

		public void setPos(float x, float y , float z)
		{
			this.mesh.SetPosition(x, y, z);
		}

		public void setRot()
		{
			this.mesh.SetRotation(this.rot.x, this.rot.y, this.rot.z);
		}

		public void setRot(float x, float y, float z)
		{
			this.mesh.SetRotation(x, y, z);
		}

		/// <summary>
		/// Changes only the rot.z field, by 0.01 per call; the mesh sees it only when the rotation
		/// is written back. Example: with addZmax 0.5, a steady turn reaches full bank after 50
		/// calls.
		/// </summary>
		public void Rolling()
		{
            float ADD_RX = 0.01f;			//X軸のズレを減らす時に使用（上にもちあがったりしないようにする
		    if(this.rot.y > this.rotBef.y)
		    {
			    this.rot.z = this.rotBef.z - ADD_RX;
			    if(this.rot.z < -this.addZmax){
				    this.rot.z = -this.addZmax;
			    }	
		    }
		    else if(this.rot.y < this.rotBef.y)
		    {
			    this.rot.z = this.rotBef.z + ADD_RX;
			    if(this.rot.z > this.addZmax){
				    this.rot.z = this.addZmax;
			    }	
		    }
		    else{
			    // When the yaw is unchanged, the bank eases back toward 0 by 0.01 per call and
			    // stops at 0 without crossing it.
			    if(this.rotBef.z > 0){
				    this.rot.z = this.rotBef.z - ADD_RX;
				    if(this.rot.z < 0){
					    this.rot.z = 0;
				    }
			    }
			    else if(this.rotBef.z < 0){
				    this.rot.z = this.rotBef.z + ADD_RX;
				    if(this.rot.z > 0){
					    this.rot.z = 0;
				    }
			    }
		    }
		}

		public D3DVECTOR getTmpPos(float dis)
		{
            D3DVECTOR ret;

			ret.x = ret.y = ret.z = 0;

			if(this.mesh == null)
			    return ret;

			// Moves the mesh to take the sample, then puts it back from the pos field, so pos must
			// be current or the mesh jumps to a stale position.
			this.mesh.MoveRelative(dis, 0, 0);
			ret = this.mesh.GetPosition();	
			this.setPos();

			return ret;
		}
		
		//回復
		public void recover()
		{
			// The pre-increment adds one point of armor, capped at armorMax.
			if(this.armorMax < ++this.armor)
			{
				this.armor = this.armorMax;
			}
		}

        //ダメージパーセントを取得
        public int getDamage()
        {
            // Uses integer arithmetic. Example: armor 1 of 3 gives 100 - 33 = 67.
            return 100 - (this.armor * 100 / this.armorMax);
        }

        public abstract void Control(D3DVECTOR tarPos);
	}
}
