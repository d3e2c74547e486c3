/*
 * Keeps fixed pools of effects and projectiles for a TrueVision3D scene; constructors only
 * allocate arrays, so callers must assign every mesh slot before any set, make or fly call.
 * Explosion plays a sequence of meshes once, while LargeExplosion only stores a position and a
 * countdown. Gun reuses 70 bullet slots in a ring: makeGun fills the next slot, fly moves, renders
 * and expires live bullets and refreshes their stored position, and chkHit tests bullets against
 * an actor from that stored position. BombGun aims its bullets at a target point, and Smoke uses
 * the same ring with lifetimes chosen by kind.
 */
using System.Windows.Forms;

using TrueVision3D;
using DxVBLibA;


namespace BaseData
{
    //-----------
    // 巨大爆発クラス 
    //-----------
    public class LargeExplosion
    {
        public const int LARGE_EXP_NUM_MAX = 7;
        public const int LARGE_EXP_WAIT_BASE = 5;

        /// <summary>
        /// Countdown set by setLargeExplosion; nothing in this class decreases it.
        /// </summary>
        public int wait;
        public D3DVECTOR pos;

        //-------------------
        // 巨大爆発設定
        //-------------------
        public void setLargeExplosion(D3DVECTOR vec)
        {
            pos.x = vec.x;
            pos.y = vec.y;
            pos.z = vec.z;

            // 35 equals LARGE_EXP_NUM_MAX * LARGE_EXP_WAIT_BASE, 7 * 5.
            wait = 35;//LARGE_EXP_NUM_MAX*LARGE_EXP_WAIT_BASE;
        }
    }
////////////////////////////////////////////////////////////////////////////////////////////
    //------------
    // 爆発
    //------------
    public class Explosion
    {
        public const int PICT_MAX = 15;
        public const int RATE = 3;
        public bool flg = false;

        /// <summary>
        /// All PICT_MAX entries must be filled through init, because setExplosion calls methods on
        /// each one.
        /// </summary>
        public TVMesh[] mesh;
        private int index, frame;
        //------------
        // 初期化
        //------------
        public Explosion()
        {
            this.mesh = new TVMesh[PICT_MAX] ;
        }
        //-------------------
        // SMESHをコピー
        //-------------------
        public void init(int j, TVMesh m)
        {
            mesh[j] = m;
        }

        //-----------
        // 出現
        //-----------
        public void setExplosion(D3DVECTOR vec)
        {
            flg = true;
            // Zeroing index and frame restarts the sequence from its first picture.
            index = frame = 0;

            for (int i = 0; i < PICT_MAX; i++)
            {
                mesh[i].SetPosition(vec.x, vec.y, vec.z);
                mesh[i].SetBillboardType(CONST_TV_BILLBOARDTYPE.TV_BILLBOARD_OFF);
                mesh[i].SetBlendingMode(CONST_TV_BLENDINGMODE.TV_BLEND_ALPHA,-1);
                mesh[i].SetAlphaTest(true, 128, true, -1);
            }
        }

        //-----------
        // 表示
        //-----------
        public void showExplosion()
        {
            if (!flg) return;

            // Each picture is rendered for RATE calls: with RATE 3, calls 1 to 3 render picture 0
            // and the third call advances index to 1. After 45 calls index reaches 15 and flg
            // clears. Render runs before the advance, so index never equals PICT_MAX when it is
            // rendered.
            frame += 1;
           

            mesh[index].Render();

            if (frame % RATE == 0)
                index += 1;

            if (index == PICT_MAX)
                flg =false;
        }
    }
    public class Gun
    {
        /// <summary>
        /// Bullet is a struct, so code changes it through bullet[i] so that the change lands in the
        /// array element.
        /// </summary>
        public struct Bullet
        {
            public TVActor2 mesh;
            public bool	flg;
            public int delCnt;
            public D3DVECTOR pos;
	        /// <summary>
	        /// Holds the position from before the latest fly step.
	        /// </summary>
	        public D3DVECTOR posBef;
	        public bool hitFlg;
        }
        public const int GUN_MAX = 70;
        public Bullet[] bullet;
        /// <summary>
        /// Next slot to reuse; once all 70 are used, the oldest slot is overwritten even if still
        /// live.
        /// </summary>
        protected int gunIndex;
        public float speed;
        private int delMax;

        public Gun(float speed, int delMax)
        {
            bullet = new Bullet[GUN_MAX];
            this.speed = speed;
            this.delMax = delMax;
        }
        // ぶつかった距離を計算
        public float getShotDist()
        {
            // fly moves a bullet by speed per call and expires it after delMax calls, so this is
            // its full travel; for example speed 10 and delMax 50 give 500.
            return (speed * delMax);
        }

        public void reset()
        {
            for (int i = 0; i < bullet.Length; i++)
            {
                bullet[i].flg = false;
            }
        }
        public void getPos(int i)
        {
            // Copies the mesh position into pos; setPos writes pos back to the mesh.
            bullet[i].pos = bullet[i].mesh.GetPosition();
        }
        public void setPos(int i)
        {
            bullet[i].mesh.SetPosition(bullet[i].pos.x, bullet[i].pos.y, bullet[i].pos.z);
        }
        //----------------
        // 銃当り判定
        //----------------
        public bool chkHit(TVActor2 m)
        {
            float dis;
            D3DVECTOR tmpPos;

            dis = 0;
            if (m == null) return false;
            for (int i = 0; i < bullet.Length; i++)
            {
                // Only live bullets with hit testing on, which have flown at least 10 steps, are
                // tested.
                if (bullet[i].flg && bullet[i].hitFlg && bullet[i].delCnt >= 10)
                {

                    // 当り判定用base位置
                    tmpPos = getTmpPos(i, 5.0f);

                    // Tests the segment from the stored position to a point 5 units ahead against
                    // the actor's triangles. It returns on the first hit, so a call uses up at
                    // most one bullet.
                    if (m.Collide(ref bullet[i].pos, ref tmpPos, CONST_TV_TESTTYPE.TV_TESTTYPE_TRIANGLES, ref dis))
                    {
                        // ヒットしていたら、削除
                        bullet[i].flg = (false);
                        // 呼び出し側で当り判定出来るか
                        return (true);
                    }
                }
            }
            return false;
        }
        //----------------
        // 銃当り判定
        //----------------
        public bool chkHit(TVActor2 m,out D3DVECTOR loc)
        {
            float dis;
	        D3DVECTOR tmpPos;
            // The out parameter must be set on every path, so a miss reports zeros.
            loc.x = loc.y = loc.z = 0;

            dis=0;
            if (m == null) return (false);
            for (int i = 0; i < bullet.Length; i++)
            {
                if (bullet[i].flg && bullet[i].hitFlg && bullet[i].delCnt >= 10)
                {
                    // 当り判定用base位置
                    tmpPos = getTmpPos(i, 5.0f);

                    if (m.Collide(ref bullet[i].pos, ref tmpPos, CONST_TV_TESTTYPE.TV_TESTTYPE_TRIANGLES, ref dis))
                    {
                        // ヒットしていたら、削除
                        bullet[i].flg =(false);
				        loc.x = bullet[i].pos.x;
				        loc.y = bullet[i].pos.y;
				        loc.z = bullet[i].pos.z;
                        // 呼び出し側で当り判定出来るか
                        return (true);
                    }
                }
            }

            return (false);
        }
        //---------------
        // 当り判定用位置
        //---------------
        public D3DVECTOR getTmpPos(int i, float a)
        {
            D3DVECTOR tmpPos;

            // Moves the mesh forward by a on its local x axis, reads the point, then setPos puts
            // the mesh back at pos. This relies on pos matching the mesh, which the getPos call at
            // the end of fly keeps true.
            bullet[i].mesh.MoveRelative(a, 0, 0);
            tmpPos = bullet[i].mesh.GetPosition();
            setPos(i);

            return tmpPos;
        }
        //------------
        // 移動
        //------------
        public void fly()
        {

            for (int i = 0; i < bullet.Length; i++)
            {
                if (bullet[i].flg)
                {
                    // Moves along the bullet's own x axis, so its facing sets its direction.
                    bullet[i].mesh.MoveRelative(speed, 0, 0);
                    bullet[i].mesh.Render();
                    bullet[i].delCnt++;

                    // The counter is raised before this check, so a bullet lives for delMax fly
                    // calls.
                    if (bullet[i].delCnt == delMax)
                    {
                        bullet[i].flg = (false);
                    }

                    // Saved before getPos overwrites pos with the new location.
                    bullet[i].posBef.x = bullet[i].pos.x;
                    bullet[i].posBef.y = bullet[i].pos.y;
                    bullet[i].posBef.z = bullet[i].pos.z;

                    getPos(i);
                }
            }
            return;
        }
        //---------------------------
        // 銃設定
        //---------------------------
        public virtual void makeGun(D3DVECTOR pos, D3DVECTOR rot)
        {
            bullet[gunIndex].mesh.SetPosition(pos.x, pos.y, pos.z);
            bullet[gunIndex].mesh.SetRotation(rot.x, rot.y, rot.z);
            bullet[gunIndex].flg = true;
            bullet[gunIndex].hitFlg = true;
            // The post-increment uses the old slot, then advances the ring.
            bullet[gunIndex++].delCnt = 0;

            if (gunIndex == GUN_MAX)
            {
                gunIndex = 0;
            }
        }
        //---------------------------
        // 銃設定
        //---------------------------
        public virtual void makeGun(D3DVECTOR pos, D3DVECTOR rot,bool f)
        {
            bullet[gunIndex].mesh.SetPosition(pos.x, pos.y, pos.z);
            bullet[gunIndex].mesh.SetRotation(rot.x, rot.y, rot.z);
            bullet[gunIndex].flg = true;
            // Same as the two-argument form, except that f decides whether chkHit considers this
            // bullet.
            bullet[gunIndex].hitFlg = f;
            bullet[gunIndex++].delCnt = 0;

            if (gunIndex == GUN_MAX)
            {
                gunIndex = 0;
            }
        }

    }
    //-----------
    // 爆弾
    //-----------
    public class BombGun : Gun
    {
        public BombGun(float speed, int delMax) : base(speed, delMax)
        {
            
        }

        /// <summary>
        /// Points the bullet at tarPos with Lookat instead of taking a rotation. hitFlg is left as
        /// the slot already had it, which is false for a slot that was never set.
        /// </summary>
        public override void makeGun(D3DVECTOR pos, D3DVECTOR tarPos)
        {
            bullet[gunIndex].mesh.SetPosition(pos.x, pos.y, pos.z);
            bullet[gunIndex].mesh.Lookat(tarPos.x, tarPos.y, tarPos.z);
            bullet[gunIndex].flg = true;
            bullet[gunIndex++].delCnt = 0;
            

            if (gunIndex == GUN_MAX)
            {
                gunIndex = 0;
            }
        }

        // 目標に向けて撃つ（f : 当り判定の有無）
        public override void makeGun(D3DVECTOR pos, D3DVECTOR tarPos, bool f)
        {
            // Set first, because the call below runs this class's two-argument override, which
            // does not touch hitFlg and only advances gunIndex after it writes the slot.
            bullet[gunIndex].hitFlg = f;
            makeGun(pos, tarPos);
        }
    }
}


namespace BaseData{
//-----------------------
// 煙エフェクトクラス
//-----------------------
public sealed class Smoke
{
        public struct Kemuri{
            public TVActor2 mesh;
	public bool flg;
	/// <summary>
	/// Selects the lifetime in fly: 0 gives 80 calls, 1 gives 800, 2 gives 500 and 3 gives 100; any
	/// other value never expires there.
	/// </summary>
	public int kind;
		public int delCnt;
        }
	public const int SMOKE_MAX = 200;
	public const int WAIT_BASE = 15;
	public const int WAIT_BOMB_BASE = 90;
	
	public const int CRASH_WAIT_BOMB_BASE = 20;
	public const int CRASH_WAIT_BASE = 10;
		

	public const int DEL_MAX = 80;
	public const int DEL_BOMB_MAX = 800;
	public const int DEL_CRASH_BOMB_MAX = 500;
	public const int DEL_CRASH_MAX = 100;

    public Kemuri[] kemuri;
	/// <summary>
	/// Next slot to reuse, wrapping at SMOKE_MAX and overwriting live smoke.
	/// </summary>
	int smokeIndex;

	//------------
	// 初期化
	//------------
	public Smoke()
	{
		// Only the array is created; each mesh must be supplied through init before use.
		kemuri = new Kemuri[SMOKE_MAX];
	}
	//-------------------
	// SMESHをコピー
	//-------------------
	    public void init(int i, TVActor2 mesh) 
	    {
            kemuri[i].mesh = mesh;
        }

	//-----------
	// 各種初期化
	//-----------
	public void reset()
	{
		for (int i = 0; i < kemuri.Length; i++)
		{
			kemuri[i].flg=false;
		}
	}


	//-------------------
	// 移動・消去
	//-------------------
	public void fly()
	{
		for (int i = 0; i < kemuri.Length; i++)
		{

			if (kemuri[i].flg)
			{
				kemuri[i].mesh.Render();
				// Counted after rendering, so kind 0 smoke is drawn on 80 calls and then cleared.
				kemuri[i].delCnt++;
				
                if (kemuri[i].kind == 0 && kemuri[i].delCnt == DEL_MAX)
				
					kemuri[i].flg = (false);
				
				if (kemuri[i].kind == 1 && kemuri[i].delCnt == DEL_BOMB_MAX)
				
					kemuri[i].flg = (false);
				
				if (kemuri[i].kind == 2 && kemuri[i].delCnt == DEL_CRASH_BOMB_MAX)
				
					kemuri[i].flg = (false);
				
				if (kemuri[i].kind == 3 && kemuri[i].delCnt == DEL_CRASH_MAX)
				
					kemuri[i].flg = (false);
				
			}
		}

	}

	//---------------------------
	// 煙作成
	//---------------------------
	public void makeSmoke(int kind, D3DVECTOR pos)
	{
        kemuri[smokeIndex].flg = true;
        kemuri[smokeIndex].kind = kind;
        kemuri[smokeIndex].mesh.SetPosition(pos.x, pos.y, pos.z);
        kemuri[smokeIndex].delCnt = 0;
		smokeIndex++;

		if (smokeIndex == SMOKE_MAX)
		{
			smokeIndex = 0;
		}
	}
	//---------------------------
	// 煙作成
	//---------------------------
	public void makeSmoke(int kind, D3DVECTOR pos,D3DVECTOR rot)
	{
        kemuri[smokeIndex].flg = true;
        kemuri[smokeIndex].kind = kind;
        kemuri[smokeIndex].mesh.SetPosition(pos.x, pos.y, pos.z);
        // Same as the other makeSmoke, but it also orients the mesh.
        kemuri[smokeIndex].mesh.SetRotation(rot.x,rot.y,rot.z);
        kemuri[smokeIndex].delCnt = 0;
		smokeIndex++;

		if (smokeIndex == SMOKE_MAX)
		{
			smokeIndex = 0;
		}
	}

}
}
