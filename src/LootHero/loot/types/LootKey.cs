/*
 * Describes the key item category: two flags, indices 0 and 1, counted by TOTAL_FLAGS and named in
 * GetFlagName, with any other index passed to the base class.
 */
namespace LootHero.loot.types {
    public class LootKey : LootCategory {

        public const int FLAG_STARTING_CLASS = 0;
        public const int FLAG_TOME = 1;
        public const int TOTAL_FLAGS = 2;

        public override int GetFlagCount() {
            return TOTAL_FLAGS;
        }

        public override string GetFlagName(int idx) {
            switch (idx) {
                case FLAG_STARTING_CLASS: return "Starting Class";
                case FLAG_TOME: return "Tome";
            }
            return base.GetFlagName(idx);
        }

    }
}
