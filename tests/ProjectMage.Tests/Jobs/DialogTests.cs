using System.Linq;
using Bestiary.monsters;
using LootHero.loot;
using ProjectMage.character;
using Xunit;
using K = Common.Keys;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// Talking with the camp's elder (screens 7 and 6).
	/// </summary>
	[Collection("Game")]
	public class DialogTests : System.IDisposable
	{
		public void Dispose()
		{
			Camp.Leave();
		}

		[Fact]
		public void TheElderSetsAFlagThenAsksForAPearlOnlyTakenWhenHeld()
		{
			ProjectMage.player.Player p = Camp.Enter();
			Character elder = GameRun.Do(() => CharMgr.character.First(ch => ch.exists && ch.monsterIdx > -1 && MonsterCatalog.monsterDef[ch.monsterIdx].name == "elder"));
			GameRun.Do(() =>
			{
				p.equipment.invItem.RemoveAll(i => LootCatalog.lootDef[i.lootIdx].name == "black_pearl");
				p.flags.flags.Remove("elder_met");
				// What the use key does beside him.
				p.dialog.Activate(elder);
			});
			GameRun.Frames(0.5);
			// Three lines (a press shows a line whole, the next goes on), then the flag is set
			// and the talk ends.
			for (int i = 0; i < 8 && GameRun.Do(() => p.dialog.active); i++)
			{
				KeyInput.Press(K.Space);
			}
			GameRun.Do(() =>
			{
				Assert.False(p.dialog.active);
				Assert.True(p.flags.HasFlag("elder_met"));
			});
			// Again: the precheck on the flag leads to the offer; without a pearl it is refused.
			GameRun.Do(() => p.dialog.Activate(elder));
			GameRun.Frames(0.5);
			KeyInput.Press(K.Space);
			Assert.True(GameRun.Do(() => p.menu.GetLevelByScreen(6).IsActive()));
			KeyInput.Press(K.Space);
			Assert.True(GameRun.Do(() => p.dialog.active && p.menu.GetLevelByScreen(6).IsActive()));
			GameRun.Do(() => p.AddItem("black_pearl", 1));
			KeyInput.Press(K.Space);
			Assert.Equal(0, GameRun.Do(() => p.equipment.GetItemCount("black_pearl")));
		}
	}
}
