/*
 * Keeps a fixed pool of 30 actor slots that are launched, moved each frame and tested for falling
 * below a set height. makeBakudan fills slots in round-robin order, fly moves and renders every
 * active slot and refreshes its cached position, and chkHit reads that cached position, so fly
 * must run before chkHit for the test to see current heights. The mesh in each slot is never
 * created here and must be assigned before makeBakudan or fly use it.
 */
using DxVBLibA;
using TrueVision3D;

namespace BaseData
{
    public class Bakugeki
    {
        /// <summary>
        /// flg marks a slot as active, pos holds the position cached after the last move, and stuka
        /// chooses the direction fly moves it.
        /// </summary>
        public struct Bakudan {
            public TVActor2 mesh;
            public bool flg;
            public int delCnt;
            public D3DVECTOR pos;
            public D3DVECTOR posBef;
            public bool stuka;
        }
        public const int BAKUDAN_MAX = 30;
        public const float speed = 1.5f;

        public Bakugeki.Bakudan[] bakudan;
        /// <summary>
        /// Next slot to fill; it wraps from 29 back to 0, so the 31st launch reuses the first slot
        /// even if that slot is still active.
        /// </summary>
        private int bakudanIndex;

        public Bakugeki()
        {
            // An array of structs, so every slot starts inactive with a null mesh.
            bakudan = new Bakudan[BAKUDAN_MAX];
        }

        public void reset()
        {
            for (int i = 0; i < bakudan.Length; i++) {
                // Only the flags are cleared; meshes, positions and bakudanIndex keep their
                // values.
                bakudan[i].flg = false;
            }
        }

        public void getPos(int i)
        {
            DxVBLibA.D3DVECTOR vec = new DxVBLibA.D3DVECTOR();
            vec = bakudan[i].mesh.GetPosition();
            bakudan[i].pos = vec;
        }

        public bool chkHit(out D3DVECTOR vec)
        {
            // Returns at the first active slot whose cached y is below 20, deactivates it and
            // reports its position raised by 30 in y; e.g. pos (5, 12, 8) yields (5, 42, 8). Other
            // low slots are reported on later calls, one per call.
            vec.x = vec.y = vec.z = 0f;
            for (int i = 0; i < bakudan.Length; i++) {
                if (bakudan[i].flg) {
                    if (bakudan[i].pos.y < 20) {
                        bakudan[i].flg = false;
                        vec.x = bakudan[i].pos.x;
                        vec.y = bakudan[i].pos.y + 30;
                        vec.z = bakudan[i].pos.z;
                        return true;
                    }
                }
            }
            return false;
        }

        public void fly()
        {
            for (int i = 0; i < bakudan.Length; i++) {
                if (bakudan[i].flg) {
                    // stuka slots move along their local x axis and the rest along local -y, 1.5
                    // units per call.
                    if (bakudan[i].stuka) {
                        bakudan[i].mesh.MoveRelative(Bakugeki.speed, 0.0f, 0f);
                    }
                    else {
                        bakudan[i].mesh.MoveRelative(0.0f, -Bakugeki.speed, 0f);
                    }
                    bakudan[i].mesh.Render();
                    // Refreshes the cached pos that chkHit tests.
                    getPos(i);
                }
            }
        }

        public void makeBakudan(D3DVECTOR pos,D3DVECTOR rot)
        {
            bakudan[bakudanIndex].mesh.SetPosition(pos.x, pos.y, pos.z);
            bakudan[bakudanIndex].mesh.SetRotation(rot.x, rot.y, rot.z);

            bakudan[bakudanIndex].flg = true;
            bakudan[bakudanIndex].stuka = false;
            if (++bakudanIndex == Bakugeki.BAKUDAN_MAX) {
                bakudanIndex = 0;
            }
        }
        public void makeBakudan(D3DVECTOR pos, D3DVECTOR rot,bool s)
        {
            bakudan[bakudanIndex].mesh.SetPosition(pos.x, pos.y, pos.z);
            bakudan[bakudanIndex].mesh.SetRotation(rot.x, rot.y, rot.z);

            bakudan[bakudanIndex].flg = true;
            // The two overloads differ only in the stuka value they set.
            bakudan[bakudanIndex].stuka = true;
            if (++bakudanIndex == Bakugeki.BAKUDAN_MAX) {
                bakudanIndex = 0;
            }
        }
    }

}
