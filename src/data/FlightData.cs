/*
 * Keeps only the row index as its id; the text of the line is not read.
 */
namespace data {
	// 飛び道具のデータ
	public class FlightData : BaseData {
		public FlightData(int i, string line) {
			id_ = i;
		}
	}
}
