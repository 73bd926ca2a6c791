/*
 * Wraps the native web view plugin as an object: Create returns null when the plugin reports
 * failure, and each instance method forwards to the static WebBoxPlugin, so every instance drives
 * the same native view.
 */
using UnityEngine;
using kairo.unity.ui;
using native;
using surface;

namespace main {
	public class WebBox {

		public WebBox () {
			WebBoxPlugin.Create();
		}

		/**
		 * ファクトリーメソッド
		 * インスタンス作成失敗時はnullを返す
		 */
		static public WebBox Create () {
			var ret = WebBoxPlugin.Create();
			if (!ret) {
				return null;
			}
			return new WebBox();
		}
		
		/**
		 * Webサイト表示エリアを指定ます
		 * @param x X座標
		 * @param y Y座標
		 * @param width 幅
		 * @param height 高さ
		 */
		public void SetViewRect (int x, int y, int width, int height) {
			SetViewRect(null, x, y, width, height);
		}
		/// <summary>
		/// Converts game coordinates, shifted by the Graphics origin when one is given, to screen
		/// pixels using a percentage scale ratio, adding 0.01 before truncation to absorb float
		/// error; e.g. x 10 at ratio 150 becomes GetX() + 15.
		/// </summary>
		public void SetViewRect (kairo.unity.ui.Graphics g, int x, int y, int width, int height) {
			if (g != null) {
				x += g.GetOriginX();
				y += g.GetOriginY();
			}
			var view = GameView.GetInstance();
			x = view.GetX() + (int)(x * (view.GetScaleRatio()) / 100f + 0.01f);
			y = view.GetY() + (int)(y * (view.GetScaleRatio()) / 100f + 0.01f);
			width = (int)(width * (view.GetScaleRatio()) / 100f + 0.01f);
			height = (int)(height * (view.GetScaleRatio()) / 100f + 0.01f);
			WebBoxPlugin.SetViewRect(x, y, width, height);
		}
		
		/**
		 * SetViewRectで指定したエリアにWebサイトを表示します
		 * @param url URL
		 */
		public void LoadUrl (string url) {
			WebBoxPlugin.LoadUrl(url);
		}

		/**
		 * 表示が不要になった場合に本メソッドにて解放して下さい。
		 */
		public void Dispose () {
			WebBoxPlugin.Dispose();
		}

		/**
		 * Webサイト表示エリアが、表示中かどうかを返します
		 * @return true:表示中／false:非表示
		 */
		public bool Visible () {
			return WebBoxPlugin.Visible();
		}

		/**
		 * Webサイト表示エリアを表示／非表示を切り替えます
		 * @param visible true:表示／false:非表示
		 */
		public void SetVisible (bool visible) {
			WebBoxPlugin.SetVisible(visible);
		}
	}
}
