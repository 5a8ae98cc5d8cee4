/*
 * Drives the match in two alternating phases from a clock coroutine that ticks once per real
 * second. In the waves phase it counts down, spawns ever larger waves, and lets each enemy
 * attached to the fernet drain it through drinkFernet; emptying the fernet clears the enemies and
 * switches to the battle phase. Battle sets cooldown multipliers from the wave scores and adds
 * wave uses over time, and a player reported falling in the lava gets a handicap while reLoop
 * restarts the waves. spawnEnemy, killEnemy, EnemyLavaFallEvent and endWave keep the alive count,
 * the spawn count and activeEnemies in step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// phase is never initialised, so it starts at Waves, the enum's first (zero) value.
    /// </summary>
    private enum GamePhase
    {
        Waves,
        Battle
    }

    [Header("Objetos en escena")]
    private GameObject musicPlayer;
    public List<GameObject> enemySpawns;
    public List<GameObject> plataforms;
    public List<GameObject> fernetPivots;
    public GameObject fernet;
    public GameObject enemyPrefab;
    public GameObject fernetLiquid;
    public GameObject player1;
    public GameObject player2;

    [Header("Elementos de UI")]
    public Animator animatorF;
    public Text score1;
    public Text score2;
    public Text powers1;
    public Text powers2;
    public Text handicap1;
    public Text handicap2;
    public Text announcer;
    public Text fernetHP;

    [Header("Estado")]
    private List<EnemyController> activeEnemies = new List<EnemyController>();
    public int wave;
    /// <summary>
    /// Countdown in seconds shown by the announcer before the next wave or battle; clock lowers it
    /// once per second, endWave sets 10, and finalizeWavesPhase and reLoop set 5.
    /// </summary>
    public int cooldown = 5;

    private JugadorScript controller1;
    private JugadorScript controller2;
    private FernetController fernetController;
    private float liquidStartY;
    private float liquidScaleY;
    private int enemyCount;
    private int currentEnemies;
    private int waveEnemies;
    private int capMonsters;
    private int fernetDamage;

    private float spawnCooldown;


    private float currentSpawnCooldown;

    private int battleTime;
    private GamePhase phase;

    // Start is called before the first frame update

    public AudioClip musicaInGame;
    /// <summary>
    /// False while a countdown runs; clock raises it when the wave or battle starts, and endWave
    /// and reLoop clear it.
    /// </summary>
    private bool onWave;
    void Start()
    {
        musicPlayer = GameObject.FindGameObjectWithTag("music");
        AudioSource audioS = musicPlayer.GetComponent<AudioSource>();
        audioS.Stop();
        audioS.clip = musicaInGame;
        audioS.Play();
        controller1 = player1.GetComponent<JugadorScript>();
        controller2 = player2.GetComponent<JugadorScript>();
        
        liquidScaleY = fernetLiquid.transform.localScale.y;
        liquidStartY = fernetLiquid.transform.localPosition.y;
        fernetController = fernet.GetComponent<FernetController>();
        StartCoroutine(clock());
        // Refilling here makes getHP return maxHP for the label below even if FernetController's
        // own Start has not run yet. The label keeps two decimals by truncation: with maxHP 20000
        // and 15000 HP, 10000/20000*15000 = 7500, shown as 75%.
        fernetController.Refill();

        fernetHP.text = "Fernet: " + fernetController.getHP() + " (" + (int)(10000 / (float)fernetController.maxHP * fernetController.getHP()) / 100f + "%)";
        
    }

    /// <summary>
    /// Uses real time, so Time.timeScale does not slow it. Each phase counts cooldown down to 0,
    /// then starts the wave or battle once while onWave is false, then ticks it on every later
    /// call; the coroutine restarts itself at the end, forming an endless chain.
    /// </summary>
    IEnumerator clock()
    {
        yield return new WaitForSecondsRealtime(1);

        if (phase == GamePhase.Waves)
        {
            if (cooldown > 0)
            {
                announcer.text = "¡La oleada " + (wave + 1) + " comenzará en " + cooldown + " segundos!";
                cooldown -= 1;
            }
            else if (!onWave)
            {
                wave++;
                startWave();
            }
            else
            {
                tickWave();
            }
        } else if ( phase == GamePhase.Battle)
        {
            if (cooldown > 0)
            {
                announcer.text = "¡Batalla comenzando en " + cooldown + "!";
                cooldown -= 1;
            }else if(!onWave)
            {

                startBattle();
                onWave = true;
            }
            else
            {

                tickBattle();
            }
        }

        controller1.tickCooldown();
        controller2.tickCooldown();

        StartCoroutine(clock());
    }

    public void updateWaveUses(int id, int waveUses)
    {
        getPowersByID(id).text = "Powers: " + waveUses;
    }

    /// <summary>
    /// Clears stuns and sets each player's cooldownMultiplier from the scores earned in the waves.
    /// A zero score skips the ratios, which would divide by zero: if only one player has zero, that
    /// player gets 1 and the other 0.7, and both zero give 1 each. Otherwise the higher scorer gets
    /// its score ratio times 1.5, e.g. scores 6 and 3 give player 1 6 / 3 * 1.5 = 3, and the lower
    /// scorer gets its ratio divided by 1.5.
    /// </summary>
    private void startBattle()
    {
        controller1.stuned = false;
        controller2.stuned = false;
        announcer.text = string.Empty;

        if (controller1.score == 0 || controller2.score == 0)
        {
            if (controller1.score == 0 && controller2.score == 0)
            {
                controller1.cooldownMultiplier = controller2.cooldownMultiplier = 1f;
            }
            else if (controller1.score == 0 && controller2.score != 0)
            {
                controller1.cooldownMultiplier = 1f;
                controller2.cooldownMultiplier = 0.7f;
            }
            else
            {
                controller2.cooldownMultiplier = 1f;
                controller1.cooldownMultiplier = 0.7f;
            }
        }
        else if (controller1.score > controller2.score)
        {
            controller1.cooldownMultiplier = controller1.score / controller2.score * 1.5f;
            controller2.cooldownMultiplier = controller2.score / controller1.score / 1.5f;
        }
        else
        {
            controller1.cooldownMultiplier = controller1.score / controller2.score / 1.5f;
            controller2.cooldownMultiplier = controller2.score / controller1.score * 1.5f;
        }


        controller1.waveUses = 3;
        controller2.waveUses = 3;

        updateWaveUses(1, 3);
        updateWaveUses(2, 3);

        if(controller1.handicap != JugadorScript.Handicap.NoThrowback)
        {
            controller1.handicap = JugadorScript.Handicap.None;
            handicap1.text = string.Empty;
        }

        if (controller2.handicap != JugadorScript.Handicap.NoThrowback)
        {
            controller2.handicap = JugadorScript.Handicap.None;
            handicap2.text = string.Empty;
        }

        score1.text = string.Empty;
        score2.text = string.Empty;
    }

    /// <summary>
    /// Sizes the wave from its number; wave * wave / 2 is integer division. Wave 1: 5 + 0 = 5
    /// enemies, cap 4, spawnCooldown 3 / 0.5 * 1 = 6, damage 11. Wave 4: 5 + 8 = 13 enemies, cap 7,
    /// spawnCooldown 3 / 8 * 4 = 1.5, damage 26. spawnCooldown reduces to 6 / wave, and damage
    /// reaches the 250 cap from wave 16.
    /// </summary>
    private void startWave()
    {
        enemyCount = 0;
        currentEnemies = 0;
        announcer.text = string.Empty;
        waveEnemies = 5 + wave * wave / 2;
        capMonsters = 3 + wave;
        spawnCooldown = 3f / (wave * wave / 2f) * wave;
        currentSpawnCooldown = 0;
        fernetDamage = 10 + wave * wave;
        if (fernetDamage > 250)
        {
            fernetDamage = 250;
        }
        score1.text = "Puntuación: " + controller1.score;
        score2.text = "Puntuación: " + controller2.score;

        updateWaveUses(1, controller1.waveUses);
        updateWaveUses(2, controller2.waveUses);
        onWave = true;
    }

    /// <summary>
    /// Runs while the alive count is under the cap and enemies remain. A countdown of exactly 0
    /// spawns one and reloads; a value strictly between 0 and 1 spawns floor(1 / value) and
    /// reloads; otherwise it drops by 1. With spawnCooldown 6 that is one spawn every 7 ticks; with
    /// 1.5 it goes 1.5, 0.5, then 2 spawns; with 0.3 (wave 20) it spawns 3 per tick. The countdown
    /// pauses while the cap is reached.
    /// </summary>
    private void tickWave()
    {
        if (capMonsters > currentEnemies && waveEnemies > 0)
        {

            int summons = 0;
            if(currentSpawnCooldown == 0)
            {
                summons = 1;
                currentSpawnCooldown = spawnCooldown;
            }
            else if(currentSpawnCooldown < 1 && currentSpawnCooldown > 0)
            {
                summons = (int) (1 / currentSpawnCooldown);
                currentSpawnCooldown = spawnCooldown;
            }
            else
            {
                currentSpawnCooldown--;
            }


            for (; summons > 0; summons--)
            {
                if (capMonsters <= currentEnemies || waveEnemies < 1)
                {
                    break;
                }

                spawnEnemy();
            }
        }
    }

    private void tickBattle()
    {
        battleTime++;

        if(battleTime % 8 == 0)
        {
            controller1.addWaveUse();
            controller2.addWaveUse();
        }
    }


    private void endWave()
    {
        cooldown = 10;
        onWave = false;
        foreach (EnemyController enemy in activeEnemies)
        {
            enemy.Destroy();
        }
        activeEnemies.Clear();
    }

    /// <summary>
    /// Called when the fernet empties. endWave's 10-second countdown is overwritten with 5 for the
    /// battle countdown; the players are disarmed, stunned until startBattle and respawned; the
    /// fernet is refilled and its liquid returned to the starting height.
    /// </summary>
    private void finalizeWavesPhase()
    {
        endWave();
        controller1.armado = false;
        controller2.armado = false;
        cooldown = 5;
        controller1.stuned = true;
        controller2.stuned = true;
        fernetController.Refill();
        fernetLiquid.transform.localPosition = new Vector3(0, liquidStartY, 0);
        animatorF.SetTrigger("fadeOut");
        fernetHP.text = string.Empty;
        announcer.text = string.Empty;
        controller1.respawn();
        controller2.respawn();

        phase = GamePhase.Battle;
    }

    /// <summary>
    /// Damage returns true only on the hit that takes the enemy to 0 health or below, so the kill
    /// is credited once. An enemy that survives gets throwBack from the player's position unless it
    /// is a ghost or already attached to the fernet.
    /// </summary>
    public void PlayerHitEvent(GameObject enemy, int ID)
    {
        JugadorScript controller = getControllerByID(ID);

        int damage = controller.GetDamage();
        EnemyController eController = enemy.GetComponent<EnemyController>();
        bool eDied = eController.Damage(damage, ID);

        if (eDied)
        {
            killEnemy(controller);
            activeEnemies.Remove(eController);
        }
        else if (!eController.ghostMode && !eController.completed)
        {
            Vector3 origin = controller.transform.position;
            eController.throwBack(origin, 2);
        }
    }

    private void killEnemy(JugadorScript controller)
    {

        controller.score++;
        if(controller.score % 10 == 0)
        {
            controller.addWaveUse();
        }

        getScoreByID(controller.numero).text = "Puntuación: " + controller.score;
        currentEnemies--;

        if (waveEnemies < 1 && currentEnemies < 1)
        {
            endWave();
        }
    }

    public void PlayerLavaFallEvent(int ID)
    {

        if (phase == GamePhase.Battle)
        {
            getControllerByID(ID).generateHandicap();
            getHandicapByID(ID).text = "Handicap: " + getControllerByID(ID).handicap;
            int winnerID = ID == 1 ? 2 : 1;
            getControllerByID(winnerID).handicap = JugadorScript.Handicap.None;
            getHandicapByID(winnerID).text = string.Empty;

            reLoop();

        }
        else
        {
            getControllerByID(ID).respawn();
        }
    }

    /// <summary>
    /// Resets wave to 0 so the next startWave uses wave 1, zeroes scores, gives each player 2 wave
    /// uses and arms them again. The fernet was refilled in finalizeWavesPhase, so only its label
    /// is rebuilt here.
    /// </summary>
    private void reLoop()
    {
        wave = 0;
        controller1.respawn();
        controller2.respawn();
        controller1.score = 0;
        controller2.score = 0;
        controller1.waveUses = 2;
        controller2.waveUses = 2;
        updateWaveUses(1, 2);
        updateWaveUses(2, 2);
        controller1.armado = true;
        controller2.armado = true;
        battleTime = 0;
        cooldown = 5;
        animatorF.SetTrigger("fadeIn");
        fernetHP.text = "Fernet: " + fernetController.getHP() + " (" + (int)(10000/(float)fernetController.maxHP*fernetController.getHP())/100f +"%)";
        score1.text = "Puntuación: " + controller1.score;
        score2.text = "Puntuación: " + controller2.score;
        onWave = false;

        phase = GamePhase.Waves;
    }

    /// <summary>
    /// A lastHitter of 0 means no player damaged the enemy, so nobody scores and only the alive
    /// count drops; otherwise the last hitter is credited as for a kill. ComportamientoLava
    /// deactivates the object after this call.
    /// </summary>
    public void EnemyLavaFallEvent(GameObject enemy)
    {
        EnemyController eController = enemy.GetComponent<EnemyController>();

        if (eController.lastHitter != 0)
        {
            killEnemy(getControllerByID(eController.lastHitter));
        }
        else
        {
            currentEnemies--;

            if (waveEnemies < 1 && currentEnemies < 1)
            {
                endWave();
            }
        }


        activeEnemies.Remove(eController);
    }

    /// <summary>
    /// Called on each drink by an attached enemy. The liquid's local y drops by the emptied share
    /// of its scale: with scale 4 and 75% left it sits 4 - 4 / 100 * 75 = 1 unit below its start.
    /// </summary>
    public void drinkFernet()
    {
        bool killFernet = fernetController.Damage(fernetDamage);

        if (killFernet)
        {
            fernetHP.text = "Fernet: 0 (0%)";
            finalizeWavesPhase();
        }
        else
        {
            float percentage = (int)(10000 / (float)fernetController.maxHP * fernetController.getHP()) / 100f;
            fernetLiquid.transform.localPosition = new Vector3(0, liquidStartY - (liquidScaleY - (liquidScaleY / 100 * percentage)), 0);
            fernetHP.text = "Fernet: " + fernetController.getHP() + " (" + percentage + "%)";
        }
    }

    private JugadorScript getControllerByID(int id)
    {
        return id == 1 ? controller1 : controller2;
    }

    private Text getScoreByID(int id)
    {
        return id == 1 ? score1 : score2;
    }

    private Text getPowersByID(int id)
    {
        return id == 1 ? powers1 : powers2;
    }
    private Text getHandicapByID(int id)
    {
        return id == 1 ? handicap1 : handicap2;
    }

    /// <summary>
    /// The lists and manager are set before the enemy's Start runs. chooseFernet must come before
    /// calcTargetPlataform, which measures platforms against the chosen fernet.
    /// </summary>
    private void spawnEnemy()
    {

        Vector3 pos = enemySpawns[Random.Range(0, enemySpawns.Count)].transform.position;
        GameObject instance = Instantiate(enemyPrefab, pos, Quaternion.identity);
        EnemyController controller = instance.GetComponent<EnemyController>();
        controller.plataforms = plataforms;
        controller.fernets = fernetPivots;
        controller.manager = this;
        controller.chooseFernet();
        controller.calcTargetPlataform();
        activeEnemies.Add(controller);
        enemyCount++;
        currentEnemies++;
        waveEnemies--;
    }
}
