using UnityEngine;

/// <summary>
/// Deals damage on contact by passing its DamageData to any HitBox that is on the touched collider
/// and reports it can be hit. Both solid collisions and trigger overlaps count. The data must be
/// set through SetDamageData before contact, or null is passed on.
/// </summary>
public class HurtBox : MonoBehaviour
{
    public enum DamageType
    {
        Normal,
        Fire,
        Ice,
        Electric
    }

    public class DamageData
    {
        public GameObject owner;
        public DamageType damageType;
        public int amount;
    }

    private DamageData _damageData = null;

    public void SetDamageData(DamageData data)
    {
        _damageData = data;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Looks on the collider's own object only, so a HitBox on a parent is not found.
        HitBox hitbox = collision.collider.GetComponent<HitBox>();
        if (hitbox != null && hitbox.CanBeHit())
        {
            hitbox.DoHit(_damageData);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        HitBox hitbox = collision.GetComponent<HitBox>();
        if (hitbox != null && hitbox.CanBeHit())
        {
            hitbox.DoHit(_damageData);
        }
    }
}
