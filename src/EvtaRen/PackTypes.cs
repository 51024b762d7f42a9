/*
 * Declares a recycle callback interface plus int-pair and error-flag structs.
 */
namespace EvtaRen {
	public interface IObjectRecycle {
		void OnObjectRecycle();
	}

	public struct KV {
		public int mKey;
		public int mValue;
	}

	public struct Nil {
		public bool mError;
	}
}
