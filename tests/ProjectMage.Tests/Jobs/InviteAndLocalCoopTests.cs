using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Common;
using Common.gamestate;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.player;
using ProjectMage.storage;
using Xunit;
using static ProjectMage.Tests.Jobs.UserKeys;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// A friend's invite through the Steam stand-in's lobby, and a second pad joining on the title
	/// into local co-op.
	/// </summary>
	[Collection("Game")]
	public class InviteAndLocalCoopTests : IDisposable
	{
		/// <summary>
		/// The pad at index 1 as the platform hands it on; the keyboard and the other pads stay
		/// with the input it wraps (UserKeys).
		/// </summary>
		class SecondPad : IInput
		{
			public readonly IInput wrapped;
			public GamePadState state = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(), new GamePadDPad());

			public SecondPad(IInput wrapped) { this.wrapped = wrapped; }

			public KeyboardState GetKeyboardState() { return wrapped.GetKeyboardState(); }
			public MouseState GetMouseState() { return wrapped.GetMouseState(); }
			public GamePadState GetGamePadState(int index, GamePadDeadZone deadZone) { return index == 1 ? state : wrapped.GetGamePadState(index, deadZone); }
			public void SetVibration(int index, float leftMotor, float rightMotor) { wrapped.SetVibration(index, leftMotor, rightMotor); }
		}

		SecondPad pad;
		string lobbyFile;

		static void Hold(SecondPad pad, Buttons buttons, bool dpadDown = false)
		{
			GameRun.Do(() => pad.state = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(buttons), new GamePadDPad(ButtonState.Released, dpadDown ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released)));
		}

		static bool PressPadUntil(SecondPad pad, Buttons buttons, bool dpadDown, Func<bool> condition)
		{
			for (int t = 0; t < 6; t++)
			{
				Hold(pad, buttons, dpadDown);
				Frames(3);
				Hold(pad, 0);
				if (GameRun.WaitFor(condition, 1.5))
				{
					return true;
				}
			}
			return false;
		}

		static bool On(ProjectMage.player.Player p, int idx)
		{
			return p.menu.GetLevelByScreen(idx).IsActive();
		}

		static void SaveAs(int slot, string name)
		{
			GameRun.Do(() =>
			{
				P0.name = name;
				P0.flags.SetFlag(GameSessionMgr.INTRO_FLAG, false);
				P0.flags.SetFlag("mdc_give_hp", false);
				P0.playerSaveList.activeDataIdx = slot;
				StorageJobMgr.SaveOneLocal(P0);
			});
			GameRun.WaitFor(() => !StorageJobMgr.busy && !StorageJobMgr.saving, 10);
			Frames(10);
		}

		/// <summary>
		/// The second pad over the keyboard (UserKeys first, then the pad over it); its player.
		/// </summary>
		ProjectMage.player.Player PlugInPad()
		{
			UserKeys.Hold(Keys.F12, false);
			GameRun.Do(() => { pad = new SecondPad(FrameworkImpl.input); FrameworkImpl.input = pad; });
			return GameRun.Do(() => PlayerMgr.player[1]);
		}

		[Fact]
		public void AFriendsInviteMakesTheGameLookForTheLobbyOfTheWordItCarries()
		{
			Camp.Enter();
			GameRun.Do(() => { NetworkMgr.Instance.LeaveLobby(); P0.runes.SetCoopState(PlayerRunes.COOP_STATE_NONE); });
			int from = Camp.LogCount();
			// Another game on this machine opened the invite dialog for its co-op word: its lobby
			// carries the word and the invite names the lobby, its account and its process.
			string folder = Path.Combine(Path.GetTempPath(), "steamworks-standin-lobbies");
			ulong lobby = 0x0186000000000000UL | (uint)new Random().Next();
			lobbyFile = Path.Combine(folder, lobby + ".lobby");
			File.WriteAllText(lobbyFile, "{\"owner\":76561190000000001,\"maxMembers\":2,\"members\":[76561190000000001],\"data\":{\"passcode\":\"CAB\"}}");
			File.WriteAllText(Path.Combine(folder, lobby + ".76561190000000001." + (Environment.ProcessId + 100000) + ".invite"), "");

			Assert.True(GameRun.WaitFor(() => GameLog.GetAllLogsDump().Skip(from).Any(l => l.EndsWith("Finding lobby...")), 15), string.Join("\n", Camp.LogSince(from)));
			Assert.Contains(Camp.LogSince(from), l => l.Contains("GameLobbyJoinRequested] - " + lobby));
			// the search is the co-op word's, as Join on the co-op box starts it
			Assert.Equal(PlayerFactions.None, GameRun.Do(() => NetworkMgr.Instance.FindingLobbyAsFaction));
			Assert.Equal("CAB", GameRun.Do(() => typeof(NetworkMgr).GetField("lobbyPasscode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(NetworkMgr.Instance)));
		}

		[Fact]
		public void TheSecondPadsStartOnTheTitleJoinsLocalCoopAndBothCharactersComeIntoTheCamp()
		{
			Assert.NotNull(GameRun.Game);
			ToTitle();
			ClearSaves();
			SaveAs(0, "Keys");
			SaveAs(1, "Pad");
			ProjectMage.player.Player p1 = PlugInPad();

			// The keyboard player takes the title, continues and picks the first character, then
			// backs out of the prompt: the second player's title comes up.
			ToMainMenu();
			Assert.True(PressUntil(Keys.Down, () => P0.menu.GetLevelByScreen(25).selY == 1));
			Assert.True(PressUntil(Keys.Space, () => Screen(24)));
			Assert.True(PressUntil(Keys.Up, () => P0.menu.GetLevelByScreen(24).selComponent == 0));
			Assert.True(PressUntil(Keys.Space, () => Screen(26)));
			Assert.True(PressUntil(Keys.Escape, () => !Screen(26) && On(p1, 5)));

			// The second pad's Start: that player takes pad 1 and its main menu; Continue, the
			// second character, and it waits for the first player.
			Assert.True(PressPadUntil(pad, Buttons.Start, false, () => On(p1, 25) && p1.playerSaveList.readComplete));
			Assert.Equal(1, GameRun.Do(() => p1.inputProfile.gamepadIdx));
			Assert.True(PressPadUntil(pad, 0, true, () => p1.menu.GetLevelByScreen(25).selY == 1));
			Assert.True(PressPadUntil(pad, Buttons.A, false, () => On(p1, 24)));
			Assert.True(PressPadUntil(pad, 0, true, () => p1.menu.GetLevelByScreen(24).selComponent == 1));
			Assert.True(PressPadUntil(pad, Buttons.A, false, () => On(p1, 29)));

			// The first player picks its character: both go into the camp together.
			int from = Camp.LogCount();
			Assert.True(PressUntil(Keys.Space, () => !On(p1, 29)));
			Assert.True(GameRun.WaitFor(() => GameState.state == GameState.STATE_PLAYING && GameSessionMgr.gameSession.worldWarpFrame <= 0 && CharMgr.character[1].exists, 60));
			Assert.Contains(Camp.LogSince(from), l => l.Contains("Player 0 loading character, slot 0"));
			Assert.Contains(Camp.LogSince(from), l => l.Contains("Player 1 loading character, slot 1"));
			GameRun.Do(() =>
			{
				Assert.True(PlayerMgr.IsLocalCoopMode());
				Assert.Equal("Keys", P0.name);
				Assert.Equal("Pad", p1.name);
				Assert.True(P0.GetCharacter().exists && p1.GetCharacter().exists);
			});
		}

		[Fact]
		public void TwoNewCharactersInLocalCoopRideTheIntroIntoTheCampAndAreTwoSaves()
		{
			Assert.NotNull(GameRun.Game);
			ToTitle();
			ClearSaves();
			ProjectMage.player.Player p1 = PlugInPad();

			// The keyboard player: New Game, a name, the creator and Venture forth; backing out of
			// the prompt brings up the second player's title.
			ToMainMenu();
			Assert.True(PressUntil(Keys.Space, () => Screen(28)));
			for (int i = 0; i < 20; i++) Type(Keys.Back, '\b');
			Type("Keys");
			Type(Keys.Enter, '\r');
			Assert.True(PressUntil(Keys.Space, () => Screen(18)));
			Assert.True(PressUntil(Keys.Space, () => Screen(26)));
			Assert.True(PressUntil(Keys.Escape, () => !Screen(26) && On(p1, 5)));

			// The second pad: Start, New Game, the offered name, its creator and Venture forth; it
			// waits for the first player.
			Assert.True(PressPadUntil(pad, Buttons.Start, false, () => On(p1, 25) && p1.playerSaveList.readComplete));
			Assert.True(PressPadUntil(pad, Buttons.A, false, () => On(p1, 28)));
			Assert.True(PressPadUntil(pad, Buttons.A, false, () => p1.menu.GetLevelByScreen(28).selComponent == 1));
			Assert.True(PressPadUntil(pad, Buttons.A, false, () => On(p1, 18)));
			Assert.True(PressPadUntil(pad, Buttons.A, false, () => On(p1, 29)));

			// The first player's Venture forth: two characters in two slots, on two mounts.
			int from = Camp.LogCount();
			Assert.True(PressUntil(Keys.Space, () => !On(p1, 29)));
			Assert.True(GameRun.WaitFor(() => GameState.state == GameState.STATE_PLAYING && IntroManager.active && p1.GetCharacter().grabAnchor > -1, 60));
			Assert.Contains(Camp.LogSince(from), l => l.Contains("Player 0 creating character, slot 0"));
			Assert.Contains(Camp.LogSince(from), l => l.Contains("Player 1 creating character, slot 1"));
			string padName = GameRun.Do(() => p1.name);
			GameRun.Frames(1);

			// Holding Use skips the gallop to the camp, where the medic talks.
			UserKeys.Hold(Keys.C, true);
			bool skipped = GameRun.WaitFor(() => IntroManager.phase == IntroManager.PHASE_TALK, 30);
			UserKeys.Hold(Keys.C, false);
			Assert.True(skipped);
			for (int i = 0; i < 20 && GameRun.Do(() => IntroManager.active); i++)
			{
				PressUntil(Keys.Space, () => !IntroManager.active, 1);
			}
			Assert.True(GameRun.WaitFor(() => !IntroManager.active && P0.GetCharacter().exists && p1.GetCharacter().exists, 20));

			// Out of the session and back: Continue lists both characters.
			ToMainMenu();
			Assert.True(PressUntil(Keys.Down, () => P0.menu.GetLevelByScreen(25).selY == 1));
			Assert.True(PressUntil(Keys.Space, () => Screen(24)));
			GameRun.Do(() =>
			{
				Assert.Equal("Keys", P0.playerSaveList.playerSave[0].name);
				Assert.True(P0.playerSaveList.playerSave[1].exists);
				Assert.Equal(padName, P0.playerSaveList.playerSave[1].name);
			});
		}

		public void Dispose()
		{
			GameRun.Do(() =>
			{
				NetworkMgr.Instance.CancelFindLobbyOrPlayer();
				if (pad != null && FrameworkImpl.input == pad)
				{
					FrameworkImpl.input = pad.wrapped;
				}
			});
			if (lobbyFile != null)
			{
				File.Delete(lobbyFile);
			}
			Camp.Leave();
			GameRun.Do(() => { PlayerMgr.player[1].menu.CloseAll(); PlayerMgr.player[1].active = false; PlayerMgr.player[1].inputProfile.gamepadIdx = -1; });
		}
	}
}
