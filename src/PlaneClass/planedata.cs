/*
 * Holds one plane type's stats, gun mount offsets and engine settings for building planes. The
 * properties only read and write their private fields, with no checks.
 */
namespace PlaneClass {
	public sealed class PlaneData {
		private string name;
		private int armor;
		private int armorSmoke;
		private float speed;
		private float yokoSpeed;
		private float size;
		/// <summary>
		/// The x, y and z offset arrays hold three entries each, so HotoNum should stay at most 3.
		/// </summary>
		public float[] x = new float[3];
		public float[] y = new float[3];
		public float[] z = new float[3];
		private int hotoNum;
		private bool engine;
		private int engineModel;
		private float ex;

		public int zangaiModel0, zangaiModel1, zangaiModel2;

		public string Name {
			get { return name; }
			set { name = value; }
		}
		public int Armor {
			get { return armor; }
			set { armor = value; }
		}
		public int ArmorSmoke {
			get { return armorSmoke; }
			set { armorSmoke = value; }
		}
		public float Speed {
			get { return speed; }
			set { speed = value; }
		}
		public float YokoSpeed {
			get { return yokoSpeed; }
			set { yokoSpeed = value; }
		}
		public float Size {
			get { return size; }
			set { size = value; }
		}
		public bool Engine {
			get { return engine; }
			set { engine = value; }
		}
		public int EngineModel {
			get { return engineModel; }
			set { engineModel = value; }
		}
		public float Ex {
			get { return ex; }
			set { ex = value; }
		}
		/// <summary>
		/// This is the number of x, y and z offset entries that are in use.
		/// </summary>
		public int HotoNum {
			get { return hotoNum; }
			set { hotoNum = value; }
		}
	}
}
