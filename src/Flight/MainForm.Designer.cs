namespace Flight
{
    using System.Windows.Forms;
    using TrueVision3D;
    using DxVBLibA;


public partial class MainForm : Form {

    TVActor2[] model = new TVActor2[13];
    int WAIT_FREE_BASE = 140;
    int WAIT_FREE_BOMB_BASE = 100;
    float AVOID_PLANE_DIST = 30.0f;
    int GUN_WAIT_BASE_MY = 12;
    PlaneClass.Eneplane[] frPlane = new PlaneClass.Eneplane[28];
    int FR_REIN_MAX = 24;

    int WAIT_ME_BASE = 300; // プレイヤー復活ウェイト

    int GUN_WAIT_BASE = 8;
    int GUN_WAIT_ME_BASE = 500;
    int SHOT_RATE_ENE = 3;
    PlaneClass.Eneplane[] enePlane = new PlaneClass.Eneplane[40];
    int SPIN_WAIT_MAX = 80;

    int GUN_WAIT_BASE_BOMB = 120;
    int SHOT_RATE_BOMB = 2;
    PlaneClass.Enebomber[] eneBomber = new PlaneClass.Enebomber[30];



    TVActor2[] zangaiModel = new TVActor2[13];
    BaseData.Zangai[] zangai = new BaseData.Zangai[10];



    PlaneClass.PlaneData[] planeData = new PlaneClass.PlaneData[7];


    static int WIN_X = 640;
    static int WIN_Y = 480;

    private delegate void Callback();


    BaseData.Explosion[] expl = new BaseData.Explosion[60];
    BaseData.Explosion[] explMini = new BaseData.Explosion[60];
    BaseData.LargeExplosion[] largeExpl = new BaseData.LargeExplosion[60];
    const float SIZE_EXP = 50.0f; // 爆発ビルボードの大きさ

    private BaseData.Fire[] fire = new BaseData.Fire[30];
    private BaseData.Burn[] burn = new BaseData.Burn[30];


    //サウンド部分
    FMOD.System FmodSystem = new FMOD.System();

	enum SoundKind : int
	{
		EXP, SHOT, STUKA, SIREN, ONEUP, DAMAGE, OK, PAUSE, SELECT,
		SWITCH, MENU, VICTORY, DEFEAT, DEMO
	};
    FMOD.Sound[] sound = new FMOD.Sound[14];

	FMOD.Channel[] channel = new FMOD.Channel[21];

	FMOD.Sound[] bgm = new FMOD.Sound[17];

    private BaseData.HighScore[] highscore = new BaseData.HighScore[3];

	float sensivity = 1.0f;
	bool bgmFlg = true;

	void Main_Quit()
	{
		LightEngine = null;
		ScreenText = null;
		Sprite = null;
		MaterialFactory = null;
		TextureFactory = null;
		InputEngine = null;
		MathLibrary = null;
		GraphicEffect = null;
		Landscape = null;
		Atmosphere = null;
		Scene = null;
		Globals =null;
		Tv = null;
		this.Close();
		
	}
    public MainForm()
    {
        InitializeComponent();


    }




    }
}


namespace BaseData
{
    using DxVBLibA;
    using TrueVision3D;

//-----------------------
// 炎エフェクトクラス
//-----------------------
public class Fire : IFire
{
    public const int PICT_MAX = 8;
    public const int RATE = 2;
    public const int FRAME_MAX = 1500;
    public bool flg = false;

    protected TVMesh[] mesh;
    protected int index, frame;

    //------------
    // 初期化
    //------------
    public Fire()
    {
        this.mesh = new TVMesh[PICT_MAX];
    }
    //-------------------
    // SMESHをコピー
    //-------------------
    public void init(int i, TVMesh  mesh)
    {
        this.mesh[i] = mesh;

    }

    //-----------
    // 出現
    //-----------
    public void setFlame(D3DVECTOR pos)
    {
        flg = true;
        index = frame = 0;
        for (int i = 0; i < PICT_MAX; i++)
        {
            mesh[i].SetPosition(pos.x, pos.y, pos.z);
            mesh[i].SetBillboardType( CONST_TV_BILLBOARDTYPE.TV_BILLBOARD_FREEROTATION);
            mesh[i].SetBlendingMode(CONST_TV_BLENDINGMODE.TV_BLEND_ALPHA, -1);
            mesh[i].SetAlphaTest(true, 128, true, -1);
        }
    }

    //-----------
    // 表示
    //-----------
    public void showFire()
    {
        if (!flg) return;

        if (FRAME_MAX < frame++)
          flg = false;
        
        mesh[index].Render();

        if ( frame%2==0)
            index++;

        if (index == PICT_MAX)
            index = 0;
    }
}
//-----------------------
// 炎エフェクトクラス
//-----------------------
    public class Burn : IFire
{
    public const int PICT_MAX = 8;
    public const int RATE = 2;
    public const int FRAME_MAX = 1500;
    public bool flg = false;
    protected TVMesh[] mesh;
    protected int index, frame;

        //------------
        // 初期化
        //------------
    public Burn()
    {
        mesh = new TVMesh[PICT_MAX];
    }
    //-------------------
    // SMESHをコピー
    //-------------------
    public void init(int i, TVMesh mesh)
    {
        this.mesh[i] =mesh;

    }

    //-----------
    // 出現
    //-----------
    public void setFlame(D3DVECTOR pos)
    {
        flg = true;
            index= frame = 0;
        for (int i = 0; i < PICT_MAX; i++)
        {
                mesh[i].SetPosition(pos.x,pos.y,pos.z);
            mesh[i].SetBillboardType( CONST_TV_BILLBOARDTYPE.TV_BILLBOARD_FREEROTATION);
            mesh[i].SetBlendingMode( CONST_TV_BLENDINGMODE.TV_BLEND_ALPHA,-1);
            mesh[i].SetAlphaTest(true, 128, true, -1);
        }
    }

    //-----------
    // 表示
    //-----------
    public void showFire()
    {
        if (!flg) return;
	
        mesh[index].Render();

        if( frame++ %2==0 )
            index++;

        if (index == PICT_MAX)
            index = 0;

    }
}

}
