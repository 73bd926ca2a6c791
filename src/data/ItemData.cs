/*
 * Holds an item or equipment record parsed from a tab-separated row, together with its per-game
 * discovery state and stock. The constructor reads the columns by position and then calls NewGame
 * to set the starting state. CheckTerm and Find move the state forward and run the item's scripts.
 * Serialize and Deserialize save and restore only the state and the stock.
 */
using form;
using main;
using java.io;
using java.lang;
using kairo.unity.util;

namespace data {
	// 品物・装備のデータ
	public class ItemData : BaseData {
		public string name_;
		public int icon_;
		public int price_;
		// 種類 0品物 1武器 2頭 3体 4特殊 8宝石 9効果
		public int category_;
		public int[] equipStatus_;
		public int armsType_;
		public int targetReach_;
		public int[] equipImages_;
		// {1, キャラクター} はペット
		public int[] equipSpecial_;
		// 1人 2動物 4男性 8女性
		public int equipTerm_;
		private int symbol_;
		private int timing_;
		private int[][] termsScript_;
		public int[][] execsScript_;
		private int firstState_;
		private int firstStock_;
		// 状態 0未発見 1発見 3所有
		public int state_;
		public int stock_;

		public ItemData() {
		}
		public ItemData(int i, string line) {
			int cou = 0;
			string[] param = StringUtil.Split(line, "\t");
			id_ = i;
			name_ = param[cou++];
			icon_ = JInteger.ParseInt(param[cou++]);
			price_ = JInteger.ParseInt(param[cou++]);
			category_ = JInteger.ParseInt(param[cou++]);
			// The status array always has Character.STATUS_END slots. The listed values fill the
			// front and the rest stay 0; a list longer than STATUS_END does not fit the copy.
			equipStatus_ = new int[Character.STATUS_END];
			int[] status = AppData.GetIntArray(param[cou++]);
			JSystem.Arraycopy(status, 0, equipStatus_, 0, status.Length);
			armsType_ = JInteger.ParseInt(param[cou++]);
			targetReach_ = JInteger.ParseInt(param[cou++]);
			equipImages_ = AppData.GetIntArray(param[cou++]);
			equipSpecial_ = AppData.GetIntArray(param[cou++]);
			// An empty special column becomes {0,-1}, so code that reads equipSpecial_[1] always
			// finds a value.
			if (equipSpecial_.Length == 0) {
				equipSpecial_ = new int[] { 0, -1 };
			}
			equipTerm_ = JInteger.ParseInt(param[cou++]);
			symbol_ = JInteger.ParseInt(param[cou++]);
			timing_ = JInteger.ParseInt(param[cou++]);
			termsScript_ = EventData.ReadScript(param[cou++]);
			execsScript_ = EventData.ReadScript(param[cou++]);
			firstState_ = JInteger.ParseInt(param[cou++]);
			firstStock_ = JInteger.ParseInt(param[cou++]);
			flag_ = JInteger.ParseInt(param[cou++]);
			NewGame();
		}
		public void NewGame() {
			state_ = firstState_;
			stock_ = firstStock_;
		}
		public void Serialize(OutputStream os) {
			// The state is written as one signed byte and the stock as an int. The order must
			// match Deserialize.
			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteInt(os, stock_);
		}
		public void Deserialize(InputStream input) {
			state_ = StreamUtil.ReadByte(input);
			stock_ = StreamUtil.ReadInt(input);
		}
		public override int GetTiming() {
			return timing_;
		}
		public override bool CheckTerm() {
			bool res = apdat_.CheckTermScript(termsScript_);
			// When the terms pass, the item is marked found and a popup names it.
			if (res) {
				Find();
				apdat_.AddPopupMessage(0, MyFormBase.LT("新しい品物「<0>」が見つかった！", name_));
			}
			return res;
		}
		public override bool CheckNotFind() {
			return state_ == 0;
		}
		public void Find() {
			Find(false);
		}
		// get: 品物そのものを手に入れた（装備品は所有になる）
		public void Find(bool get) {
			// Getting an equipment item makes it owned (3) even if it was never found. Otherwise
			// only an unfound item (0) becomes found (1), and an owned item stays owned. The
			// item's scripts run on every call, even when the state does not change.
			if (get && CheckEquip()) {
				state_ = 3;
			} else if (state_ == 0) {
				state_ = 1;
			}
			apdat_.ExecuteScript(execsScript_, true, name_, null, 0);
		}
		public bool CheckEquip() {
			// Categories 1 through Character.EQUIP_END count as equipment.
			return 1 <= category_ && category_ <= Character.EQUIP_END;
		}
		public int GetEquipPosition() {
			// The equipment slot is the category minus one, so a weapon (category 1) uses slot 0.
			return category_ - 1;
		}
		public int GetSymbolSeb() {
			return symbol_;
		}
	}
}
