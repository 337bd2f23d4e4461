using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Bestiary.cosmetics;
using Bestiary.monsters;
using Cartographer.TextureSheet.subflags;
using Chronicler.skilltree;
using ProjectMage.config;
using ProjectMage.gamestate;
using ProjectMage.player;
using ProjectMage.player.missions;
using ProjectMage.player.save;

namespace ProjectMage.Tests.Player
{
	/// <summary>
	/// Players holding only the parts a save copies: Player's own constructor builds every menu
	/// screen, which needs the game's data files.
	/// </summary>
	internal static class PlayerWorld
	{
		public static void Init()
		{
			// The game starts NetworkMgr, and with it the remote config that HasFlag consults,
			// before any player exists.
			GC.KeepAlive(NetworkMgr.Instance);
			MonsterCatalog.monsterDef = new List<MonsterDef>();
			MonsterCatalog.indexLookup = new Dictionary<string, int>();
			SkillTree.nodes = new SkillNode[0];
			SubFlagDefCatalog.flagDefs = new List<SubFlagDef>();
			GameSessionMgr.gameSession = new GameSession();
			GameSessionMgr.gameSession.mapTrophies = new MapTrophies();
			PlayerMgr.player = new ProjectMage.player.Player[PlayerMgr.MAX_PLAYERS];
			for (int i = 0; i < PlayerMgr.player.Length; i++)
			{
				ProjectMage.player.Player p = (ProjectMage.player.Player)RuntimeHelpers.GetUninitializedObject(typeof(ProjectMage.player.Player));
				p.ID = i;
				p.name = "New Player";
				p.cosmetic = new int[Cosmetics.TOTAL_COSMETICS];
				p.inputProfile = new InputProfile(p, i);
				p.playerSaveList = new PlayerSaveList(p);
				p.equipment = new PlayerEquipment(p);
				p.flags = new PlayerFlags(p);
				p.stats = new PlayerStats(p);
				p.faction = new PlayerFaction(p);
				p.bestiary = new PlayerBestiary(p);
				p.missions = new PlayerMissions(p);
				PlayerMgr.player[i] = p;
			}
		}
	}
}
