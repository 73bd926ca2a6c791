/*
 * Defines an event record, along with the shared parser that turns script text into rows of
 * integers and the string table that scripts index into. CheckTerm runs the event through AppData
 * once its terms pass.
 */
using java.lang;
using kairo.unity.util;

namespace data {
	// イベントデータ（ID・タイミング・発生条件・実行内容・フラグをタブ区切り）
	public class EventData : BaseData {
		// スクリプトの文字列引数の参照先（strtbl.txt）
		private static string[] strTable_ = new string[0];

		public int timing_;
		public int[][] termsScript_ = new int[0][];
		public int[][] execsScript_ = new int[0][];

		public EventData() {
		}
		public EventData(string line) {
			string[] param = StringUtil.Split(line, "\t");
			id_ = JInteger.ParseInt(param[0]);
			timing_ = JInteger.ParseInt(param[1]);
			termsScript_ = ReadScript(param[2]);
			execsScript_ = ReadScript(param[3]);
			flag_ = JInteger.ParseInt(param[4]);
		}
		public override int GetTiming() {
			return timing_;
		}
		/// <summary>
		/// The event is executed through AppData by its id only when the terms script passes.
		/// </summary>
		public override bool CheckTerm() {
			bool res = apdat_.CheckTermScript(termsScript_);
			if (res) {
				apdat_.ExecEvent(id_);
			}
			return res;
		}
		public override bool CheckNotFind() {
			// An event counts as not yet found while its count in AppData's eventNum_ is zero.
			return apdat_.eventNum_[id_] == 0;
		}
		// 命令は「;」、数値は「,」で区切る（例 "25,3;9,2"）。文字列の引数は文字列テーブルの番号で書く
		public static int[][] ReadScript(string src) {
			string[] cmds = StringUtil.Split(src, ";", true, true, false);
			int[][] script = new int[cmds.Length][];
			for (int i = 0; i < cmds.Length; i++) {
				string[] args = StringUtil.Split(cmds[i], ",");
				// Each command becomes an int row of its own length. For example, "25,3;9,2"
				// yields {{25,3},{9,2}}.
				script[i] = new int[args.Length];
				for (int j = 0; j < args.Length; j++) {
					script[i][j] = JInteger.ParseInt(args[j]);
				}
			}
			return script;
		}
		public static void LoadStringTable(string src) {
			// The whole table is replaced on each load.
			strTable_ = StringUtil.Split(src, "|");
		}
		public static string GetString(int index) {
			// Until LoadStringTable has run, the table is empty and any index is out of range.
			return strTable_[index];
		}
	}
}
