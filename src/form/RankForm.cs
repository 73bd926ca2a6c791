/*
 * Draws a ranking screen from the system save, where each of the three rows pairs a long score
 * with a stored name looked up through the index pairs in SCORES. Init sets the back label, Update
 * pops the form on it, and Draw repaints the whole screen.
 */
using kairo.unity.ui;
using kairo.unity.util;
using main;

namespace form {
	/// <summary>The high scores kept in the system data, each with the village that made it; closed by its soft key or select.</summary>
	public class RankForm : MyFormBase {
		/// <summary>
		/// Titles line up with SCORES by index, so a new record needs an entry in both arrays.
		/// </summary>
		static readonly string[] TITLES = { "ハイスコア", "最高資金", "最高官位" };
		static readonly int[][] SCORES = {
			new int[] { AppData.SYSSAVEL_HIGHSCORE, AppData.SYSSAVES_HIGHSCORE_NAME },
			new int[] { AppData.SYSSAVEL_MONEY_HIGHSCORE, AppData.SYSSAVES_MONEY_HIGHSCORE_NAME },
			new int[] { AppData.SYSSAVEL_IMPERIAL_HIGHSCORE, AppData.SYSSAVES_IMPERIAL_HIGHSCORE_NAME },
		};

		public RankForm() : base(4) {
		}

		public override string ToString() {
			return "RankForm";
		}

		public override bool Init() {
			base.Init();
			SetSoftLabel(AppData.softLabels_[AppData.SOFT_NONE], AppData.softLabels_[AppData.SOFT_MODORU]);
			return true;
		}

		public override bool Update() {
			base.Update();
			if (apdat_.IsPushSoftLabel(AppData.SOFT_MODORU) || canvas_.CheckKeyPulse(1048576)) {
				return formMan_.Pop();
			}
			return true;
		}

		public override void Draw(Graphics g) {
			base.Draw(g);
			int width = view_.GetGameWidth();
			g.SetColor(250, 245, 230);
			g.FillRect(0, 0, width, view_.GetGameHeight());
			g.SetColor(125, 158, 116);
			g.DrawString("ランキング", width / 2, 16, 2);
			int y = 48;
			for (int i = 0; i < SCORES.Length; i++) {
				long score = apdat_.sysSave_.lngs[SCORES[i][0]];
				string name = apdat_.sysSave_.strs[SCORES[i][1]];
				g.SetColor(30, 30, 30);
				g.DrawString(TITLES[i], 16, y);
				g.DrawString(name == null || StringEx.Length(name) == 0 ? "------" : name, 24, y + 18);
				// Only row index 1 is formatted as yen; the others print the raw number.
				g.DrawString(i == 1 ? YEN(score) : "" + score, width - 16, y + 18, 4);
				// Rows are 56 apart from y = 48, so the third title sits at 160 and its name at
				// 178.
				y += 56;
			}
			surface.GameView.AddTouch(2);
		}
	}
}
