/*
 * Integer message codes, with Server_ values 0 to 3 and Game_ values from 5; 4 and 6 to 8 are
 * unassigned. Values are fixed by position, so adding members at the end keeps existing codes
 * stable.
 */
namespace TestMancer
{
    public enum TestMessageType : int
    {
        Server_Connect = 0,
        Server_GetClients,
        Server_ReturnClients,
        Server_ClientDisconnect,

        Game_Trace = 5,
        /// <summary>
        /// From here values follow implicitly: Game_GotoMenu is 10 and Game_SetFlag is 38, so
        /// inserting a member shifts every later value.
        /// </summary>
        Game_EnableDebugger = 9,
        Game_GotoMenu,
        Game_GetGameState,
        Game_StartNewGame,
        Game_GotoMission,
        Game_GetCurrentMission,
        Game_SetSpellmarked,
        Game_SetGodMode,
        Game_SetPlayerAI,
        Game_WarpToHost,
        Game_GetCurrentLobbyId,
        Game_HostCoop,
        Game_FindGame,
        Game_GetMageCount,
        Game_WarpToNearestMage,
        Game_SetInstaKill,
        Game_AddItem,
        Game_HostDawn,
        Game_WarpToNearestBoss,
        Game_SetNetworkSimulation,
        Game_GetFlags,
        Game_GetBossCount,
        Game_ResetMatchmakingCooldowns,
        Game_EquipItem,
        Game_UseItem,
        Game_ClearAllMonsters,
        Game_WarpToCharacter,
        Game_ActivateCharacter,
        Game_GetCharacters,
        Game_SetFlag
    }
}
