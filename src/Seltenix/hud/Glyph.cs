/*
 * Loads a glyph table from a binary file and indexes it by character code, so text code can look
 * up each character's glyph and width.
 */
using System.IO;

namespace Seltenix.hud {
  public class Glyph {
    public int idx;
    public float width;
    public int ID;

    public Glyph(int idx, float width) {
      this.idx = idx;
      this.width = width;
    }

    /// <summary>
    /// Reads the int index then float width that Write emits; ID is not in the file and comes from
    /// the glyph's position in it.
    /// </summary>
    public Glyph(BinaryReader reader, int ID) {
      this.idx = reader.ReadInt32();
      this.width = reader.ReadSingle();
      this.ID = ID;
    }

    internal void Write(BinaryWriter writer) {
      writer.Write(this.idx);
      writer.Write(this.width);
    }
  }
  public class GlyphData {
    public Glyph[] glyphList;
    public int[] glyphMap;
    public GlyphData(string path) {
      BinaryReader reader = ProjectMage.loader.Loader.GetReader(path);
      int maxMap = 0;
      int glyphCount = reader.ReadInt32();
      this.glyphList = new Glyph[glyphCount];
      for (int i = 0; i < glyphCount; i++) {
        this.glyphList[i] = new Glyph(reader, i);
        if (this.glyphList[i].idx > maxMap) {
          maxMap = this.glyphList[i].idx;
        }
      }
      // glyphMap is sized to the largest index and filled with -1 for codes without a glyph; if
      // two glyphs share an index the later one wins.
      this.glyphMap = new int[maxMap + 1];
      for (int i = 0; i < this.glyphMap.Length; i++) {
        this.glyphMap[i] = -1;
      }
      for (int i = 0; i < this.glyphList.Length; i++) {
        this.glyphMap[this.glyphList[i].idx] = i;
      }

      reader.Close();
    }

    /// <summary>
    /// Characters past the end of glyphMap or marked -1 return null, which GetGlyphLength turns
    /// into a width of 0.
    /// </summary>
    internal Glyph GetGlyph(char p) {
      int idx = p;
      if (idx >= this.glyphMap.Length) {
        return null;
      }
      if (this.glyphMap[idx] == -1) {
        return null;
      }
      return this.glyphList[this.glyphMap[idx]];
    }

    internal float GetGlyphLength(char p) {
      Glyph iExist = GetGlyph(p);
      if (iExist != null) {
        return iExist.width;
      }
      return 0;
    }
  }
}
