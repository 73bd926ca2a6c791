using Xunit;

namespace Tests {
	public class TitleTests {
		[Fact]
		public void NewGameWithTypedNamesReachesTheTown () {
			using (Game game = new Game()) {
				game.NewGame("桃源郷", "服部", "権兵衛");
				Assert.Equal("桃源郷", game.Data.save_.strs[main.AppData.SAVES_NAME]);
				Assert.Equal("服部", game.Data.save_.strs[main.AppData.SAVES_FAMILY_NAME]);
			}
		}
	}
}
