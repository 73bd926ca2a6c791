/*
 * Keeps only the first column as the id.
 */
using java.lang;
using kairo.unity.util;

namespace data {
	// 合戦の舞台に置く物のデータ（先頭の列がID）
	public class StageObjectData : BaseData {
		public StageObjectData(string line) {
			id_ = JInteger.ParseInt(StringUtil.Split(line, "\t")[0]);
		}
	}
}
