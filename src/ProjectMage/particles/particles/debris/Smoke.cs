/*
 * Draws smoke and dust puffs whose behaviour depends on the AUX_* value. Init sets the lifetime,
 * sprite, spin and drift; Update trims and base-updates the particle, then applies per-aux gravity
 * or damping; Draw derives tint and stretch from frame. The digging effects chain together: a
 * DIG_BIT spawns one DIG_BLAST on its first surviving update, and a blast spawns DIG_TRAIL puffs
 * each time its frame crosses a twentieth, placing each on the back or normal list.
 */
using ProjectMage.character;
using Common;

namespace ProjectMage.particles.particles.debris
{
  public class Smoke : BaseParticle
  {
    /// <summary>
    /// An aux value outside these constants gets only the shared setup in Init, no extra motion in
    /// Update, and the default white tint in Draw.
    /// </summary>
    public const int AUX_DEFAULT = 0;
    public const int AUX_CHAINSWORD = 1;
    public const int AUX_DIG_BIT = 2;
    public const int AUX_DIG_BLAST = 3;
    public const int AUX_DIG_TRAIL = 4;
    public const int AUX_SEG_SMOKE = 5;
    public const int AUX_HOOK_SMOKE = 6;

    public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
    {
      p.loc=loc;
      p.traj=traj;
      p.size=size;
      p.rotation=rotation;
      p.aux=aux;
      p.flags=hv.GetRandomIntIncl(1, 4);
      p.owner=owner;
      p.frame=(float)hv.GetRandomFloat(0.4f, 0.8f);
      
      switch(p.aux)
      {
        case AUX_HOOK_SMOKE:
        {
          p.frame=(float)hv.GetRandomFloat(0.8f, 1.2f);
          // Aligns the puff with its launch direction, using the angle of traj measured from the
          // origin.
          p.rotation=Trig.GetAngle(p.traj, new Vector2());
          p.flags=hv.GetRandomIntIncl(5, 8);
          p.rDir=(float)hv.GetRandomFloat(-1f, 1f);
          break;
        }
        case AUX_SEG_SMOKE:
        {
          p.frame=0.8f;
          break;
        }
        case AUX_CHAINSWORD:
        {
          p.traj=hv.GetRandomVec2(-250f, 250f, -250f, 250f);
          size=(float)hv.GetRandomFloat(0.4f, 0.7f);
          break;
        }
        case AUX_DIG_BIT:
        {
          p.frame=0.5f;
          p.flags=hv.GetRandomIntIncl(5, 8);
          p.size=(float)hv.GetRandomFloat(0.8f, 1.0f);
          // This is a one-shot marker that Update reads to spawn a single blast and then clears.
          p.face=1;
          p.rDir=(float)hv.GetRandomFloat(-1f, 1f);
          break;
        }
        case AUX_DIG_BLAST:
        {
          p.size=(float)hv.GetRandomFloat(0.1f, 0.15f);
          p.frame=(float)hv.GetRandomFloat(0.3f, 0.4f);
          break;
        }
        case AUX_DIG_TRAIL:
        {
          p.rotation=0;
          p.frame=(float)hv.GetRandomFloat(0.3f, 0.4f);
          break;
        }
      }
      
      p.rDir=(float)hv.GetRandomFloat(-2f, 2f);
      
      base.Init(p, loc, traj, size, rotation, flags, aux, owner);
    }

    public override void Update(Particle p, float frameTime)
    {
      // Taken before TrimFrame and base.Update so that the boundary checks below see this update's
      // whole change in frame.
      float oldFrame=p.frame;
      
      TrimFrame(p, frameTime);
      
      base.Update(p, frameTime);
      
      if(!p.exists) return;
      
      switch(p.aux)
      {
        // Each aux adds its own constant times frameTime to traj.Y: 500 for hook and segment
        // smoke, 900 for trails and 300 for blasts, while chainsword bits subtract 900.
        case AUX_HOOK_SMOKE:
        {
          p.traj.Y+=frameTime*500;
          // Damps velocity by 0.8 each time frame crosses a thirtieth; for example, frame going
          // from 0.51 to 0.49 gives 15 then 14.
          if((int)(p.frame*30)!=(int)(oldFrame*30)) p.traj*=0.8f;
          break;
        }
        case AUX_SEG_SMOKE:
        {
          p.traj.Y+=frameTime*500f;
          break;
        }
        case AUX_DIG_TRAIL:
        {
          p.traj.Y+=frameTime*900f;
          break;
        }
        case AUX_DIG_BLAST:
        {
          // Spawns at most one trail puff each time frame*20 drops to a new integer. The puff is
          // offset from the blast by an hv vector times 50, and hv.CoinToss(0.75f) chooses between
          // the back and normal lists.
          if((int)(p.frame*20)!=(int)(oldFrame*20))
          {
            if(hv.CoinToss(0.75f))
              ParticleManager.AddBackNormalParticle(0, p.loc+hv.GetRandomVec2(-1f, 1f, -1f, 1f)*50f, new Vector2(), p.frame+0.2f, 0, p.flags, Smoke.AUX_DIG_TRAIL, p.owner);
            else
              ParticleManager.AddNormalParticle(0, p.loc+hv.GetRandomVec2(-1f, 1f, -1f, 1f)*50f, new Vector2(), p.frame+0.2f, 0, p.flags, Smoke.AUX_DIG_TRAIL, p.owner);
          }
          p.traj.Y+=frameTime*300f;
          break;
        }
        case AUX_DIG_BIT:
        {
          // face is set to 1 only in Init, so a single blast is launched, on the first update that
          // survives base.Update.
          if(p.face>0)
          {
            p.face=0;
            ParticleManager.AddBackNormalParticle(0, p.loc, hv.GetRandomVec2(-300f, 300f, -900f, -300f), 0f, 0, p.flags, Smoke.AUX_DIG_BLAST, p.owner);
          }
          // Together with the shared spin at the end of Update, dig bits turn by 2*rDir*frameTime
          // per update.
          p.rotation+=p.rDir*frameTime;
          break;
        }
        case AUX_DEFAULT:
        {
          if(p.frame<0.5f)
          {
            // Once frame is below 0.5, vertical speed is pulled toward the -50..50 band at 1500
            // per unit of frameTime. For example, -200 with a frameTime of 0.05 becomes -125.
            if(p.traj.Y<-50f) p.traj.Y+=frameTime*1500f;
            if(p.traj.Y>50f) p.traj.Y-=frameTime*1500f;
          }
          break;
        }
        case AUX_CHAINSWORD:
        {
          p.traj.Y-=900*frameTime;
          if((int)(p.frame*10)!=(int)(oldFrame*10)) p.traj*=0.8f;
          break;
        }
      }
      
      p.rotation+=p.rDir*frameTime;
    }
    
    public override void Draw(Particle p, float brite)
    {
      float r=1, g=1, b=1;
      float scale=p.frame*2;
      // Depth grows slightly as frame falls: with size 1 it is 1.02 times cannedDepth at frame 0.8
      // and 1.1 times at frame 0.
      float depth=ScrollManager.cannedDepth[0]*(p.size+(1-p.frame)*0.1f);
      float scaleX=1;
      float scaleY=1;
      
      switch(p.aux)
      {
        case AUX_HOOK_SMOKE:
        {
          r=1;
          g=0.8f;
          b=0.6f;
          scale=p.frame;
          
          // Stretches the puff horizontally while frame is above 0.5; for example, frame 1.0 gives
          // scaleX 1.5.
          if(p.frame>0.5f) scaleX+=p.frame-0.5f;
          
          if(scale>0.35f) scale=0.35f;
          
          break;
        }
        case AUX_SEG_SMOKE:
        {
          r=1;
          g=0.8f;
          b=0.6f;
          scale=p.frame;
          
          // Fades in from frame 0.8: at frame 0.7 the scale is 0.7*0.5, then *0.3, giving 0.105.
          if(p.frame>0.6f) scale*=(0.8f-p.frame)/0.2f;
          
          scale*=0.3f;
          
          break;
        }
        case AUX_DIG_TRAIL:
        {
          r=1;
          g=0.8f;
          b=0.6f;
          depth*=1.8f;
          scale*=0.5f;
          
          // Trail puffs stretch vertically as they age; for example, frame 0.2 gives scaleY 3.
          if(p.frame<0.4f) scaleY+=(0.4f-p.frame)*10f;
          break;
        }
        case AUX_DIG_BLAST:
        {
          r=1;
          g=0.9f;
          b=0.8f;
          break;
        }
        case AUX_DIG_BIT:
        {
          // Ramps the scale from 0 at frame 0.5 up to the full frame*2 at frame 0.45. For example,
          // frame 0.475 gives 0.95*0.5 = 0.475.
          if(p.frame>0.45f) scale*=(0.5f-p.frame)*20f;
          r=1;
          g=0.8f;
          b=0.6f;
          depth*=1.8f;
          break;
        }
        case AUX_CHAINSWORD:
        {
          r=0;
          g=0;
          b=0;
          scale=p.frame*0.5f;
          break;
        }
        case AUX_DEFAULT:
        {
          break;
        }
      }
      
      ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(scaleX, scaleY)*depth, p.rotation, r, g, b, scale, 0.65005004f);
      
      // Called after this particle's own sprite has been drawn.
      base.Draw(p, brite);
    }
  }
}
