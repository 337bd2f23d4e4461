/*
 * Defines the contract each platform back end fulfils for PlatformMgr: startup and per-frame
 * ticking, account identity and auth, save mounting, the on-screen keyboard, trophies, online
 * permissions and multiplayer session callbacks. Most members are abstract. The file helpers are
 * virtual and default to the local disk through System.IO, so a back end overrides them only when
 * its storage works differently. GetSaveFiles joins a directory listing to the save slots that
 * PlayerMgr keeps for each player.
 */
#region

using System.Collections.Generic;
using System.IO;
using ProjectMage.player;

#endregion

namespace ProjectMage
{
    public abstract class IPlatformImpl
    {
        public abstract bool Initialize();
        public abstract bool AddPlayer(Player player);
        public abstract void Update(float frameTime);

        public abstract string GetAccountId(Player player);
        public abstract string GetAccountName(Player player);
        public abstract string GetTitleId();
        public abstract string GetAuthTicket(Player player);
        public abstract int? GetIssuerId(Player player);
        public abstract void OpenInviteUI(string passcode);

        public abstract string GetSavePath();
        /// <summary>
        /// Returns a directory path for this player's saves, which may differ from dir on back ends
        /// that mount storage.
        /// </summary>
        public abstract string MountSave(Player player, string dir);
        public abstract void CommitSave(Player player);
        public abstract void UnMountSave(Player player);
        public virtual BinaryReader OpenFileReader(string path)
        {
            return new BinaryReader(File.OpenRead(path));
        }

        public virtual BinaryWriter OpenFileWriter(string path)
        {
            // FileMode.Create truncates an existing file, so a save is rewritten from the first
            // byte rather than patched in place.
            return new BinaryWriter(System.IO.File.Open(path, System.IO.FileMode.Create, System.IO.FileAccess.Write));
        }
        
        /// <summary>
        /// Hook for a back end to act once a write is finished; the base version does nothing with
        /// the writer or the player.
        /// </summary>
        public virtual void DoneFileWrite(BinaryWriter writer, Player player)
        {
        }

        public virtual void CreateDirectory(string path)
        {
            // The existence check skips the call when the folder is already there;
            // Directory.CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
        
        public virtual List<string> GetSaveFiles(string path, int playerIdx)
        {
            List<string> fileNames = new List<string>();
            DirectoryInfo d = new DirectoryInfo(path);
            // Only files with the .slv extension are considered; if the directory does not exist,
            // GetFiles throws DirectoryNotFoundException.
            FileInfo[] saveFileList = d.GetFiles("*.slv");
            Player player = PlayerMgr.player[playerIdx];
            // Clears the save list's readComplete flag before building the list, so the flag reads
            // as not complete once this returns.
            player.playerSaveList.readComplete = false;
            // Walks exactly six slots, so playerSave must hold at least six entries. Results come
            // out in slot order, not directory order, and a file name shared by two slots is added
            // twice.
            for (int i = 0; i < 6; i++)
            {
                foreach (FileInfo fileInfo in saveFileList)
                {
                    // Compares only the bare file name with the slot's saveName, exactly and
                    // case-sensitively; e.g. a file at some/dir/slot1.slv matches a slot whose
                    // saveName is slot1.slv, and the result is rebuilt as path combined with that
                    // name.
                    if (Path.GetFileName(fileInfo.FullName) == player.playerSaveList.playerSave[i].saveName)
                    {
                        fileNames.Add(Path.Combine(path, player.playerSaveList.playerSave[i].saveName));
                    }
                }
            }

            return fileNames;
        }

        public abstract void SetActiveMission(int missionIdx);
        public abstract void UpdateAvailableMissions();

        public abstract bool HasOnScreenKeyboard();
        public abstract void ShowOnScreenKeyboard(
            Player player,
            OnScreenKeyboardType type,
            string title, 
            string text, 
            string placeholder, 
            int maxLength, 
            bool multiline);
        public abstract bool IsOnScreenKeyboardVisible(Player player);
        public abstract string GetOnScreenKeyboardText(Player player);

        public abstract void UnlockTrophy(Player player, string trophy, int id);
        public abstract Language GetDefaultLanguage();

        public abstract bool CanPlayOnline();
        public abstract bool OnlineRestricted();
        public abstract void PromptPremiumUpsell();
        public abstract string FilterString(string str);
        public abstract bool IsHandheld();

        public abstract void OnAntiCheatMessageFromPlayer(string playerId, byte[] buffer, int bufferSize);
        public abstract void OnSessionBegin();
        public abstract void OnSessionEnd();
        public abstract void OnPlayerJoinedSession(string playerId);
        public abstract void OnPlayerLeftSession(string playerId);
    }
}
