/*
 * Shows the end-of-run screen when any collider enters this trigger and closes it when one leaves,
 * if a screen is assigned.
 */
using UnityEngine;

public class ReturnToMainTrigger : MonoBehaviour
{
    [SerializeField]
    private EndRunScreen _endRunScreen;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (_endRunScreen != null)
        {
            _endRunScreen.Show();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (_endRunScreen != null)
        {
            _endRunScreen.Close();
        }
    }
}
