/*
 * Keeps only the row index as its id; the line is not read.
 */
namespace data {
	// 合戦の舞台のデータ
	public class StageData : BaseData {
		public StageData(int i, string line) {
			id_ = i;
		}
	}
}
