/*
 * Stores a crime's name as both a string and a StringBuilder, plus the loot it yields, parsing an
 * optional '/count' suffix off the loot name before looking up its loot index.
 */
using System;
using System.Text;

using Chronicler.dialog;

namespace ProjectMage.player.cosmetics {
    public class Crime {
        public string nameStr;
        public StringBuilder name;
        public string loot;
        public int lootDefIdx;
        public int lootCount;

        public Crime(string name, string loot) {
            nameStr = name;
            this.name = new StringBuilder(name);
            this.loot = loot;
            lootDefIdx = -1;
            lootCount = 1;
            if (loot.Contains("/")) {
                string[] ary = loot.Split('/');
                if (ary.Length > 1) {
                    // Rebinding the parameter as well means the later lookup uses the name without
                    // its suffix: "firebomb/5" gives loot "firebomb" and lootCount 5, and a
                    // non-numeric count resets to 1.
                    this.loot = loot = ary[0];
                    if (!int.TryParse(ary[1], out lootCount)) {
                        lootCount = 1;
                    }
                }
            }
            lootDefIdx = LootHero.loot.LootCatalog.GetLootIdxOrNegative(loot);
        }
    }
}
