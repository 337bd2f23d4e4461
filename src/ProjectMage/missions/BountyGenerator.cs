/*
 * Fills type-3 missions in MissionCatalog with copies of type-5 missions, at most once per UTC
 * day. ConsiderPopulateBounties derives a seed from the date and, when it differs from the stored
 * seed, calls PopulateBounties. That method rebuilds the template index list through
 * PopulateTemplates. For each type-3 mission it then draws a template with a Common.Rand built
 * from the seed, and customises the copy's targets, tiers, titles and fields.
 */
using Chronicler.missions;
using System;
using System.Collections.Generic;

namespace ProjectMage.missions
{
    public class BountyGenerator
    {
        public const int TOTAL_BOUNTIES = 16;

        /// <summary>
        /// Holds the seed of the last population. It stays 0 until the first call, so the first
        /// ConsiderPopulateBounties always populates.
        /// </summary>
        public static int seed = 0;

        /// <summary>
        /// Holds catalogue indices of type-5 missions. PopulateBounties removes each one it uses,
        /// so the list is rebuilt at the start of every population.
        /// </summary>
        private static List<int> templates;

        public static void PopulateTemplates()
        {
            templates = new List<int>();
            for (int i = 0; i < MissionCatalog.mission.Count; i++)
            {
                var mission = MissionCatalog.mission[i];
                if (mission.GetMissionType() == 5)
                {
                    templates.Add(i);
                }
            }
        }

        public static void ConsiderPopulateBounties()
        {
            // Returns without changing any mission or the stored seed in remote co-op mode.
            if (NetworkMgr.Instance.IsRemoteCoopMode())
            {
                return;
            }
            var d = DateTime.UtcNow;
            // DayOfYear runs from 1 to 366, so Year*1000 + DayOfYear differs for each UTC day and
            // is never 0.
            int curSeed = d.Year * 1000 + d.DayOfYear;
            if (curSeed != seed)
            {
                seed = curSeed;
                PopulateBounties(seed);
            }
        }

        public static void PopulateBounties( int seed )
        {
            PopulateTemplates();
            // With no templates, nothing can be copied, so no mission changes.
            if (templates.Count == 0) { return; }
            Common.Rand rand = new Common.Rand( seed );
            for ( int i = 0; i < MissionCatalog.mission.Count; i++ )
            {
                Mission m = MissionCatalog.mission[i];
                if ( m.GetMissionType() == 3 )
                {
                    int templateNo = rand.GetRandomInt(0, templates.Count);
                    Mission mt = MissionCatalog.mission[templates[templateNo]];
                    // Skips this mission if an earlier type-3 mission has the same five runes as
                    // the drawn template. The mission keeps its contents and the template stays
                    // available for later missions.
                    bool good = true;
                    for ( int j = 0; j < i; j++ )
                    {
                        Mission m2 = MissionCatalog.mission[j];
                        if (m2.GetMissionType() == 3 &&
                            mt.runes[0] == m2.runes[0] &&
                            mt.runes[1] == m2.runes[1] &&
                            mt.runes[2] == m2.runes[2] &&
                            mt.runes[3] == m2.runes[3] &&
                            mt.runes[4] == m2.runes[4])
                        {
                            good = false;
                            break;
                        }
                    }
                    if (!good) { continue; }
                    m.CopyFrom( mt );
                    m.fields.missionField[MissionFields.FIELD_TYPE].iData = Mission.MISSION_TYPE_BOUNTY;

                    // Removes random targets until at most four remain.
                    while ( m.target.Count > 4 )
                    {
                        int ti = rand.GetRandomInt( 0, m.target.Count );
                        m.target.RemoveAt( ti );
                    }

                    // The target at finalTargetIdx becomes finalTarget and keeps its flags. Every
                    // other target gains flags 20 and 19, plus 22 and 21 with a 0.2 chance each.
                    int finalTargetIdx = rand.GetRandomInt( 0, m.target.Count );
                    string finalTarget = "";
                    for ( int j = 0; j < m.target.Count; j++ )
                    {
                        Chronicler.missions.MissionTarget mtt = m.target[j];
                        if (j == finalTargetIdx)
                        {
                            finalTarget = mtt.target;
                            continue;
                        }
                        mtt.targetFlags.Add( 20 );
                        mtt.targetFlags.Add( 19 );
                        if ( rand.CoinToss( 0.2f ) ) mtt.targetFlags.Add( 22 );
                        if ( rand.CoinToss( 0.2f ) ) mtt.targetFlags.Add( 21 );
                    }

                    int finalTargetId = Bestiary.monsters.MonsterCatalog.GetMonsterIdx( finalTarget );

                    // Copies areaTier from the first type-0 mission in the same area; if there is
                    // none, the copied template's value stays.
                    for ( int j = 0; j < MissionCatalog.mission.Count; j++ )
                    {
                        Mission m2 = MissionCatalog.mission[j];
                        if ( m2.GetMissionType() == 0 && m2.area == m.area )
                        {
                            m.areaTier = m2.areaTier;
                            break;
                        }
                    }
                    m.challengeTier += rand.GetRandomInt( 0, 10 );

                    // Titles and fields are filled only when finalTarget names a known monster.
                    if ( finalTargetId > -1 )
                    {
                        Bestiary.monsters.MonsterDef md = Bestiary.monsters.MonsterCatalog.monsterDef[finalTargetId];
                        int newTier = ProjectMage.gamestate.GameSessionMgr.gameSession.missionTierAdjustor.GetNGAdjustedTier(m.challengeTier);
                        for ( int j = 0; j < 13; j++ )
                        {
                            // In each of the 13 title slots, replaces [n] with the monster's title
                            // from the same slot and appends the adjusted tier plus one. For
                            // example, tier 4 adds " 5".
                            m.SetTitle(m.GetTitle(j).Replace("[n]", md.title[j]) + " " + (newTier + 1), j);
                        }

                        // Copies monster fields 45, 48, 51 and 54 into mission fields 10, 7, 4 and
                        // 1 in that order.
                        for ( int j = 0; j < 4; j++ )
                        {
                            int missingDataField = 45;
                            int missingDataLoc = 10;
                            if ( j == 0 )
                            {
                                missingDataField = 45;
                                missingDataLoc = 10;

                                m.fields.missionField[11].iData = 5;
                            }
                            else if ( j == 1 )
                            {
                                missingDataField = 48;
                                missingDataLoc = 7;
                            }
                            else if ( j == 2 )
                            {
                                missingDataField = 51;
                                missingDataLoc = 4;
                            }
                            else if ( j == 3 )
                            {
                                missingDataField = 54;
                                missingDataLoc = 1;
                            }
                            m.fields.missionField[missingDataLoc].strData = md.monsterField[missingDataField].strData;

                            if ( j == 0 )
                            {
                                // templateNo indexes the shrinking templates list, not the
                                // catalogue. Seed 12345 with templateNo 0 gives 5, so field 10
                                // becomes "token_shroud" and field 11 becomes 2. With templateNo 2
                                // the result is 7, so field 11 stays 5 and field 10 keeps the
                                // monster's value.
                                int tokenType = (( seed + templateNo ) % 10 );
                                if ( tokenType < 6 )
                                {
                                    m.fields.missionField[11].iData = 2;

                                    switch ( tokenType )
                                    {
                                        case 0: m.fields.missionField[missingDataLoc].strData = "token_dawnlight"; break;
                                        case 1: m.fields.missionField[missingDataLoc].strData = "token_oath"; break;
                                        case 2: m.fields.missionField[missingDataLoc].strData = "token_sheriff"; break;
                                        case 3: m.fields.missionField[missingDataLoc].strData = "token_chaos"; break;
                                        case 4: m.fields.missionField[missingDataLoc].strData = "token_blueheart"; break;
                                        case 5: m.fields.missionField[missingDataLoc].strData = "token_shroud"; break;
                                    }
                                }
                            }
                        }
                    }
                    
                    // Records on the mission the seed it was generated with.
                    m.seed = seed;
                    // Each template is used at most once per population. When none remain, the
                    // later type-3 missions are left as they were.
                    templates.RemoveAt( templateNo );
                    if ( templates.Count <= 0 )
                    {
                        break;
                    }
                }
            }
        }
    }
}
