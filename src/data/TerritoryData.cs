/*
 * Holds a village territory parsed from a tab-separated row: its price, lord and ruler, its center
 * and rectangle of cells, and its scripts. The constructor also builds the list of cells along the
 * rectangle's border. The map registers chips into mapchips_. The state and capture flag are the
 * per-game values that NewGame resets and that Serialize and Deserialize carry.
 */
using main;
using java.io;
using java.lang;
using java.util;
using kairo.unity.util;

namespace data {
	// 村の領地のデータ
	public class TerritoryData : BaseData {
		public string name_;
		public int price_;
		public int lord_;
		public int ruler_;
		// マスの座標 {x, y}
		public int[] center_;
		// マスの範囲 {左, 上, 右, 下}（右・下を含む）
		public int[] rect_;
		// 境界のマス {x, y, 外に接する辺（1左 2上 4右 8下）}
		public int[][] outlines_;
		public int[][] execsScript_;
		// 領地のマップチップ（マップが登録する）
		public Vector mapchips_ = new Vector();
		private int firstState_;
		// 状態 0非表示 1計画中（購入できる） 2所有
		public int state_;
		public bool capture_;

		public TerritoryData(string line) {
			int cou = 0;
			string[] param = StringUtil.Split(line, "\t");
			id_ = JInteger.ParseInt(param[cou++]);
			name_ = param[cou++];
			price_ = JInteger.ParseInt(param[cou++]);
			lord_ = JInteger.ParseInt(param[cou++]);
			ruler_ = JInteger.ParseInt(param[cou++]);
			center_ = AppData.GetIntArray(param[cou++]);
			rect_ = AppData.GetIntArray(param[cou++]);
			firstState_ = JInteger.ParseInt(param[cou++]);
			execsScript_ = EventData.ReadScript(param[cou++]);
			flag_ = JInteger.ParseInt(param[cou++]);
			Vector vec = new Vector();
			for (int y = rect_[1]; y <= rect_[3]; y++) {
				for (int x = rect_[0]; x <= rect_[2]; x++) {
					// Each border cell records which outer sides it touches. For rectangle
					// {2,3,4,5}, cell (2,3) gets 1|2 = 3, cell (4,4) gets 4, and cell (3,4) is
					// inside and skipped. In a one-column rectangle, every cell has both the left
					// and right bits.
					int edge = (x == rect_[0] ? 1 : 0) | (y == rect_[1] ? 2 : 0) | (x == rect_[2] ? 4 : 0) | (y == rect_[3] ? 8 : 0);
					if (edge != 0) {
						vec.AddElement(new int[] { x, y, edge });
					}
				}
			}
			outlines_ = new int[vec.Size()][];
			for (int i = 0; i < outlines_.Length; i++) {
				outlines_[i] = (int[])vec.ElementAt(i);
			}
			NewGame();
		}
		public void NewGame() {
			state_ = firstState_;
			capture_ = false;
		}
		public void Serialize(OutputStream os) {
			// The state is saved as a signed byte, followed by the capture flag, in the same order
			// Deserialize reads them.
			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteBoolean(os, capture_);
		}
		public void Deserialize(InputStream input) {
			state_ = StreamUtil.ReadByte(input);
			capture_ = StreamUtil.ReadBoolean(input);
		}
		public void ChangeState(int state) {
			state_ = state;
		}
		public bool CheckVisible() {
			return state_ != 0;
		}
	}
}
