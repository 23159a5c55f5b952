/*
 * A box that explodes once when blasted. It passes itself to ExplosionMan.CreateExplosion as the
 * source of the blast, and its Exp properties give that blast's position, radius and centre
 * damage.
 */
using UnityEngine;

public class DestructableBox : MonoBehaviour, IBlastable, IDamage
{
  [TooltipAttribute("Explosion sound.")]					
	[HeaderAttribute("Explosion effect")]
	public AudioClip m_ExplosionSounds;
	
  private bool m_bBlasted  = false;

  [TooltipAttribute("Destructable box explosion radius.")]
  [HeaderAttribute("Explosion")]
  public float m_ExplosionRadius = 2.0f;
  [TooltipAttribute("Damage done in the center of the explosion.")]
  public float m_ExplosionPower = 3.0f;

  public void Blast(float fDamage, Vector3 vDirection)
  {
    // The flag stops a second blast in the same frame from exploding again, because Destroy only
    // takes effect after the current frame. The incoming damage and direction are not used.
    if(m_bBlasted == false)
    {
      m_bBlasted = true;
      Log.DebugOut("Destructable box explosion.");  
      ExplosionMan.Instance.CreateExplosion(this, ParticleEffect.ExplosionLarge, m_ExplosionSounds);
      Destroy(this.gameObject);
    }
  }

  public Vector3 ExpLocation 
  {
    get
    {
      return transform.position;
    }
  }

  public float ExpRadius
  {
    get
    {
      return m_ExplosionRadius;
    }
  }

  public float ExpDamage
  {
    get
    {
      return m_ExplosionPower;
    }
  }
}
