/*
 * Holds one imperial court rank row: the level, the bonus item or money paid with its amount, and
 * the strength of the court's army.
 */
using java.lang;
using kairo.unity.util;

namespace data {
	// 朝廷の段位ごとのデータ
	public class ImperialData : BaseData {
		public int level_;
		// -1 はお金（bonusItemNum_ が金額）
		public int bonusItem_;
		public int bonusItemNum_;
		// 朝廷軍の兵力
		public int power_;

		public ImperialData(int i, string line) {
			string[] param = StringUtil.Split(line, "\t");
			// The id is the row index. The four columns are read in order.
			id_ = i;
			level_ = JInteger.ParseInt(param[0]);
			bonusItem_ = JInteger.ParseInt(param[1]);
			bonusItemNum_ = JInteger.ParseInt(param[2]);
			power_ = JInteger.ParseInt(param[3]);
		}
	}
}
