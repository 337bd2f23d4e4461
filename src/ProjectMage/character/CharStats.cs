/*
 * Gets a character's maximum HP, MP and stamina by finding its monster definition through
 * c.monsterIdx and asking that definition's gameMonster, passing the character along; nothing is
 * cached, so each call uses the current monster index.
 */
using ProjectMage.gamestate;
using Common;
using Cyrira.character.def;
using Cyrira.character;
using ProjectMage.player;

namespace ProjectMage.character
{
    public class CharStats
    {
        Character c = null;

        public CharStats(Character c)
        {
            this.c = c;
        }

        public float GetMaxHP()
        {
            Bestiary.monsters.MonsterDef mDef = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];
            return mDef.gameMonster.GetMaxHP(c);
        }

        public float GetMaxMP()
        {
            Bestiary.monsters.MonsterDef mDef = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];
            return mDef.gameMonster.GetMaxMP(c);
        }

        public float GetMaxStamina()
        {
            Bestiary.monsters.MonsterDef mDef = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];
            return mDef.gameMonster.GetMaxStamina(c);
        }
    }
}
