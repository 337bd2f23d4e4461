/*
 * Implements the platform layer on Steam through the Steamworks wrapper. Initialize registers the
 * callback handlers and starts the Steam API, then caches the account id, persona name and a
 * hex-encoded auth session ticket, and asks for stats and text-filter setup. Update must be called
 * every frame, since the registered handlers only run inside SteamAPI.RunCallbacks. Invites and
 * joins share the passcode, lobby id and two flags across callbacks: OpenInviteUI creates a lobby,
 * OnLobbyCreated publishes the passcode on it, and OnLobbyDataUpdated then either opens the invite
 * overlay or, after a join request, hands the passcode to NetworkMgr.FindLobby.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Steamworks;

using ProjectMage.storage;
using ProjectMage.gamestate;
using ProjectMage.player;
using ProjectMage.config;

namespace ProjectMage {
    class SteamPlatform : IPlatformImpl {
        private const int titleId = 1437400;
        /// <summary>
        /// Last text submitted through the gamepad text input; starts empty and keeps its previous
        /// value when input is cancelled.
        /// </summary>
        private string keyboardText = "";
        private List<string> trophiesToUnlock = new List<string>();
        /// <summary>
        /// Account id, name and ticket are filled only when SteamAPI.Init succeeds; otherwise they
        /// keep their defaults.
        /// </summary>
        private UInt64 accountId;
        private string accountName;
        private String authTicket;
        /// <summary>
        /// Passcode stored by OpenInviteUI and published as lobby data once the lobby exists.
        /// </summary>
        private string passcode;
        /// <summary>
        /// Lobby most recently created or entered; OnLobbyDataUpdated ignores updates for any other
        /// lobby.
        /// </summary>
        private UInt64 currentLobbyId;
        /// <summary>
        /// Set when this client created the lobby, so the next passcode update opens the invite
        /// dialog.
        /// </summary>
        private bool shouldOpenInviteUI;
        /// <summary>
        /// Set when a join request arrives, so the next passcode update starts the matchmaking
        /// lookup.
        /// </summary>
        private bool shouldJoinGame;

        /// <summary>
        /// Callback handles are held in fields so the registrations stay referenced while this
        /// object lives.
        /// </summary>
        protected Callback<GetAuthSessionTicketResponse_t> getAuthSessionTicketResponse;
        protected Callback<LobbyCreated_t> lobbyCreated;
        protected Callback<LobbyDataUpdate_t> lobbyDataUpdated;
        protected Callback<GameLobbyJoinRequested_t> gameLobbyJoinRequested;
        protected Callback<LobbyEnter_t> lobbyEnter;
        protected Callback<GamepadTextInputDismissed_t> textInputDismissed;
        bool isKeyboardVisible = false;

        /// <summary>
        /// Logging helpers forward to NetworkMgr so Steam messages share its log.
        /// </summary>
        private static void LogError(string message, int auxData) {
            NetworkMgr.Instance.LogError(message, auxData);
        }

        private static void LogError(string message, string auxData = "") {
            NetworkMgr.Instance.LogError(message, auxData);
        }

        private static void LogMessage(string message, bool showInHud = false) {
            NetworkMgr.Instance.LogMessage(message, showInHud);
        }

        public override bool Initialize()
        {
            // When Steam reports the game must be relaunched through its client, the process exits
            // instead of continuing.
            if (SteamAPI.RestartAppIfNecessary((AppId_t)titleId)) {
                Environment.Exit(1);
                return false;
            } else {
                getAuthSessionTicketResponse = Callback<GetAuthSessionTicketResponse_t>.Create(OnGetAuthSessionTicketResponse);
                lobbyCreated = Callback<LobbyCreated_t>.Create(OnLobbyCreated);
                lobbyDataUpdated = Callback<LobbyDataUpdate_t>.Create(OnLobbyDataUpdated);
                gameLobbyJoinRequested = Callback<GameLobbyJoinRequested_t>.Create(OnGameLobbyJoinRequested);
                lobbyEnter = Callback<LobbyEnter_t>.Create(OnLobbyEnter);
                textInputDismissed = Callback<GamepadTextInputDismissed_t>.Create(OnTextInputDismissed);    
                // On a failed Init the account fields, ticket and stats stay unset and false is
                // returned.
                bool result = SteamAPI.Init();
                if (!result) {
                    LogError("Failed to initialize Steam!");
                } else {
                    accountId = SteamUser.GetSteamID().m_SteamID;
                    accountName = SteamFriends.GetPersonaName();

                    // The ticket is written into a 1024-byte buffer, then trimmed to the length
                    // Steam reports.
                    byte[] ticketData = new byte[1024];
                    uint outTicketLength;
                    SteamUser.GetAuthSessionTicket(ticketData, 1024, out outTicketLength);
                    Array.Resize(ref ticketData, (int)outTicketLength);

                    // Each byte becomes two lowercase hex digits, so bytes 0x0A 0xFF give the
                    // string 0aff.
                    StringBuilder result2 = new StringBuilder();
                    foreach (var i in ticketData)
                        result2.AppendFormat("{0:x2}", i);
                    authTicket = result2.ToString();


                    // Failures here are only logged; Initialize still returns true.
                    if (SteamUserStats.RequestCurrentStats() == false) {
                        LogError("Failed to request current stats!");
                    }

                    if (SteamUtils.InitFilterText() == false) {
                        LogError("SteamUtils.InitFilterText failed!");
                    }
                }
                return result;
            }
        }


        public override bool AddPlayer(Player player)
        {
            return true;
        }

        /// <summary>
        /// Without regular calls none of the handlers registered in Initialize run, including login
        /// completion and lobby events.
        /// </summary>
        public override void Update(float frameTime)
        {
            // Steam update
            SteamAPI.RunCallbacks();
        }
        
        // -----------------------------------------------------------------
        // Auth
        // -----------------------------------------------------------------
        void OnGetAuthSessionTicketResponse(GetAuthSessionTicketResponse_t pCallback) {            
            // Login completes only when Steam returns OK for the ticket; other results are just
            // logged.
            LogMessage("[" + GetAuthSessionTicketResponse_t.k_iCallback + " - GetAuthSessionTicketResponse] - " + pCallback.m_hAuthTicket + " -- " + pCallback.m_eResult);
            if (pCallback.m_eResult == EResult.k_EResultOK) {
                PlatformMgr.Instance.OnPlatformLoginComplete();
            }          
        }

        // -----------------------------------------------------------------
        // Account
        // -----------------------------------------------------------------
        public override string GetAccountId(Player player)
        {
            // Same account id for any player passed in; the parameter is not used.
            return accountId.ToString();
        }

        public override int? GetIssuerId(Player player)
        {
            return null;
        }
        
        public override string GetAccountName(Player player)
        {
            return accountName;
        }


        // -----------------------------------------------------------------
        // External Info
        // -----------------------------------------------------------------
        public override string GetTitleId() {
            return titleId.ToString();
        }

        public override string GetAuthTicket(Player player)
        {
            return authTicket;
        }

        /// <summary>
        /// Asks Steam for a private lobby of at most two members; the invite dialog opens only
        /// after the lobby data round-trip.
        /// </summary>
        public override void OpenInviteUI(string passcode) {
            this.passcode = passcode;            
            SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePrivateUnique, 2);   
        }       


        // -----------------------------------------------------------------
        // Text utils
        // -----------------------------------------------------------------
        public override string FilterString(string str) {
            string filteredString;            
            // Steam writes the filtered copy into filteredString, with the buffer sized from the
            // input length plus one.
            SteamUtils.FilterText(out filteredString, (uint)(str.Length + 1), str, false);
            return filteredString;
        }


        // -----------------------------------------------------------------
        // Save Data
        // -----------------------------------------------------------------
        public override string GetSavePath() {
            // Saves live in a folder under the user's Documents directory.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Salt and Sacrifice"); 
        }

        /// <summary>
        /// Does nothing here, so the commit step StorageJob runs after writes has no effect on this
        /// platform.
        /// </summary>
        public override void CommitSave(Player player) {
        }

        /// <summary>
        /// Returns the directory unchanged; StorageJob treats only a null or empty result as a
        /// mount failure.
        /// </summary>
        public override string MountSave(Player player, string dir)
        {
            // PC - DEBUG - NOP
            return dir;
        }

        public override void UnMountSave(Player player)
        {
           // PC - DEBUG - NOP
        }

        // -----------------------------------------------------------------
        // Steam Callbacks
        // -----------------------------------------------------------------      
        private void OnLobbyCreated(LobbyCreated_t pCallback) {
            // Publishing the passcode on the new lobby produces the data update handled in
            // OnLobbyDataUpdated.
            LogMessage("[" + LobbyCreated_t.k_iCallback + " - LobbyCreated] - " + pCallback.m_ulSteamIDLobby + " -- " + pCallback.m_eResult);
            currentLobbyId = pCallback.m_ulSteamIDLobby;
            shouldOpenInviteUI = true;
            SteamMatchmaking.SetLobbyData(new CSteamID(pCallback.m_ulSteamIDLobby), "passcode", passcode);             
        }

        private void OnLobbyDataUpdated(LobbyDataUpdate_t pCallback) {
            LogMessage("[" + LobbyDataUpdate_t.k_iCallback + " - LobbyDataUpdate] - " + pCallback.m_ulSteamIDLobby + " -- " + pCallback.m_ulSteamIDMember + " -- " + pCallback.m_bSuccess);
            // Acts only on successful updates for the current lobby; m_bSuccess is a byte, so any
            // nonzero value counts as success.
            if (currentLobbyId == pCallback.m_ulSteamIDLobby && pCallback.m_bSuccess > 0) {
                string passcode = SteamMatchmaking.GetLobbyData(new CSteamID(currentLobbyId), "passcode");
                // An empty passcode means the data has not arrived yet; the flags stay set for a
                // later update.
                if (!string.IsNullOrEmpty(passcode)) {
                    // Each flag is cleared before use, so the invite dialog or the lobby lookup
                    // happens once per request; the invite flag wins if both are set.
                    if (shouldOpenInviteUI) {
                        shouldOpenInviteUI = false;
                        SteamFriends.ActivateGameOverlayInviteDialog(new CSteamID(currentLobbyId));
                    } else if (shouldJoinGame) {
                        shouldJoinGame = false;
                        NetworkMgr.Instance.FindLobby(PlayerFactions.None, passcode, false);
                    }
                }
            }           
        }

        private void OnGameLobbyJoinRequested(GameLobbyJoinRequested_t pCallback) {
            LogMessage("[" + GameLobbyJoinRequested_t.k_iCallback + " - GameLobbyJoinRequested] - " + pCallback.m_steamIDLobby + " -- " + pCallback.m_steamIDFriend);
            // The flag is set before joining so the passcode update that follows starts the
            // lookup.
            shouldJoinGame = true;
            SteamMatchmaking.JoinLobby(pCallback.m_steamIDLobby);
        }

        private void OnLobbyEnter(LobbyEnter_t pCallback) {
            LogMessage("[" + LobbyEnter_t.k_iCallback + " - LobbyEnter] - " + pCallback.m_ulSteamIDLobby + " -- " + pCallback.m_EChatRoomEnterResponse);
            // Records the entered lobby, which is the id OnLobbyDataUpdated filters on.
            currentLobbyId = pCallback.m_ulSteamIDLobby;
            SteamMatchmaking.RequestLobbyList();
        }


        // -----------------------------------------------------------------
        // Anti Cheat
        // -----------------------------------------------------------------
        public override void OnAntiCheatMessageFromPlayer(string playerId, byte[] buffer, int bufferSize)
        {
        }


        // -----------------------------------------------------------------
        // Session
        // -----------------------------------------------------------------
        public override void SetActiveMission(int missionIdx)
        {
        }

        public override void UpdateAvailableMissions()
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

        public override bool HasOnScreenKeyboard()
        {
            // An on-screen keyboard is reported only while Steam runs in Big Picture mode.
            return SteamUtils.IsSteamInBigPictureMode();
        }

        public override void ShowOnScreenKeyboard(Player player, OnScreenKeyboardType type, string title, string text, string placeholder, int maxLength, bool multiline)
        {
            // The type and placeholder arguments are not used; the keyboard counts as visible only
            // if Steam accepted the request.
            if (SteamUtils.ShowGamepadTextInput(EGamepadTextInputMode.k_EGamepadTextInputModeNormal, multiline ? EGamepadTextInputLineMode.k_EGamepadTextInputLineModeMultipleLines: EGamepadTextInputLineMode.k_EGamepadTextInputLineModeSingleLine, title, (uint)maxLength, text)) {
                isKeyboardVisible = true;
            }       
        }

        private void OnTextInputDismissed(GamepadTextInputDismissed_t pCallback) {
            isKeyboardVisible = false;
            // Cancelled input leaves keyboardText unchanged; submitted text is read with the
            // length Steam reports.
            if (pCallback.m_bSubmitted) {
                uint textLength = SteamUtils.GetEnteredGamepadTextLength();
                SteamUtils.GetEnteredGamepadTextInput(out keyboardText, textLength);                
            }             
        }

        public override bool IsOnScreenKeyboardVisible(Player player)
        {
            return isKeyboardVisible;
        }

        public override string GetOnScreenKeyboardText(Player player)
        {
            return keyboardText;
        }
        
        
        // -----------------------------------------------------------------
        // Achievements / Trophies
        // -----------------------------------------------------------------

        public override void UnlockTrophy(Player player, string trophy, int id)
        {
            bool outExists;
            // GetAchievement returns whether the lookup worked, and outExists whether it is
            // already unlocked; unlocked achievements are left alone, the id argument is unused.
            if (SteamUserStats.GetAchievement(trophy, out outExists)) {
                if (outExists == false) {
                    // Stats are stored right after setting so the unlock is saved to Steam.
                    if (SteamUserStats.SetAchievement(trophy)) {
                        if (SteamUserStats.StoreStats() == false) {
                            LogError("Failed to store Steam stats!");
                        }
                    } else {
                        LogError("Failed to set achievement!");
                    }
                }
            } else {
                LogError("Failed to get Achievement!");
            }
        }


        // -----------------------------------------------------------------
        // Misc
        // -----------------------------------------------------------------

        public override Language GetDefaultLanguage() {
            // Matches Steam's language codes; two codes map to Spanish, two to Brazilian
            // Portuguese, and any other code falls through to English.
            switch (SteamApps.GetCurrentGameLanguage()) {
                case "schinese":
                    return Language.ChineseSimplified;
                case "tchinese":
                    return Language.ChineseTraditional;
                case "english":
                    return Language.English;
                case "french":
                    return Language.French;
                case "german":
                    return Language.German;
                case "italian":
                    return Language.Italian;
                case "japanese":
                    return Language.Japanese;
                case "koreana":
                    return Language.Korean;
                case "portuguese":
                    return Language.PortugueseBrazilian;
                case "brazilian":
                    return Language.PortugueseBrazilian;
                case "spanish":
                    return Language.Spanish;
                case "latam":
                    return Language.Spanish;
            }
            return Language.English;
        }   

        public override bool IsHandheld() {
            return false;
        }
    }
}
