#region

using Bestiary.monsters;
using Common;
using ProjectMage.gamestate;
using ProjectMage.particles.particles.magic;
using ProjectMage.player;

#endregion

namespace ProjectMage.character.draw
{
    #region

    #endregion

    /// <summary>
    /// Manages the effects used to draw characters, items and weapons.
    /// </summary>
    public class CharEffects
    {
        #region Drawing Methods

        /// <summary>
        /// Set the parameters of <paramref name="effect"/> to the character's tintRGB.
        /// </summary>
        /// <param name="effect">The effect to set the character tintRGB on.</param>
        public void SetCharEffectParameters(Effect effect)
        {
            // While a warp is active its own parameters replace the tint entirely; the noise
            // texture below is still set on both paths.
            if (character.warp.active)
                character.warp.SetCharEffectParameters(effect);
            else
            {
                effect.Parameters["r"].SetValue(charDraw.tintR);
                effect.Parameters["g"].SetValue(charDraw.tintG);
                effect.Parameters["b"].SetValue(charDraw.tintB);
                // Alpha is fixed at 1 here; fading for dying or warping characters is applied only
                // in SetGlowEffectParameters.
                effect.Parameters["a"].SetValue(1f);
                effect.Parameters["tint"].SetValue(charDraw.tintVal);
                effect.Parameters["thresh"].SetValue(charDraw.tintThresh);
            }
            // Set after the branch so the warp path also gets the noise texture.
            effect.Parameters["noiseTexture"].SetValue(
                GameSessionMgr.gameSession.mapMgr.glowMgr.cloudsTex);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the CharEffects with the specified charDraw.
        /// </summary>
        /// <param name="charDraw">the charDraw this CharEffects is a part of.</param>
        public CharEffects(Cyrira.character.draw.CharDraw charDraw)
        {
            this.charDraw = charDraw;
            character = charDraw.character;
        }

        #endregion

        /// <summary>
        /// Sets the glow shader for a character's texture, fading it as the character dies or warps
        /// and colouring it by player faction or by warp element.
        /// </summary>
        public void SetGlowEffectParameters(Effect effect, Texture2D texture)
        {
            effect.Parameters["baseTexture"].SetValue(texture);
            effect.Parameters["noiseTexture"].SetValue(GameSessionMgr.gameSession
                .mapMgr.glowMgr.cloudsTex);

            var alpha = 1.0f;
            // Frames 0 and 1 keep full alpha; after that each frame removes half, so frame 2 gives
            // 0.5 and frame 3 gives 0.
            if (this.character.dyingFrame > 1)
            {
                alpha -= (this.character.dyingFrame - 1) * .5f;
            }

            // Fades further by the warp's own alpha, e.g. warp alpha 0.25 turns 0.5 into 0.375.
            if (this.character.warp.active)
                alpha *= (1.0f - this.character.warp.GetWarpAlpha());

            // Clamp, since later dying frames would push alpha below zero.
            if (alpha < 0) alpha = 0;

            Vector3 rgb;
            // The colour is premultiplied by alpha, so a fully faded glow also has a black colour.
            if (character.IsPlayer())
            {
                rgb = ProjectMage.player.PlayerFaction.GetFactionColor(PlayerMgr
                    .player[character.playerIdx].faction.GetFaction()) * alpha;
            }
            else
                rgb = Magic.GetGlowWeapRGB(character.warp.GetWarpElem()) * alpha;

            effect.Parameters["alpha"].SetValue(alpha);
            effect.Parameters["rgb"].SetValue(rgb);
            // The same colour is passed to both rgb and frgb.
            effect.Parameters["frgb"].SetValue(rgb);
            effect.Parameters["noiseThresh"].SetValue(1.45f);
            effect.Parameters["texSize"].SetValue(new Vector2(texture.Width, texture.Height));
            effect.Parameters["feather"].SetValue(7.0f);
            effect.Parameters["delta"].SetValue(GameSessionMgr.gameSession.mapMgr.map.delta);
        }

        #region Private Fields

        /// <summary>
        /// the charDraw this CharEffects is a part of
        /// </summary>
        private Cyrira.character.draw.CharDraw charDraw;

        /// <summary>
        /// the character containing this.charDraw
        /// </summary>
        private Character character;

        #endregion
    }
}
