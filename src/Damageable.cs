/*
 * Abstract contract for anything that reports being alive and takes integer damage.
 */
using UnityEngine;

public abstract class Damageable : MonoBehaviour
{
    public abstract bool IsAlive();
    public abstract void Damage(int amount);
}
