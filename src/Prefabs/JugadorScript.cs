/*
 * Controls one player: each Update, unless stuned, it steers from its keys, jumps only when
 * vertical speed is zero, and hits or fires the wave power. When armado, a hit reports bichos to
 * the GameManager; otherwise it pushes the other player. The wave pushes both, limited by waveUses
 * and by a cooldown that only tickCooldown lowers. The handicap can cancel this player's pushes or
 * halve its damage.
 */
using UnityEngine;

public class JugadorScript : MonoBehaviour
{
    public enum Handicap
    {
        None,
        NoThrowback,
        HalfDamage
    }

    public int numero;
    public GameManager manager;

    [Header("Controles")]
    public KeyCode izquierda;
    public KeyCode derecha;
    public KeyCode saltar;
    public KeyCode golpear;
    public KeyCode poder;

    [Header("Movimiento")]
    public float velocidad;
    public float salto;

    [Header("Ataque")]
    public int damage = 2;
    public float alcance = 1.5f;
    public float radioPoder = 4;
    public float empuje = 10;
    public float cooldownPoder = 5;

    [Header("Estado")]
    public float score;
    public int waveUses = 2;
    public float cooldownMultiplier = 1;
    public bool stuned;
    public bool armado = true;
    public Handicap handicap;

    private Rigidbody2D rb;
    private Vector3 startPosition;
    private float cooldown;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        startPosition = transform.position;
    }

    void Update()
    {
        if (stuned)
        {
            return;
        }

        float direction = 0;

        if (Input.GetKey(izquierda))
        {
            direction -= 1;
        }

        if (Input.GetKey(derecha))
        {
            direction += 1;
        }

        // Pulls velocity.x toward direction * velocidad: from rest, holding right gives (5 - 0) *
        // 10 = 50, which adds 50 * 0.02 = 1 unit/s per frame at mass 1.
        rb.AddForce(new Vector2((direction * velocidad - rb.velocity.x) * 10, 0));

        if (Input.GetKeyDown(saltar) && rb.velocity.y == 0)
        {
            rb.AddForce(new Vector2(0, salto), ForceMode2D.Impulse);
        }

        if (Input.GetKeyDown(golpear))
        {
            hit();
        }

        if (Input.GetKeyDown(poder))
        {
            usePower();
        }
    }

    private void hit()
    {
        // The circle also finds this player's own collider; isRival keeps it out of pushes.
        foreach (Collider2D other in Physics2D.OverlapCircleAll(transform.position, alcance))
        {
            if (armado && other.gameObject.CompareTag("bicho"))
            {
                manager.PlayerHitEvent(other.gameObject, numero);
            }
            else if (!armado && isRival(other))
            {
                push(other, empuje);
            }
        }
    }

    private void usePower()
    {
        if (waveUses <= 0 || cooldown > 0)
        {
            return;
        }

        waveUses--;
        manager.updateWaveUses(numero, waveUses);
        // Counted in tickCooldown calls, each taking 1 off, so the default 5 * 1 needs five calls.
        cooldown = cooldownPoder * cooldownMultiplier;

        foreach (Collider2D other in Physics2D.OverlapCircleAll(transform.position, radioPoder))
        {
            if (other.gameObject.CompareTag("bicho") || isRival(other))
            {
                push(other, empuje * 2);
            }
        }
    }

    private bool isRival(Collider2D other)
    {
        return other.gameObject.CompareTag("Player") && other.gameObject != gameObject;
    }

    private void push(Collider2D other, float force)
    {
        // The pusher's own handicap is checked, so NoThrowback stops both its hit pushes and its
        // wave.
        if (handicap != Handicap.NoThrowback)
        {
            // Equal x counts as left; with empuje 10 the impulse is (±10, 5).
            float side = other.transform.position.x > transform.position.x ? 1 : -1;
            other.GetComponent<Rigidbody2D>().AddForce(new Vector2(side * force, force / 2), ForceMode2D.Impulse);
        }
    }

    public void tickCooldown()
    {
        if (cooldown > 0)
        {
            cooldown--;
        }
    }

    public void addWaveUse()
    {
        waveUses++;
        manager.updateWaveUses(numero, waveUses);
    }

    public void respawn()
    {
        transform.position = startPosition;
        rb.velocity = Vector2.zero;
    }

    public void generateHandicap()
    {
        // The int overload of Random.Range excludes its max, so this picks 1 or 2, never None.
        handicap = (Handicap)Random.Range(1, System.Enum.GetValues(typeof(Handicap)).Length);
    }

    public int GetDamage()
    {
        // Integer division: the default 2 becomes 1.
        return handicap == Handicap.HalfDamage ? damage / 2 : damage;
    }
}
