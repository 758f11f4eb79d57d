/*
 * Relays hits to its assigned entity; with none set it can't be hit and ignores hits.
 */
using UnityEngine;

public class HitBox : MonoBehaviour
{
    [SerializeField] private DamageableEntity _entity = null;

    public bool CanBeHit()
    {
        return _entity != null && _entity.CanBeDamaged();
    }

    public void DoHit(HurtBox.DamageData data)
    {
        if (_entity != null)
        {
            _entity.DoDamage(data);
        }
    }
}
