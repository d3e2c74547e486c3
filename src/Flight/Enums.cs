/*
 * Integer constants that the game uses as array indexes, grouped by the array each group indexes.
 * Each value has to match the slot its item is loaded into, so renumbering one here without
 * changing the load order picks a different model, sound or track. EnumPlane runs from 0 to 11 and
 * BGM from 0 to 16 with no gaps, while SE begins at 10.
 */
namespace Flight
{
	/// <summary>
	/// model[] の添え字（"ModelN" の N）
	/// </summary>
	static class EnumPlane
	{
		/// <summary>
		/// The scoring tests pass these values as the enemy kind, so 0 and 1 give no points and
		/// BF110 (3) gives 100.
		/// </summary>
		public const int SPITFIRE = 0;
		public const int HURRICANE = 1;
		public const int BF109 = 2;
		public const int BF110 = 3;
		public const int JU87 = 4;
		public const int HE111 = 5;
		public const int JU88 = 6;
		public const int BF110_ENGINE = 7;
		public const int HE111_ENGINE = 8;
		public const int JU88_ENGINE = 9;
		public const int SPITFIRE_CZ = 10;
		public const int SPITFIRE_PO = 11;
	}

	/// <summary>
	/// プレイヤーが乗る機体（planeData の添え字）
	/// </summary>
	enum MODEL
	{
		MYPLANE
	}

	/// <summary>
	/// sound[] の添え字：効果音 se0～se9 の後の曲
	/// </summary>
	static class SE
	{
		public const int BGM = 10;
		public const int ADV1 = 11;
		public const int ADV2 = 12;
		public const int BOSS = 13;
	}

	/// <summary>
	/// bgm[] の添え字（読み込み順）
	/// </summary>
	static class BGM
	{
		public const int SYNWIND = 0;
		public const int SCADV = 1;
		public const int CBEAT = 2;
		public const int COSMICBATTLE = 3;
		public const int CRISIS = 4;
		public const int DIGIGUN = 5;
		public const int ENEMYRAID = 6;
		public const int ENMPLANT = 7;
		public const int FATEFUL = 8;
		public const int HEAVEN = 9;
		public const int METEOR = 10;
		public const int OPERATION = 11;
		public const int RAPIDFIRE = 12;
		public const int BATTLE2 = 13;
		public const int BATTLE3 = 14;
		public const int MEDLEY2 = 15;
		public const int THE_END = 16;
	}
}
