/*
 * Animates three actors that spread out from one point, each moving along its own forward axis on
 * every fly call, and stops drawing them after a fixed number of frames. init must run before fly,
 * because it sets the actors, the speed and the start pose and resets the frame counter.
 */
using TrueVision3D;

namespace BaseData
{
    sealed class Zangai
    {
        public bool flg;
        private const int DEL_MAX = 150;

        private TVActor2 mesh;
        private TVActor2 mesh2;
        private TVActor2 mesh3;
        private int delCnt;
        private float speed;

        public void init(TVActor2 mesh, TVActor2 mesh2, TVActor2 mesh3 , float speed, float x, float y, float z, float rx, float ry, float rz)
        {
            this.flg = true;

            this.mesh = mesh;
            this.mesh2 = mesh2;
            this.mesh3 = mesh3;
            this.speed = speed;
            this.delCnt = 0;
            
            this.mesh.SetPosition(x, y, z);
            this.mesh.SetRotation(rx + 0.1f, ry + 0.2f, rz);
            // The offset is applied after rotating, so the two side pieces start 20 units apart
            // along their own z axes.
            this.mesh.MoveRelative(0, 0, 10);

            this.mesh2.SetPosition(x, y, z);
            this.mesh2.SetRotation(rx + 0.1f, ry - 0.2f, rz);
            this.mesh2.MoveRelative(0, 0, -10);

            this.mesh3.SetPosition(x, y, z);
            this.mesh3.SetRotation(rx, ry , rz);
            this.mesh3.MoveRelative(-13, 0, 0);
        }

        public void fly()
        {
            if (!this.flg) return;

            this.mesh.MoveRelative(this.speed, 0, 0);
            this.mesh.PlayAnimation(40);
            this.mesh.Render();

            this.mesh2.MoveRelative(this.speed, 0, 0);
            this.mesh2.PlayAnimation(40);
            this.mesh2.Render();

            // The third piece moves 0.8 slower than the other two, so it drifts behind them.
            this.mesh3.MoveRelative(this.speed - 0.8f, 0, 0);
            this.mesh3.PlayAnimation(90);
            this.mesh3.Render();

            // The post-increment compares the old count, so flg clears at the end of the 151st
            // call, and that call still renders.
            if (this.delCnt++ == DEL_MAX)
            {
                this.flg = false;
            }
        }
    }
}
