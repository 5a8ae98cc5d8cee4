/*
 * Reacts to objects entering this trigger. A player is reported to the GameManager by its number
 * and stays active. An enemy tagged "bicho" is reported and then deactivated. Any other object not
 * tagged "effect" is only deactivated.
 */
using UnityEngine;

public class ComportamientoLava : MonoBehaviour
{
    public GameManager manager;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            manager.PlayerLavaFallEvent(other.gameObject.GetComponent<JugadorScript>().numero);
        }
        else if (!other.gameObject.CompareTag("effect"))
        {
            if (other.gameObject.CompareTag("bicho"))
            {
                manager.EnemyLavaFallEvent(other.gameObject);
            }

            other.gameObject.SetActive(false);
        }
    }

}
