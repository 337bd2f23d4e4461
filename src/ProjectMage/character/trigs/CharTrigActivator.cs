/*
 * Routes a trigger number from an animation part through a fixed, ordered chain of activators,
 * each of which reports whether it handled that trigger.
 */
using Bestiary.monsters;
using Common;
using Cyrira.character.def;

namespace ProjectMage.character.trigs
{
    public class CharTrigActivator
    {
         /// <summary>
         /// The base implementation handles nothing and returns false. A true result stops
         /// CharTrigMgr.TryTrigs from offering the trigger to later activators.
         /// </summary>
         public virtual bool TryTrigs(int trig, Vector2 location, float rotation, int face, Vector2 straj, Character c, Part part, bool continuous, MonsterDef mDef, Vector2 scaling, bool flip, int lastFlame)
        {
            return false;
        }
    }

    public class CharTrigMgr
    {
        public static CharTrigActivator[] activator;

        static bool verbose = false;

        public static void Init()
        {
            // Init must run before TryTrigs, which iterates this array. The order listed here is
            // the order in which activators are offered each trigger.
            activator = new CharTrigActivator[]{
                new activators.CharTrigEnv(),
                new activators.CharTrigMelee(),
                new activators.CharTrigMagic(),
                new activators.CharTrigGore(),
                new activators.CharTrigRanged(),
                new activators.CharTrigItems()
            };
        }

        public static void TryTrigs(int trig, Vector2 location, float rotation, int face, Vector2 straj, Character c, Cyrira.character.def.Part part, bool continuous, MonsterDef mDef, Vector2 scaling, bool flip, int lastFlame)
        {
            bool foundTrig = false;
            foreach (CharTrigActivator trigActivator in activator)
            {
                // With the short-circuit ||, once an activator returns true the remaining ones are
                // not called, so at most one handles each trigger.
                foundTrig = foundTrig || trigActivator.TryTrigs(trig, location, rotation, face, straj, c, part, continuous, mDef, scaling, flip, lastFlame);
            }

            // Unhandled triggers are written to the game console only when verbose is set.
            if (!foundTrig && verbose)
                ProjectMage.hud.GameConsole.WriteLine("Missing trig: " + trig, true);
        }
    }
}
