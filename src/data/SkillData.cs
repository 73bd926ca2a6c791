/*
 * Holds a skill row: its type and a list of integer values. The id is the row index.
 */
using main;
using java.lang;
using kairo.unity.util;

namespace data {
	// 技のデータ（種類 0攻撃 1防御）
	public class SkillData : BaseData {
		public int type_;
		public int[] data_;

		public SkillData(int i, string line) {
			string[] param = StringUtil.Split(line, "\t");
			id_ = i;
			type_ = JInteger.ParseInt(param[0]);
			data_ = AppData.GetIntArray(param[1]);
		}
	}
}
