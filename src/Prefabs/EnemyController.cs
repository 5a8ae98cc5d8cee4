/*
 * Steers one enemy toward a fernet pivot picked at random from fernets, using horizontal forces,
 * periodic jump impulses and a chain of platforms chosen within jump reach. When no route exists
 * or it stays still too long it turns into a ghost that flies straight at the fernet with gravity
 * off and a trigger collider; after life seconds, forceMode pushes a non-ghost sideways instead.
 * Touching the "Fernet"-tagged object attaches it and starts a drink every half second through
 * GameManager.drinkFernet until its health runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyController : MonoBehaviour
{
    public float jumpHeight;
    public float velocity;
    public float topVelocity;
    public float ghostVelocity;
    public float health;
    /// <summary>
    /// Number of the player who last damaged this enemy, 0 until the first hit.
    /// </summary>
    public int lastHitter;

    public bool ghostMode;
    public bool completed;

    public int life = 6;
    public int life2 = 2;
    public List<GameObject> plataforms;
    public List<GameObject> fernets;

    private SpriteRenderer spRenderer;
    public GameManager manager;
    private GameObject targetPlataform;
    private GameObject childPlataform;

    private bool canJump = true;
    /// <summary>
    /// Cleared when no platform route is found; Update then calls GhostMode every frame.
    /// </summary>
    private bool possible = true;
    private bool clean = true;
    private GameObject fernet;
    private bool forceMode;
    private Rigidbody2D rb;
    private int stillFrames;
    private int dirFrames;
    private int dir;
    private Vector3 lastPos;
    private Vector3 startPos;
    private Animator animator;
    private bool firstMove = true;

    /// <summary>
    /// Health 3 hit for 2 leaves 1 and returns false; a second hit leaves -1, plays "muerto" and
    /// returns true; any later hit returns false and changes nothing.
    /// </summary>
    public bool Damage(int damage, int hitter)
    {
        if (health <= 0)
        {
            return false;
        }

        health -= damage;
        lastHitter = hitter;

        if (health <= 0)
        {
            animator.SetTrigger("muerto");
            return true;
        }

        return false;
    }

    /// <summary>
    /// Drinks every 0.5 s while health is above 0; health only falls through Damage, so an attached
    /// enemy that has died is hidden, deactivated and destroyed after its next drink.
    /// </summary>
    IEnumerator drink()
    {
        yield return new WaitForSeconds(0.5f);
        manager.drinkFernet();

        if (health > 0)
        {
            StartCoroutine(drink());
        }
        else
        {
            spRenderer.enabled = false;
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }


    public void throwBack(Vector3 origin, float intensity)
    {
        rb.AddForce((transform.position - origin) * -intensity);
    }


    /// <summary>
    /// Runs after GameManager has set the lists, so fernet is picked again here and may differ from
    /// the one used in spawnEnemy; a target computed then is recomputed against the new pick.
    /// </summary>
    void Start()
    {
        spRenderer = GetComponentInChildren<SpriteRenderer>();
        animator = GetComponent<Animator>();

        if (fernets != null)
        {
            fernet = fernets[Random.Range(0, fernets.Count)];
        }

        rb = GetComponent<Rigidbody2D>();
        lastPos = transform.position;
        startPos = transform.position;

        if (targetPlataform != null)
        {
            calcTargetPlataform();
        }

        StartCoroutine(ghostBusters());
        StartCoroutine(restoreJump());
    }

    public void chooseFernet()
    {
        fernet = fernets[Random.Range(0, fernets.Count)];
    }

    /// <summary>
    /// After life seconds (6 by default) forceMode is set; Update acts on it only while the enemy
    /// is neither a ghost nor attached.
    /// </summary>
    IEnumerator ghostBusters()
    {
        yield return new WaitForSeconds(life);
        forceMode = true;
    }

    IEnumerator ghostBusters2()
    {
        yield return new WaitForSeconds(life2);
        GhostMode();
    }

    /// <summary>
    /// Called by GameManager.endWave. The call inside binds to UnityEngine.Object.Destroy, since
    /// this parameterless method cannot take the argument.
    /// </summary>
    public void Destroy()
    {
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Y))
        {
            Debug.Log(canJump);
        }

        if (!possible)
        {
            GhostMode();
        }

        if (completed)
        {
            return;
        }

        // Tracks vertical direction (-1 down, 1 up, 0 level). stillFrames still holds last frame's
        // count here, so the jump or fall animation is set only when vertical motion begins after
        // more than 5 motionless frames.
        if (lastPos.y > transform.position.y)
        {
            if (dir != -1)
            {
                dirFrames = 0;
                dir = -1;
            }

            dirFrames++;

            if (stillFrames > 5)
            {
                falling(dir);
            }
        }
        else if (lastPos.y < transform.position.y)
        {
            if (dir != 1)
            {
                dirFrames = 0;
                dir = 1;
            }

            dirFrames++;

            if (stillFrames > 5)
            {
                falling(dir);
            }
        }
        else
        {
            if (dir != 0)
            {
                dirFrames = 0;
                dir = 0;
            }
        }

        // After the first drop, more than 10 consecutive frames without any change of position
        // turn the enemy into a ghost.
        if (!firstMove)
        {
            if (lastPos == transform.position)
            {
                stillFrames++;
            }
            else
            {
                stillFrames = 0;
            }



            if (stillFrames > 10)
            {
                GhostMode();
            }

        }

        lastPos = transform.position;

        // One movement applies per frame, in priority order: ghost flight, force mode, first drop,
        // walking to a fernet within jump reach when there is no target, then platform routing.
        if (ghostMode && !completed)
        {
            moveTo(new Vector2(fernet.transform.position.x, fernet.transform.position.y));
        }
        else if (forceMode && !completed)
        {
            moveHorizontallyTo(new Vector2(transform.position.x > 0 ? -10 : 10, 0), ForceMode2D.Force, 1.5f);
        }
        else if (firstMove)
        {
            // While a zero-direction raycast from its position hits anything, it is pushed toward
            // its mirrored x (from x 4 toward x -4); the first drop ends once it is more than 1
            // unit below its spawn.
            RaycastHit2D perimeter = Physics2D.Raycast(transform.position, Vector2.zero, 1);

            if (perimeter.transform != null)
            {
                moveHorizontallyTo(new Vector2(-transform.position.x, -Mathf.Abs(transform.position.y)), ForceMode2D.Force, 1.5f);
            }

            if (transform.position.y < startPos.y - 1)
            {
                childPlataform = null;
                firstMove = false;
            }
        }
        else if (fernet.transform.position.y < transform.position.y + jumpHeight && targetPlataform == null)
        {
            moveHorizontallyTo(new Vector2(fernet.transform.position.x, fernet.transform.position.y), ForceMode2D.Force, 1.5f);
        }
        else
        {
            if (clean && targetPlataform == null)
            {
                calcTargetPlataform();
            }

            if (transform.position.y > targetPlataform.transform.position.y)
            {
                toCenter();

            }
            else
            {
                if (childPlataform == null && targetPlataform.transform.position.y <= transform.position.y + jumpHeight)
                {
                    ToPlataform(targetPlataform);

                }
                else if (targetPlataform.transform.position.y < transform.position.y)
                {
                    moveHorizontallyTo(new Vector2(fernet.transform.position.x, fernet.transform.position.y), ForceMode2D.Force, 1.5f);
                }
                else if (targetPlataform.transform.position.y > transform.position.y + jumpHeight)
                {
                    // The target is beyond one jump, so up to 10 rounds look for a stepping
                    // platform, each picking a random platform suitable relative to the target or
                    // to the last stepping platform, working downward until one lies within jump
                    // reach. No candidate for the target itself sets possible to false; no
                    // candidate for a stepping platform drops it and stops the search.
                    int attempts = 0;
                    while ((childPlataform == null || childPlataform.transform.position.y > transform.position.y + jumpHeight) && attempts < 10)
                    {
                        GameObject comparer = childPlataform == null ? targetPlataform : childPlataform;

                        List<GameObject> chosables = new List<GameObject>();


                        foreach (GameObject plataform in plataforms)
                        {
                            if (IsSuitablePlataform(plataform, comparer))
                            {
                                chosables.Add(plataform);
                            }
                        }


                        if (chosables.Count == 0)
                        {
                            if (childPlataform == null)
                            {
                                possible = false;
                            }
                            else
                            {
                                childPlataform = null;
                                break;
                            }
                        }
                        else
                        {
                            childPlataform = chosables[Random.Range(0, chosables.Count)];
                        }

                        attempts++;

                    }

                    if (childPlataform != null)
                    {
                        if (transform.position.y > childPlataform.transform.position.y)
                        {
                            toCenter();
                        }
                        else
                        {
                            ToPlataform(childPlataform);
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// With gravity off and a trigger collider it passes through geometry, and reaching the fernet
    /// is reported to OnTriggerEnter2D instead of OnCollisionEnter2D.
    /// </summary>
    private void GhostMode()
    {
        ghostMode = true;
        animator.SetBool("ghost", true);
        rb.gravityScale = 0;
        GetComponent<Collider2D>().isTrigger = true;
    }

    private void Stick()
    {
        animator.SetTrigger("chupando");
        spRenderer.flipY = transform.position.x > 0;
        animator.SetBool("seMueve", false);
        animator.SetBool("saltando 0", false);
        animator.SetBool("cayendo", false);
    }

    /// <summary>
    /// Pushes toward the stepping platform, or the target if there is none. moveHorizontallyTo
    /// returns 0 for pushes under 5, and any returned magnitude above 1 forgets that platform so
    /// routing chooses again.
    /// </summary>
    private void toCenter()
    {
        GameObject Comparator = childPlataform == null ? targetPlataform : childPlataform;

        if (Comparator != null)
        {
            float magnitude = moveHorizontallyTo(new Vector2(Comparator.transform.position.x, Comparator.transform.position.y));

            if (magnitude > 1)
            {
                if (childPlataform == null)
                {
                    targetPlataform = null;
                }
                else
                {
                    childPlataform = null;
                }
            }
        }
    }

    /// <summary>
    /// Qualifies if no more than jumpHeight below the compared object and within horizontal reach:
    /// 2.5 times the rise when higher, else (jumpHeight - 1) plus the drop. With jumpHeight 3 and
    /// compared at (0, 5), (4, 7) qualifies with reach 5, but (6, 4) does not with reach 3.
    /// </summary>
    private bool IsSuitablePlataform(GameObject plataform, GameObject compared)
    {
        if (plataform.transform.position.y >= compared.transform.position.y - jumpHeight)
        {
            float maxDistance = 0;

            if (plataform.transform.position.y > compared.transform.position.y)
            {
                maxDistance = (plataform.transform.position.y - compared.transform.position.y) * 2.5f;
            }
            else
            {
                maxDistance = (jumpHeight - 1) + (compared.transform.position.y - plataform.transform.position.y);
            }

            if (Mathf.Max(compared.transform.position.x, plataform.transform.position.x) - Mathf.Min(compared.transform.position.x, plataform.transform.position.x) <= maxDistance)
            {
                return true;
            }

        }

        return false;
    }


    /// <summary>
    /// Needs fernet set first. With no suitable platform, possible and clean are cleared, so the
    /// enemy turns ghost on its next Update and stops recomputing.
    /// </summary>
    public void calcTargetPlataform()
    {
        targetPlataform = null;

        List<GameObject> chosables = new List<GameObject>();

        foreach (GameObject plataform in plataforms)
        {
            if (IsSuitablePlataform(plataform, fernet))
            {
                chosables.Add(plataform);
            }
        }


        if (chosables.Count == 0)
        {
            possible = false;
        }
        else
        {
            targetPlataform = chosables[Random.Range(0, chosables.Count)];
        }

        if (targetPlataform == null)
        {
            clean = false;
        }
    }

    private void ToPlataform(GameObject plataform)
    {
        if (Random.Range(1, 3) > 2)
        {
            moveHorizontallyTo(new Vector2(fernet.transform.position.x, fernet.transform.position.y), ForceMode2D.Force, 2f);
        }
        else
        {
            moveHorizontallyTo(new Vector2(plataform.transform.position.x, plataform.transform.position.y), ForceMode2D.Force, 0.5f);
        }

    }

    private void jump()
    {
        if (!ghostMode && !completed)
        {
            rb.AddForce(new Vector2(0, jumpHeight * 10), ForceMode2D.Impulse);
        }

    }

    /// <summary>
    /// Jumps every 1.2 to 1.8 seconds; the chain stops once the enemy is a ghost or attached, and
    /// jump itself does nothing in those states.
    /// </summary>
    IEnumerator restoreJump()
    {
        yield return new WaitForSeconds(Random.Range(1.2f, 1.8f));
        jump();

        if (!ghostMode && !completed)
        {

            StartCoroutine(restoreJump());
        }
    }

    private void falling(int direction)
    {
        if (direction > 0)
        {
            animator.SetBool("saltando 0", true);
            animator.SetBool("cayendo", false);
        }
        else
        {
            animator.SetBool("saltando 0", false);
            animator.SetBool("cayendo", true);
        }

    }

    /// <summary>
    /// Becomes a kinematic child of its fernet pivot with no velocity or gravity, marks itself
    /// completed so Update stops steering, and starts drinking; OnTriggerEnter2D repeats this for
    /// ghosts.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.CompareTag("Fernet"))
        {
            transform.parent = fernet.transform;

            rb.velocity = Vector2.zero;
            rb.gravityScale = 0;
            rb.isKinematic = true;
            completed = true;
            Stick();
            StartCoroutine(drink());
        }
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.CompareTag("Fernet"))
        {
            transform.parent = fernet.transform;

            rb.velocity = Vector2.zero;
            rb.gravityScale = 0;
            rb.isKinematic = true;
            completed = true;
            Stick();
            StartCoroutine(drink());
        }
    }

    private void OnCollisionExit2D(Collision2D coll)
    {
        canJump = false;
    }

    /// <summary>
    /// The push is the x offset times velocity / 3 times speed, with y zeroed. Pushes under 5
    /// become 0, and those over topVelocity * 10 * speed are cut to topVelocity * speed with their
    /// sign. The current x velocity is subtracted so the force works toward that value; the
    /// magnitude from before the subtraction is returned.
    /// </summary>
    private float moveHorizontallyTo(Vector2 point, ForceMode2D forceMode = ForceMode2D.Force, float speed = 1)
    {
        Vector2 forcing = (point - new Vector2(transform.position.x, transform.position.y)) * velocity / 3 * speed;
        forcing.y = 0;

        if (Mathf.Abs(forcing.x) < 5)
        {
            forcing.x = 0;
        }
        else if (Mathf.Abs(forcing.x) > topVelocity * 10 * speed)
        {
            forcing.x = topVelocity * speed * (forcing.x > 0 ? 1 : -1);
        }

        float magnitude = forcing.magnitude;
        forcing.x = forcing.x - rb.velocity.x;

        rb.AddForce(forcing, forceMode);

        animator.SetBool("seMueve", true);
        if (rb.velocity.x > 0f)
        {
            spRenderer.flipX = true;
        }
        else
        {
            spRenderer.flipX = false;
        }

        return magnitude;
    }

    /// <summary>
    /// Ghost flight on both axes with force equal to the offset times ghostVelocity; an axis under
    /// 0.5 while the other is over 0.5 is zeroed, and the current velocity is subtracted before the
    /// force is applied.
    /// </summary>
    private void moveTo(Vector2 point)
    {

        Vector2 forcing = (point - new Vector2(transform.position.x, transform.position.y)) * ghostVelocity;

        float absoluteX = Mathf.Abs(forcing.x);
        float absoluteY = Mathf.Abs(forcing.y);
        float topGhostVelocity = ghostVelocity * 1.5f;

        if (absoluteX < 0.5 && absoluteY > 0.5)
        {
            forcing.x = 0;
        }
        else if (absoluteX > 0.5 && absoluteY < 0.5)
        {
            forcing.y = 0;
        }

        if (absoluteX > topGhostVelocity || absoluteY > topGhostVelocity)
        {
            if (absoluteX > absoluteY)
            {
                forcing.y = topGhostVelocity / forcing.x * forcing.y * forcing.x > 0 ? 1 : -1;
                forcing.x = forcing.x > 0 ? topGhostVelocity : -topGhostVelocity;

            }
            else if (absoluteY > absoluteX)
            {
                forcing.x = topGhostVelocity / forcing.y * forcing.x * forcing.y > 0 ? 1 : -1;
                forcing.y = forcing.y > 0 ? topGhostVelocity : -topGhostVelocity;
            }
            else
            {
                forcing.x = forcing.x > 0 ? topGhostVelocity : -topGhostVelocity;
                forcing.y = forcing.y > 0 ? topGhostVelocity : -topGhostVelocity;
            }
        }

        forcing -= rb.velocity;
        rb.AddForce(forcing);
    }

    private bool isLess(Vector2 comparator, Vector2 Comparated)
    {
        return comparator.sqrMagnitude < Comparated.sqrMagnitude;
    }
}
