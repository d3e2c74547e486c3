/*
 * Places three actors at one position, the first raised 12 units on y, and draws them while the
 * town is active. put arms the town and sets a damage limit, callers raise the public damage field
 * directly, and chkBurn turns reaching that limit into one burn event.
 */
using TrueVision3D;
using DxVBLibA;

namespace BaseData
{
    public sealed class Town
    {
        private TVActor2 kassoro;
        private TVActor2 kakunoko;
        private TVActor2 kanseto;

        private bool flg;

        /// <summary>
        /// Latches after the first burn so that chkBurn reports it only once per put.
        /// </summary>
        private bool burn;
        public int damage;
        private int damageMax;

        public D3DVECTOR pos;

        public Town(TVActor2 kassoro, TVActor2 kakunoko, TVActor2 kanseto, D3DVECTOR pos)
        {
            this.pos = pos;
            this.kassoro = kassoro;
            this.kassoro.SetPosition(pos.x, pos.y + 12, pos.z);

            this.kakunoko = kakunoko;
            this.kakunoko.SetPosition(pos.x, pos.y, pos.z);

            this.kanseto = kanseto;
            this.kanseto.SetPosition(pos.x, pos.y, pos.z);
        }

        public bool Flg
        {
            get { return this.flg; }
            set { this.flg = value; }
        }

        public void put(int max)
        {
            this.flg = true;
            this.burn = false;

            this.damage = 0;
            this.damageMax = max;
        }

        public void render()
        {
            if (this.flg)
            {
                this.kassoro.Render();
                this.kakunoko.Render();
                this.kanseto.Render();
            }
        }

        public bool chkBurn()
        {
            bool ret = false;
            if (this.flg && !this.burn)
            {
                // Example: after put(5), chkBurn returns false until damage reaches 5, then true
                // once, then false again; after put(0) the first call already returns true.
                if (this.damageMax <= this.damage)
                {
                    this.burn = true;
                    ret = true;
                }
            }

            return ret;
        }
    }
}
