/*
 * Holds one sprite sheet: a texture plus an array of XSprite cells read from a binary description.
 * Constructors load the texture through a ContentManager, accept a given one, build fixed
 * character cells, or read the description and defer the texture to Loader. IsLoaded polls that
 * load. While the texture is absent, Draw and DrawFlipped call IsLoaded and draw nothing.
 * GetDrawSpecial reads a cell's subflags and either returns a DRAW_ code or adjusts the caller's
 * location, scale and rotation. Reading cells needs SubFlagDefCatalog loaded first, since each
 * subflag reads its layout from there.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.io;
using System.IO;

using Cartographer.TextureSheet.subflags;
using ProjectMage.loader;

namespace Cartographer.TextureSheet
{
	public class XTexture
	{
        /// <summary>
        /// The sheet type is the first int in the data; in ReadData it decides which extra per-cell
        /// fields follow: clothes, map and char sheets carry them.
        /// </summary>
        public const int TYPE_NORMAL = 0;
        public const int TYPE_CLOTHES = 1;
        public const int TYPE_MAP = 2;
        public const int TYPE_CHARACTER = 3;
        public const int TYPE_CHAR = 4;
        public const int TYPE_CHAR_VAR = 5;
        
        
        /// <summary>
        /// Sets the array size only in the parameterless constructor; ReadData replaces the array
        /// with one sized by the stream's count.
        /// </summary>
        public const int MAX_CELLS = 128;

        public const string VERSION_TREE = "Tree 1.0";

		public String name = "";

        public XSprite[] cell;

        public Texture2D texture;

        /// <summary>
        /// Pending texture load; non-null means a load is in flight. isLoaded turns true only once
        /// this task has delivered the texture.
        /// </summary>
        Loader.LoadTask<Texture2D> loadTask;
        bool isLoaded = false;

        public int ugcPackageIdx = -1;
        public int ugcSheetIdx = -1;

        /// <summary>
        /// When set, the next IsLoaded waits for any pending task, then clears isLoaded so a fresh
        /// load starts.
        /// </summary>
        public bool needsUnload = false;

        public int type;

        /// <summary>
        /// Codes returned by GetDrawSpecial for the caller to handle; -1 there means none applies.
        /// </summary>
        public const int DRAW_GLOW_NEON = 2;
        public const int DRAW_GLOW_SPECIAL = 1;
        public const int DRAW_CHEST = 3;
        public const int DRAW_BUFF = 4;
        public const int DRAW_FACE = 5;
        public const int DRAW_AIR_SWAY = 6;
        public const int DRAW_PENDULUM = 7;
        public const int DRAW_CLOCK_H = 8;
        public const int DRAW_CLOCK_M = 9;
        public const int DRAW_CLOCK_S = 10;
        public const int DRAW_KINET = 11;
        public const int DRAW_KINET_EYE = 12;
        public const int DRAW_WAIST = 13;
        public const int DRAW_WATCHER_BODY = 14;
        public const int DRAW_WATCHER_EYE = 15;
        public const int DRAW_EYE = 16;
        public const int DRAW_HEAD = 17;
        public const int DRAW_CANDLE_PAGE = 18;

        public const int DRAW_MASK_1 = 19;
        public const int DRAW_MASK_2 = 20;
        public const int DRAW_MASK_3 = 21;
        public const int DRAW_MASK_4 = 22;

        /// <summary>
        /// Starts with MAX_CELLS empty slots, to be filled by the setters or by Read.
        /// </summary>
        public XTexture()
        {
            cell = new XSprite[XTexture.MAX_CELLS];
            type = TYPE_NORMAL;
        }
        

        /// <summary>
        /// Builds one 200x400 cell per name, each covering the whole texture from (0,0); the origin
        /// is bottom-centre raised by 20, i.e. (100, 380).
        /// </summary>
        public XTexture(Texture2D t, String[] chars)
        {
            texture = t;
            cell = new XSprite[chars.Length];

            type = TYPE_CHARACTER;
            
            for (int i = 0; i < chars.Length; i++)
            {
                cell[i] = new XSprite();
                cell[i].name = chars[i];
                cell[i].srcRect = new Rectangle(0, 0, 200, 400);
                cell[i].origin = new Vector2(cell[i].srcRect.Width / 2.0f, cell[i].srcRect.Height - 20.0f);
            }
        }

		public XTexture(ContentManager Content, String path)
        {
			texture = Content.Load<Texture2D>(path);
            // Expects the sheet description beside the texture at the same path with ".zsx"
            // appended.
            Read(path + ".zsx");
		}
        public XTexture(ContentManager Content, String filePath, String texPath)
        {
            texture = Content.Load<Texture2D>(texPath);
            Read(filePath);
        }

        /// <summary>
        /// Returns the index unchanged.
        /// </summary>
        public int GetAlternate(int cell)
        {
            return cell;
        }

        public XTexture(ContentManager Content, String filePath, Texture2D texture)
        {
            this.texture = texture;
            Read(filePath);
        }


        /// <summary>
        /// Uses FileMgr's shared reader, which must stay open while ReadData consumes it.
        /// </summary>
        public void Read(String path)
        {
            FileMgr.Open(path);
            ReadData(FileMgr.reader);
            FileMgr.Close();
        }

        /// <summary>
        /// Layout: type, cell count, then for each slot a validity flag. A valid slot is followed
        /// by name, rectangle (x, y, width, height), origin (x, y), subflag count and subflags,
        /// then the type-specific fields.
        /// </summary>
        public void ReadData(BinaryReader reader)
        {
            type = reader.ReadInt32();
            int count = reader.ReadInt32();
            cell = new XSprite[count];
            for (int i = 0; i < count; i++)
            {
                bool valid = reader.ReadBoolean();
                // Invalid slots stay null, and the getters below return empty defaults for them.
                if (valid)
                {
                    cell[i] = new XSprite();

                    XSprite c = cell[i];

                    c.name = reader.ReadString();
                    c.srcRect = new Rectangle(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
                    c.origin = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                    c.subFlags = new List<XSpriteSubFlag>();
                    int subflags = reader.ReadInt32();
                    for (int j = 0; j < subflags; j++)
                    {
                        c.subFlags.Add(new XSpriteSubFlag(reader));
                    }

                    // Clothes cells add a character reference before the flags; map and char cells
                    // add only flags; other types add nothing.
                    switch (type)
                    {
                        case TYPE_CLOTHES:
                            c.char_ref = reader.ReadInt32();
                            c.flags = reader.ReadInt32();
                            break;
                        case TYPE_MAP:
                            c.flags = reader.ReadInt32();
                            break;
                        case TYPE_CHAR:
                            c.flags = reader.ReadInt32();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// An index at or past the end, or an empty slot, gives an empty rectangle instead of
        /// throwing.
        /// </summary>
        public Rectangle GetSpriteRect(int idx)
        {
            if (idx < cell.Length && cell[idx] != null)
            {
                return cell[idx].srcRect;
            }
            else
            {
                return new Rectangle();
            }
        }
        public String GetSpriteName(int idx)
        {
            if (idx < cell.Length && cell[idx] != null)
            {
                return cell[idx].name;
            }
            else
            {
                return "";
            }
        }
        public Vector2 GetSpriteOrigin(int idx)
        {
            if (idx < cell.Length && cell[idx] != null)
            {
                return cell[idx].origin;
            }
            else
            {
                return new Vector2();
            }

        }
        /// <summary>
        /// Out-of-range indices are ignored; a missing cell is created so a rectangle can be set on
        /// an empty slot.
        /// </summary>
        public void SetSpriteRect(int idx, Rectangle rect)
        {
            if (idx < cell.Length)
            {
                if (cell[idx] == null)
                {
                    cell[idx] = new XSprite();
                }
                cell[idx].srcRect = rect;
            }
        }
        public void SetSpriteOrigin(int idx, Vector2 origin)
        {
            if (idx < cell.Length)
            {
                if (cell[idx] == null)
                {
                    cell[idx] = new XSprite();
                }
                cell[idx].origin = origin;
            }
        }

        
        
        /// <summary>
        /// Draws nothing and returns while the texture is absent, an index is out of range or a
        /// cell is empty.
        /// </summary>
        public virtual void Draw(Vector2 loc, int idx, Vector2 scale, float rotation, float r, float g, float b, float a, float depth = 0.65005f)
        {
            if (texture == null)
            {
                // Polling here keeps a deferred load moving; the sprite appears on a later frame.
                IsLoaded();
                return;
            }
            if (idx < 0)
            {
                return;
            }
            else if (idx >= cell.Length)
            {
                return;
            }
            if (texture == null)
            {
                return;
            }
            XSprite c = GetCell(idx);
            if (c == null)
            {
                return;
            }
            // A NaN rotation is replaced by 0 before drawing.
            if (float.IsNaN(rotation))
            {
                rotation = 0f;
            }
            // The origin is stored in sheet coordinates, while SpriteBatch wants it relative to
            // the source rectangle. For example, a rect at (64,32) with origin (80,60) draws
            // around (16,28).
            SpriteTools.sprite.Draw(texture,
                loc,
                c.srcRect, 
                new Common.Color(r, g, b, a),
                rotation,
                c.origin - new Vector2(c.srcRect.X, c.srcRect.Y),
                scale,
                SpriteEffects.None,
                depth);
        }

        public XSprite GetCell(int idx)
        {
            return cell[idx];
        }
        public XSprite GetOriginalCell(int idx)
        {
            return cell[idx];
        }


        public int GetCellCount()
        {
            return cell.Length;
        }
        public int GetOriginalCellCount()
        {
            return cell.Length;
        }

        /// <summary>
        /// Mirrors the sprite horizontally, always at the fixed default depth.
        /// </summary>
        public virtual void DrawFlipped(Vector2 loc, int idx, Vector2 scale, float rotation, float r, float g, float b, float a)
        {
            if (texture == null)
            {
                IsLoaded();
                return;
            }
            // Any exception inside the try, such as from an empty cell, is swallowed and nothing
            // is drawn.
            XSprite c = GetCell(idx);
            try
            {
                if (float.IsNaN(rotation))
                {
                    rotation = 0f;
                }
                Vector2 org = c.origin - new Vector2(c.srcRect.X, c.srcRect.Y);
                // Reflects the rect-local origin across the rectangle width. For example, width 40
                // and local X 10 become 30, so the sprite pivots on the same visual point when
                // flipped.
                org.X = c.srcRect.Width - org.X;

                SpriteTools.sprite.Draw(texture,
                    loc,
                    c.srcRect,
                    new Common.Color(r, g, b, a),
                    rotation,
                    org,
                    scale,
                    SpriteEffects.FlipHorizontally,
                    0.65005f);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads a name-prefixed description from a shared stream and chooses between loading
        /// "gfx/" + name now or on first IsLoaded.
        /// </summary>
        public XTexture(BinaryReader reader, ContentManager Content)
        {
            name = reader.ReadString();
            ReadData(reader);

            switch (type)
            {
                case XTexture.TYPE_NORMAL:
                    // These normal sheets start loading at once; other normal sheets wait.
                    if (name.Equals("sprites")
                        || name.Equals("thresh")
                        || name.Equals("swooshes")
                        || name.Equals("logosegs")
                        || name.Equals("smashables")
                        || name.Equals("smashbits"))
                    {
                        loadTask = Loader.Load<Texture2D>("gfx/" + name);
                    }
                    else
                    {
                        isLoaded = false;
                    }
                    break;
                // Clothes and char sheets leave loadTask null, so the first IsLoaded call starts
                // their load.
                case XTexture.TYPE_CLOTHES:
                case XTexture.TYPE_CHAR:
                    isLoaded = false;
                    break;
                default:
                    loadTask = Loader.Load<Texture2D>("gfx/" + name);
                    break;
            }
        }

        /// <summary>
        /// Returns true only on calls after the load has completed. The call that starts a load,
        /// and the one that sees it finish, both return false.
        /// </summary>
        public bool IsLoaded()
        {
            if (needsUnload)
            {
                // Waits for the in-flight load to end before resetting.
                if (loadTask != null)
                {
                    return false;
                }
                needsUnload = false;
                isLoaded = false;
            }
            if (!isLoaded)
            {
                if (loadTask == null)
                {
                    // Starts the load lazily and reports not loaded yet.
                    loadTask = Loader.Load<Texture2D>("gfx/" + name);
                    return false;
                }
                else
                {
                    // The out argument overwrites texture on every poll; the task is dropped once
                    // it reports complete.
                    if (loadTask.GetIsComplete(out texture))
                    {
                        isLoaded = true;
                        loadTask = null;
                    }
                }
                return false;
            }
            return isLoaded;
        }

        public XTexture(String name, BinaryReader reader, Texture2D tex)
        {
            this.name = name;
            ReadData(reader);
            texture = tex;
        }

        public Texture2D GetTexture()
        {
            return texture;
        }

        /// <summary>
        /// Walks the cell's subflags in order, using only those whose definition has a list-type
        /// first index. Code-returning cases stop at the first match. The motion cases (Airsway,
        /// Fastwing, Kinet, KinetEye) alter the ref arguments or add a glow, then keep scanning. An
        /// out-of-range index or no match gives -1.
        /// </summary>
        public int GetDrawSpecial(int cellIdx, ref Vector2 location, ref Vector2 scaling, ref float rotation, int i, float delta, float scale, bool flip, float alpha, bool canUseGlowMap)
        {
            if (cellIdx < 0 || cellIdx >= cell.Length)
            {
                return -1;
            }
            if (cell[cellIdx] != null && cell[cellIdx].subFlags != null)
            {
                foreach (XSpriteSubFlag xssf in cell[cellIdx].subFlags)
                {
                    // The subflag's definition index must be valid in SubFlagDefCatalog.flagDefs.
                    SubFlagDef sfd = SubFlagDefCatalog.flagDefs[xssf.flagDefIdx];
                    if (sfd.indexType0 == SubFlagDef.INT_DATA_TYPE_LIST)
                    {
                        // A definition named "Face" returns DRAW_FACE whatever item is chosen.
                        if (sfd.name == "Face")
                        {
                            return DRAW_FACE;
                        }
                        // index0 picks the item; its first string is the key matched below.
                        string name = sfd.itemList[xssf.index0][0];
                        switch (name)
                        {

                            case "-Mask1":
                                return DRAW_MASK_1;
                            
                            case "-Mask2":
                                return DRAW_MASK_2;
                            
                            case "-Mask3":
                                return DRAW_MASK_3;
                            
                            case "-Mask4":
                                return DRAW_MASK_4;
                            
                            case "-Cndlpage":
                                return DRAW_CANDLE_PAGE;

                            case "-Pendulum":
                                return DRAW_PENDULUM;

                            case "-ClockH":
                                return DRAW_CLOCK_H;

                            case "-ClockM":
                                return DRAW_CLOCK_M;

                            case "-ClockS":
                                return DRAW_CLOCK_S;

                            case "-Gloweap":
                                return DRAW_GLOW_SPECIAL;

                            case "-Neon":
                                return DRAW_GLOW_NEON;

                            case "-Chest":
                                return DRAW_CHEST;
                                
                            case "-Waist":
                                return DRAW_WAIST;

                            case "-Watcher":
                                return DRAW_WATCHER_BODY;

                            case "-Watcheye":
                                return DRAW_WATCHER_EYE;
                                
                            case "-Buff":
                                return DRAW_BUFF;

                            case "-Airsway":
                                {
                                    // Sways by up to ±0.1 radians and stretches height within
                                    // 0.9–1.1. The i offset puts each element at a different
                                    // phase.
                                    rotation += (float)Math.Cos(delta + i) * 0.1f;
                                    scaling.Y *= 1 + (float)Math.Cos(delta + i * 1.2f) * 0.1f;
                                    break;
                                }

                            case "-Fastwing":
                                {
                                    // Steps through four height factors at 30 steps per unit of
                                    // delta. For example, delta 0.1 gives (int)3 % 4 = 3, so the
                                    // height is scaled by 0.9.
                                    int wing = (int)(delta * 30) % 4;
                                    if (wing == 0)
                                    {
                                        scaling.Y *= 0.2f;
                                    }
                                    else if (wing == 1)
                                    {
                                        scaling.Y *= 1.0f;
                                    }
                                    else if (wing == 2)
                                    {
                                        scaling.Y *= 0.3f;
                                    }
                                    else if (wing == 3)
                                    {
                                        scaling.Y *= 0.9f;
                                    }

                                    break;
                                }

                            case "-Kinet":
                                {
                                    // Keeps the fractional part of the phase; only the second half
                                    // of each cycle moves the sprite.
                                    float heel = i * 0.13f + delta / (float)Math.PI;
                                    heel -= (int)heel;

                                    if (heel > 0.5f && heel < 1.0f)
                                    {

                                        float factor = 1.0f;
                                        // Ramps 0→1 over 0.5–0.6, holds 1 until 0.9, then ramps
                                        // back to 0. For example, heel 0.55 gives factor 0.5.
                                        if (heel < 0.6f)
                                        {
                                            factor = (heel - 0.5f) * 10.0f;
                                        }
                                        else if (heel > 0.9f)
                                        {
                                            factor = (1.0f - heel) * 10.0f;
                                        }
                                        float gtrot = rotation + i * 0.73f;
                                        // Offsets up to 4 * scale along the angle rotation +
                                        // i*0.73.
                                        location += new Vector2((float)Math.Cos(gtrot), (float)Math.Sin(gtrot)) * factor * scale * 4.0f;
                                    }
                                    break;
                                }


                            case "-Eye":
                                return DRAW_EYE;

                            case "-Head":
                                return DRAW_HEAD;

                            case "-KinetEye":
                                {
                                    // Rotates the subflag point, taken relative to the cell
                                    // origin, by rotation. X is negated unless flip is set. The
                                    // glow goes at half that offset, scaled.
                                    Vector2 vec = new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)) * (xssf.vector - cell[cellIdx].origin).X * (flip ? 1 : -1)
                                                + new Vector2((float)Math.Cos(rotation + (float)Math.PI / 2), (float)Math.Sin(rotation + (float)Math.PI / 2)) * (xssf.vector - cell[cellIdx].origin).Y;
                                    if (canUseGlowMap)
                                    {
                                        ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.glowMgr.Add(1, location + vec * scale * 0.5f, alpha, alpha, alpha, scale * 0.7f, 2);
                                    }
                                    else
                                    {
                                        ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.glowMgr.Add(1, location + vec * scale * 0.5f, alpha, alpha, alpha, scale * 0.7f, 3);
                                    }
                                    break;
                                }
                        }
                    }
                }
            }
            // Reached when nothing returned a code, including after the motion cases have adjusted
            // the ref arguments.
            return -1;
        }
	}
}
