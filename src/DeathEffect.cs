/*
 * On OnDeath, spawns an optional effect prefab at this position, scaled evenly by _prefabScale.
 * The effect faces the object's own rotation or a random angle around Z. Then this object is
 * destroyed.
 */
using UnityEngine;

public class DeathEffect : MonoBehaviour
{
    public GameObject _spawnPrefab = null;
    public float _prefabScale = 1.0f;
    public bool _useImpactDirection = true;

    public void OnDeath()
    {
        // Use the impact direction or a random Z-Rotation
        Quaternion rotation = Quaternion.identity;
        if (_useImpactDirection)
        {
            rotation = transform.rotation;
        }
        else
        {
            rotation = Quaternion.AngleAxis(Random.Range(0.0f, 360.0f), Vector3.forward);
        }

        if (_spawnPrefab != null)
        {
            GameObject effect = Instantiate(_spawnPrefab, this.transform.position, rotation);
            effect.transform.localScale = Vector3.one * _prefabScale;
            // An effect with no TimedRemove of its own is removed after one second; otherwise
            // TimedRemove sets its lifetime.
            if( effect.GetComponent<TimedRemove>() == null )
            {
                Destroy(effect, 1f);
            }
        }

        Destroy(gameObject);
    }
}
