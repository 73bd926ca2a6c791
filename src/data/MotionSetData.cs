/*
 * Holds a motion set: for each of five motion types, a normal and a drawn-blade motion. Blank or
 * missing columns are filled by reusing other entries.
 */
using java.lang;
using kairo.unity.util;

namespace data {
	// 動作のセット（ID, フラグ 1ループ, 動作の種類0の通常・抜刀, 種類1の通常・抜刀, …）
	public class MotionSetData : BaseData {
		private const int TYPE_END = 5;
		// [動作の種類][抜刀]
		public MotionData[][] motions_;

		public MotionSetData(string line) {
			string[] param = StringUtil.Split(line, "\t");
			id_ = JInteger.ParseInt(param[0]);
			flag_ = JInteger.ParseInt(param[1]);
			motions_ = new MotionData[TYPE_END][];
			for (int i = 0; i < TYPE_END; i++) {
				motions_[i] = new MotionData[2];
				for (int j = 0; j < 2; j++) {
					// Columns pair up after the id and flag. For example, the drawn version of
					// type 1 is column 2 + 2 + 1 = 5.
					int col = 2 + i * 2 + j;
					if (col < param.Length && param[col].Length > 0) {
						motions_[i][j] = new MotionData(param[col]);
					} else {
						// A missing drawn motion reuses the same type's normal motion. A missing
						// normal motion reuses type 0's normal motion.
						motions_[i][j] = (j == 1) ? motions_[i][0] : motions_[0][0];
					}
				}
			}
		}
		// 動作のデータにゲームごとの状態はない
		public void NewGame() {
		}
	}
}
