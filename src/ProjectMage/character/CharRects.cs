/*
 * Keeps a fixed array of screen-space rectangles approximating each drawn body part of a
 * character, rebuilt every frame and then used for point hits, contact offsets, particle spawning
 * and a debug overlay. Init must run before SetRect, because SetRect reads the texture cells that
 * Init caches. Each frame Clear blanks the used slots, and SetRect or SetPhantomRect then refill
 * them. rectCount marks how far the current frame's slots reach, pRectCount keeps the previous
 * reach, and topVal tracks the highest part top. A slot with zero width counts as empty and is
 * skipped by most readers.
 */
using System;
using System.Linq;
using Common;
using Cyrira.character.def;
using Bestiary.monsters;
using ProjectMage.Monsters;
using ProjectMage.texturesheet;
using Cartographer.TextureSheet;
using Cartographer.TextureSheet.subflags;
using ProjectMage.particles;

namespace ProjectMage.character {
    public class CharRects {
        private Character character;
        /// <summary>
        /// Fixed at 32 slots; SetPhantomRect refuses to add beyond that, but SetRect writes
        /// whatever index it is given.
        /// </summary>
        public Rectangle[] rect;
        public int rectCount;
        public int pRectCount;
        private MonsterDef monsterDef;
        private CharDef charDef;
        private XTexture xTex;
	/// <summary>
	/// Holds the centre X and top edge of the highest rectangle seen this frame; a Y of -1, set by
	/// Clear, means none yet.
	/// </summary>
	public Vector2 topVal;
        public CharRects(Character character) {
            this.character = character;
            rect = new Rectangle[32];
        }
        public void Init() {
            // Resolves the monster's texture index once by name and stores it back on the shared
            // MonsterDef, so later Init calls skip the lookup.
            monsterDef = MonsterCatalog.monsterDef[character.monsterIdx];
            GameMonster gameMonster = monsterDef.gameMonster;
            charDef = ProjectMage.character.def.CharDefMgr.charDefList[gameMonster.defIdx];
            if (monsterDef.texIdx < 0) monsterDef.texIdx = Textures.GetTextureIdx(monsterDef.texture);
            xTex = Textures.tex[monsterDef.texIdx];
        }
        public void Clear() {
            // Only Width is zeroed, so emptied slots keep their position and height.
            for (int i = 0; i < rectCount; ++i) rect[i].Width = 0;
            pRectCount = rectCount;
            rectCount = 0;
	    topVal.Y = -1;
        }
	internal void SetPhantomRect() {
	    if(rectCount >= rect.Length)
		return;
	    MonsterDef monD = MonsterCatalog.monsterDef[character.monsterIdx];
	    // Builds a box half the shadow's size, centred horizontally on loc and ending at loc.Y;
	    // for shadow 80x40 at (100,200) it gives (80,180,40,20). topVal is not updated here.
	    rect[rectCount] = new Rectangle((int)(character.loc.X - monD.shadowWidth*0.25f), (int)(character.loc.Y - monD.shadowHeight*0.5f), (int)(monD.shadowWidth*0.5f), (int)(monD.shadowHeight*0.5f));
	    rectCount++;
	}
        internal void SetRect(int i, Cyrira.character.def.Part part) {
            if (part.idx < 0 || part.idx >= xTex.cell.Length)
		return;
            XSprite sprite = xTex.cell[part.idx];
	    // A "-Weap" or "-Gloweap" tag blanks the slot and returns before rectCount or topVal
	    // change; "-Eye" only leaves the switch, so the loop continues and the box is computed
	    // normally.
	    if(sprite.subFlags != null && sprite.subFlags.Count > 0) {
		foreach(XSpriteSubFlag subFlag in sprite.subFlags) {
		    SubFlagDef flagDef = SubFlagDefCatalog.flagDefs[subFlag.flagDefIdx];
		    if(flagDef.name == "Character") {
			switch(flagDef.itemList[subFlag.index0][0]) {
			    case "-Eye":
				break;
			    case "-Weap":
			    case "-Gloweap":
				rect[i].Width = 0;
				rect[i].Height = 0;
				return;
			}	
		    }
		}
	    }
            float w = 0.5f;
	    float originX = sprite.origin.X;
	    // When the facing differs from the part's flip, the origin is mirrored inside the source
	    // rect: Left 10, Right 50, origin 20 gives 40.
	    if(character.face != part.flip)
		originX = sprite.srcRect.Left + (sprite.srcRect.Right - sprite.origin.X);
	    // v0..v3 reach from the origin to the right, bottom, left and top edges, rotated by
	    // drawRotation (1.57 is close to a quarter turn), scaled, and halved by w.
	    Vector2 v0 = w * new Vector2((float)Math.Cos(part.drawRotation) * (sprite.srcRect.Right - originX) * part.drawScale.X, (float)Math.Sin(part.drawRotation) * (sprite.srcRect.Right - originX) * part.drawScale.X);
            Vector2 v1 = w * new Vector2((float)Math.Cos(part.drawRotation + 1.57f) * (sprite.srcRect.Bottom - sprite.origin.Y) * part.drawScale.Y, (float)Math.Sin(part.drawRotation + 1.57f) * (sprite.srcRect.Bottom - sprite.origin.Y) * part.drawScale.Y);
            Vector2 v2 = w * new Vector2((float)Math.Cos(part.drawRotation) * (originX - sprite.srcRect.X) * part.drawScale.X, (float)Math.Sin(part.drawRotation) * (originX - sprite.srcRect.X) * part.drawScale.X);
            Vector2 v3 = w * new Vector2((float)Math.Cos(part.drawRotation + 1.57f) * (sprite.origin.Y - sprite.srcRect.Y) * part.drawScale.Y, (float)Math.Sin(part.drawRotation + 1.57f) * (sprite.origin.Y - sprite.srcRect.Y) * part.drawScale.Y);
            // va..vd are the four rotated corners relative to the origin.
            Vector2 va = -v2 - v3;
            Vector2 vb = v0 - v3;
            Vector2 vc = -v2 + v1;
            Vector2 vd = v0 + v1;
            // min and max start at zero, so the box always contains the part's origin point.
            Vector2 min = new Vector2();
            Vector2 max = new Vector2();
            if (vb.X < min.X) min.X = vb.X;
            if (vb.Y < min.Y) min.Y = vb.Y;
            if (vc.X < min.X) min.X = vc.X;
            if (vc.Y < min.Y) min.Y = vc.Y;
            if (vd.X < min.X) min.X = vd.X;
            if (vd.Y < min.Y) min.Y = vd.Y;
            if (va.X < min.X) min.X = va.X;
            if (va.Y < min.Y) min.Y = va.Y;
            if (vb.X > max.X) max.X = vb.X;
            if (vb.Y > max.Y) max.Y = vb.Y;
            if (vc.X > max.X) max.X = vc.X;
            if (vc.Y > max.Y) max.Y = vc.Y;
            if (vd.X > max.X) max.X = vd.X;
            if (vd.Y > max.Y) max.Y = vd.Y;
            if (va.X > max.X) max.X = va.X;
            if (va.Y > max.Y) max.Y = va.Y;
            // Worked case: no rotation, scale 1, source 40x20 with origin at its centre gives
            // corners (-10,-5) to (10,5), a 20x10 box around loc + drawLoc.
            min += character.loc + part.drawLoc;
            max += character.loc + part.drawLoc;
            rect[i] = new Rectangle((int)min.X, (int)min.Y, (int)(max.X - min.X), (int)(max.Y - min.Y));
	    // In state 0 half of any overhang below the feet is trimmed: a bottom of 220 with loc.Y
	    // 200 loses 10 in height.
	    if(character.state == 0 && rect[i].Bottom > (int)character.loc.Y)
		rect[i].Height -= (rect[i].Bottom - (int)character.loc.Y) / 2;
            // rectCount ends up as the highest index written plus one, so loops that stop below
            // rectCount include the last slot.
            if (i + 1 > rectCount) rectCount = i + 1;
            // A negative top is indistinguishable from the unset marker, so the next rectangle
            // replaces it.
            if (topVal.Y < 0)
                topVal = new Vector2(rect[i].Center.X, rect[i].Top);
            else if (rect[i].Top < topVal.Y)
                topVal = new Vector2(rect[i].Center.X, rect[i].Top);
        }
        static Rand Rand = new Rand();
        /// <summary>
        /// Returns the union of all non-empty slots. If every slot is empty, the scan stops on the
        /// last one and returns that zero-width slot's box. With no slots it returns an empty
        /// rectangle.
        /// </summary>
        public Rectangle GetEncompassingRect() {
            if (rectCount > 0) {
                int first = 0;
                while (first < rectCount - 1 && rect[first].Width <= 0) ++first;
                Vector2 min = new Vector2(rect[first].Left, rect[first].Top);
                Vector2 max = new Vector2(rect[first].Right, rect[first].Bottom);
                for (int i = first + 1; i < rectCount; ++i) {
                    if (rect[i].Width <= 0) continue;
                    if (rect[i].Left < min.X) min.X = rect[i].Left;
                    if (rect[i].Top < min.Y) min.Y = rect[i].Top;
                    if (rect[i].Right > max.X) max.X = rect[i].Right;
                    if (rect[i].Bottom > max.Y) max.Y = rect[i].Bottom;
                }
                return new Rectangle((int)min.X, (int)min.Y, (int)(max.X - min.X), (int)(max.Y - min.Y));
            }
            return new Rectangle();
        }
        internal bool TestRect(Vector2 point) {
            // This loop stops below rectCount, like the other loops.
            for (int i = 0; i < rectCount; ++i)
                if (rect[i].Contains(point)) return true;
            return false;
        }
	/// <summary>
	/// Returns 0 unless c's location lies inside some part horizontally and between 10 above its
	/// top and 100 below its bottom. When it does, the result is c's offset from the centre of the
	/// parts' horizontal span, scaled to -1..1: span 100..200 with X 175 gives 0.5.
	/// </summary>
	internal float CheckCol(Character c) {
	    bool clicked = false;
	    int ml = -1;
	    int mr = -1;
	    for(int i=0; i<rectCount; i++) {
		if(rect[i].Width <= 0) continue;
		if(ml == -1 || rect[i].Left < ml)
		    ml = rect[i].Left;
		if(mr == -1 || rect[i].Right > mr)
		    mr = rect[i].Right;
		if(c.loc.X > rect[i].Left && c.loc.X < rect[i].Right && c.loc.Y > rect[i].Top-10 && c.loc.Y < rect[i].Bottom+100) 
		    clicked = true;
	    }
	    if(clicked && c.loc.X > ml && c.loc.X < mr)
		return ((c.loc.X-(mr+ml)/2f)/(mr-ml))*2;
	    return 0;
	}
	/// <summary>
	/// Same as the full overload with aux -1.
	/// </summary>
	internal void MakeParticles(int particlesPerRect, int particleList, int particleType, Vector2 traj, float size) {
	    MakeParticles(particlesPerRect, particleList, particleType, traj, size, -1);
	}
        internal void MakeParticles(int particlesPerRect, int particleList, int particleType, Vector2 traj, float size, int aux) {
            for (int i = 0; i < rectCount; ++i) {
                for (int j = 0; j < particlesPerRect; ++j) {
                    // Each particle starts at a random point in the inner 60% of a non-empty slot.
                    if (rect[i].Width > 0) ParticleManager.AddParticle(
                        particleList, 
                        particleType, 
                        Rand.GetRandomVec2(rect[i].X + rect[i].Width * 0.2f, rect[i].Right - rect[i].Width * 0.2f, rect[i].Top + rect[i].Height * 0.2f, rect[i].Bottom - rect[i].Height * 0.2f), 
                        traj,
                        size, 
                        0, -1, aux, character.ID);
                }
            }
        }
        internal void MakeElemParticles(int particleList, int particleType, Vector2 traj, float size, int aux) {
           if (rectCount < 1)
               return;
           // Picks a single slot; if it happens to be empty, no particle is made.
           int rndRect = Rand.GetRandomInt(0, rectCount);
           if (rect[rndRect].Width > 0) ParticleManager.AddParticle(
                particleList, 
                particleType, 
                Rand.GetRandomVec2(rect[rndRect].X + rect[rndRect].Width * 0.2f, rect[rndRect].Right - rect[rndRect].Width * 0.2f, rect[rndRect].Top + rect[rndRect].Height * 0.2f, rect[rndRect].Bottom - rect[rndRect].Height * 0.2f),
                traj, size, 
                0, -1, aux, character.ID);
        }
        internal void MakeBomb(int particlesPerRect, int particleList, int particleType, float speed, float size, int flags, int aux) {
            if (rectCount <= 0)
                return;
            Point center = new Point();
            // The centre is an integer average over every slot, empty ones included: centres
            // (100,50) and (120,70) give (110,60).
            for (int i = 0; i < rectCount; ++i) {
                center += rect[i].Center;
            }
            center.X /= rectCount;
            center.Y /= rectCount;
            for (int i = 0; i < rectCount; ++i) {
                for (int j = 0; j < particlesPerRect; ++j) {
                    Vector2 start = Rand.GetRandomVec2(rect[i].X + rect[i].Width * 0.2f, rect[i].Right - rect[i].Width * 0.2f, rect[i].Top + rect[i].Height * 0.2f, rect[i].Bottom - rect[i].Height * 0.2f);
                    // Unlike MakeParticles, zero-width slots are not skipped here. Each particle's
                    // velocity points away from the centre in proportion to its distance, and its
                    // size grows with the slot's width plus height.
                    ParticleManager.AddParticle(
                        particleList, 
                        particleType, 
                        start, 
                        (start - new Vector2(center.X, center.Y)) * speed,
                        size * (rect[i].Width + rect[i].Height), 
                        0, 
                        flags,
                        aux, character.ID);
                }
            }
        }
        internal void Draw() {
            // Loops to pRectCount, the reach before the last Clear; slots cleared and not refilled
            // have zero width and are skipped.
            for (int i = 0; i < pRectCount; ++i)
                if (rect[i].Width > 0) {
                    Vector2 loc = ScrollManager.GetScreenLoc(new Vector2(rect[i].Left, rect[i].Top), 0);
                    Vector2 scale = new Vector2(
                        rect[i].Width,
                        rect[i].Height);
                    // Stretches a 1x1 texel of Game1.nullTex in red to the slot's size, scaled by
                    // the first canned depth factor.
                    SpriteTools.sprite.Draw(
                        Game1.nullTex, loc, new Rectangle(0, 0, 1, 1), new Color(1f, 0, 0, 1f), 0f,
                        new Vector2(), scale * ScrollManager.cannedDepth[0], SpriteEffects.None, 0);
                }
        }
    }
}
