/*
 * Flies the player's plane from the mouse and drives the camera. Control reads the mouse position
 * each frame, turns its distance from the window centre into a yaw change and a vertical speed,
 * and then places the camera. fly writes those values to the mesh, moves and renders it, and reads
 * the new position back. chkCollWall then clamps the plane inside the bounds. damage wears down
 * armor and costs one life when armor reaches zero. The camera modes cover forward, rear and chase
 * views, a fixed view of the crash, and an orbit around a fixed point.
 */
using System;
using TrueVision3D;
using DxVBLibA;

namespace PlaneClass{
	public class Myplane: Plane{

		//ＴＶエンジン
        private TVEngine Tv;

		//入力エンジン
        private TVInputEngine InputEngine;

		//カメラ
        public TVCamera myCamera;

		//カメラ切り替えの時に、円を描くように動かしたい
		private D3DVECTOR deadPos, deadBackPos;

        //数学ライブラリ
        private TVMathLibrary MathLibrary;

        //ダメージ（撃たれた回数）
        public int life;

        //当たった場合、撃たれた回数が増えないよう
        public bool aimed;

        //カメラの種類
        public int cameraMode;
        public int deadFrame;
        public float cameraDist;
        public float cameraAng;

        //マウスの位置
        private int mouseX, mouseY;
        private short leftClick, rightClick, middleClick;

        //マウスの感度
        private float mouseSensivity;

        public Myplane(float wall_x, float wall_min_y, float wall_max_y, float wall_z,
                        int win_x,int win_y, float mouseSensivity)
            : base(wall_x, wall_min_y, wall_max_y, wall_z,
                        win_x, win_y)
        {
            Tv = new TVEngineClass();
            InputEngine = new TVInputEngineClass();
            myCamera = new TVCameraClass();
            MathLibrary = new TVMathLibraryClass();

            //飛び方
            this.ueSpeed = 0.8f;
            // yokoSpeed is the per-call turn step used by controlDemo, and addZmax is the bank
            // limit that Rolling keeps.
            this.yokoSpeed = 0.1f;
            this.addZmax = 0.5f;
            this.mouseSensivity = mouseSensivity;
        }

        public void setSensivity(float mouseSensivity)
        {
            this.mouseSensivity = mouseSensivity;
        }

        /// <summary>
        /// Full setup: binds the mesh, gives the plane three lives, and makes armor both the
        /// current and the maximum value.
        /// </summary>
        public void init(TVActor2 mesh, int kind, int armor, float speed,
                                float x, float y, float z, float rx, float ry, float rz)
        {
            this.flg = true;
            this.deadFrame = 0;

            this.mesh = mesh;
            this.kind = kind;
            this.life = 3;
            this.armor = this.armorMax = armor;

            this.speed = speed;
            this.speedY = 0f;
            this.setPos(x, y, z);
            this.setRot(rx, ry, rz);
            this.aimed = false;
            this.cameraMode = 0;
        }

        /// <summary>
        /// Respawn form: it keeps the mesh, kind, lives and armorMax, resets armor only, and then
        /// reads the pose back into pos and rot.
        /// </summary>
        public void init(int armor, float x, float y, float z, float rx, float ry, float rz)
        {
            this.flg = true;
            this.deadFrame = 0;
            this.armor = armor;

            this.speedY=0f;
            this.setPos(x, y, z);
            this.setRot(rx, ry, rz);
            this.getPos();
            this.getRot();

            this.aimed = false;
            this.cameraMode = 0;
        }

        public void flyUp(D3DVECTOR tarPos)
        {
            // speedY keeps growing by 0.006 on each call while the plane is below the target,
            // because nothing here resets it.
            if(this.pos.y < tarPos.y)
                this.speedY += 0.006f;
        }

        /// <summary>
        /// Turns the yaw toward the target by at most yokoSpeed per call and stops exactly on the
        /// target angle.
        /// </summary>
        public void controlDemo(D3DVECTOR tarPos)
        {
            this.rotBef = this.rot;
            this.getRot();
            this.getPos();

            float difX = tarPos.x - this.pos.x;
            float difZ = tarPos.z - this.pos.z;

            float y = this.MathLibrary.ATan2(difX, difZ);

            float spd = this.yokoSpeed;

            // Example: with rotBef.y at 0 and a target angle of 0.25, successive calls give 0.1,
            // then 0.2, then 0.25.
            if (y > this.rotBef.y)
            {
                this.rot.y = this.rotBef.y + spd;
                if (y < this.rot.y)
                {
                    this.rot.y = y;
                }
            }
            else if (y < this.rotBef.y)
            {
                this.rot.y = this.rotBef.y - spd;
                if (this.rot.y < y)
                {
                    this.rot.y = y;
                }
            }
        }

        //操縦
        public override void Control(D3DVECTOR tarPos)
        {
            this.getPos();                      //回転
            // rotBef keeps the rot field from the last frame, including any change Control made to
            // it, so that Rolling can compare the two and bank.
            this.rotBef = this.rot;             //回転
            this.getRot();

            //マウスの取得
            this.InputEngine.GetAbsMouseState(ref this.mouseX, ref this.mouseY,
                                                    ref this.leftClick, ref this.rightClick, ref this.middleClick);

            const float MARGIN_X = 8800;		//横の余裕をどれくらい持たせる
            const float MARGIN_Y = 200;			//縦の余裕をどれくらい持たせる

            // The integer difference is divided as a float. Example: with the centre at 400,
            // mouseX 488 and sensitivity 1, the yaw changes by 88 / 8800 = 0.01 per frame.
            float shiftX = (float)((this.mouseX - this.win_center_x) / MARGIN_X) * this.mouseSensivity;
            float shiftY = (float)((this.mouseY - this.win_center_y) / MARGIN_Y) * this.mouseSensivity;

            //感度以内の時は移動しない
            const float SENS = 4;
            float lx = this.win_center_x - SENS;
            float ly = this.win_center_y - SENS;
            float rx = this.win_center_x + SENS;
            float ry = this.win_center_y + SENS;
            // Both bounds are strict, so a mouse offset of -3 to 3 pixels from the centre gives no
            // movement.
            if ((lx < this.mouseX) && (this.mouseX < rx))
            {
                shiftX = 0;
            }

            if ((ly < this.mouseY) && (this.mouseY < ry))
            {
                shiftY = 0;
            }

            // The sign is reversed, so a mouse below the centre gives a negative speedY. Example:
            // 40 pixels below gives 40 / 200 = 0.2 and speedY = -0.2.
            if (shiftY != 0)
            {
                this.speedY = -shiftY;
            }
            else
            {
                this.speedY = 0;
            }

            if (shiftX != 0)
            {
                // Only the field changes here; fly later applies it to the mesh.
                this.rot.y = this.rotBef.y + shiftX;
            }

            if ((this.pos.x < 0) || (this.wall_x < this.pos.x) ||
                    (this.pos . z < 0) || (this.wall_z < this.pos.z))
            {
                // While the plane is outside the horizontal bounds, an extra 0.02 of yaw is added
                // on every frame on top of the mouse turn.
                this.rot.y += 0.02f;
            }

            this.camera(this.cameraMode, shiftX);
        }
		
		//カメラを揃える
		public void defeatCamera()
		{
			this.camera(this.cameraMode, 0);
		}

        //撃墜カメラをセット
        public void setDeadCamera()
        {
            // The crash view is fixed at the last position read, with the camera 30 units behind
            // it along the plane's own x axis.
            this.deadPos = this.pos;
            D3DVECTOR ret =this.getTmpPos(-30);
            this.deadBackPos = ret;

            this.cameraMode = 4;
        }

        public void setBurnCamera()
        {
            this.deadPos.x = 1000;
            this.deadPos.y = 30;
            this.deadPos.z = 160;

            this.deadBackPos.x = 1000;
            this.deadBackPos.y = 130;
            this.deadBackPos.z = 660;

            // The orbit radius is the 3D distance between the two points, sqrt(100² + 500²) ≈ 510,
            // while the height is taken separately from deadBackPos.y. cameraAng is not reset
            // here.
            this.cameraDist = this.MathLibrary.GetDistance3D(this.deadPos.x, this.deadPos.y, this.deadPos.z,
                this.deadBackPos.x, this.deadBackPos.y, this.deadBackPos.z);

            this.cameraMode = 5;
        }

		//カメラの移動
		public void camera(int m, float shiftX)
		{
            const float cX = 0;
            const float cY = 10;
            const float cZ = -30;      //カメラの出現位置
            D3DVECTOR backPos;
            backPos.x = cX;
            backPos.y = cY;
            backPos.z = cZ;

            const float lX = 0;
            const float lY = 30;
            const float lZ = 0;      //カメラが見つめる位置
            D3DVECTOR lookPos;
            lookPos.x = lX;
            lookPos.y = lY;
            lookPos.z = lZ;

			// Mode 3 leaves the camera where it is.
			switch(m)
			{
				case 0:  //通常カメラ
                    D3DVECTOR pos = this.getTmpPos(18);
                    this.myCamera.SetPosition(pos.x, pos.y, pos.z);
                    // The camera sits 18 units ahead of the plane's centre, and its roll of -4
                    // times the yaw step tilts the view into each turn.
                    this.myCamera.SetRotation(this.rot.x, this.rot.y , -shiftX * 4);
					break;
				case 1:         //後ろの風景を見る
                    D3DVECTOR pos2 = this.getTmpPos(-18);
                    this.myCamera.SetPosition(pos2.x, pos2.y, pos2.z);
                    // Adding π to the yaw turns the camera to face backward from a point 18 units
                    // behind the plane.
                    this.myCamera.SetRotation(this.rot.x, this.rot.y + 3.1415927f, -shiftX * 4);
					break;
				case 2:            //機体と共に回転して撃墜場面を迎えるためのカメラ
                    backPos.x = 0;
                    backPos.y = 10;
                    backPos.z = -40;
                    lookPos.x = 0;
                    lookPos.y = 0;
                    lookPos.z = 0;

                    this.myCamera.ChaseCameraActor2(ref this.mesh, ref backPos, ref lookPos, 10, true, 40, false, 1.0f);
					break;
				case 3:
					break;
                case 4:			//撃墜時のカメラ
                    this.myCamera.SetPosition(this.deadBackPos.x, this.deadBackPos.y , this.deadBackPos.z);
                    this.myCamera.SetLookAt(this.deadPos.x,this.deadPos.y,this.deadPos.z);
					break;
                case 5:			//マザータウン撃沈のカメラ
                    backPos.y = this.deadBackPos.y;
                    // Moves the camera around deadPos on a horizontal circle of radius cameraDist.
                    backPos.x = this.cameraDist * (float)Math.Cos(this.cameraAng) + this.deadPos.x;
                    backPos.z = this.cameraDist * (float)Math.Sin(this.cameraAng) + this.deadPos.z;

                    this.myCamera.SetPosition(backPos.x, backPos.y, backPos.z);
                    this.myCamera.SetLookAt(this.deadPos.x, this.deadPos.y, this.deadPos.z);
                    // At 0.005 per frame, one full circle takes about 1257 calls.
                    this.cameraAng += avoidSpeed;
			        break;
			}
		}

		//機体の移動
		public void fly()
		{
			this.mesh.SetRotation(this.rot.x, this.rot.y, this.rot.z);
            // The plane moves forward along its own x axis by speed and vertically by speedY; the
            // rotation was written just before this so that the move follows the new heading.
            this.mesh.MoveRelative(this.speed, this.speedY, 0);
            this.mesh.PlayAnimation(ANIME_SPEED);
			this.mesh.Render();

            this.getPos();

            this.shotWait++;
            this.frame++;
		}

        //壁にぶつかりそうならガード
        public void chkCollWall()
        {
            // Clamps each axis to the flight box, [0, wall_x], [wall_min_y, wall_max_y] and [0,
            // wall_z], and writes the result back to the mesh.
            this.getPos();

            if(this.pos.y < this.wall_min_y)
            {
                this.pos.y = this.wall_min_y;
            }

            if(this.pos.y > this.wall_max_y)
            {
                this.pos.y = this.wall_max_y;
            }

            if(this.pos.x < 0)
            {
                this.pos.x = 0;
            }

            if(this.pos.x > this.wall_x)
            {
                this.pos.x = this.wall_x;
            }

            if(this.pos.z < 0)
            {
                this.pos.z = 0;
            }

            if(this.pos.z > this.wall_z)
            {
                this.pos.z = this.wall_z;
            }

            this.setPos();
        }

		//ダメージ
		public bool damage()
		{
			// Example: with armor 2, the first hit leaves 1 and returns false, and the second
			// leaves 0, costs one life and returns true. Later hits do nothing and return false
			// until armor is restored.
			if(this.armor > 0)
			{
				this.armor--;

				if(this.armor == 0)
				{
					this.life--;
					return true;
				}
			}
			return false;
		}

        public float getHiritu(float sl)
        {
            // Gives the lost share of armor scaled to sl. Example: with armorMax 4, armor 1 and sl
            // 100, the result is 75.
            return ((this.armorMax - this.armor)*sl / this.armorMax);
        }
	}
}
