/*
 * Draws burst particles for proc flashes. Init overrides the sprite index and sets a drift scaled
 * by 1600, and for aux 1, 10 and 13 it also overrides the size. Update slows that drift at each
 * tenth of frame, and Draw tints and scales each aux with a size vector multiplied by p.size. Draw
 * works on a local copy of the sprite index, so it never changes p.flags.
 */
using Common;

namespace ProjectMage.particles.particles.buff
{
    public class BuffProc : BaseParticle
  {
    public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
    {
      p.loc=loc;
      p.traj=traj;
      p.size=(float)hv.GetRandomFloat(0.9f, 1.5f);
      p.rotation=rotation;
      p.flags=flags;
      p.aux=aux;
      p.owner=owner;
      p.frame=(float)hv.GetRandomFloat(0.5f, 0.8f);
      
      switch(p.aux)
      {
        case 1:
        case 10:
        case 13:
        {
          p.flags=hv.GetRandomIntIncl(9, 16);
          // Multiplying the hv vector by 1600 sets the drift magnitude before Update's repeated
          // halving reduces it.
          p.traj=hv.GetRandomVec2(-1f, 1f, -1f, 1f)*1600;
          p.size=(float)hv.GetRandomFloat(2, 3f);

          break;
        }
        case 8:
        {
          p.flags=hv.GetRandomIntIncl(9, 16);
          p.traj=hv.GetRandomVec2(-1f, 1f, -1f, 1f)*1600;
          break;
        }
      }
      
      base.Init(p, loc, traj, size, rotation, flags, aux, owner);
    }
    
    public override int GetList(int elem)
    {
      switch(elem)
      {
        case 8:
          return 5;
        case 13:
          return 7;
        case 1:
        case 10:
          return 4;
        default:
          return 5;
      }
    }

    public override void Update(Particle p, float frameTime)
    {
      float oldFrame=p.frame;

      base.Update(p, frameTime);
      
      p.rotation+=p.rDir*frameTime;

      if(!p.exists) return;
    
      switch(p.aux)
      {
        case 1:
        case 8:
        case 10:
        case 13:
        {
          // This is the same tenth-boundary test as BuffEffect's fire spark: traj halves each time
          // the integer part of frame*10 drops, for example when frame goes from 0.5 to 0.49.
          if((int)(oldFrame*10)!=(int)(p.frame*10)) 
          {
            p.traj*=0.5f;
          }
          
          break;
        }
      }
    }
    
    public override void Draw(Particle p, float brite)
    {
      float r=1, g=1, b=1;
      Vector2 pos = ScrollManager.GetScreenLoc(p.loc, 0);
      float depth=ScrollManager.cannedDepth[0];
      float rotation=p.rotation;
      // Replaced by frame*1 below, so the flash shrinks linearly as frame counts down.
      float scale=1f;
      
      //calc size
      scale=(float)(p.frame*1f);

      // A local copy lets the flame case switch to sprite 172 for its second draw without altering
      // the particle.
      int flags=p.flags;

      switch(p.aux)
      {
        case 13: //brutish flash
        {
          r=0.4f;
          g=1f;
          b=0;
          depth=depth*0.8f;
          scale=scale*0.55f;
          
          break;
        }
        case 1: //lightning flash
        {
          r=0f;
          g=0.5f;
          b=0;
          depth=depth*0.8f;
          scale=scale*0.65f;
          break;
        }
        case 10: //shadow flash
        {
          r=0.6f;
          g=0.5f;
          b=0.6f;
          depth=depth*0.4f;
          scale=scale*0.65f;
          break;
        }
        case 8: //flame hit
        {
          r=1;
          g=0.9f;
          b=0.9f;
          depth=depth*0.8f;
          scale=scale*1.65f;
          // This first pass draws the particle's own sprite in a purple tint at 0.3 of the scale,
          // underneath the sprite 172 pass that follows.
          ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(pos, p.flags, new Vector2(1f, 1f)*depth*p.size, rotation, 1, 0.3f, 1, scale*0.3f, 0.65005004f);
          flags=172;
          // Adding frame makes the second sprite's angle change as frame counts down.
          rotation=p.rotation+p.frame;
          break;
        }
      }
      
      // depth*p.size scales the size vector, so the size chosen in Init enlarges the flash.
      ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(pos, flags, new Vector2(1f, 1f)*depth*p.size, rotation, r, g, b, scale, 0.65005004f);      
    }
  }
}
