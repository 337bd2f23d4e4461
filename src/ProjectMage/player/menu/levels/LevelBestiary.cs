/*
 * Shows a paged list of catalog monsters next to a detail panel for the chosen one. The panel
 * holds a title, kill and death counts, a wrapped description and a preview of the monster drawn
 * into its own render target. Activate resets to page 0, builds the list and loads the first
 * monster the player has any kills or deaths against. Update moves the cursor, flips pages with
 * the category keys and, on accept, loads a monster only if the player has it. Prepare redraws the
 * preview into beastTarg from the character that InitMonster set up. The list and the accept
 * lookup count only entries that pass IsMonster, so list positions and catalog indices differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProjectMage.texturesheet;
using ProjectMage.particles;
using Common;
using ProjectMage.character;
using Cyrira;
using ProjectMage.player;
using ProjectMage.hud;
using ProjectMage.gamestate;
using Chronicler.dialog;

namespace ProjectMage.player.menu.levels
{
    public class LevelBestiary : LevelBase
    {
        /// <summary>
        /// Indices of the screen's Description, List and Beast components as GetComponentIdx
        /// returns them; only beastComponentIdx is checked against -1 before use.
        /// </summary>
        public int descComponentIdx;
        public int optionListComponentIdx;
        public int beastComponentIdx;
        /// <summary>
        /// Slots in blockText: 0 holds the wrapped description, 1 the labels of the current page.
        /// </summary>
        const int DATA_IDX_DESC = 0;
        const int DATA_IDX_LIST = 1;

        /// <summary>
        /// Slots in text: 0 holds the title, 1 the kill count and 2 the death count; InitMonster
        /// sets 1 and 2 to null when there is no monster to show.
        /// </summary>
        const int DATA_IDX_HEADER_LABEL = 0;
        const int DATA_IDX_KILL_COUNT = 1;
        const int DATA_IDX_DEATH_COUNT = 2;

        /// <summary>
        /// Zero-based page of the list; page p starts at the (p * COUNT_PER_SCREEN)-th listed
        /// monster.
        /// </summary>
        public int selScreen;
        /// <summary>
        /// Catalog index of the first beastInfo entry with any kills or deaths, or -1 if there is
        /// none; while it is -1, Prepare draws nothing into the panel.
        /// </summary>
        int firstMonster;

        const int COUNT_PER_SCREEN = 14;

        /// <summary>
        /// Preview character, set up again by InitMonster for each monster shown; Update forces it
        /// back to fixed state after each update.
        /// </summary>
        public Character character;

        /// <summary>
        /// Render target sized to the Beast component; Prepare creates it on first use, and it
        /// stays null if that component is missing.
        /// </summary>
        public RenderTarget2D beastTarg;

        public LevelBestiary(string strScreen, Player player)
        {
            Init(strScreen, player);

            this.descComponentIdx = GetComponentIdx("Description");
            this.optionListComponentIdx = GetComponentIdx("List");
            this.beastComponentIdx = GetComponentIdx("Beast");

            selScreen = 0;
            this.character = new Character(-1);
            character.bestiaryChar = true;
        }

        public void Prepare(GraphicsDevice GraphicsDevice)
        {
            // With no Beast component, CreateTarget leaves the target null and the second check
            // skips all drawing.
            if (beastTarg == null) CreateTarget(GraphicsDevice);
            if (beastTarg != null)
            {
                GraphicsDevice.SetRenderTarget(beastTarg);
                // Clears to fully transparent black, so nothing from an earlier preview remains.
                beastTarg.GraphicsDevice.Clear(new Color(0F, 0F, 0F, 0F));
                SpriteTools.BeginAlpha();

                if (this.character != null && firstMonster > -1)
                {
                    Bestiary.monsters.MonsterDef mDef = Bestiary.monsters.MonsterCatalog.monsterDef[character.monsterIdx];
                    float bestiaryPanelDepth = .005F;
                    float panelH = beastTarg.Height;
                    float panelW = beastTarg.Width;

                    //draw character
                    float scrollManagerOldDepth = ScrollManager.cannedDepth[0];
                    // yScale fits the monster's shadowHeight + boxSubHeight into 180 units and is
                    // capped at .5; when it is capped, yMultIdeal moves halfway toward .96 * (.5 /
                    // yScale). Example: a sum of 120 gives yScale 1.5, so yMultIdeal becomes (.96
                    // + .32) / 2 = .64 and yScale becomes .5.
                    float yScale = 180f / (mDef.shadowHeight + mDef.boxSubHeight);
                    float yScaleMax = .5f;
                    float yMultIdeal = .96F;
                    if (yScale > yScaleMax)
                    {
                        yMultIdeal = (yMultIdeal + (yMultIdeal * (yScaleMax / (yScale)))) / 2F;
                        yScale = yScale * (yScaleMax / (yScale));

                    }
                    // The canned depth for this draw scales with panel height and yScale; the
                    // value saved above is put back once the character is drawn.
                    ScrollManager.cannedDepth[0] = (float)panelH * bestiaryPanelDepth * (float)yScale;
                    // Monsters whose boxSubHeight is at least their shadowHeight sit at half the
                    // height, e.g. .96 of the panel becomes .48.
                    if (mDef.boxSubHeight >= mDef.shadowHeight)
                        yMultIdeal *= .5f;
                    // cv is the anchor in panel pixels; GetRealLoc turns it into the location that
                    // becomes the character's loc and groundY.
                    Vector2 cv = new Vector2(panelW * .5f, panelH * yMultIdeal);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(cv, 0, new Vector2(2F, 0.5F) * 1f, 0F, 0, 0, 0, alpha, 0.65005004f);
                    Vector2 d2 = new Vector2(beastTarg.Width, beastTarg.Height);
                    // Skirt and cloth drawing get the target's size as their projection, matching
                    // the panel they are drawn into.
                    Cyrira.character.draw.CharPhysicsSetSkirtDraw.SetProjection(d2);
                    Cyrira.character.draw.CharPhysicsSetClothDraw.SetProjection(d2);
                    Vector2 loc = ScrollManager.GetRealLoc(cv);
                    this.character.loc = loc;
                    this.character.draw.tintDrawMode = false;
                    this.character.draw.tintVal = 0F;
                    this.character.draw.groundY = character.loc.Y;
                    this.character.Draw(cv, ScrollManager.cannedDepth[0]);
                    GameSessionMgr.gameSession.mapMgr.glowMgr.DrawForBestiary(Textures.tex[ParticleManager.spritesTexIdx]);
                    ScrollManager.cannedDepth[0] = scrollManagerOldDepth;
                    // Draws one sprite centred on each edge midpoint, in the order left, top,
                    // right, bottom; even passes use the tall scale (30% width, 150% height, times
                    // .01) and odd passes the wide one.
                    for(int i = 0; i < 4; i++)
                    {
                        float vExpandX = panelW / 2;
                        if (i == 0) vExpandX = 0;
                        if (i == 2) vExpandX = panelW;
                        float vExpandY = panelH / 2;
                        if (i == 1) vExpandY = 0;
                        if (i == 3) vExpandY = panelH;
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(new Vector2(vExpandX, vExpandY), 0, ( i % 2 == 0 ? new Vector2(panelW * .3F, panelH * 1.5F) : new Vector2(panelW * 1.5F, panelH * .3F)) * .01f, 0F, 0, 0, 0, 1F, 0.65005004f);
                    }
                }

                SpriteTools.End();
            }
        }
        public void CreateTarget(GraphicsDevice GraphicsDevice)
        {
            if (this.beastComponentIdx > -1)
            {
                Rectangle rectBeast = screen.uiComponent[this.beastComponentIdx].GetRect();
                // The name carries the player's ID, so each player gets a separately named target.
                this.beastTarg = FrameworkImpl.CreateRenderTarget2D("beasttarg" + this.player.ID.ToString(), GraphicsDevice, rectBeast.Width, rectBeast.Height);
            }
        }

        public override void Activate()
        {
            // Loads a fixed monster so the character has valid state before any InitMonster;
            // exists is cleared and clothes are hidden, as InitMonster also does.
            this.character.Init(new Vector2(), 1, "skelbling", -1);
            this.character.exists = false;
            this.character.draw.showClothes = false;

            this.selScreen = 0;

            CreateMonsterList();

            firstMonster = -1;
            // beastInfo is read with the same index as the catalog, so the first entry with a kill
            // or death gives the catalog index shown on entry; with none, InitMonster(-1) shows
            // the placeholder title and text.
            for (int i = 0; i < this.player.bestiary.beastInfo.Length; i++)
            {
                if (this.player.bestiary.beastInfo[i].kills > 0 || this.player.bestiary.beastInfo[i].deaths > 0)
                {
                    firstMonster = i;
                    break;
                }
            }
            InitMonster(firstMonster);
            base.Activate();
        }


        /// <summary>
        /// Loads catalog entry idx into the detail panel, or placeholder strings when idx is -1. It
        /// first pads blockText to one slot and text to three, so the indexed writes below stay in
        /// range.
        /// </summary>
        public void InitMonster(int idx)
        {
            if (this.blockText == null)
            {
                this.blockText = new List<StringBuilder[]>();
            }
            while (this.blockText.Count < 1)
            {
                this.blockText.Add(null);
            }
            int charsPerLine = this.screen.uiComponent[(int)(this.descComponentIdx)].GetCharsPerLine();

            if (this.text == null)
            {
                this.text = new List<StringBuilder>();
            }
            while (this.text.Count < 3)
                this.text.Add(new StringBuilder());

            if (idx > -1)
            {
                Bestiary.monsters.MonsterDef m = Bestiary.monsters.MonsterCatalog.monsterDef[idx];

                this.character.Init(new Vector2(), player.IsLocalCoopPlayer()?0:1, m.name, -1);
                this.character.exists = false;
                this.character.draw.showClothes = false;

                // The bestiary animation is optional; when CheckAnim gives -1, the animation set
                // by Init is kept.
                if (this.character.anim.CheckAnim("bestiary") > -1)
                    this.character.anim.SetAnim("bestiary", false, true);
                // The description is wrapped to the Description component's width in characters.
                blockText[0] = WordWrap.Wrap(this.player, m.GetDescription(this.player, idx, character), charsPerLine, 5);
                SetTextLootIdx(idx);
                this.text[0] = new StringBuilder(m.title[Game1.language]);
                this.text[1] = new StringBuilder(this.player.bestiary.beastInfo[idx].kills.ToString());
                this.text[2] = new StringBuilder(this.player.bestiary.beastInfo[idx].deaths.ToString());
            }
            else
            {
                this.text[0] = new StringBuilder(DialogMgr.GetLocStr(472));
                blockText[0] = WordWrap.Wrap(this.player, DialogMgr.GetLocStr(842), charsPerLine, 5);
                this.text[1] = null;
                this.text[2] = null;

            }
        }

        /// <summary>
        /// A catalog entry appears in the list only if its type is 1, it is not a dummy or maskArms
        /// entry, and it has no linked monster.
        /// </summary>
        bool IsMonster(int i)
        {
            return ((Bestiary.monsters.MonsterCatalog.monsterDef[i].type == 1) &&
                    Bestiary.monsters.MonsterCatalog.monsterDef[i].gameMonster.dummy == false &&
                    Bestiary.monsters.MonsterCatalog.monsterDef[i].gameMonster.maskArms == false &&
                    Bestiary.monsters.MonsterCatalog.monsterDef[i].gameMonster.linkedMonster < 0);
        }

        /// <summary>
        /// Returns the catalog index of the n-th listed entry on page screen: it finds the page's
        /// first entry with the one-argument overload, then counts listed entries from there.
        /// Example: screen 1, n 3 gives the listed entry with zero-based ordinal 17, or -1 past the
        /// end.
        /// </summary>
        int GetNthMonster(int n, int screen)
        {
            int tmpScreen = screen * 14;//should be fine using non-routine monsterId to find starting point
            int j = GetNthMonster(tmpScreen);
            int monsterCount = 0;
            for (int i = j; i < Bestiary.monsters.MonsterCatalog.monsterDef.Count; i++)
            {
                if(IsMonster(i)){
                    if(monsterCount == n)
                        return i;
                    monsterCount++;
                }
            }
            return -1;
        }
        /// <summary>
        /// Catalog index of the n-th (zero-based) entry that passes IsMonster, or -1 if fewer
        /// exist.
        /// </summary>
        int GetNthMonster(int n)
        {
            int monsterCount = 0;
            for (int i = 0; i < Bestiary.monsters.MonsterCatalog.monsterDef.Count; i++)
            {
                if (IsMonster(i))
                {
                    if (monsterCount == n)
                        return i;
                    monsterCount++;
                }
            }
            return -1;
        }

        /// <summary>
        /// Fills blockText[1] with up to COUNT_PER_SCREEN numbered labels for the current page.
        /// Known monsters show their title and unknown ones a question-mark label, each set between
        /// its own marker characters. Once the catalog runs out, the remaining lines become empty
        /// strings. Example: on page 1 the first label is numbered 15.
        /// </summary>
        public void CreateMonsterList()
        {
            // screen is the zero-based ordinal of the page's first monster, not a page number.
            int screen = selScreen * COUNT_PER_SCREEN;
            int lCnt = 0;
            if (this.blockText == null)
            {
                this.blockText = new List<StringBuilder[]>();
            }
            while (this.blockText.Count < 2)
            {
                this.blockText.Add(null);
            }
            if (blockText[1] == null)
                blockText[1] = new StringBuilder[COUNT_PER_SCREEN];

            int j = GetNthMonster(screen);
            for (int i = 0; i < Bestiary.monsters.MonsterCatalog.monsterDef.Count; i++)
            {
                //REQUIRES BESTIARY ID, doesn't care about Monster ID because this is how menu displays monsters to find
                int pMonId = i + j;
                if (pMonId < Bestiary.monsters.MonsterCatalog.monsterDef.Count)//to handle screening down below monsters
                {
                    if (IsMonster(pMonId))
                    {
                        bool hasMon = this.player.bestiary.HasMonster(pMonId);
                        blockText[1][lCnt] = new StringBuilder((lCnt + 1 + screen).ToString() + ". " + (hasMon ? ("˯" + Bestiary.monsters.MonsterCatalog.monsterDef[pMonId].title[Game1.language] + "˰") : "˴???˵"));
                        lCnt++;
                        if (lCnt >= COUNT_PER_SCREEN)
                            return;
                    }
                }
                else//screen monsters down after that
                {
                    blockText[1][lCnt] = new StringBuilder("");
                    lCnt++;
                    if (lCnt >= COUNT_PER_SCREEN)
                        break;
                }
            }
        }

        internal override int GetTipType()
        {
            return 17;
        }

        /// <summary>
        /// Page count is ceil(count / COUNT_PER_SCREEN) through integer division: 30 entries give
        /// (29 / 14) + 1 = 3. Zero entries still give 1, because -1 / 14 truncates to 0, so the
        /// page modulo in Update never divides by zero.
        /// </summary>
        public int GetMonsterScreenCount()
        {
            int count = 0;
            for (int i = 0; i < Bestiary.monsters.MonsterCatalog.monsterDef.Count; i++)
            {
                if (IsMonster(i))
                {
                    count++;
                }
            }
            return ((count - 1) / COUNT_PER_SCREEN) + 1;
        }

        /// <summary>
        /// Only resets the equipment's last described loot to -1.
        /// </summary>
        private void SetTextLootIdx(int monsterIdx)
        {
            Bestiary.monsters.MonsterDef mon = Bestiary.monsters.MonsterCatalog.monsterDef[monsterIdx];
            this.player.equipment.lastDescribedLootDef = -1;
        }

        public override void Update(Character character, float frameTime)
        {
            // Init is rerun with the same screen name and player so the screen is loaded again in
            // the new language.
            if (this.pGameLanguage != Game1.language)//language changed in level
                Init(screen.name, player);
            if (this.character != null)
            {
                // The preview's update still runs; afterwards AI, state, facing, visibility and
                // tint are forced to fixed values, overriding whatever the update set.
                this.character.charAI.active = false;
                this.character.draw.updatePhysicsDraw = true;
                this.character.update.Update(frameTime);
                this.character.state = 0;
                this.character.face = 1;
                this.character.draw.invis = 0f;
                this.character.draw.tintDrawMode = false;
                this.character.draw.tintThresh = 0F;
                this.character.draw.tintVal = 0F;
            }
            if (CanInput())
            {
                if (this.player.keys.keyCancel == true)
                {
                    this.PlayCancel();
                    ReturnLevel();
                }
                int lSelYMax = screen.uiComponent[this.optionListComponentIdx].GetSelYMax();
                if (this.player.keys.keyLeft == true || this.player.keys.keyRight)
                {
                    this.PlaySelect();
                    // Left and right jump half the list to switch columns: with lSelYMax 14, selY
                    // 3 goes to 10 and 10 goes back to 3.
                    selY = (selY + (lSelYMax / 2)) % lSelYMax;
                }
                if (this.player.keys.keyUp == true)
                {
                    this.PlaySelect();
                    // Adding lSelYMax - 1 steps up by one with wraparound and keeps the value
                    // non-negative: selY 0 becomes lSelYMax - 1.
                    selY = (selY + (lSelYMax - 1)) % lSelYMax;
                }
                if (this.player.keys.keyDown == true)
                {
                    this.PlaySelect();
                    selY = (selY + 1) % lSelYMax;
                }

                if (this.player.keys.keyAccept == true)
                {
                    // selY is a position on the current page and is mapped to a catalog index;
                    // only monsters the player has are loaded, and the rest get the cancel sound.
                    int idx = GetNthMonster(selY, selScreen);
                    if (idx > -1)
                    {
                        if (this.player.bestiary.HasMonster(idx))
                        {
                        this.PlayAccept();
                        this.InitMonster(idx);
                        }
                        else
                        {
                            this.PlayCancel();
                        }
                    }
                    else
                    {
                        this.PlayCancel();
                    }
                }

                if (this.player.keys.keyCatRight == true)
                {
                    this.PlaySelect();
                    // Pages cycle in both directions and the list is rebuilt; selY keeps its
                    // value.
                    this.selScreen = (this.selScreen + 1) % GetMonsterScreenCount();
                    CreateMonsterList();
                }
                if (this.player.keys.keyCatLeft == true)
                {
                    this.PlaySelect();
                    int screenCount = GetMonsterScreenCount();
                    this.selScreen = (this.selScreen + (screenCount - 1)) % screenCount;
                    CreateMonsterList();
                }
            }

            UpdateTextBoxScroll(frameTime, this.descComponentIdx, DATA_IDX_DESC);
        }
        /// <summary>
        /// Closes the bestiary and reopens the game menu (screen 10); its selY is read before
        /// Activate and written back after, so the menu cursor keeps its position.
        /// </summary>
        public void ReturnLevel()
        {
            this.Deactivate();
            LevelGameMenu gameMenuLevel = (LevelGameMenu)this.player.menu.GetLevelByScreen(10);
            int selYMem = gameMenuLevel.selY;
            gameMenuLevel.Activate();
            gameMenuLevel.selY = selYMem;
        }
    }
}
