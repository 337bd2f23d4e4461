/*
 * Draws a beam as a chain of sprites from the particle's position to a target character whose
 * index is stored in p.flags for aux 40 and 41. Init stores the spawn point as an offset from the
 * owner, and Draw re-derives the position from the owner each time it runs, so the beam start
 * follows the owner. Update only ages the particle and ends it when there is no target or the
 * target is dying.
 */
using System;
using Common;
using ProjectMage.character;
using Bestiary.monsters;

namespace ProjectMage.particles.particles.buff
{
  public class BuffBeam : BaseParticle
  {
    public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
    {
      p.loc=loc;
      p.traj=traj;
      p.size=size;
      p.rotation=rotation;
      p.aux=aux;
      p.frame=0.5f;
      p.rDir=0;
      p.owner=owner;
      
      switch(p.aux)
      {
        case 40:
        case 41:
        {
          p.flags=flags;
          p.rDir=hv.GetRandomFloat(-3, 3f);
          p.grounded=false;
          break;
        }
      }
      
      // Stores the offset from the owner: an owner at (100,200) and a spawn at (110,150) give traj
      // (10,-50). Draw adds this offset back to the owner's current location.
      if(p.owner>-1)
      {
        Character c=CharMgr.character[p.owner];
        
        p.traj=p.loc-c.loc;
      }
      
      base.Init(p, loc, traj, size, rotation, flags, aux, owner);
    }

    public override void Update(Particle p, float frameTime)
    {
      switch(p.aux)
      {
        case 40:
        case 41:
        {
          // A negative target index means there is no character to aim at, so the beam ends at
          // once.
          if(p.flags<0)
          {
            p.exists=false;
            return;
          }
          if(CharMgr.character[p.flags].dyingFrame>0) p.exists=false;
          break;
        }
      }
      // size grows steadily and drives the alternating spin of the segments in Draw, while frame
      // counts down from 0.5 as the particle's remaining life.
      p.size+=frameTime;
      p.frame-=frameTime;
      if(p.frame<=0) p.exists=false;
    }

    public override void Draw(Particle p, float brite)
    {
      if(p.owner>-1)
      {
        Character c=CharMgr.character[p.owner];
        
        p.loc=c.loc+p.traj;
      }
      
      Vector2 pos = ScrollManager.GetScreenLoc(p.loc, 0);
      float depth=ScrollManager.cannedDepth[0];
      float pieceSize=64;
      Vector2 start=p.loc;
      if(p.flags>-1)
      {
        Character target=CharMgr.character[p.flags];
        MonsterDef md=MonsterCatalog.monsterDef[target.monsterIdx];
        // Aims at the target's mid-height, which is half its shadowHeight above its location.
        Vector2 end=target.loc+new Vector2(0, -md.shadowHeight*0.5f);

        float r=1, g=1, b=1;
        float dist=(end-start).Length();
        p.rotation=Trig.GetAngle(end, start);
        // This is a truncated count of 64-unit steps. The loop starts at 1 and stops before
        // pieces, so a 200-unit gap gives pieces = 3 and draws segments at 64 and 128.
        int pieces=(int)(dist/pieceSize);
        
        switch(p.aux)
        {
          case 40:
          {
            r=1;
            g=1;
            b=1;
            break;
          }
          case 41:
          {
            r=1;
            g=0.6f;
            b=0.6f;
            break;
          }
        }
        
        // Scale holds at 0.5 while frame is 0.1 or more, then shrinks linearly to 0; for example,
        // frame 0.06 gives 0.3.
        float scale=(float)(p.frame*5f);
        
        if(scale>0.5f) scale=0.5f;
    
        switch(p.aux)
        {
          case 40:
          case 41:
          {
            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(pos, 0, new Vector2(1, 1)*depth, p.rotation, r, g, b, scale*0.2f, 0.65005004f);
            break;
          }
        }
      
        for(int i=1;i<pieces;++i)
        {
          Vector2 draw=start+i*pieceSize*new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation));
          // The sprite index cycles through 9..16, and the rotation alternates between +0.5 and
          // -0.5 times size, so neighbouring segments turn in opposite directions as size grows.
          ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(draw, 0), 9+i%8, new Vector2(1, 1)*depth, p.size*(i%2-0.5f), r, g, b, scale*0.5f, 0.65005004f);
        }
      }
    }
  }
}
