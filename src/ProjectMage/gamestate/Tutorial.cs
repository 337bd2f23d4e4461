/*
 * Shows one on-screen hint at a time, crossfading between hints. In intro mode, Init records which
 * map trigger rectangles carry the hint types, and each Update picks the hint for whichever
 * recorded rectangle contains the main player's character, with equipment-based substitutions. In
 * game mode, the caller passes the hint index in. A hint pushed with PushGameTutorial overrides
 * both for a short time. Update owns messageAlpha, curMessage and the wrapped lines, and Draw only
 * renders them.
 */
using System;
using System.Linq;
using System.Text;
using Common;
using ProjectMage.character;
using ProjectMage.player;
using ProjectMage.map.triggers;
using Chronicler.dialog;
using ProjectMage.hud;
using Seltenix.hud;

namespace ProjectMage.gamestate
{
    public class Tutorial
    {
        /// <summary>
        /// Only slots 0 to 6 have map triggers. The higher TRIGGER_ constants are message indices
        /// reached through substitution, forceMessageIdx or PushGameTutorial.
        /// </summary>
        const int TOTAL_TRIGGERS = 7;
        public const int TRIGGER_LEDGE_CLIMB = 0;
        public const int TRIGGER_LEDGE_UP = 1;
        public const int TRIGGER_LEDGE_DROP = 2;
        public const int TRIGGER_WALL_JUMP = 3;
        public const int TRIGGER_ATTACK = 4;
        public const int TRIGGER_RANGED = 5;
        public const int TRIGGER_SPRINT = 6;
        public const int TRIGGER_RUN = 7;
        public const int TRIGGER_USE_ANCHOR_STONE = 8;
        public const int TRIGGER_REPLENISH = 9;
        public const int TRIGGER_MAGE_DEVOUR = 10;
        public const int TRIGGER_EQUIPMENT = 11;
        public const int TRIGGER_GRAPPLE = 12;
        /// <summary>
        /// Holds the map trigger index for each slot, or -1 when the map has no trigger of that
        /// type.
        /// </summary>
        int[] tutTriggerIdx;
        /// <summary>
        /// Fade level used as the draw alpha; Draw skips the hint entirely when it is 0 or less.
        /// </summary>
        public float messageAlpha;
        int curMessage;
        StringBuilder[] message;

        public const int TUT_TYPE_INTRO = 0;
        public const int TUT_TYPE_GAME = 1;
        int tutType;
        public Tutorial(int tutType)
        {
            this.tutType = tutType;
        }

        public float timedownTutorialFrame;
        public int timedownTutorialIdx = -1;
        /// <summary>
        /// The pushed hint wins over triggers and forceMessageIdx until 5 units of frameTime have
        /// elapsed in Update.
        /// </summary>
        public void PushGameTutorial(int idx)
        {
            timedownTutorialIdx = idx;
            timedownTutorialFrame = 5f;
        }
        /// <summary>
        /// In intro mode this must run before Update, which loops over tutTriggerIdx. When several
        /// triggers share a type, the last one in the list keeps the slot. Trigger type 13 fills
        /// LEDGE_DROP and type 14 fills LEDGE_UP.
        /// </summary>
        public void Init()
        {
            tutTriggerIdx = new int[TOTAL_TRIGGERS];
            for(int i=0;i<tutTriggerIdx.Length;i++)
            {
                tutTriggerIdx[i] = -1;
            }
            // Starting with curMessage -1 and alpha 0 means no hint is shown. The first chosen
            // hint then switches in on the next Update, because alpha is already 0.
            curMessage = -1;
            messageAlpha = 0f;
            if(tutType == TUT_TYPE_INTRO)
            {
                MapTriggers triggers = GameSessionMgr.gameSession.mapMgr.triggers;
                for(int i=0;i<triggers.trigger.Count;i++)
                {
                    switch(triggers.trigger[i].type)
                    {
                        case 11:
                        {
                            tutTriggerIdx[TRIGGER_LEDGE_CLIMB] = i;
                            break;
                        }
                        case 13:
                        {
                            tutTriggerIdx[TRIGGER_LEDGE_DROP] = i;
                            break;
                        }
                        case 14:
                        {
                            tutTriggerIdx[TRIGGER_LEDGE_UP] = i;
                            break;
                        }
                        case 12:
                        {
                            tutTriggerIdx[TRIGGER_WALL_JUMP] = i;
                            break;
                        }
                        case 15:
                        {
                            tutTriggerIdx[TRIGGER_ATTACK] = i;
                            break;
                        }
                        case 16:
                        {
                            tutTriggerIdx[TRIGGER_RANGED] = i;
                            break;
                        }
                        case 17:
                        {
                            tutTriggerIdx[TRIGGER_SPRINT] = i;
                            break;
                        }
                    }
                }
            }
        }
        public void Draw()
        {
            if(!GameState.hideHUD)
            {
                // hudFactor scales the layout from a design 1080 pixels tall; at 720 pixels it is
                // about 0.67.
                float width = Game1.Instance.GraphicsDevice.Viewport.Width;
                float height = Game1.Instance.GraphicsDevice.Viewport.Height;
                Vector2 scrnHalf = new Vector2(width, height);
                float hudFactor = height / 1080f;
                // The hint is anchored at the horizontal centre, 80% of the way down the screen;
                // scrnHalf holds the full viewport size.
                Vector2 center = scrnHalf * new Vector2(0.5f, 0.8f);
                ProjectMage.player.Player player = PlayerMgr.GetMainPlayer();
                if(messageAlpha > 0f)
                {
                    if(message != null)
                    {
                        // The backdrop is centred message.Length × 20 below center, which is half
                        // the height of the text at 40 per line. It is stretched vertically by the
                        // line count.
                        texturesheet.Textures.tex[particles.ParticleManager.spritesTexIdx].Draw(
                            center + new Vector2(0f, message.Length * 20f * hudFactor), 0, hudFactor * new Vector2(18f, message.Length), 0f, 0f, 0f, 0f, messageAlpha, 0.65005004f);
                        for(int i=0;i<message.Length;i++)
                        {
                            Text.DrawText(message[i], center + new Vector2(0f, 40f * i * hudFactor), new Color(1f, 1f, 1f, messageAlpha), 0.65f * hudFactor, 1, player, Text.REPLACE_ICONS_GAME);
                            Text.lineColorSave = true;
                        }
                    }
                }
            }
        }
        public void Update(float frameTime, int forceMessageIdx)
        {
            Player player = PlayerMgr.GetMainPlayer();
            Character pc = player.GetCharacter();
            if(timedownTutorialFrame > 0f)
            {
                timedownTutorialFrame -= frameTime;
            }
            // Without a character, only the timed-hint countdown runs, and alpha and the current
            // hint stay as they are.
            if(pc != null)
            {
                int messageIdx = -1;
                if(tutType == TUT_TYPE_GAME)
                {
                    messageIdx = forceMessageIdx;
                }
                else
                {
                    MapTriggers triggers = GameSessionMgr.gameSession.mapMgr.triggers;
                    // Every slot is tested, so when rectangles overlap the highest slot index
                    // wins. The containment test is strict, so a character exactly on an edge
                    // counts as outside.
                    for(int i=0;i<tutTriggerIdx.Length;i++)
                    {
                        if(tutTriggerIdx[i] > -1 && tutTriggerIdx[i] < triggers.trigger.Count)
                        {
                            MapTrigger trigger = triggers.trigger[tutTriggerIdx[i]];
                            if(pc.loc.X > trigger.rect.X && pc.loc.Y > trigger.rect.Y &&
                                pc.loc.X < trigger.rect.Right && pc.loc.Y < trigger.rect.Bottom)
                            {
                                messageIdx = i;
                                // The sprint hint becomes the run hint when the equipped weapon
                                // has subType 12. Otherwise it becomes the equipment hint when
                                // loot slot 0 holds "helm_bag".
                                if(messageIdx == TRIGGER_SPRINT)
                                {
                                    LootHero.loot.LootDef weapon = player.equipment.GetLoot(player.equipment.GetWeaponSlotIdx());
                                    if(weapon != null && weapon.subType == 12)
                                    {
                                        messageIdx = TRIGGER_RUN;
                                    }
                                    if(messageIdx == TRIGGER_SPRINT)
                                    {
                                        weapon = player.equipment.GetLoot(0);
                                        if(weapon != null && weapon.name == "helm_bag")
                                        {
                                            messageIdx = TRIGGER_EQUIPMENT;
                                        }
                                    }
                                }
                                // The attack hint is suppressed entirely for a weapon of subType
                                // 12.
                                if(messageIdx == TRIGGER_ATTACK)
                                {
                                    LootHero.loot.LootDef weapon = player.equipment.GetLoot(player.equipment.GetWeaponSlotIdx());
                                    if(weapon != null)
                                    {
                                        if(weapon.subType == 12)
                                        {
                                            messageIdx = -1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if(timedownTutorialFrame > 0f)
                {
                    messageIdx = timedownTutorialIdx;
                }
                // To crossfade, the old hint fades out by frameTime per call, and only once alpha
                // reaches 0 does curMessage switch and the text get rebuilt. The early return
                // skips fading in on that same frame. Example: at alpha 1 and frameTime 0.016, the
                // switch happens on the 64th call.
                if(messageIdx != curMessage)
                {
                    if(messageAlpha > 0f)
                    {
                        messageAlpha -= frameTime;
                    }
                    else
                    {
                        curMessage = messageIdx;
                        int wrapWidth = 100;
                        // An index with no case here, such as -1, leaves the previous lines in
                        // message. They stay hidden, because curMessage is then negative and alpha
                        // stays at 0 or below.
                        switch(curMessage)
                        {
                            case TRIGGER_LEDGE_CLIMB:
                            {
                                // Each hint puts its first localized string between two marker
                                // characters on its own line and joins the rest with line breaks.
                                // The result is wrapped with width 100.
                                message = WordWrap.Wrap(player, "˯" + 
                                    DialogMgr.GetLocStr(1084) + "˰\r\n" +
                                    DialogMgr.GetLocStr(1085),
                                    wrapWidth,
                                    0);
                                break;
                            }
                            case TRIGGER_LEDGE_UP:
                            {
                                message = WordWrap.Wrap(player, "˯" + 
                                    DialogMgr.GetLocStr(1086) + "˰\r\n" +
                                    DialogMgr.GetLocStr(1087),
                                    wrapWidth,
                                    0);
                                break;
                            }
                            case TRIGGER_LEDGE_DROP:
                            {
                                message = WordWrap.Wrap(player, "˯" + 
                                    DialogMgr.GetLocStr(1088) + "˰\r\n" +
                                    DialogMgr.GetLocStr(1089),
                                    wrapWidth,
                                    0);
                                break;
                            }
                            case TRIGGER_WALL_JUMP:
                            {
                                message = WordWrap.Wrap(player, "˯" +
                                    DialogMgr.GetLocStr(1097) + "˰\r\n" +
                                    DialogMgr.GetLocStr(1098),
                                    wrapWidth,
                                    0);
                                break;
                            }
                            case TRIGGER_USE_ANCHOR_STONE:
                            {
                                message = WordWrap.Wrap(player, "˯" +
                                    DialogMgr.GetLocStr(1072) + "˰\r\n" +
                                    DialogMgr.GetLocStr(1073) + "\r\n" +
                                    DialogMgr.GetLocStr(1074),
                                    wrapWidth,
                                    0);
                                break;
                            }
                            case TRIGGER_ATTACK:
                            {
                                message = WordWrap.Wrap(player, "˯" +
                                    DialogMgr.GetLocStr(1075) + "˰\r\n" +
                                    DialogMgr.GetLocStr(1076) + "\r\n" +
                                    DialogMgr.GetLocStr(1077),
                                    wrapWidth,
                                    0);
                                break;
                            }
                            case TRIGGER_RANGED:
                            {
                                message = WordWrap.Wrap(player, "˯" +
                                    DialogMgr.GetLocStr(1093) + "˰\r\n" +
                                    DialogMgr.GetLocStr(1094) + "\r\n" +
                                    DialogMgr.GetLocStr(1095) + "\r\n" +
                                    DialogMgr.GetLocStr(1096),
                                    wrapWidth,
                                    0);
                                break;
                            }
                            case TRIGGER_SPRINT:
                            {
                                message = WordWrap.Wrap(player, "˯" +
                                    DialogMgr.GetLocStr(1090) + "˰\r\n" +
                                    DialogMgr.GetLocStr(1091) + "\r\n" +
                                    DialogMgr.GetLocStr(1092),
                                    wrapWidth,
                                    0);
                                break;
                            }
                            case TRIGGER_RUN:
                            {
                                // The run hint reuses the first two sprint strings and leaves out
                                // the third.
                                message = WordWrap.Wrap(player, "˯" +
                                    DialogMgr.GetLocStr(1090) + "˰\r\n" +
                                    DialogMgr.GetLocStr(1091),
                                    wrapWidth,
                                    0);
                                break;
                            }
                            case TRIGGER_MAGE_DEVOUR:
                            {
                                message = WordWrap.Wrap(player, "˯" +
                                    DialogMgr.GetLocStr(1078) + "˰\r\n" +
                                    DialogMgr.GetLocStr(1079),
                                    wrapWidth,
                                    0);
                                break;
                            }
                            case TRIGGER_EQUIPMENT:
                            {
                                message = WordWrap.Wrap(player, "˯" +
                                    DialogMgr.GetLocStr(1080) + "˰\r\n" +
                                    DialogMgr.GetLocStr(1081),
                                    wrapWidth,
                                    0);
                                break;
                            }
                            case TRIGGER_GRAPPLE:
                            {
                                message = WordWrap.Wrap(player, "˯" +
                                    DialogMgr.GetLocStr(1082) + "˰\r\n" +
                                    DialogMgr.GetLocStr(1083),
                                    wrapWidth,
                                    0);
                                break;
                            }
                        }
                    }
                    return;
                }
                // While the hint is unchanged, alpha rises or falls by frameTime per call. It can
                // overshoot 1 or 0 by up to one step.
                if(curMessage < 0)
                {
                    if(messageAlpha > 0f)
                    {
                        messageAlpha -= frameTime;
                    }
                }
                else
                {
                    if(messageAlpha < 1f)
                    {
                        messageAlpha += frameTime;
                    }
                }
            }
        }
    }
}
