/*
 * Holds a force on the world map, parsed from a tab-separated row. It also tracks the force's
 * state and total strength, and splits that strength among the four soldier types. NewGame,
 * Deserialize and ResetImperialCorps all finish by calling UpdateSoldierRatio, so the per-type
 * strengths match power_. UpdatePower rescales the total but does not split it. The general's lord
 * takes its type strengths from the save data instead.
 */
using main;
using java.io;
using java.lang;
using kairo.unity.util;

namespace data {
	// 全国地図の勢力のデータ
	public class LordData : BaseData {
		// 状態
		public const int ST_HIDDEN = 0;  // 隠れている
		public const int ST_HIDDEN_CONNECT = 1;  // 街道でつながり敵対
		public const int ST_ALIVE = 2;  // 攻略・協力
		// 種類 0村の地主 1大名 2豪族 3朝廷 4出没 5決戦
		public const int IV_LORD = 1;
		public const int IV_SIDE = 2;

		public static readonly string[] SOLDIERTYPENAMES = { "刀隊", "弓隊", "鉄砲隊", "騎馬隊" };

		public int type_;
		public string name_;
		public string fname_;
		private int[] firstPosition_;
		public int[] position_;
		public int kamon_;
		public int flagNo_;
		private int worldChip_;
		private int basePower_;
		// 兵種ごとの比率
		private int[] soldiers_;
		// 兵種ごとの兵士のシリーズ（-1 なし）
		public int[] soldiersChara_;
		// {品物（-1 はお金）, 個数・金額}
		public int[][] winItems_;
		private int[][] winScript_;
		public int[] lordlessChara_;
		public int customer_;
		public int talker_;
		public bool autoConnect_;
		private int marchTime_;
		private int reward_;
		private int firstState_;
		public int state_;
		private int power_;
		private int[] soldierPower_ = new int[4];

		public LordData(int i, string line) {
			int cou = 0;
			string[] param = StringUtil.Split(line, "\t");
			id_ = i;
			type_ = JInteger.ParseInt(param[cou++]);
			name_ = param[cou++];
			fname_ = param[cou++];
			firstPosition_ = AppData.GetIntArray(param[cou++]);
			kamon_ = JInteger.ParseInt(param[cou++]);
			flagNo_ = JInteger.ParseInt(param[cou++]);
			worldChip_ = JInteger.ParseInt(param[cou++]);
			basePower_ = JInteger.ParseInt(param[cou++]);
			soldiers_ = AppData.GetIntArray(param[cou++]);
			soldiersChara_ = AppData.GetIntArray(param[cou++]);
			winItems_ = AppData.GetInt2Array(param[cou++]);
			winScript_ = EventData.ReadScript(param[cou++]);
			lordlessChara_ = AppData.GetIntArray(param[cou++]);
			customer_ = JInteger.ParseInt(param[cou++]);
			talker_ = JInteger.ParseInt(param[cou++]);
			autoConnect_ = JInteger.ParseInt(param[cou++]) != 0;
			marchTime_ = JInteger.ParseInt(param[cou++]);
			reward_ = JInteger.ParseInt(param[cou++]);
			firstState_ = JInteger.ParseInt(param[cou++]);
			flag_ = JInteger.ParseInt(param[cou++]);
			NewGame();
		}
		// 全国地図を作る前に呼ぶ（地図の拡張で位置がずれるため）
		public void NewGame() {
			state_ = firstState_;
			// The position is a fresh copy, so later changes to position_ leave the starting
			// position intact for the next NewGame.
			position_ = AppData.ArrayCopy(firstPosition_);
			power_ = basePower_;
			UpdateSoldierRatio();
		}
		public void Serialize(OutputStream os) {
			// Only the state (as a signed byte) and the total strength are saved.
			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteInt(os, power_);
		}
		public void Deserialize(InputStream input) {
			// NewGame runs first to reset the fields that are not saved, such as the position. The
			// saved values then overwrite it.
			NewGame();
			state_ = StreamUtil.ReadByte(input);
			power_ = StreamUtil.ReadInt(input);
			UpdateSoldierRatio();
		}
		public void ChangeState(int state) {
			state_ = state;
		}
		public int GetWorldChip() {
			return worldChip_;
		}
		public int[] GetAppearPosition() {
			return position_;
		}
		public int GetMarchTime() {
			return marchTime_;
		}
		public int GetRewardMoney() {
			return reward_;
		}
		public int[][] GetWinScript() {
			return winScript_;
		}
		// 宝箱で手に入るもの（お金と個数のある品物）。ほかは発見になる
		public bool CheckGetWinItem(int i) {
			return winItems_[i][0] == -1 || winItems_[i][1] > 0;
		}
		public int GetSoldierPowerMax(int i) {
			if (this == apdat_.lordGeneral_) {
				// For the general, the strength for type i comes from the save data, counted from
				// SAVEI_CORPS_SWORD.
				return apdat_.save_.ints[AppData.SAVEI_CORPS_SWORD + i];
			}
			return soldierPower_[i];
		}
		// 攻略した大名の数だけ強くなる
		public void UpdatePower() {
			if (state_ != ST_ALIVE) {
				// Applies only to lords not in ST_ALIVE. For example, a base of 300 with 5
				// conquests gives 300 × 15 / 10 = 450. soldierPower_ keeps its old split until
				// UpdateSoldierRatio runs.
				power_ = basePower_ * (10 + apdat_.GetConquestTotal()) / 10;
			}
		}
		public void UpdateSoldierRatio() {
			int total = 0;
			for (int i = 0; i < soldiers_.Length; i++) {
				total += soldiers_[i];
			}
			for (int i = 0; i < soldierPower_.Length; i++) {
				// Each type gets its share of power_ by ratio, rounded down. For example, power
				// 450 with ratios {2,1} gives {300,150,0,0}. Types beyond the ratio list, or a
				// zero total, get 0.
				soldierPower_[i] = (total == 0 || i >= soldiers_.Length) ? 0 : power_ * soldiers_[i] / total;
			}
		}
		public void ResetImperialCorps() {
			ImperialData imperial = apdat_.SearchImperial();
			// With no matching imperial rank, the current power is kept. It is still split again.
			if (imperial != null) {
				power_ = imperial.power_;
			}
			UpdateSoldierRatio();
		}
	}
}
