/*
 * Queues full-screen announcement banners and shows them one at a time. Callers push integers into
 * per-kind queues through the Add methods. When nothing is showing and no dialog is open, Update
 * moves one queued item into messageState, counts frame down from 3 and clears the state when it
 * reaches 0. Draw then renders whatever banner is active that frame. A cloud of Wisp sprites is
 * seeded when a banner starts and ages on the banner's slowed clock. messageState, frame and the
 * wisp array are the state shared between Update and Draw, so Draw shows nothing once Update has
 * reset the type to None.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Common;
using ProjectMage.character;
using ProjectMage.gamestate.arenastate;
using ProjectMage.missions;
using ProjectMage.particles;
using ProjectMage.player;
using ProjectMage.sfx;
using ProjectMage.texturesheet;
using Chronicler.missions;
using Chronicler.dialog;
using Seltenix.UIFormat;
using Seltenix.hud;
using LootHero.loot;

namespace ProjectMage.gamestate
{
    public class BigGameMessage
    {
        /// <summary>
        /// Static so the nested Wisp struct, which holds no reference to a BigGameMessage, can draw
        /// random values in its constructor; every instance shares this one generator.
        /// </summary>
        private static Rand Rand = new Rand();

        /// <summary>
        /// Pairs a faction number with a display name until Update turns it into a Matchmade
        /// MessageState, where the faction becomes state and the name becomes auxString.
        /// </summary>
        public struct MatchmadeMessage
        {
            public int faciton;
            public string displayName;

            public MatchmadeMessage(int faction, string displayName)
            {
                this.faciton = faction;
                this.displayName = displayName;
            }
        }

        /// <summary>
        /// Pending banners, one list per kind; Update always takes index 0 of the first non-empty
        /// list in its fixed priority order, so within a list items play first-in, first-out. This
        /// list holds STATE_* values.
        /// </summary>
        public List<int> queuedState = new List<int>();
        /// <summary>
        /// Mission indexes into MissionCatalog.mission; queuedStart and queuedPartialUnlock hold
        /// the same kind of index.
        /// </summary>
        public List<int> queuedUnlock = new List<int>();
        public List<int> queuedStart = new List<int>();
        /// <summary>
        /// Indexes into LootCatalog.lootDef.
        /// </summary>
        public List<int> queuedAbilityItem = new List<int>();
        public List<int> queuedPartialUnlock = new List<int>();
        /// <summary>
        /// Glyph indexes later passed to UIRender.GetGlyphRect.
        /// </summary>
        public List<int> queuedNewGlyph = new List<int>();
        public List<MatchmadeMessage> queuedMatchmade = new List<MatchmadeMessage>();

        /// <summary>
        /// Countdown for the active banner: set to 3 when a banner starts and lowered by frameTime
        /// times a per-kind multiplier; Draw derives every fade and grow factor from frame or 3 -
        /// frame.
        /// </summary>
        public float frame = 0;

        /// <summary>
        /// Values carried in MessageState.state for Big banners; each selects a tint, a wisp color
        /// and a source rectangle in Draw.
        /// </summary>
        public const int STATE_MAGE_DEVOURED = 1;
        public const int STATE_MISSION_COMPLETE = 2;
        public const int STATE_OBLITERATED = 3;
        public const int STATE_VANQUISHED = 4;
        public const int STATE_MISSION_FAILED = 5;
        public const int STATE_GUARDIAN_VANQUISHED = 6;

        /// <summary>
        /// One decorative particle of the banner cloud; it drifts outward, spins, fades in and out
        /// on its own clock and is drawn four times mirrored.
        /// </summary>
        private struct Wisp
        {
            Vector2 loc;
            /// <summary>
            /// Velocity, seeded equal to loc so each wisp moves away from the center along its
            /// starting offset.
            /// </summary>
            Vector2 traj;

            float rotation;
            /// <summary>
            /// Spin speed in radians per unit of frameTime, between -1 and 1.
            /// </summary>
            float rDir;

            /// <summary>
            /// Remaining life; starts between 2.5 and 3, and a wisp with frame at or below 0 is
            /// neither updated nor drawn.
            /// </summary>
            public float frame;

            int img;

            float alpha;

            /// <summary>
            /// Draw scale; its fractional digits also set the per-wisp tint in Draw.
            /// </summary>
            float size;

            public Wisp(Vector2 loc)
            {
                this.loc = loc;
                traj = loc;

                rotation = Rand.GetRandomFloat(0, MathHelper.TwoPi);
                rDir = Rand.GetRandomFloat(-1, 1);

                frame = Rand.GetRandomFloat(2.5f, 3);

                img = Rand.GetRandomInt(9, 16);
                alpha = 0;

                size = Rand.GetRandomFloat(1, 2);
            }

            /// <summary>
            /// Does nothing once frame has run out, so dead or never-seeded slots cost only the
            /// check.
            /// </summary>
            public void Update(float frameTime)
            {
                if (frame > 0)
                {
                    float oldFrame = frame;
                    frame -= frameTime;

                    // Damps velocity by 10% each time frame crosses a multiple of 0.1, e.g. going
                    // from 2.71 to 2.69, so the drift slows in steps; a step that skips past
                    // several tenths still damps only once.
                    if ((int)(oldFrame * 10) != (int)(frame * 10))
                    {
                        traj *= .9f;
                    }

                    loc += traj * frameTime;

                    rotation += frameTime * rDir;

                    // Fades in at 2 per unit while more than 2 remain, capped at 1; a wisp seeded
                    // at 2.5 reaches full alpha just as frame hits 2.
                    if (frame > 2)
                    {
                        alpha += frameTime * 2;

                        if (alpha > 1)
                        {
                            alpha = 1;
                        }
                    }
                    // Below 0.5 alpha follows frame linearly down to 0, e.g. frame 0.25 gives 0.5;
                    // this overrides whatever the fade-in left.
                    if (frame < .5f)
                    {
                        alpha = frame * 2;
                    }
                }
            }

            /// <summary>
            /// Draws four copies: i from 0 to 3 maps to sign pairs (1,1), (-1,1), (1,-1), (-1,-1)
            /// applied to loc; copies 2 and 3 are turned by pi, and copies 1 and 2 are drawn
            /// flipped with negated rotation, so the cloud is symmetric about both axes through
            /// center.
            /// </summary>
            public void Draw(Vector2 center, float scale, MessageState messageState, PlayerFactions faction)
            {
                for (int i = 0; i < 4; ++i)
                {
                    float e = 1, e2 = 1;

                    if (i / 2 == 1)
                    {
                        e2 = -1;
                    }
                    if (i % 2 == 1)
                    {
                        e = -1;
                    }

                    float rot = rotation;
                    if (i > 1)
                    {
                        rot += MathHelper.Pi;
                    }

                    // The fractional parts of size*10 and size*17 act as two stable pseudo-random
                    // tint weights per wisp; e.g. size 1.23 gives ex 0.3 and ex2 0.91 (20.91 minus
                    // 20).
                    float r = size * 10;
                    float e4 = size * 17;
                    float ex = r - (int)r;
                    float ex2 = e4 - (int)e4;

                    // Tint stays black for PartialUnlock, NewGlyph, Unlock, Start and any Big
                    // state not listed below.
                    float fr = 0, fg = 0, fb = 0;
                    switch(messageState.messageType)
                    {
                        case BigGameMessage.MessageType.Big:
                            int state = messageState.state;
                            switch (state)
                            {
                                case ProjectMage.gamestate.BigGameMessage.STATE_MAGE_DEVOURED:
                                    fr = ex * .5f;
                                    fb = ex2 * .5f;
                                    break;
                                case ProjectMage.gamestate.BigGameMessage.STATE_GUARDIAN_VANQUISHED:
                                    fg = ex * .5f;
                                    fb = ex2 * .5f;
                                    break;
                                case ProjectMage.gamestate.BigGameMessage.STATE_OBLITERATED:
                                    fr = ex * .25f;
                                    // Green and blue follow red in proportion to obliteratedFrame
                                    // * 0.2, capped at 1, so the tint moves from pure red to grey
                                    // as that session counter reaches 5.
                                    float alpha = GameSessionMgr.gameSession.obliteratedFrame * .2f;
                                    if (alpha > 1)
                                    {
                                        alpha = 1;
                                    }

                                    fg = fr * alpha;
                                    fb = fr * alpha;
                                    break;
                                case ProjectMage.gamestate.BigGameMessage.STATE_MISSION_COMPLETE:
                                    fr = .3f;
                                    fg = .3f + ex * .3f;
                                    fb = .3f + ex2 * .3f;
                                    break;
                                case ProjectMage.gamestate.BigGameMessage.STATE_VANQUISHED:
                                    // Vanquished wisps take the faction passed to Draw, at half
                                    // strength.
                                    Vector3 col = PlayerFaction.GetFactionColor(faction) *.5f;
                                    fr = col.X;
                                    fg = col.Y;
                                    fb = col.Z;
                                    break;
                                case ProjectMage.gamestate.BigGameMessage.STATE_MISSION_FAILED:
                                    fr = ex * .25f;
                                    break;
                            }
                            break;
                        case BigGameMessage.MessageType.Matchmade:
                            // For Matchmade banners, state holds the faction number, so it is cast
                            // back here.
                            Vector3 col2 = PlayerFaction.GetFactionColor((PlayerFactions)messageState.state) * .5f;
                            fr = col2.X;
                            fg = col2.Y;
                            fb = col2.Z;

                            break;
                        case BigGameMessage.MessageType.AbilityItem:
                            // Ability item wisps use a fixed warm tint regardless of the item.
                            fr = .25f;
                            fg = .2f;
                            fb = .1f;
                            break;
                        case BigGameMessage.MessageType.PartialUnlock:
                            break;
                        case BigGameMessage.MessageType.NewGlyph:
                            break;
                    }

                    if (i == 1 || i == 2)
                    {
                        // loc is in units of 100 pixels at scale 1, mirrored by the sign pair
                        // before scaling.
                        ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(center + loc * new Vector2(e, e2) * scale * new Vector2(100, 100),
                            img, scale * new Vector2(1, 1) * (size), -rot, fr, fg, fb, alpha);
                    }
                    else
                    {
                        ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(center + loc * new Vector2(e, e2) * scale * new Vector2(100, 100),
                            img, scale * new Vector2(1, 1) * (size), rot, fr, fg, fb, alpha);
                    }
                }
            }
        }

        /// <summary>
        /// Alias of MessageType.None.
        /// </summary>
        public const MessageType TYPE_NONE = MessageType.None;

        public enum MessageType
        {
            None,
            Big,
            Unlock,
            Start,
            Matchmade,
            AbilityItem,
            PartialUnlock,
            NewGlyph
        };

        /// <summary>
        /// The banner currently on screen. Depending on messageType, state is a STATE_* value, a
        /// mission, loot or glyph index, or a faction number. auxString is the optional second text
        /// line used by Matchmade banners.
        /// </summary>
        public struct MessageState
        {
            public int state;
            public MessageType messageType;
            public StringBuilder auxString;

            public MessageState(int state, MessageType messageType, string auxString = null)
            {
                this.state = state;
                this.messageType = messageType;

                if (auxString != null)
                {
                    // The text is copied into a StringBuilder, the same form in which separatorStr
                    // is handed to Text.DrawText.
                    this.auxString = new StringBuilder(auxString);
                }
                else
                {
                    this.auxString = null;
                }
            }
        };
        public MessageState messageState;
        
        /// <summary>
        /// Sized 64, but CreateWisps seeds only the first 48; the rest keep a default frame of 0
        /// and are skipped by Update and Draw. Each new banner overwrites slots 0-47 whether or not
        /// older wisps are still alive.
        /// </summary>
        Wisp[] wisp;


        /// <summary>
        /// Drawn as the line between a banner's heading and its title.
        /// </summary>
        StringBuilder separatorStr;

        public BigGameMessage()
        {
            wisp = new Wisp[64];

            separatorStr = new StringBuilder("˱");
        }

        /// <summary>
        /// Obliterated banners are dropped while ColosseumMgr is active, and Mage Devoured banners
        /// while GauntletMgr is active; every other state is queued.
        /// </summary>
        internal void Add(int state, int aux = -1)
        {
            if (state == BigGameMessage.STATE_OBLITERATED && ColosseumMgr.IsActive)
            {
                return;
            }
            else if (state == BigGameMessage.STATE_MAGE_DEVOURED && GauntletMgr.IsActive)
            {
                return;
            }
            queuedState.Add(state);
        }

        internal void AddUnlock(int unlock)
        {
            queuedUnlock.Add(unlock);
        }
        internal void AddPartialUnlock(int unlock)
        {
            queuedPartialUnlock.Add(unlock);
        }
        internal void AddNewGlyph(int unlock)
        {
            queuedNewGlyph.Add(unlock);
        }
        internal void AddAbilityItem(int lootIdx)
        {
            queuedAbilityItem.Add(lootIdx);
        }

        internal void AddStart(int start)
        {
            queuedStart.Add(start);
        }

        /// <summary>
        /// The name stays a string until dequeued, then MessageState copies it into a
        /// StringBuilder.
        /// </summary>
        internal void AddMatchmade(int faction, string displayName)
        {
            queuedMatchmade.Add(new BigGameMessage.MatchmadeMessage(faction, displayName));
        }

        /// <summary>
        /// Runs each frame in three steps. First it advances the active banner's clock and expires
        /// it at 0. Then it plays rune sounds and ages the wisps. Finally, if nothing is showing
        /// and no dialog is open, it starts the next queued banner, so a banner that expires in
        /// this call frees the slot for one started in the same call.
        /// </summary>
        public void Update(float frameTime)
        {
            if (messageState.messageType != MessageType.None)
            {
                // A Big banner queued while an Unlock is showing cuts the Unlock short: the unlock
                // goes to the back of queuedUnlock and the slot is cleared. The return skips
                // dequeuing, so the Big banner starts on the next call because queuedState is
                // checked first; the re-queued unlock later replays from frame 3.
                if (queuedState.Count > 0 && messageState.messageType == MessageType.Unlock)
                {
                    queuedUnlock.Add(messageState.state);
                    messageState.messageType = MessageType.None;
                    return;
                }

                // Clock speed: frame starts at 3, so a banner lasts 3 / frameMult units of
                // frameTime, i.e. 5 normally, 10 for Obliterated and about 3.33 for Unlock.
                float frameMult = .6f;
                if (messageState.messageType == MessageType.Big && messageState.state == BigGameMessage.STATE_OBLITERATED)
                {
                    frameMult = .3f;
                }
                if (messageState.messageType == MessageType.Unlock)
                {
                    frameMult = .9f;
                }

                float oldFrame = frame;
                frame -= frameTime * frameMult;
                if (frame <= 0)
                {
                    // When the expiring banner announced the loot entry named grappling_hook, a
                    // game tutorial is pushed; the index is bounds-checked against the catalog
                    // first.
                    if(messageState.messageType == MessageType.AbilityItem)
                    {
                        int lootIdx = messageState.state;
                        if (lootIdx < LootCatalog.lootDef.Count && LootCatalog.lootDef[lootIdx].name == "grappling_hook")
                        {
                            GameSessionMgr.gameSession.gameSessionTutorial.PushGameTutorial(12);
                        }

                    }
                    messageState.messageType = MessageType.None;
                    // Called on every expiry, whatever the banner kind.
                    ProjectMage.player.PlayerMgr.FinishAwardingItems();
                }

                // Mirrors the rune fade formula in Draw and plays a sound when rune i's value
                // crosses 0.1 between oldFrame and frame, for rune indices 0 to 3; rune 0 crosses
                // at frame 2.775 and rune 3 at frame 2.1. The check is skipped if the banner
                // expired above, because messageType is then None.
                if (messageState.messageType == BigGameMessage.MessageType.Start || messageState.messageType == BigGameMessage.MessageType.PartialUnlock || messageState.messageType == MessageType.Unlock)
                {
                    for (int i = 0; i < 4; ++i)
                    {
                        float hf = (3 - frame) / 3;
                        float mf = (5 - i) * .15f + hf * 2 - 0.8f;
                        float of = (3 - oldFrame) / 3;
                        float omf = (5 - i) * .15f + of * 2 - 0.8f;

                        if (mf > .1f && omf <= .1f)
                        {
                            Sound.PlaySnd(Sound.sfxIdx, "runeletter", ScrollManager.scroll);
                        }
                    }
                }
                // Wisps age on the banner's slowed clock, so their life of 2.5 to 3 ends at or
                // before the banner's 3.
                UpdateWisps(frameTime * frameMult);
            }

            // Dequeue order is state, glyph, unlock, partial unlock, start, matchmade, then
            // ability item. Only one banner starts per call, and each one restarts frame at 3 and
            // reseeds the wisps.
            if (messageState.messageType == MessageType.None && !PlayerMgr.IsDialogActive())
            {
                if (queuedState.Count > 0)
                {
                    // Big banners start without a sound, as do Matchmade ones; the other kinds
                    // play one.
                    messageState = new MessageState(queuedState[0], MessageType.Big);
                    queuedState.RemoveAt(0);

                    CreateWisps();

                    frame = 3;
                }
                else if(queuedNewGlyph.Count > 0)
                {
                    Sound.PlaySnd(Sound.sfxIdx, "runeword", ScrollManager.scroll);

                    messageState = new MessageState(queuedNewGlyph[0], MessageType.NewGlyph);
                    queuedNewGlyph.RemoveAt(0);

                    CreateWisps();

                    frame = 3;
                }
                else if (queuedUnlock.Count > 0)
                {
                    Sound.PlaySnd(Sound.sfxIdx, "runeword", ScrollManager.scroll);

                    messageState = new MessageState(queuedUnlock[0], MessageType.Unlock);
                    queuedUnlock.RemoveAt(0);

                    CreateWisps();

                    frame = 3;
                }
                else if (queuedPartialUnlock.Count > 0)
                {
                    Sound.PlaySnd(Sound.sfxIdx, "runeword", ScrollManager.scroll);

                    messageState = new MessageState(queuedPartialUnlock[0], MessageType.PartialUnlock);
                    queuedPartialUnlock.RemoveAt(0);

                    CreateWisps();

                    frame = 3;
                }
                else if (queuedStart.Count > 0)
                {
                    Sound.PlaySnd(Sound.sfxIdx, "runeword", ScrollManager.scroll);
                    messageState = new MessageState(queuedStart[0], MessageType.Start);
                    queuedStart.RemoveAt(0);

                    CreateWisps();

                    frame = 3;
                }
                else if (queuedMatchmade.Count > 0)
                {
                    messageState = new MessageState(queuedMatchmade[0].faciton, MessageType.Matchmade, queuedMatchmade[0].displayName);
                    queuedMatchmade.RemoveAt(0);

                    CreateWisps();

                    frame = 3;
                }
                else if (queuedAbilityItem.Count > 0)
                {
                    Sound.PlaySnd(Sound.sfxIdx, "zone", ScrollManager.scroll);
                    messageState = new MessageState(queuedAbilityItem[0], MessageType.AbilityItem);
                    queuedAbilityItem.RemoveAt(0);

                    CreateWisps();

                    frame = 3;
                }
            }
        }

        private void CreateWisps()
        {
            // Seeds slots 0-47 with a random radius r in [0, 1] and angle a in [0, pi/2]. The
            // bounds scale cos(a)*r by 5 and sin(a)*r by 1.5, a wider horizontal than vertical
            // spread that Wisp.Draw mirrors four ways.
            for (int i = 0; i < 48; ++i)
            {
                float r = Rand.GetRandomFloat(0, 1);
                float a = Rand.GetRandomFloat(0, MathHelper.Pi / 2);

                wisp[i] = new Wisp(Rand.GetRandomVec2(0, ((float)Math.Cos(a) * r) * 5, 0, ((float)Math.Sin(a) * r) * 1.5f));
            }
        }

        /// <summary>
        /// Iterates all 64 slots; unseeded ones return at once because their frame is 0.
        /// </summary>
        private void UpdateWisps(float frameTime)
        {
            for (int i = 0; i < wisp.Length; ++i)
            {
                wisp[i].Update(frameTime);
            }
        }

        /// <summary>
        /// Renders the active banner, if any, inside one BeginAlpha/End pair; faction only reaches
        /// the wisps of Big banners, where it tints the Vanquished state. Layout is built for a
        /// 1080-pixel-high viewport and scaled by height / 1080, e.g. 0.667 at 720. A banner whose
        /// index fails its range check draws nothing while its timer still runs.
        /// </summary>
        public void Draw(PlayerFactions faction)
        {
            // Source rectangle in the interface texture for Big banners; Mage Devoured and
            // unlisted states keep this default, and the other states move Y and sometimes Height.
            Rectangle r = new Rectangle(640, 0, 832, 256);

            float width = Game1.Instance.GraphicsDevice.Viewport.Width;
            float height = Game1.Instance.GraphicsDevice.Viewport.Height;

            float scale = height / 1080;

            // Big banners sit 30% down the screen; the other kinds move center up to 25%.
            Vector2 center = new Vector2(width, height) * new Vector2(.5f, 0.30f);

            Common.SpriteTools.BeginAlpha();

            MessageType messageType = messageState.messageType;
            switch (messageType)
            {
                case BigGameMessage.MessageType.AbilityItem:
                    int lootIdx = messageState.state;
                    if (lootIdx < LootCatalog.lootDef.Count)
                    {
                        LootDef lootDef = LootCatalog.lootDef[lootIdx];

                        center = new Vector2(width, height) * new Vector2(.5f, .25f);



                        // Fades in over the first 0.5 (frame 3 to 2.5) and out over the last 0.5;
                        // e.g. frame 2.75 gives 0.5.
                        float alpha = 1;
                        if (frame > 2.5f)
                        {
                            alpha = (3 - frame) * 2;
                        }
                        if (frame < .5f)
                        {
                            alpha = frame * 2;
                        }

                        // Dark backing panel: sprite 0 stretched 8 by 3, tinted black, and growing
                        // by 10% per unit elapsed to 1.3 times its size at frame 0.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(center, 0, new Vector2(8, 3) * (1 + (3 - frame) * .1f) * scale * .7f, 0, 0, 0, 0, alpha);

                        for (int j = 0; j < wisp.Length; ++j)
                        {
                            if (wisp[j].frame > 0)
                            {
                                // Wisps are drawn at half the banner scale around the panel.
                                wisp[j].Draw(center, scale * .5f, messageState, PlayerFactions.None);
                            }
                        }

                        center.Y -= 5 * scale;

                        float red = 1;
                        float green = 1;
                        float blue = .7f;

                        // Text rows sit at -35 (heading), +5 (separator) and +35 (title) times
                        // scale from the shifted center.
                        Seltenix.hud.Text.DrawText(Chronicler.dialog.DialogMgr.GetLocString(1068),
                            center + new Vector2(0, scale * -35), new Color(red, green, blue, alpha), scale * .9f, 1);
                        Seltenix.hud.Text.DrawText(separatorStr,
                            center + new Vector2(0, scale * 5), new Color(red, green, blue, alpha), scale * .9f, 1);

                        Seltenix.hud.Text.DrawText(lootDef.GetTitleStr(),
                            center + new Vector2(0, scale * 35), new Color(1, 1, 1, alpha), scale * .8f, 1);
                        // Faint white backing at 10% of the banner alpha behind the item icon.
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(center + new Vector2(0, scale * 100), 0, new Vector2(1, 1) * scale, 0, 1, 1, 1,
                            alpha * .1f);

                        UIRender.DrawLootDef(lootDef, -1, -1, center + new Vector2(0, scale * 100), 1, alpha, scale * .7f);
                    }
                    break;
                case BigGameMessage.MessageType.NewGlyph:
                    int unlock = messageState.state;
                    if (unlock < LootCatalog.lootDef.Count)
                    {
                        // Laid out like the ability item panel, except that a glyph icon replaces
                        // the title and sits 70 rather than 100 below center.
                        center = new Vector2(width, height) * new Vector2(.5f, .25f);


                        float alpha = 1;
                        if (frame > 2.5f)
                        {
                            alpha = (3 - frame) * 2;
                        }
                        if (frame < .5f)
                        {
                            alpha = frame * 2;
                        }

                        Textures.tex[ParticleManager.spritesTexIdx].Draw(center, 0, new Vector2(8, 3) * (1 + (3 - frame) * .1f) * scale * .7f, 0, 0, 0, 0, alpha);

                        for (int j = 0; j < wisp.Length; ++j)
                        {
                            if (wisp[j].frame > 0)
                            {
                                wisp[j].Draw(center, scale * .5f, messageState, PlayerFactions.None);
                            }
                        }

                        center.Y -= 5 * scale;

                        float red = 1;
                        float green = 1;
                        float blue = .7f;

                        Seltenix.hud.Text.DrawText(Chronicler.dialog.DialogMgr.GetLocString(675),
                            center + new Vector2(0, scale * -35), new Color(red, green, blue, alpha), scale * .9f, 1);
                        Seltenix.hud.Text.DrawText(separatorStr,
                            center + new Vector2(0, scale * 5), new Color(red, green, blue, alpha), scale * .9f, 1);

                        Textures.tex[ParticleManager.spritesTexIdx].Draw(center + new Vector2(0, scale * 70), 0, new Vector2(1, 1) * scale, 0, 1, 1, 1,
                            alpha * .1f);

                        // The glyph is drawn from the interface texture with origin (64, 64) about
                        // its rectangle and the current alpha.
                        SpriteTools.sprite.Draw(UIRender.interfaceTex, center + new Vector2(0, scale * 70),
                            UIRender.GetGlyphRect(unlock), new Common.Color(1, 1, 1, alpha),
                            0, new Vector2(64, 64), scale, SpriteEffects.None, 0);
                    }
                    break;
                case BigGameMessage.MessageType.Unlock:
                case BigGameMessage.MessageType.Start:
                case BigGameMessage.MessageType.PartialUnlock:
                    int unlockidx = messageState.state;
                    // Shared by the three mission banner kinds; state is a mission index, checked
                    // against both ends of MissionCatalog.mission.
                    if (unlockidx > -1 && unlockidx < MissionCatalog.mission.Count)
                    {
                        center = new Vector2(width, height) * new Vector2(.5f, .25f);

                        Mission mission = MissionCatalog.mission[unlockidx];


                        float alpha = 1;
                        if (frame > 2.5f)
                        {
                            alpha = (3 - frame) * 2;
                        }
                        if (frame < .5f)
                        {
                            alpha = frame * 2;
                        }

                        Textures.tex[ParticleManager.spritesTexIdx].Draw(center, 0, new Vector2(8, 3) * (1 + (3 - frame) * .1f) * scale * .7f, 0, 0, 0, 0, alpha);

                        for (int j = 0; j < wisp.Length; ++j)
                        {
                            if (wisp[j].frame > 0)
                            {
                                wisp[j].Draw(center, scale * .5f, messageState, PlayerFactions.None);
                            }
                        }

                        // The text block starts 20 rather than 5 above center, leaving room for
                        // the rune row below.
                        center.Y -= 20 * scale;

                        float red = 1;
                        float green = 1;
                        float blue = .7f;

                        // Heading string and color depend on the mission type: Start banners
                        // always use 747, other kinds use a per-type string, and types not listed
                        // keep 391 with the default pale yellow.
                        int textIdx = 391;

                        switch (mission.GetMissionType())
                        {
                            case 0:
                                if (messageState.messageType == MessageType.Start)
                                {
                                    textIdx = 747;
                                }
                                else if (messageState.messageType == MessageType.PartialUnlock)
                                {
                                    textIdx = 864;
                                }
                                else
                                {
                                    textIdx = 391;
                                }
                                break;
                            case 1:
                                if (messageState.messageType == MessageType.Start)
                                {
                                    textIdx = 747;
                                }
                                else
                                {
                                    textIdx = 749;
                                }
                                break;
                            case 2:
                                if (messageState.messageType == MessageType.Start)
                                {
                                    textIdx = 747;
                                }
                                else
                                {
                                    textIdx = 953;
                                }
                                red = .5f; green = .6f; blue = 1;
                                break;
                            case 3:
                                if (messageState.messageType == MessageType.Start)
                                {
                                    textIdx = 747;
                                }
                                else
                                {
                                    textIdx = 477;
                                }
                                red = .7f; green = .7f; blue = .7f;
                                break;
                            case 4:
                                {
                                    if (messageState.messageType == MessageType.Start)
                                    {
                                        textIdx = 747;
                                    }
                                    else
                                    {
                                        textIdx = 659;
                                    }
                                    // The faction tint is brightened by adding 0.5 to each
                                    // channel.
                                    Vector3 factionColor = PlayerFaction.GetFactionColor(mission.GetFactionIdx());
                                    red = factionColor.X;
                                    green = factionColor.Y;
                                    blue = factionColor.Z;
                                    red += .5f;
                                    green += .5f;
                                    blue += .5f;
                                    break;
                                }
                        }

                        Seltenix.hud.Text.DrawText(Chronicler.dialog.DialogMgr.GetLocString(textIdx),
                            center + new Vector2(0, scale * -35), new Color(red, green, blue, alpha), scale * .9f, 1);
                        Seltenix.hud.Text.DrawText(separatorStr,
                            center + new Vector2(0, scale * 5), new Color(red, green, blue, alpha), scale * .9f, 1);

                        // Partial unlocks show a fixed localized line instead of the mission
                        // title.
                        if (messageState.messageType == MessageType.PartialUnlock)
                        {
                            Seltenix.hud.Text.DrawText(Chronicler.dialog.LocStrings.GetLocString(863),
                                center + new Vector2(0, scale * 35), new Color(1, 1, 1, alpha), scale * .8f, 1);
                        }
                        else
                        {
                            Seltenix.hud.Text.DrawText(mission.GetTitleStr(),
                                center + new Vector2(0, scale * 35), new Color(1, 1, 1, alpha), scale * .8f, 1);
                        }

                        // Five runes fade in one after another: rune i becomes visible once (5 -
                        // i) * 0.15 + 2 * (3 - frame) / 3 - 0.8 exceeds 0, e.g. rune 0 below frame
                        // 2.925 and rune 4 below frame 2.025, then all fade out together below
                        // frame 0.5. mission.runes must therefore hold at least five entries.
                        for (int i = 0; i < 5; ++i)
                        {
                            float nf = (3 - frame) / 3;
                            // Overwrites the panel alpha, which the text above has already used.
                            alpha = (5 - i) * .15f + nf * 2 - 0.8f;

                            if (alpha > 1)
                            {
                                alpha = 1;
                            }

                            if (frame < .5f)
                            {
                                alpha *= frame / .5f;
                            }

                            if (alpha > 0)
                            {
                                // Runes sit 50 apart horizontally, centered on rune 2, and 80
                                // below the text center (2 * 40), all times scale.
                                Vector2 letterPos = center + new Vector2(i - 2, 2) * scale * new Vector2(50, 40);
                                if (messageState.messageType == MessageType.PartialUnlock)
                                {
                                    // On partial unlocks, slots 1 and 2 show a localized string
                                    // instead of their rune.
                                    if (i == 1 || i == 2)
                                    {
                                        Seltenix.hud.Text.DrawText(Chronicler.dialog.LocStrings.GetLocString(231),
                                            letterPos + new Vector2(0, 20 * scale), new Color(1, 1, 1, alpha), scale * 1.2f, 1);
                                        continue;
                                    }
                                }
                                
                                SpriteTools.sprite.Draw(UIRender.interfaceTex, letterPos,
                                    UIRender.GetGlyphRect(mission.runes[i]), new Common.Color(1, 1, 1, alpha),
                                    0, new Vector2(64, 64), scale * .6f, SpriteEffects.None, 0);
                            }
                        }
                    }
                    break;
                // Big banners draw an image from the interface texture instead of localized text,
                // at full scale over a tinted backing panel.
                case BigGameMessage.MessageType.Big:
                    {
                        int state = messageState.state;
                        switch (state)
                        {
                            case ProjectMage.gamestate.BigGameMessage.STATE_MISSION_COMPLETE:
                                r.Y = 256;
                                break;
                            case ProjectMage.gamestate.BigGameMessage.STATE_OBLITERATED:
                                r.Y = 512;
                                r.Height = 128;
                                break;
                            case ProjectMage.gamestate.BigGameMessage.STATE_VANQUISHED:
                                r.Y = 832;
                                // Lowering scale here also shrinks the panel and the wisps drawn
                                // below.
                                scale *= .85f;
                                break;
                            case ProjectMage.gamestate.BigGameMessage.STATE_MISSION_FAILED:
                                r.Y = 1088;
                                scale *= .95f;
                                break;
                            case ProjectMage.gamestate.BigGameMessage.STATE_GUARDIAN_VANQUISHED:
                                r.Y = 1344;
                                r.Height = 128;
                                break;
                        }

                        // Fades in over a full unit (frame 3 to 2) rather than 0.5, and out below
                        // 0.5.
                        float alpha2 = 1;
                        if (frame > 2)
                        {
                            alpha2 = 3 - frame;
                        }
                        if (frame < .5f)
                        {
                            alpha2 = frame * 2;
                        }

                        // Backing tint; Vanquished and unlisted states stay black.
                        float red = 0;
                        float green = 0;
                        float blue = 0;

                        switch (state)
                        {
                            case ProjectMage.gamestate.BigGameMessage.STATE_MISSION_COMPLETE:
                                red = 1;
                                green = 1;
                                blue = 1;
                                break;
                            case ProjectMage.gamestate.BigGameMessage.STATE_GUARDIAN_VANQUISHED:
                                red = 0;
                                green = 1;
                                blue = 1;
                                break;
                            case ProjectMage.gamestate.BigGameMessage.STATE_MAGE_DEVOURED:
                                red = 0.1f;
                                green = 0;
                                blue = 0.5f;
                                break;
                            case ProjectMage.gamestate.BigGameMessage.STATE_OBLITERATED:
                                red = 0.2f;
                                float alpha = GameSessionMgr.gameSession.obliteratedFrame * .2f;
                                if (alpha > 1)
                                {
                                    alpha = 1;
                                }

                                green = red * alpha;
                                blue = red * alpha;
                                break;
                            case ProjectMage.gamestate.BigGameMessage.STATE_MISSION_FAILED:
                                red = 0.25f;
                                break;
                        }
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(center, 0, new Vector2(8, 3) * (1 + (3 - frame) * .1f) * scale, 0, red, green, blue, alpha2);

                        for (int j = 0; j < wisp.Length; ++j)
                        {
                            if (wisp[j].frame > 0)
                            {
                                wisp[j].Draw(center, scale, messageState, faction);
                            }
                        }

                        // Drawn centered on center through an origin of half the rectangle,
                        // growing with the same factor as the panel.
                        SpriteTools.sprite.Draw(UIRender.interfaceTex, center, r,
                            new Common.Color(1, 1, 1, alpha2), 0, new Vector2(r.Width / 2, r.Height / 2), new Vector2(1, 1) * (1 + (3 - frame) * .1f) * scale, SpriteEffects.None, 0);
                        
                        break;
                    }
                case BigGameMessage.MessageType.Matchmade:
                    {
                        // state carries the faction number; factions outside the six listed leave
                        // textId at -1, so nothing is drawn while the banner's time runs out.
                        PlayerFactions fi = (PlayerFactions)messageState.state;
                        int textId = -1;
                        switch (fi)
                        {
                            case PlayerFactions.Dawnlight:
                                textId = 880;
                                break;
                            case PlayerFactions.Shroud:
                                textId = 891;
                                break;
                            case PlayerFactions.BlueHeart:
                                textId = 877;
                                break;
                            case PlayerFactions.Sheriff:
                                textId = 889;
                                break;
                            case PlayerFactions.Oathbound:
                                textId = 886;
                                break;
                            case PlayerFactions.ChaosEater:
                                textId = 879;
                                break;
                        }
                        if (textId >= 0)
                        {
                            center = new Vector2(width, height) * new Vector2(.5f, .25f);



                            float alpha = 1;
                            if (frame > 2.5f)
                            {
                                alpha = (3 - frame) * 2;
                            }
                            if (frame < .5f)
                            {
                                alpha = frame * 2;
                            }

                            Textures.tex[ParticleManager.spritesTexIdx].Draw(center, 0, new Vector2(8, 3) * (1 + (3 - frame) * .1f) * scale * .7f, 0, 0, 0, 0, alpha);

                            for (int j = 0; j < wisp.Length; ++j)
                            {
                                if (wisp[j].frame > 0)
                                {
                                    wisp[j].Draw(center, scale * .5f, messageState, PlayerFactions.None);
                                }
                            }

                            // Without a display name the heading sits alone 15 below center; with
                            // one, the heading moves to 15 above and the name goes 35 below.
                            if (messageState.auxString == null)
                            {
                                Seltenix.hud.Text.DrawText(Chronicler.dialog.DialogMgr.GetLocString(textId),
                                    center + new Vector2(0, scale * 15), new Color(.9f, .9f, .9f, alpha), scale * .9f, 1);
                            }
                            else
                            {
                                Seltenix.hud.Text.DrawText(Chronicler.dialog.DialogMgr.GetLocString(textId),
                                    center + new Vector2(0, scale * -15), new Color(.9f, .9f, .9f, alpha), scale * .9f, 1);
                                Seltenix.hud.Text.DrawText(messageState.auxString,
                                    center + new Vector2(0, scale * 35), new Color(.9f, .9f, .9f, alpha), scale * .9f, 1);
                            }
                        }
                        break;
                    }
            }
            // Closes the batch opened by BeginAlpha even when nothing was drawn.
            SpriteTools.End();
        }
    }
}
