/*
 * Drives a fresh Game through each platform bridge and checks what the recording types saw: the
 * web box's rectangle, URL and lifetime, the app plugin's init, finish and utility calls,
 * page-view tracking, text entry and sound. Nothing here calls a plugin directly except the
 * AppPlugin calls; the rest goes through the game's own wrappers and the Runner's frames.
 */
using System.Linq;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using Xunit;

namespace Tests {
	public class PluginTests {
		[Fact]
		public void WebBoxReachesThePluginWithTheRectScaledForTheView () {
			using (Game game = new Game()) {
				game.ToTitle();
				WebBox box = WebBox.Create();
				Assert.NotNull(box);
				box.SetViewRect(10, 20, 100, 50);
				Assert.Equal(new[] { 10, 20, 100, 50 }, plugin.WebBox.Rect);
				Graphics g = Canvas.GetInstance().GetGraphics();
				g.SetOrigin(4, 6);
				// The Graphics overload adds that Graphics' origin to x and y and leaves the size
				// alone: 10+4=14, 20+6=26, and 100 by 50 stays.
				box.SetViewRect(g, 10, 20, 100, 50);
				// The canvas Graphics is shared, so the origin is put back before anything else
				// draws with it.
				g.SetOrigin(0, 0);
				Assert.Equal(new[] { 14, 26, 100, 50 }, plugin.WebBox.Rect);
				box.LoadUrl("https://example.com/news");
				Assert.Equal("https://example.com/news", plugin.WebBox.Url);
				box.SetVisible(true);
				Assert.True(box.Visible());
				box.Dispose();
				Assert.False(plugin.WebBox.Created);
				Assert.False(box.Visible());
			}
		}

		[Fact]
		public void AppPluginInitsAtStartFinishesAtEndAndAnswersUnpaid () {
			using (Game game = new Game()) {
				// Init has already run by the time the constructor returns: the current language,
				// true and an empty string. Finish is held back until the Runner ends.
				Assert.Equal(new object[] { Language.Get(), true, "" }, plugin.Config.InitArgs);
				Assert.False(plugin.Config.Finished);
				// Cleared so that Single() below sees only this one call.
				plugin.Utility.PurchaseLogRequests.Clear();
				Assert.Equal(0, native.AppPlugin.ShowPurchaseLog("購入履歴", 3, "履歴なし", true));
				Assert.Equal(new object[] { "購入履歴", 3, "履歴なし", true }, plugin.Utility.PurchaseLogRequests.Single());
				native.AppPlugin.LaunchMailer("お問い合わせ", "本文");
				Assert.Equal("お問い合わせ", plugin.Utility.MailSubject);
				Assert.Equal("本文", plugin.Utility.MailText);
				game.Runner.End();
				Assert.True(plugin.Config.Finished);
			}
		}

		[Fact]
		public void PageViewJoinsItsPartsAndIsDispatchedOnSuspend () {
			using (Game game = new Game()) {
				// With false as the first argument, the three parts are joined with '/' and paired
				// with the tracker id.
				analytics.AnalyticsTracker.TrackPageView(false, "title", "slot", "new");
				var views = kairo.unity.analytics.AnalyticsTracker.PageViews;
				// Only the last entry is checked, since starting the game can record views of its
				// own.
				Assert.Equal(("UA-00000000-0", "title/slot/new"), views[views.Count - 1]);
				game.Runner.App.Suspend();
				// After the suspend, the dispatched count equals the number recorded, so every
				// queued view goes out.
				Assert.Equal(views.Count, kairo.unity.analytics.AnalyticsTracker.Dispatched);
			}
		}

		[Fact]
		public void TextEntryAnswersTheTypedTextCutToItsLength () {
			using (Game game = new Game()) {
				Canvas canvas = Canvas.GetInstance();
				// QueueText sets what the next text entry answers. Here 15 characters go in and
				// the first 14 come back, because no length is given.
				kfw.panel.MainPanel.QueueText("あいうえおかきくけこさしすせそ");
				Assert.Equal("あいうえおかきくけこさしすせ", new panel.MainPanel("名前", "権兵衛").Show(canvas));
				// With nothing queued, Show answers the default text it was built with.
				Assert.Equal("権兵衛", new panel.MainPanel("名前", "権兵衛").Show(canvas));
				kfw.panel.MainPanel.QueueText("桃源郷の里");
				string got = null;
				// The callback form with length 3 cuts the five queued characters to their first
				// three.
				new panel.MainPanel("里", "", 3).Show(canvas, t => got = t);
				Assert.Equal("桃源郷", got);
			}
		}

		[Fact]
		public void SoundPlaysAtTheSystemVolumesAndMusicComesBack21UpdatesAfterTheJingle () {
			using (Game game = new Game()) {
				game.ToTitle();
				SoundPlayer player = SoundPlayer.GetInstance();
				// Saved levels are scaled by 51; for example, a level of 2 plays at 102.
				int music = game.Data.sysSave_.ints[AppData.SYSSAVEI_BGM_LEVEL] * 51;
				int se = game.Data.sysSave_.ints[AppData.SYSSAVEI_SE_LEVEL] * 51;
				// Each played entry is (sound, channel, volume). The title music is on channel 0,
				// and sound effects and jingles are on channel 1.
				Assert.Contains((AppData.RESSOUND_SND_TITLE, 0, music), player.Played);
				game.Data.PlaySe(AppData.RESSOUND_SND_SE01);
				// PlaySe only queues the request. The player sees it on the next frame.
				game.Runner.Frame();
				Assert.Equal((AppData.RESSOUND_SND_SE01, 1, se), player.Played.Last());
				game.Data.PlayJingle(AppData.RESSOUND_SND_WIN);
				game.Runner.Frame();
				Assert.Equal((AppData.RESSOUND_SND_WIN, 1, se), player.Played.Last());
				// While the jingle plays, the music channel is held at volume 0.
				Assert.Equal(0, player.Volume[0]);
				// From state 3 the jingle keeps the music silent for 20 more frames; on the 21st
				// the music volume returns and the jingle is cleared.
				game.Until(() => Main.GetJingle().GetState() == 3);
				game.Runner.Frames(20);
				Assert.Equal(0, player.Volume[0]);
				game.Runner.Frame();
				Assert.Equal(music, player.Volume[0]);
				Assert.Null(Main.GetJingle());
			}
		}

		[Fact]
		public void SeFinalPlaysOnlyTheLatestRequestAndDropsARepeatWithin150ms () {
			using (Game game = new Game()) {
				game.ToTitle();
				SoundPlayer player = SoundPlayer.GetInstance();
				int n = player.Played.Count;
				// Two requests in one frame: only the later one reaches the player.
				game.Data.PlaySe(AppData.RESSOUND_SND_DAMAGE);
				game.Data.PlaySe(AppData.RESSOUND_SND_ARROW);
				game.Runner.Frame();
				// The same sound asked for one frame later is dropped as a repeat, so the played
				// list gains a single entry in all.
				game.Data.PlaySe(AppData.RESSOUND_SND_ARROW);
				game.Runner.Frame();
				Assert.Equal(new[] { AppData.RESSOUND_SND_ARROW }, player.Played.Skip(n).Select(p => p.sound));
			}
		}
	}
}
