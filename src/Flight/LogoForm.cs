using System.Windows.Forms;

namespace Flight
{
	/// <summary>
	/// ロゴ画面：MainForm_Load が読み込みの間だけ表示する
	/// </summary>
	public class LogoForm : Form
	{
	}
}
