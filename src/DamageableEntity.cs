using UnityEngine;

/// <summary>
/// Base for objects that HitBox forwards hits to; by default it is damageable and ignores the
/// damage.
/// </summary>
public class DamageableEntity : MonoBehaviour
{
    public virtual bool CanBeDamaged()
    {
        return true;
    }

    public virtual void DoDamage(HurtBox.DamageData data)
    {
        // Override this function
    }
}
