/*
 * A full-screen black page that wraps an exception's text to the screen width and draws it from
 * line top_ down. Update moves top_ with two repeated keys and pops the form on a pulse key.
 */
using System;
using kairo.unity.util;
using kairo.unity.ui;

namespace form {
	/// <summary>Shows an exception's text (asked for by holding # at an error); up and down scroll, select closes.</summary>
	public class SpForm : MyFormBase {
		Exception e_;
		int top_;

		public SpForm(Exception e) : base(6) {
			e_ = e;
		}

		public override string ToString() {
			return "SpForm";
		}

		public override bool Update() {
			base.Update();
			if (canvas_.CheckKeyRepeat(131072)) {
				top_ = Math.Max(top_ - 1, 0);
			}
			if (canvas_.CheckKeyRepeat(524288)) {
				top_++;
			}
			if (canvas_.CheckKeyPulse(1048576)) {
				return formMan_.Pop();
			}
			return true;
		}

		public override void Draw(Graphics g) {
			base.Draw(g);
			g.SetColor(0, 0, 0);
			g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
			Font font = g.GetFont(null);
			string[] lines = TextLayout.Wrap(font, ("" + e_).Replace("\r", ""), view_.GetGameWidth() - 4);
			// Update raises top_ without bound. Here, once the wrapped line count is known, top_
			// is held to the last line: with 5 lines a top_ of 9 becomes 4, and with no lines it
			// becomes 0.
			top_ = Math.Min(top_, Math.Max(lines.Length - 1, 0));
			g.SetColor(255, 255, 255);
			int y = 2;
			for (int i = top_; i < lines.Length && y < view_.GetGameHeight(); i++) {
				g.DrawString(lines[i], 2, y);
				y += font.GetHeight() + 2;
			}
		}
	}
}
