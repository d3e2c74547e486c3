/*
 * Declares one method contract, showFire, for types that display fire.
 */
namespace BaseData {
	interface IFire {
		void showFire();
	}
}
