using Bestiary.monsters;
using ProjectMage.sfx;

namespace ProjectMage.character
{
    /// <summary>
    /// Plays per-monster voice clips taken from the monster definition's fields. Hit is rate
    /// limited by its own cooldown.
    /// </summary>
    public class CharVox
    {
        Character c;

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

        /// <summary>
        /// Plays nothing if the definition has fewer fields than the index, or if the clip name is
        /// null or empty.
        /// </summary>
        private void PlayMonsterSound(int monsterField)
        {
            MonsterDef mDef = MonsterCatalog.monsterDef[c.monsterIdx];

            if (mDef.monsterField.Count > monsterField &&
                mDef.monsterField[monsterField].strData != null &&
                mDef.monsterField[monsterField].strData != "")
                Sound.PlaySnd(Sound.voxIdx, mDef.monsterField[monsterField].strData, c.loc, false, -1);
        }

        public void Growl()
        {
            PlayMonsterSound((int)MonsterDef.E_MONSTER_FIELDS.Vox_Growl);
        }

        internal void Laugh()
        {
            PlayMonsterSound((int)MonsterDef.E_MONSTER_FIELDS.Vox_Laugh);
        }

        internal void Scream()
        {
            PlayMonsterSound((int)MonsterDef.E_MONSTER_FIELDS.Vox_Scream);
        }

        internal void Die()
        {
            PlayMonsterSound((int)MonsterDef.E_MONSTER_FIELDS.Vox_Die);
        }

        internal void Hit()
        {
            if (hitCooldown <= 0)
            {
                PlayMonsterSound((int)MonsterDef.E_MONSTER_FIELDS.Vox_Injured);
                // Injured voice plays at most once per second of frameTime.
                hitCooldown = 1;
            }
        }

        internal void Fierce()
        {
            PlayMonsterSound((int)MonsterDef.E_MONSTER_FIELDS.Vox_Fierce);
        }

        internal void Jab()
        {
            PlayMonsterSound((int)MonsterDef.E_MONSTER_FIELDS.Vox_Jab);
        }
    }
}
