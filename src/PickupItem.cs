/*
 * When any collider enters the trigger, adds the pickup's items to the character if their total
 * weight fits under the carry limit, then destroys it; _pickedUp stops a second trigger counting
 * it twice.
 */
using UnityEngine;

public class PickupItem : MonoBehaviour
{
    [SerializeField]
    private Globals.PickupType _pickupType;

    [SerializeField]
    private int _amount = 1;

    private bool _pickedUp = false;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!_pickedUp)
        {
            // The check uses the weight of every item the pickup holds.
            int weight = Globals.GetItemWeight(_pickupType) * _amount;
            int maxWeight = ModalCharacter.GetMaxCarryWeight();
            if (ModalCharacter.GetCurrentWeight() + weight <= maxWeight)
            {
                ModalCharacter.IncrementItemCount(_pickupType, _amount);
                _pickedUp = true;
                Destroy(gameObject);
            }
        }
    }
}
