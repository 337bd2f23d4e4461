/*
 * Draws short hit and proc sparks keyed by aux. Init chooses a sprite index into p.flags and a
 * drift, Update lets the base class age the particle and slows fire sparks, and Draw turns frame
 * into a swell-then-shrink scale before applying a per-aux tint and size. The shock variant also
 * checks the owner's element and may rewrite p.flags during Draw, and that change persists into
 * later draws.
 */
using Common;
using ProjectMage.character;
using Bestiary.monsters;

namespace ProjectMage.particles.particles.buff
{
    public class BuffEffect : BaseParticle
  {
    public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
    {
      p.loc=loc;
      p.traj=traj;
      p.size=size;
      p.rotation=rotation;
      p.flags=flags;
      p.aux=aux;
      p.owner=owner;
      // This is the starting lifetime, and Draw's scale curve assumes frame begins at 0.5.
      p.frame=0.5f;
      
      switch(p.aux)
      {
        case 21: //chem proc
        {
          p.flags=hv.GetRandomIntIncl(9, 16);
          p.traj=hv.GetRandomVec2(-1f, 1f, -100f, -50f);
          
          break;
        }
        case 0:
        case 15:
        case 19:
        case 23:
        {
          p.flags=hv.GetRandomIntIncl(9, 16);
          p.traj=hv.GetRandomVec2(-1f, 1f, -100f, -50f);
          break;
        }
        case 16:
        {
          p.flags=hv.GetRandomIntIncl(27, 30);
          p.traj=hv.GetRandomVec2(-1f, 1f, -1f, 1f);
          if(hv.CoinToss(0.5f))
          {
            p.flags=hv.GetRandomIntIncl(9, 16);
            p.traj=hv.GetRandomVec2(-1f, 1f, -100f, -50f);
          }
          break;
        }
        case 17:
        {
          
          break;
        }
        case 18:
        {
          
          break;
        }
        case 20:
        {
          
          break;
        }
        case 22:
        {
          
          break;
        }
      }
      
      base.Init(p, loc, traj, size, rotation, flags, aux, owner);
    }
    
    public override int GetList(int elem)
    {
      switch(elem)
      {
        case 19:
          return 3;
        default:
          return 5;
      }
    }

    public override void Update(Particle p, float frameTime)
    {
      // Captured before base.Update so that the tenth-boundary test below can compare the old and
      // new frame values.
      float oldFrame=p.frame;

      base.Update(p, frameTime);
      
      p.rotation+=p.rDir*frameTime;

      if(!p.exists) return;
    
      switch(p.aux)
      {
        case 0: //fire
        {
          // Halves traj whenever the integer part of frame*10 changes; for example, frame going
          // from 0.41 to 0.39 gives 4 then 3.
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
      // This value is overwritten just below. As frame goes from 0.5 to 0.4, scale rises from 0 to
      // 1; after that it falls as frame*2.5. For example, frame 0.45 and frame 0.2 both give 0.5.
      float scale=1f;
      
      //calc size
      if(p.frame>0.4f) scale=(float)(0.5f-p.frame)*10f;
      else scale=(float)p.frame*2.5f;      

      switch(p.aux)
      {
        case 0: //fire hit
        {
          r=1;
          g=0.3f;
          b=0.3f;
          // The non-shock hits all share depth*0.4 and scale*0.15 (0.25 for the chem proc); only
          // the tint differs.
          depth=depth*0.4f;
          scale=scale*0.15f;
          break;
        }
        case 21: //chem proc
        {
          r=1;
          g=0.1f;
          b=0.1f;
          depth=depth*0.4f;
          scale=scale*0.25f;
          break;
        }
        case 19: //ice hit
        {
          r=0;
          g=1;
          b=1;
          depth=depth*0.4f;
          scale=scale*0.15f;
          break;
        }
        case 23: //nature hit
        {
          r=0;
          g=1;
          b=0;
          depth=depth*0.4f;
          scale=scale*0.15f;
          break;
        }
        case 16: //shock hit
        {
          // Sprites 27..30 form the large shock variant. Their depth factor is 0 at both ends of
          // the life and peaks at frame 0.25, where it is 0.25*0.35 = 0.0875.
          if(p.flags>=27 && p.flags<=30)
          {
            scale*=6;
            
            if(p.frame>0.25f) depth*=0.5f-p.frame;
            else depth*=p.frame;
            
            depth*=0.35f;
          }
          else
          {
            r=1;
            g=0.8f;
            b=0.3f;
            depth=depth*0.4f;
            scale=scale*0.15f;
          }
          
          if(p.owner>-1)
          {
            Character c=CharMgr.character[p.owner];
            MonsterDef md=MonsterCatalog.monsterDef[c.monsterIdx];
            // For an owner whose element is 44, the spark is recoloured, scale is doubled and
            // depth tripled. Any sprite in 27..30 is swapped to index 0 by writing p.flags, so
            // later draws keep sprite 0 along with its extra depth and scale change.
            if(md.gameMonster.GetElem(c)==44)
            {
              b=1f;
              g=0.8f;
              r=0.6f;
              scale*=2;
              depth*=3;
              if(p.flags>=27 && p.flags<=30) p.flags=0;
              if(p.flags==0)
              {
                depth*=0.05f;
                scale*=5f;
              }
            }
          }

          break;
        }
        case 15: //water hit
        {
          r=0.3f;
          g=0.7f;
          b=1;
          depth=depth*0.4f;
          scale=scale*0.15f;
          break;
        }
        // Aux 17, 18, 20 and 22 keep the white tint and leave scale and depth unmodified.
        case 17:
        {
          
          break;
        }
        case 18:
        {
          
          break;
        }
        case 20:
        {
          
          break;
        }
        case 22:
        {
          
          break;
        }
      }
      
      // p.flags is used as the sprite index, so the value chosen in Init, or replaced above,
      // decides which image is drawn.
      ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(pos, p.flags, new Vector2(1f, 1f)*depth, rotation, r, g, b, scale, 0.65005004f);      
    }
  }
}
