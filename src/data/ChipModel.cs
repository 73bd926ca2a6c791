/*
 * Holds one building or ground model, parsed from a tab-separated row, along with its per-game
 * progress. The constructor reads the columns in a fixed order and builds tables for each frame
 * from them. NewGame resets the progress, and Serialize and Deserialize write and read it in the
 * same order. The remaining methods answer questions about size under rotation, slopes, sprites
 * and discovery. CheckTerm unlocks the model once its terms script passes.
 */
using form;
using main;
using java.io;
using java.lang;
using kairo.unity.ui;
using kairo.unity.util;

namespace data {
	// 建築物・地面のモデル
	public class ChipModel : BaseData {
		// 種類 0地面 1家 3露店 4門 5商店 6工房 7名所 8伐採 9採掘 10宝箱
		public int type_;
		public string name_;
		// resChip_[seb_ / 1000].seb[seb_ % 1000]
		public int seb_;
		public int height_;
		private int sizeWidth_;
		public int sizeHeight_;
		public int price_;
		// 撤去費（-1 は撤去できない）
		public int removal_;
		public int upkeep_;
		public int buildWait_;
		public int capacity_;
		public int stockShow_;
		// 伐採・採掘は {品物, 時間}
		public int[] data_;
		public int[] productItems_;
		public int execItem_;
		public int execItemNum_;
		public int[][] execScript_;
		public int[] buildGrounds_;
		// {向き, フレーム}
		public int[][] rotate_;
		// フレームごとの斜面番号（-1 は平地）
		private int[] slopes_;
		// [フレーム][] = {レイヤー, 深度}
		public int[][][] depthLayers_;
		public bool[] spaceTable_;
		private int firstHaveNum_;
		private int firstState_;
		private int timing_;
		private int[][] termsScript_;
		public int state_;
		public bool new_;
		public int haveNum_;
		public int buildCount_;

		public ChipModel() {
		}
		public ChipModel(int i, string line) {
			int cou = 0;
			string[] param = StringUtil.Split(line, "\t");
			id_ = JInteger.ParseInt(param[cou++]);
			type_ = JInteger.ParseInt(param[cou++]);
			name_ = param[cou++];
			seb_ = JInteger.ParseInt(param[cou++]);
			height_ = JInteger.ParseInt(param[cou++]);
			int[] size = AppData.GetIntArray(param[cou++]);
			sizeWidth_ = size[0];
			sizeHeight_ = size[1];
			price_ = JInteger.ParseInt(param[cou++]);
			removal_ = JInteger.ParseInt(param[cou++]);
			upkeep_ = JInteger.ParseInt(param[cou++]);
			buildWait_ = JInteger.ParseInt(param[cou++]);
			capacity_ = JInteger.ParseInt(param[cou++]);
			stockShow_ = JInteger.ParseInt(param[cou++]);
			data_ = AppData.GetIntArray(param[cou++]);
			productItems_ = AppData.GetIntArray(param[cou++]);
			execItem_ = JInteger.ParseInt(param[cou++]);
			execItemNum_ = JInteger.ParseInt(param[cou++]);
			execScript_ = EventData.ReadScript(param[cou++]);
			buildGrounds_ = AppData.GetIntArray(param[cou++]);
			rotate_ = AppData.GetInt2Array(param[cou++]);
			// With an empty rotation column, the model gets a single entry for direction 0 at
			// frame 0, so CheckRotate is false and GetRotateDirect returns 0.
			if (rotate_.Length == 0) {
				rotate_ = new int[][] { new int[] { 0, 0 } };
			}
			slopes_ = AppData.GetIntArray(param[cou++]);
			// The frame count is the larger of the slope count and the highest rotation frame plus
			// one. For example, two slopes and rotations {{0,0},{1,3}} give 4 frames.
			int frames = slopes_.Length;
			for (int j = 0; j < rotate_.Length; j++) {
				frames = System.Math.Max(frames, rotate_[j][1] + 1);
			}
			string[] layers = StringUtil.Split(param[cou++], "|", true, true, false);
			// There is one layer list per frame, or more if the column has extra entries. Frames
			// with no entry get {{-1,0}}. With 4 frames and 2 layer entries, frames 2 and 3 get
			// that default.
			depthLayers_ = new int[System.Math.Max(frames, layers.Length)][][];
			for (int j = 0; j < depthLayers_.Length; j++) {
				depthLayers_[j] = (j < layers.Length) ? AppData.GetInt2Array(layers[j]) : new int[][] { new int[] { -1, 0 } };
			}
			int[] space = AppData.GetIntArray(param[cou++]);
			// An empty space column leaves spaceTable_ null rather than an empty array.
			if (space.Length > 0) {
				spaceTable_ = new bool[space.Length];
				for (int j = 0; j < space.Length; j++) {
					spaceTable_[j] = space[j] != 0;
				}
			}
			firstHaveNum_ = JInteger.ParseInt(param[cou++]);
			firstState_ = JInteger.ParseInt(param[cou++]);
			timing_ = JInteger.ParseInt(param[cou++]);
			termsScript_ = EventData.ReadScript(param[cou++]);
			flag_ = JInteger.ParseInt(param[cou++]);
			NewGame();
		}
		public void NewGame() {
			state_ = firstState_;
			new_ = false;
			haveNum_ = firstHaveNum_;
			buildCount_ = 0;
		}
		public void Serialize(OutputStream os) {
			// state_ is stored as a single signed byte, so only values from -128 to 127 come back
			// unchanged. The field order must match Deserialize.
			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteBoolean(os, new_);
			StreamUtil.WriteInt(os, haveNum_);
			StreamUtil.WriteInt(os, buildCount_);
		}
		public void Deserialize(InputStream input) {
			state_ = StreamUtil.ReadByte(input);
			new_ = StreamUtil.ReadBoolean(input);
			haveNum_ = StreamUtil.ReadInt(input);
			buildCount_ = StreamUtil.ReadInt(input);
		}
		public void ChangeState(int state) {
			state_ = state;
			// Reaching state 1 marks the model as new.
			if (state == 1) {
				new_ = true;
			}
		}
		public override int GetTiming() {
			return timing_;
		}
		public override bool CheckTerm() {
			// When the terms pass, the model moves to state 1 and a popup names it. When they
			// fail, nothing changes.
			bool res = apdat_.CheckTermScript(termsScript_);
			if (res) {
				ChangeState(1);
				apdat_.AddPopupMessage(0, MyFormBase.LT("「<0>」が建てられるようになった！", name_));
			}
			return res;
		}
		public override bool CheckNotFind() {
			return state_ == 0;
		}
		public bool CheckRotate() {
			return rotate_.Length > 1;
		}
		public bool CheckDestruction() {
			return removal_ >= 0;
		}
		public int GetRotateDirect(int frame) {
			// Returns the direction of the first rotation entry whose frame matches, or 0 when
			// none does.
			for (int i = 0; i < rotate_.Length; i++) {
				if (rotate_[i][1] == frame) {
					return rotate_[i][0];
				}
			}
			return 0;
		}
		public int GetWidthNum(int frame) {
			// Odd directions swap the footprint. For example, size {2,3} viewed at a frame with
			// direction 1 is 3 wide and 2 high.
			return (GetRotateDirect(frame) % 2 == 0) ? sizeWidth_ : sizeHeight_;
		}
		public int GetHeightNum(int frame) {
			return (GetRotateDirect(frame) % 2 == 0) ? sizeHeight_ : sizeWidth_;
		}
		public int GetSlopeIndex(int frame) {
			return (frame < slopes_.Length) ? slopes_[frame] : -1;
		}
		public int GetSlopeFrame(int slopeIndex) {
			// A model with no slope list counts as flat at frame 0. It answers 0 for slope -1 and
			// -1 for any other slope.
			if (slopes_.Length == 0) {
				return (slopeIndex == -1) ? 0 : -1;
			}
			return AppData.Search(slopes_, slopeIndex);
		}
		public Seb GetSeb() {
			// seb_ packs the resource and the sprite. For example, 2015 selects
			// resChip_[2].seb[15].
			return apdat_.resChip_[seb_ / 1000].seb[seb_ % 1000];
		}
		public int GetLoggingTime() {
			// Logging and mining both read the time from the second value of data_.
			return data_[1];
		}
		public int GetMiningTime() {
			return data_[1];
		}
	}
}
