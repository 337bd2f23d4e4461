/*
 * Shows a two-option prompt and acts on the answer. SetChoice stores a CHOICE_ code, wraps the
 * prompt into blockText[0] and puts the two option labels in blockText[1]. Update reads selX when
 * the player accepts: 0 is the first option and 1 is the second. It then dispatches on the stored
 * code to skill-tree unlocks and refunds, consumable animations for matchmaking and invasions,
 * mission retry, abandon or revive, and travel home. Mission choices act locally when this machine
 * is host and send a NetworkEvents message in remote co-op.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Text;
using ProjectMage.character;
using LootHero.loot;
using ProjectMage.gamestate;
using ProjectMage.hud;
using ProjectMage.sfx;
using ProjectMage.storage;
using Chronicler.dialog;

namespace ProjectMage.player.menu.levels
{
  public class LevelChoice : LevelBase
  {
    public const int CHOICE_TRAVEL = 0;
    public const int CHOICE_OBLITERATED = 1;
    public const int CHOICE_BEGIN_MISSION = 2;
    public const int CHOICE_OBLITERATED_WORLD = 3;
    public const int CHOICE_HOST_COOP = 4;
    public const int CHOICE_JOIN_COOP = 5;
    public const int CHOICE_SHROUD_INVASION = 6;
    public const int CHOICE_CHAOS_INVASION = 7;
    public const int CHOICE_BLUEHEART_INVASION = 8;
    public const int CHOICE_CHECKPOINT_TRAVEL_DEP = 9;
    public const int CHOICE_ATONE_FOR_MULTIPLAYER = 10;
    public const int CHOICE_RESET_ROAMING_MAGES = 11;
    public const int CHOICE_HOST_INVASION = 12;
    public const int CHOICE_CANCEL_MATCHMAKING = 13;
    public const int CHOICE_CONFIRM_TREE = 14;
    public const int CHOICE_CONFIRM_GRAY_TREE = 15;
    public const int CHOICE_OATH_MATCHMAKE = 16;
    public const int CHOICE_SHERIFF_MATCHMAKE = 17;

    /// <summary>
    /// The PlayerMenu screen this level is registered under.
    /// </summary>
    public const int instanceScreenId = PlayerMenu.SCREEN_LEVEL_CHOICE;

    /// <summary>
    /// Picks the branch Update runs on accept, and also whether cancel closes the prompt.
    /// </summary>
    public int choice;
    /// <summary>
    /// Target mission for CHOICE_BEGIN_MISSION, passed both to the switch transition and to the
    /// network event.
    /// </summary>
    public int missionIdx;
    /// <summary>
    /// Copied into the acting character's draw.consumableIdx when an answer plays a consumable
    /// animation.
    /// </summary>
    public int consumableIdx;
    /// <summary>
    /// Inventory slot used by CHOICE_ATONE_FOR_MULTIPLAYER; at -1, confirming plays the sound but
    /// runs no animation and leaves the prompt open.
    /// </summary>
    public int reviveIdx = -1;
    public int reviveChoice = -1;
    /// <summary>
    /// Character that plays the checkpoint animation for CHOICE_CHECKPOINT_TRAVEL_DEP; values
    /// outside CharMgr.character skip that animation.
    /// </summary>
    public int checkpointCharIdx;
    /// <summary>
    /// When set, the next frame that accepts input counts as an accept press with whatever selX is
    /// current.
    /// </summary>
    public bool autoAccept;

    public LevelChoice(string strScreen, Player player)
    {
      this.Init(strScreen, player);  
    }

    public void SetChoice(int choice, string text, string option1, string option2, bool autoAccept = false)
    {
      this.choice = choice;
      this.autoAccept = autoAccept;
      // blockText is rebuilt rather than edited, so lines from an earlier prompt never carry over.
      this.blockText = new List<StringBuilder[]>();
      this.blockText.Add(WordWrap.Wrap(player, text, 40, 8));
      this.blockText.Add(new StringBuilder[]{ new StringBuilder(option1), new StringBuilder(option2)});
    }

    public override void Update(Character character, float frameTime)
    {
      // Once the big game message has passed 0.5 during a begin-mission prompt, the prompt is
      // hidden and returns before base.Update, so no input is read.
      if (choice == CHOICE_BEGIN_MISSION && GameSessionMgr.gameSession.bigGameMessage.frame > 0.5f)
      {
        alpha = 0;
        return;
      }
      // selX is saved before base.Update moves the cursor, so a change can be detected and given a
      // select sound.
      int prevX = selX;
      base.Update(character, frameTime);

      if (CanInput())
      {
        // Only the three travel and mission prompts close on cancel or start. The others ignore
        // it, but still return, so an accept in the same frame is not handled.
        if (this.player.keys.keyCancel || this.player.keys.keyStart)
        {
          switch (choice)
          {
            case CHOICE_TRAVEL:
            case CHOICE_BEGIN_MISSION:
            case CHOICE_CHECKPOINT_TRAVEL_DEP:
              PlayCancel();
              Deactivate();
              break;
          }
          return;
        }

        if (selX != prevX)
          PlaySelect();

        if (this.player.keys.keyAccept || autoAccept)
        {
          // Cleared first so autoAccept fires once; later frames need a real accept press.
          autoAccept = false;
          PlayAccept();
          switch (choice)
          {
            case CHOICE_CONFIRM_TREE:
              // The skill tree level is fetched from one of two screens depending on
              // UseSingleNarrowTree; its selItem and cost describe the node being confirmed.
              LevelSkillTree tLevel = (LevelSkillTree)this.player.menu.GetLevelByScreen(LevelSkillTree.UseSingleNarrowTree() ? 59 : 80);
              switch (selX)
              {
                case 0:
                  // Unlocking raises the node's count by one and spends cost black pearls. Stats
                  // and the tree's unlock state are then refreshed, and the change is sent to the
                  // network.
                  this.player.stats.treeUnlocks[tLevel.selItem]++;
                  tLevel.UseBlackPearls(tLevel.cost);
                  this.player.stats.UpdateStats();
                  tLevel.UpdateCanUnlocks();
                  tLevel.UpdateText();
                  NetworkEvents.OnPlayerStatsChanged(player);
                  PlayConfirm();
                  break;
                case 1:
                  PlayCancel();
                  break;
              }
              // Cleared on both answers so the tree level does not stay frozen after the prompt
              // closes.
              tLevel.frozen = false;
              Deactivate();
              break;
            case CHOICE_CONFIRM_GRAY_TREE:
              LevelSkillTree tGrayLevel = (LevelSkillTree)this.player.menu.GetLevelByScreen(LevelSkillTree.UseSingleNarrowTree() ? 59 : 80);
              switch (selX)
              {
                case 0:
                  // Refunding reverses an unlock: the count drops by one, cost gray pearls are
                  // spent and the same number of black pearls is returned. For example, cost 3
                  // takes 3 gray pearls and gives 3 black pearls.
                  this.player.stats.treeUnlocks[tGrayLevel.selItem]--;
                  tGrayLevel.UseGrayPearls(tGrayLevel.cost);
                  this.player.AddItem("black_pearl", tGrayLevel.cost);
                  this.player.stats.UpdateStats();
                  tGrayLevel.UpdateCanUnlocks();
                  tGrayLevel.UpdateText();
                  NetworkEvents.OnPlayerStatsChanged(player);
                  PlayConfirm();
                  break;
                case 1:
                  PlayCancel();
                  break;
              }
              tGrayLevel.frozen = false;
              Deactivate();
              break;
            case CHOICE_ATONE_FOR_MULTIPLAYER:
              switch (selX)
              {
                case 0:
                  PlayConfirm();
                  if (reviveIdx > -1)
                  {
                    PlayerItem pItem = this.player.equipment.invItem[reviveIdx];
                    LootDef lDef = LootCatalog.lootDef[pItem.lootIdx];
                    character.anim.SetAnim("crush");
                    // The drawn consumable is the alternate image of the chosen inventory item's
                    // loot definition, shown while the "crush" animation plays.
                    character.draw.consumableIdx = lDef.altImg;
                    Deactivate();
                  }
                  break;
                case 1:                  
                  Deactivate();
                  break;
              }
              break;
            case CHOICE_HOST_COOP:
            case CHOICE_JOIN_COOP:
            case CHOICE_SHROUD_INVASION:
            case CHOICE_CHAOS_INVASION:
            case CHOICE_BLUEHEART_INVASION:
            case CHOICE_HOST_INVASION:
            case CHOICE_OATH_MATCHMAKE:
            case CHOICE_SHERIFF_MATCHMAKE:
              switch (selX)
              {
                case 0:
                  // The player's own character plays the matching consumable animation; the
                  // sub-switch only chooses the animation name.
                  Character from = CharMgr.character[player.charIdx];
                  switch (choice)
                  {
                    case CHOICE_HOST_COOP:
                    case CHOICE_JOIN_COOP:
                    case CHOICE_HOST_INVASION:
                    case CHOICE_OATH_MATCHMAKE:
                    case CHOICE_SHERIFF_MATCHMAKE:
                      from.anim.SetAnim("candle");
                      break;
                    case CHOICE_SHROUD_INVASION:
                      from.anim.SetAnim("page");
                      break;
                    case CHOICE_CHAOS_INVASION:
                      character.anim.SetAnim("edible");
                      break;
                    case CHOICE_BLUEHEART_INVASION:
                      from.anim.SetAnim("candle");
                      break;
                  }
                  from.draw.consumableIdx = consumableIdx;
                  Deactivate();
                  break;
                case 1:                  
                  Deactivate();
                  break;
              }
              break;
            case CHOICE_OBLITERATED_WORLD:
              switch (selX)
              {
                case 0:
                  // Returning to a checkpoint runs the transition locally without any host check.
                  GameSessionMgr.StartCheckpointTransition();
                  Deactivate();
                  break;
                case 1:
                  // The two checks are independent, so a host in remote co-op both revives locally
                  // and sends the event.
                  if (NetworkMgr.Instance.IsHost())
                    GameSessionMgr.gameSession.ReviveAfterObliterate();
                  if (NetworkMgr.Instance.IsRemoteCoopMode())
                    NetworkEvents.OnGoToMission(GameSessionMgr.gameSession.activeMission, NetworkEvents.MissionTransitionType.ReviveAfterObliterate);
                  Deactivate();    
                  break;
              }
              break;
            case CHOICE_OBLITERATED:
              switch (selX)
              {
                case 0:
                  // Retry and abandon follow the same host/remote pattern as the revive branch
                  // above.
                  if (NetworkMgr.Instance.IsHost())
                    GameSessionMgr.gameSession.RetryHunt();
                  if (NetworkMgr.Instance.IsRemoteCoopMode())
                    NetworkEvents.OnGoToMission(GameSessionMgr.gameSession.activeMission, NetworkEvents.MissionTransitionType.RetryHunt);
                  Deactivate();
                  break;
                case 1:
                  // Abandoning goes to the session's switchMissionParentIdx, used as both the
                  // local target and the network target.
                  int parIdx = GameSessionMgr.gameSession.switchMissionParentIdx;
                  if (NetworkMgr.Instance.IsHost())
                    GameSessionMgr.gameSession.AbandonHunt(parIdx);
                  if (NetworkMgr.Instance.IsRemoteCoopMode())
                    NetworkEvents.OnGoToMission(parIdx, NetworkEvents.MissionTransitionType.AbandonHunt);
                  Deactivate();
                  break;
              }
              break;
            case CHOICE_BEGIN_MISSION:
              switch (selX)
              {
                case 0:
                  // A host starts the transition and broadcasts it; a remote co-op client only
                  // sends the event. This option does not call Deactivate; the check at the top of
                  // Update hides the prompt once the big game message passes 0.5.
                  if (NetworkMgr.Instance.IsHost())
                  {
                    GameSessionMgr.gameSession.StartSwitchTransition(this.missionIdx);
                    NetworkEvents.OnGoToMission(this.missionIdx, NetworkEvents.MissionTransitionType.MageClue);
                  }
                  else if (NetworkMgr.Instance.IsRemoteCoopMode())
                    NetworkEvents.OnGoToMission(this.missionIdx, NetworkEvents.MissionTransitionType.MageClue);
                  break;
                case 1:
                  Deactivate();
                  break;
              }
              break;
            case CHOICE_TRAVEL:
            case CHOICE_CHECKPOINT_TRAVEL_DEP:
              switch (selX)
              {
                // For travel prompts the options are reversed: option 0 just closes and option 1
                // goes home.
                case 0:
                  Deactivate();
                  break;
                case 1:

                  // Going home passes mission index -1 with ReturnHome. A host transitions and
                  // broadcasts, a remote co-op client only sends the event, and anyone else leaves
                  // the lobby.
                  if (NetworkMgr.Instance.IsHost())
                  {
                    GameSessionMgr.gameSession.StartHomeTransition();
                    NetworkEvents.OnGoToMission(-1, NetworkEvents.MissionTransitionType.ReturnHome);
                  }
                  else if (NetworkMgr.Instance.IsRemoteCoopMode())
                    NetworkEvents.OnGoToMission(-1, NetworkEvents.MissionTransitionType.ReturnHome);
                  else
                    NetworkMgr.Instance.LeaveLobby(false);

                  Character c = CharMgr.character[this.player.charIdx];
                  if (choice == CHOICE_TRAVEL)
                  {
                    c.anim.SetAnim("artifact");
                    c.draw.consumableIdx = consumableIdx;
                    c.warp.SetWarp(6, c.loc, 0, true);
                    Sound.PlaySnd(Sound.sfxIdx, "pwarpout", c.loc);
                  }
                  else if (checkpointCharIdx > -1 && checkpointCharIdx < CharMgr.character.Length)
                  {
                    Character from = CharMgr.character[checkpointCharIdx];
                    // The checkpoint character becomes the anchor and the player its satellite,
                    // each holding the other's ID. Facing is mirrored with 1 - face, so an anchor
                    // facing 0 leaves the player facing 1.
                    from.grabSatellite = c.ID;
                    c.grabAnchor = from.ID;
                    from.grabLockImAnchor = false;
                    c.grabLockImAnchor = false;
                    c.face = 1 - from.face;
                    from.anim.SetAnim("checkactivate");
                    c.warp.SetWarp(6, c.loc, 0, true);
                    Sound.PlaySnd(Sound.sfxIdx, "pwarpout", c.loc);
                  }
                  // Local save runs on both travel paths before the prompt closes.
                  StorageJobMgr.SaveAllLocal();

                  Deactivate();
                  break;
              }
              break;
            case CHOICE_RESET_ROAMING_MAGES:
              switch (selX)
              {
                case 0:
                  // Confirming plays "crush" on the player's character with the stored consumable;
                  // declining only closes.
                  Character from = CharMgr.character[player.charIdx];
                  from.anim.SetAnim("crush");
                  from.draw.consumableIdx = consumableIdx;
                  Deactivate();
                  break;
                case 1:                  
                  Deactivate();
                  break;
              }
              break;
          }
        }
      }
    }
  }
} // namespace ProjectMage
