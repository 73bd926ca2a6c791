/*
 * Base for the loaded data records: an id, a bit-flag word tested by Check, and hooks for
 * discovery timing and terms that subclasses override.
 */
using main;

namespace data {
	// 各データの基底（ID・フラグと発見条件の検査）
	public class BaseData {
		public static AppData apdat_;
		public int id_;
		public int flag_;

		public BaseData() {
			// Each construction stores the AppData singleton in the shared static field, so every
			// subclass's script checks can use it.
			apdat_ = AppData.GetInstance();
		}
		public bool Check(int flag) {
			return (flag_ & flag) != 0;
		}
		public virtual int GetTiming() { return 0; }
		public virtual bool CheckTerm() { return false; }
		public virtual bool CheckNotFind() { return false; }
	}
}
