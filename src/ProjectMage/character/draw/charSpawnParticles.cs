/*
 * Emits particles at marked points on a character's current sprite frame. SpawnParticles walks the
 * frame's subflags and keeps only those whose catalog definition is named "Char Trig". For each
 * one it turns the flag's offset from the sprite origin into a location, using the draw location,
 * rotation, scaling and flip. The flag's first item string then picks a particle recipe, and
 * "-Hazepile" hands off to MakeHazeParticles. Every particle is tagged with the character's ID,
 * and all instances share one static Rand.
 */
#region

using System;
using Cartographer.TextureSheet;
using Cartographer.TextureSheet.subflags;
using Common;

#endregion

namespace ProjectMage.character.draw
{
    #region

    #endregion

    /// <summary>
    /// Holds only its CharDraw reference. The character is read from that CharDraw each time
    /// particles are spawned, not cached at construction.
    /// </summary>
    internal class CharSpawnParticles
    {
        #region subflag stuffs

        /// <summary>
        /// Spawn and schedule particles to be born at our subflags.
        /// </summary>
        public void SpawnParticles(Vector2 location, bool flip,
                                   float rotation, Vector2 scaling,
                                   XSprite xs)
        {
            // The character's dyingFrame, traj, hoverTraj and ID all feed the particles below, so
            // they are read from this one reference for the whole call.
            var character = charDraw.character;

            // Any dyingFrame above zero stops all subflag particles for this frame, so a dying
            // character emits nothing.
            if (character.dyingFrame > 0)
                return;

            // Vector2 is a struct, so relScaling is a copy. Negating its X below leaves the
            // caller's scaling unchanged.
            var relScaling = scaling;
            // The X scale is negated when flip is false and kept when it is true. This mirrors
            // every subflag offset horizontally across the sprite's rotated X axis.
            if (!flip) relScaling.X = -relScaling.X;

            // A frame with no subflags emits nothing. Each subflag is handled on its own, so one
            // frame can fire several recipes, or the same recipe more than once.
            foreach (var subflag in xs.subFlags)
            {
                // flagDefIdx indexes the global SubFlagDefCatalog. The definition supplies both
                // the name used as a filter and the item list read by the switch below.
                var subflagDef = SubFlagDefCatalog.flagDefs[subflag.flagDefIdx];

                // Only an exact, case-sensitive match on "Char Trig" spawns particles. Every other
                // subflag kind is skipped.
                if (subflagDef.name != "Char Trig")
                    continue;

                // The offset is taken relative to the sprite origin, the same reference point as
                // location, so rotation and scaling turn the offset around that point.
                var offset = subflag.vector - xs.origin;
                // X runs along (cos r, sin r) and Y along the perpendicular (cos(r+π/2),
                // sin(r+π/2)), which equals (-sin r, cos r). Example: r = 0, scaling (2,1), flip
                // true and offset (10,-5) give location + (20,-5). The same call with flip false
                // gives location + (-20,-5). The sum then goes through ScrollManager.GetRealLoc
                // before use.
                var realLoc = ScrollManager.GetRealLoc(location +
                                                       new Vector2(
                                                            (float)Math.Cos(rotation),
                                                            (float)
                                                            Math.Sin(rotation)) *
                                                       relScaling.X * offset.X +
                                                       new Vector2(
                                                            (float)
                                                            Math.Cos(rotation +
                                                                     Math.PI / 2),
                                                            (float)
                                                            Math.Sin(rotation +
                                                                     Math.PI / 2)) *
                                                       relScaling.Y * offset.Y);
                // index0 picks an entry in the definition's item list, and that entry's first
                // string picks the recipe. A string that matches no case falls out of the switch
                // and emits nothing for that subflag.
                switch (subflagDef.itemList[subflag.index0][0])
                {
                    case "-Burneye":
                        // An additive and a subtractive particle are emitted at the same point.
                        // Each gets a random velocity plus 0.75 of the character's horizontal
                        // traj, with no vertical share, so both drift with the character's
                        // sideways motion. GetRandomVec2 takes xMin, xMax, yMin, yMax, so this
                        // velocity has X in -10..10 and Y in -50..-20.
                        ProjectMage.particles.ParticleManager.AddAdditiveParticle(45,
                                                                                  realLoc,
                                                                                  Rand.
                                                                                      GetRandomVec2
                                                                                      (
                                                                                          -10,
                                                                                          10,
                                                                                          -50,
                                                                                          -20) +
                                                                                  new
                                                                                      Vector2(
                                                                                      character
                                                                                          .
                                                                                          traj
                                                                                          .
                                                                                          X *
                                                                                      0.75f,
                                                                                      0),
                                                                                  .1f, 0, 0,
                                                                                  0,
                                                                                  character
                                                                                      .ID);
                        // The subtractive partner gets a wider Y range, -90..-20, and the larger
                        // .15f value. It passes 3 where the additive particle passes 0, so the two
                        // particles differ beyond their blend method.
                        ProjectMage.particles.ParticleManager.AddSubtractiveParticle(45,
                                                                                     realLoc,
                                                                                     Rand.
                                                                                         GetRandomVec2
                                                                                         (
                                                                                             -10,
                                                                                             10,
                                                                                             -90,
                                                                                             -20) +
                                                                                     new
                                                                                         Vector2(
                                                                                         character
                                                                                             .
                                                                                             traj
                                                                                             .
                                                                                             X *
                                                                                         0.75f,
                                                                                         0),
                                                                                     .15f, 0,
                                                                                     0, 3,
                                                                                     character
                                                                                         .ID);
                        break;
                    case "-UmbraEye":
                        // A single refract particle starts with a zero velocity vector and no
                        // random spread, unlike the other recipes.
                        ProjectMage.particles.ParticleManager.AddRefractParticle(41,
                                                                                 realLoc,
                                                                                 new
                                                                                     Vector2(),
                                                                                 .125f, 0,
                                                                                 0, 15,
                                                                                 character
                                                                                     .ID);
                        break;
                    case "-HazeEye":
                        // Velocity is half of hoverTraj plus noise: GetRandomVec2(-1,1,-1,1)
                        // scaled by 100 puts each noise component in -100..100. Example: hoverTraj
                        // (40,0) and noise (0.2,-0.5) give (20,0) + (20,-50) = (40,-50).
                        ProjectMage.particles.ParticleManager.AddRefractParticle(41,
                                                                                 realLoc,
                                                                                 character.
                                                                                     hoverTraj *
                                                                                 .5f +
                                                                                 Rand.
                                                                                     GetRandomVec2
                                                                                     (-1, 1,
                                                                                      -1, 1) *
                                                                                 100, .35f,
                                                                                 0, 0, 7,
                                                                                 character
                                                                                     .ID);
                        break;
                    case "-Hazepile":
                        // A Y band of 0 to 8 and a unit scaleFac place the haze particles within
                        // ±15 in X and 0..8 in Y of realLoc.
                        MakeHazeParticles(realLoc, character, 0, 8, new Vector2(1, 1));
                        break;
                    case "-HazeCairn":
                        // Both position and velocity are random here. The position is jittered by
                        // X -25..25 and Y -50..10, and the velocity has X -10..10 and Y -150..-20.
                        ProjectMage.particles.ParticleManager.AddRefractParticle(45,
                                                                                 realLoc +
                                                                                 Rand.
                                                                                     GetRandomVec2
                                                                                     (-25,
                                                                                      25,
                                                                                      -50,
                                                                                      10),
                                                                                 Rand.
                                                                                     GetRandomVec2
                                                                                     (-10,
                                                                                      10,
                                                                                      -150,
                                                                                      -20),
                                                                                 .1f, 0, 0,
                                                                                 4,
                                                                                 character
                                                                                     .ID);
                        break;
                    case "-Censer":
                        // Rand.CoinToss(.5f) picks between the normal and back-normal calls. Both
                        // pass the same arguments, including a velocity Y of 100..300, the
                        // opposite sign from the other recipes.
                        if (Rand.CoinToss(.5f))
                        {
                            ProjectMage.particles.ParticleManager.AddNormalParticle(70,
                                                                                    realLoc,
                                                                                    Rand.
                                                                                        GetRandomVec2
                                                                                        (
                                                                                            -100,
                                                                                            100,
                                                                                            100,
                                                                                            300),
                                                                                    0, 0, 0,
                                                                                    1,
                                                                                    character
                                                                                        .
                                                                                        ID);
                        }
                        else
                            ProjectMage.particles.ParticleManager.AddBackNormalParticle(
                                                                                        70,
                                                                                        realLoc,
                                                                                        Rand
                                                                                                .
                                                                                                GetRandomVec2
                                                                                                (
                                                                                                    -100,
                                                                                                    100,
                                                                                                    100,
                                                                                                    300),
                                                                                        0, 0,
                                                                                        0,
                                                                                        1,
                                                                                        character
                                                                                            .
                                                                                            ID);
                        break;
                }
            }
        }

        /// <summary>
        /// Emits one additive particle on every call and then at most one more chosen at random.
        /// Every position follows the same jitter rule: X in -15..15 and Y in yMin..yMax,
        /// multiplied by scaleFac component by component.
        /// </summary>
        private void MakeHazeParticles(Vector2 realLoc, Character character,
                                       float yMin, float yMax, Vector2 scaleFac)
        {
            // The additive particle's velocity Y runs from -150 up to 0. It is the only haze
            // particle whose Y can reach zero; the others stop at -20.
            ProjectMage.particles.ParticleManager.AddAdditiveParticle(45,
                                                                      realLoc +
                                                                      Rand
                                                                              .
                                                                              GetRandomVec2
                                                                              (-15,
                                                                               15,
                                                                               yMin,
                                                                               yMax) *
                                                                      scaleFac,
                                                                      Rand.GetRandomVec2(
                                                                                         -10,
                                                                                         10,
                                                                                         -
                                                                                         150
                                                                                         ,
                                                                                         0),
                                                                      .2f, 0, 0, 0,
                                                                      character.ID);
            // Cases 0, 1 and 2 each add a second particle, and any other value GetRandomInt
            // returns adds none. Each case draws fresh position jitter, so the second particle
            // lands apart from the first.
            switch (Rand.GetRandomInt(0, 3))
            {
                case 0:
                    // A subtractive particle with 3 in the seventh argument, the same value the
                    // "-Burneye" subtractive particle uses.
                    ProjectMage.particles.ParticleManager.AddSubtractiveParticle(45,
                                                                                 realLoc +
                                                                                 Rand
                                                                                         .
                                                                                         GetRandomVec2
                                                                                         (
                                                                                             -15,
                                                                                             15
                                                                                             ,
                                                                                             yMin
                                                                                             ,
                                                                                             yMax) *
                                                                                 scaleFac,
                                                                                 Rand.
                                                                                     GetRandomVec2
                                                                                     (-10,
                                                                                      10, -
                                                                                      150,
                                                                                      -20),
                                                                                 .25f, 0, 0,
                                                                                 3,
                                                                                 character
                                                                                     .ID);
                    break;

                case 1:
                    // Cases 1 and 2 both add a refract particle. The only difference between them
                    // is the seventh argument, 4 here and 2 below.
                    ProjectMage.particles.ParticleManager.AddRefractParticle(45,
                                                                             realLoc +
                                                                             Rand
                                                                                     .
                                                                                     GetRandomVec2
                                                                                     (-15,
                                                                                      15,
                                                                                      yMin,
                                                                                      yMax) *
                                                                             scaleFac,
                                                                             Rand.
                                                                                 GetRandomVec2
                                                                                 (-10, 10,
                                                                                  -150,
                                                                                  -20),
                                                                             .25f, 0, 0,
                                                                             4,
                                                                             character.ID);
                    break;

                case 2:
                    ProjectMage.particles.ParticleManager.AddRefractParticle(45,
                                                                             realLoc +
                                                                             Rand
                                                                                     .
                                                                                     GetRandomVec2
                                                                                     (-15,
                                                                                      15,
                                                                                      yMin,
                                                                                      yMax) *
                                                                             scaleFac,
                                                                             Rand.
                                                                                 GetRandomVec2
                                                                                 (-10, 10,
                                                                                  -150,
                                                                                  -20),
                                                                             .25f, 0, 0,
                                                                             2,
                                                                             character.ID);
                    break;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Only the CharDraw is kept. SpawnParticles reaches the character through it on each call.
        /// </summary>
        public CharSpawnParticles(Cyrira.character.draw.CharDraw charDraw)
        {
            this.charDraw = charDraw;
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// the drawable object containing this.draw
        /// </summary>
        private readonly Cyrira.character.draw.CharDraw charDraw;

        /// <summary>
        /// Randomizer
        /// </summary>
        private static readonly Rand Rand = new Rand();

        #endregion
    }
}
