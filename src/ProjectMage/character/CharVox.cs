/*
 * Plays a character's monster voice lines, with each public method picking one sound field from
 * the character's MonsterDef, and keeps cooldowns that Update counts down by frameTime.
 */
using Bestiary.monsters;
using Bestiary.monsters.types;
using ProjectMage.sfx;

namespace ProjectMage.character
{
    public class CharVox
    {
        Character c;

        /// <summary>
        /// Countdowns that Update decrements while they are positive. Hit sets hitCooldown to 1, so
        /// hit voices play at most once per 1.0 of accumulated frameTime.
        /// </summary>
        public float hitCooldown, attackCooldown;

        public CharVox(Character c)
        {
            this.c = c;
        }

        public void Update(float frameTime)
        {
            if (hitCooldown > 0)
                hitCooldown -= frameTime;

            if (attackCooldown > 0)
                attackCooldown -= frameTime;
        }

        private void PlayMonsterSound(int monsterField)
        {
            // Looks up the def by monsterIdx. Nothing plays when the field index is past the end
            // of monsterField or the field's string is null or empty.
            MonsterDef mDef = MonsterCatalog.monsterDef[c.monsterIdx];

            if (mDef.monsterField.Count > monsterField &&
                mDef.monsterField[monsterField].strData != null &&
                mDef.monsterField[monsterField].strData != "")
                Sound.PlaySnd(Sound.voxIdx, mDef.monsterField[monsterField].strData, c.loc, false, -1);
        }

        public void Growl()
        {
            PlayMonsterSound(MonsterMonster.FIELD_VOX_GROWL);
        }

        internal void Laugh()
        {
            PlayMonsterSound(MonsterMonster.FIELD_VOX_LAUGH);
        }

        internal void Scream()
        {
            PlayMonsterSound(MonsterMonster.FIELD_VOX_SCREAM);
        }

        internal void Die()
        {
            PlayMonsterSound(MonsterMonster.FIELD_VOX_DIE);
        }

        internal void Hit()
        {
            // After a hit voice plays, further calls do nothing until Update brings hitCooldown
            // down to zero or below.
            if (hitCooldown <= 0)
            {
                PlayMonsterSound(MonsterMonster.FIELD_VOX_HIT);
                hitCooldown = 1;
            }
        }

        internal void Fierce()
        {
            PlayMonsterSound(MonsterMonster.FIELD_VOX_FIERCE);
        }

        internal void Jab()
        {
            PlayMonsterSound(MonsterMonster.FIELD_VOX_JAB);
        }
    }
}
