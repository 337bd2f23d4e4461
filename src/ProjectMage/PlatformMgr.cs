/*
 * Wraps the single active platform back end behind a static singleton, here built around
 * SteamPlatform, and forwards every call to it. Initialize sets an initialized flag only when the
 * back end reports success, so it can be called repeatedly until it succeeds. Identity queries,
 * Update and OpenInviteUI check that flag and return an empty string, return null or do nothing
 * before startup succeeds. Save, file, keyboard, trophy, online and session calls are forwarded
 * without that check, so the back end must cope with being called before its own startup.
 */
#region

using ProjectMage.player;
using System.Collections.Generic;
using System.IO;

#endregion

namespace ProjectMage
{
    class PlatformMgr
    {
        /// <summary>
        /// Created along with the static field, so the platform choice is fixed for the process;
        /// Telemetry reads PlatformString from this instance in its own constructor.
        /// </summary>
        public static PlatformMgr Instance = new PlatformMgr(new SteamPlatform(), PlatformType.Steam, "Steam");

        /// <summary>
        /// False until platformImpl.Initialize returns true; nothing resets it afterwards.
        /// </summary>
        bool isInitialize;
        public IPlatformImpl platformImpl;
        public PlatformType CurrentPlatform { get; private set; }
        public string PlatformString { get; private set; }


        public PlatformMgr(IPlatformImpl impl, PlatformType type, string platformString)
        {
            platformImpl = impl;
            CurrentPlatform = type;
            PlatformString = platformString;
        }

        public void Initialize()
        {
            if (!isInitialize)
            {
                // A failed start leaves the flag false, so the next call tries again; once it is
                // true, further calls do nothing.
                isInitialize = platformImpl.Initialize();
            }
        }

        public bool AddPlayer(Player player)
        {
            // Not gated by the initialized flag, so players can be registered before the platform
            // has started.
            return platformImpl.AddPlayer(player);
        }

        public void Update(float frameTime)
        {
            // Ticks the back end only after a successful Initialize, so a back end's Update never
            // runs before its own startup has succeeded.
            if (isInitialize)
            {
                platformImpl.Update(frameTime);
            }
        }

        public string GetAccountId(Player player)
        {
            if (!isInitialize)
            {
                // Returns an empty string rather than null before startup, so callers such as
                // Telemetry.OnGameError can compare or send the value without a null check.
                return "";
            }

            return platformImpl.GetAccountId(player);
        }

        public string GetAccountName(Player player)
        {
            if (!isInitialize)
            {
                return "";
            }

            return platformImpl.GetAccountName(player);
        }

        public string GetTitleId()
        {
            if (!isInitialize)
            {
                return "";
            }

            return platformImpl.GetTitleId();
        }

        /// <summary>
        /// The main player's ticket, for the network login.
        /// </summary>
        public string GetAuthTicket()
        {
            // Resolves PlayerMgr.GetMainPlayer at call time, so the ticket belongs to whoever is
            // the main player at that moment.
            return GetAuthTicket(PlayerMgr.GetMainPlayer());
        }

        public string GetAuthTicket(Player player)
        {
            if (!isInitialize)
            {
                return "";
            }

            return platformImpl.GetAuthTicket(player);
        }

        public int? GetIssuerId()
        {
            return GetIssuerId(PlayerMgr.GetMainPlayer());
        }

        public int? GetIssuerId(Player player)
        {
            if (!isInitialize)
            {
                // Null before startup; a back end may also return null after startup, as
                // PlatformStub always does.
                return null;
            }

            return platformImpl.GetIssuerId(player);
        }

        public void OpenInviteUI(string passcode)
        {
            if (isInitialize)
            {
                platformImpl.OpenInviteUI(passcode);
            }
        }

        public void OnPlatformLoginComplete()
        {
            // Hands off to NetworkMgr to log in; this is not gated by the initialized flag.
            NetworkMgr.Instance.Login();
        }
        
        public string GetSavePath()
        {
            return platformImpl.GetSavePath();
        }

        public string MountSave(Player player, string dir)
        {
            return platformImpl.MountSave(player, dir);
        }

        public void CommitSave(Player player)
        {
            platformImpl.CommitSave(player);
        }

        public void UnMountSave(Player player)
        {
            platformImpl.UnMountSave(player);
        }

        public void SetActiveMission(int missionIdx)
        {
            platformImpl.SetActiveMission(missionIdx);
        }

        public void UpdateAvailableMissions()
        {
            platformImpl.UpdateAvailableMissions();
        }


        public bool HasOnScreenKeyboard()
        {
            return platformImpl.HasOnScreenKeyboard();
        }

        /// <summary>
        /// The defaults let callers pass only the player, which gives a single-line default
        /// keyboard with empty title, text and placeholder and a 1024-character limit.
        /// </summary>
        public void ShowOnScreenKeyboard(
            Player player,
            OnScreenKeyboardType type = OnScreenKeyboardType.Default, 
            string title = "", 
            string text = "", 
            string placeholder = "", 
            int maxLength = 1024, 
            bool multiline = false)
        {
            platformImpl.ShowOnScreenKeyboard(player, type, title, text, placeholder, maxLength, multiline);
        }

        public bool IsOnScreenKeyboardVisible(Player player)
        {
            return platformImpl.IsOnScreenKeyboardVisible(player);
        }

        public string GetOnScreenKeyboardText(Player player)
        {
            return platformImpl.GetOnScreenKeyboardText(player);
        }

        public void UnlockTrophy(Player player, string trophy, int id)
        {
            platformImpl.UnlockTrophy(player, trophy, id);
        }

        public Language GetDefaultLanguage()
        {
            return platformImpl.GetDefaultLanguage();
        }

        public bool CanPlayOnline()
        {
            return platformImpl.CanPlayOnline();
        }

        public bool OnlineRestricted()
        {
            return platformImpl.OnlineRestricted();
        }

        public void PromptPremiumUpsell()
        {
            platformImpl.PromptPremiumUpsell();
        }

        public void OnAntiCheatMessageFromPlayer(string playerId, byte[] buffer, int bufferSize)
        {
            platformImpl.OnAntiCheatMessageFromPlayer(playerId, buffer, bufferSize);
        }

        public void OnSessionBegin()
        {
            platformImpl.OnSessionBegin();
        }

        public void OnSessionEnd()
        {
            platformImpl.OnSessionEnd();
        }

        public void OnPlayerJoinedSession(string playerId)
        {
            platformImpl.OnPlayerJoinedSession(playerId);
        }

        public void OnPlayerLeftSession(string playerId)
        {
            platformImpl.OnPlayerLeftSession(playerId);
        }

        public string FilterString(string str)
        {
            return platformImpl.FilterString(str);
        }

        public bool IsHandheld()
        {
            return platformImpl.IsHandheld();
        }

		/// <summary>
		/// File helpers go through the back end so that a platform can replace the base local-disk
		/// versions defined in IPlatformImpl.
		/// </summary>
		public BinaryReader OpenFileReader(string path)
		{
			return platformImpl.OpenFileReader(path);
		}

		public BinaryWriter OpenFileWriter(string path)
		{
			return platformImpl.OpenFileWriter(path);
		}

        public void DoneFileWrite(BinaryWriter writer, Player player)
        {
            platformImpl.DoneFileWrite(writer, player);
        }

		public void CreateDirectory(string path)
		{
			platformImpl.CreateDirectory(path);
		}

        /// <summary>
        /// Returns the back end's list of save paths matched to the player's slots; with the base
        /// implementation this also clears that player's readComplete flag.
        /// </summary>
        public List<string> GetSaveFiles(string path, int playerIdx)
		{
			return platformImpl.GetSaveFiles(path, playerIdx);
        }
    }
}
