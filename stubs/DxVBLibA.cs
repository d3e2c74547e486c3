// Stand-in for DirectX's DxVBLibA type library, which can't be had here: the one vector type
// that the game uses.
namespace DxVBLibA
{
	public struct D3DVECTOR
	{
		public float x, y, z;
	}
}
