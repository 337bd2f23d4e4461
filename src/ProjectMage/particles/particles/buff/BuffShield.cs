/*
 * Draws a shield flash that fades in, holds and fades out over a 0.5 frame lifetime. Update moves
 * frame down and size up by the same amount each call. Draw turns those two values into a scale
 * and layers sprites for the fore, back or bloody aux, re-centring on the owner every time it
 * draws.
 */
using System;
using Common;
using ProjectMage.character;
using Bestiary.monsters;

namespace ProjectMage.particles.particles.buff
{
  public class BuffShield : BaseParticle
  {
    public const int AUX_FORE=0;
    public const int AUX_BACK=1;
    public const int AUX_BLOODY=2;

    public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
    {
      p.loc=loc;
      p.traj=traj;
      // Starting size at 0, with frame at 0.5, keeps size + frame equal to 0.5, because Update
      // changes both by frameTime.
      p.size=0;
      p.rotation=rotation;
      p.flags=flags;
      p.aux=aux;
      p.owner=owner;
      p.frame=0.5f;
      
      base.Init(p, loc, traj, size, rotation, flags, aux, owner);
    }

    public override void Update(Particle p, float frameTime)
    {
      p.frame-=frameTime;
      p.size+=frameTime;
      
      if(p.frame<=0) p.exists=false;
    }
    
    public override void Draw(Particle p, float brite)
    {
      float alpha=1f;
      float frame=p.frame*3;
      
      if(p.owner>-1)
      {
        Character c=CharMgr.character[p.owner];
        MonsterDef md=MonsterCatalog.monsterDef[c.monsterIdx];
        p.loc=c.loc+new Vector2(0, md.shadowHeight*-0.5f);
        // Larger owners get a larger size vector: a shadowHeight of 65 gives 0.5, and 130 gives 1.
        alpha=md.shadowHeight/130f;
      }
      Vector2 pos=ScrollManager.GetScreenLoc(p.loc, 0);
      float depth=ScrollManager.cannedDepth[0];
      float scaleX=1f;
      float scaleY=1f;
      
      //calc size
      if(p.size<p.frame) frame=p.size*3;      
      // With elapsed time t equal to size, frame is 3t before t reaches 0.25 and 3(0.5-t) after
      // that, capped at 0.5. For example, t 0.1 gives 0.3, t 0.2 gives 0.5 and t 0.4 gives 0.3.
      if(frame>0.5f) frame=0.5f;
      
      switch(p.aux)
      {
        case AUX_BLOODY:
        {
          ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(pos, 0, new Vector2(1f, 1f)*depth*alpha*1f, 0, 0.5f, 0, 0, frame*1f, 0.65005004f);
          break;
        }
        case AUX_BACK:
        {
          ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(pos, 119, new Vector2(1f, 1f)*depth*alpha*0.8f, 0, 0f, 1, 1, frame*0.5f, 0.65005004f);
          break;
        }
        case AUX_FORE:
        {
          for(int i=0;i<4;++i)
          {
            // Four copies are drawn a quarter turn apart, all offset by size, so the cross spins
            // as the particle ages.
            float rotation=i*(float)(Math.PI/2)+p.size;
            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(pos, 94, new Vector2(1f, 0.9f)*depth*alpha*0.45f, rotation, 0, scaleX, scaleY, frame, 0.65005004f);      
          }
          
          // This sprite turns in the opposite direction to the cross, at half its rate.
          ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(pos, 22, new Vector2(1f, 1f)*depth*alpha*1f, -p.size*0.5f, 0.5f, 0, 0, frame, 0.65005004f);      

          for(int i=0;i<10;++i)  //star burst
          {
            // The sprite index and angle come from hv calls that are evaluated anew on every Draw
            // call.
            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(pos, hv.GetRandomIntIncl(9, 16), new Vector2(1f, 1f)*depth*alpha*1.1f, hv.GetRandomFloat(0, (float)(Math.PI*2)), 0.01f, 0.5f, 0, frame, 0.65005004f);
          }
          break;
        }
      }
    }
  }
}
