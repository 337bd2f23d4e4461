/*
 * Implements the platform contract with no platform service behind it. Startup and player
 * registration always succeed, identity comes from fixed values, and saves go straight to a folder
 * under the user's Personal directory. Invites, trophies, missions, the keyboard, anti-cheat and
 * session callbacks are no-ops. Online play is reported as allowed and unrestricted.
 */
#region

using System;
using System.IO;
using ProjectMage.hud;
using ProjectMage.player;

#endregion

namespace ProjectMage
{
    class PlatformStub : IPlatformImpl
    {
        /// <summary>
        /// Routes text to GameConsole; showInHud defaults to false, so messages stay out of the HUD
        /// unless a caller asks for it.
        /// </summary>
        private static void LogMessage(string message, bool showInHud = false)
        {
            GameConsole.WriteLine(message, showInHud);
        }

        const int titleId = 0;

        ulong accountId = 123456789UL;
        string accountName = "TestAccount";

        string authTicket = "";

        string passcode = "";

        ulong currentLobbyId;

        /// <summary>
        /// Built once per instance from Environment.GetFolderPath, so it follows the current user's
        /// Personal special folder.
        /// </summary>
        string savePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Salt and Sacrifice");

        bool shouldOpenInviteUI;
        bool shouldJoinGame;

        public override bool Initialize()
        {
            return true;
        }

        public override bool AddPlayer(Player player)
        {
            return true;
        }

        public override void Update(float frameTime)
        {

        }

        public override string GetAccountId(Player player)
        {
            return accountId.ToString();
        }

        /// <summary>
        /// Reports the fixed accountName until the main player is active, then reports that
        /// player's in-game name, so the returned value changes once the player becomes active.
        /// </summary>
        public override string GetAccountName(Player player)
        {
            if (!PlayerMgr.GetMainPlayer().active)
            {
                return accountName;
            }
            return PlayerMgr.GetMainPlayer().name;
        }

        public override string GetTitleId()
        {
            return titleId.ToString();
        }

        public override string GetAuthTicket(Player player)
        {
            return authTicket;
        }

        public override int? GetIssuerId(Player player)
        {
            return null;
        }

        public override void OpenInviteUI(string passcode)
        {
        }

        public override string GetSavePath()
        {
            return savePath;
        }

        public override void CommitSave(Player player)
        {
        }

        /// <summary>
        /// Returns dir unchanged, so save code writes directly into the directory it asked for, and
        /// CommitSave and UnMountSave have nothing to undo.
        /// </summary>
        public override string MountSave(Player player, string dir)
        {
            return dir;
        }

        public override void UnMountSave(Player player)
        {
        }

        public override void SetActiveMission(int missionIdx)
        {
        }

        public override void UpdateAvailableMissions()
        {
        }

        public override bool HasOnScreenKeyboard()
        {
            return false;
        }

        public override void ShowOnScreenKeyboard(
            Player player,
            OnScreenKeyboardType type, 
            string title, 
            string text, 
            string placeholder, 
            int maxLength, 
            bool multiline)
        {
        }

        public override bool IsOnScreenKeyboardVisible(Player player)
        {
            return false;
        }

        public override string GetOnScreenKeyboardText(Player player)
        {
            return "";
        }

        public override void UnlockTrophy(Player player, string trophy, int id)
        {
        }

        public override Language GetDefaultLanguage()
        {
            // Always English, regardless of the system language.
            return Language.English;
        }

        public override bool CanPlayOnline()
        {
            return true;
        }

        public override bool OnlineRestricted()
        {
            return false;
        }

        public override void PromptPremiumUpsell()
        {
        }

        public override void OnAntiCheatMessageFromPlayer(string playerId, byte[] buffer, int bufferSize)
        {
        }

        public override void OnSessionBegin()
        {
        }

        public override void OnSessionEnd()
        {
        }

        public override void OnPlayerJoinedSession(string playerId)
        {
        }

        public override void OnPlayerLeftSession(string playerId)
        {
        }

        public override string FilterString(string str)
        {
            // Passes text through unchanged, so any string entered is shown and sent as typed.
            return str;
        }

        public override bool IsHandheld()
        {
            return false;
        }
    }
}
