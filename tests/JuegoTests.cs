/*
 * Drives the game end to end through Programa's text commands under xUnit, judging results by the
 * captured console text and by objects found in Engine.objects. The constructor redirects Console
 * output into a StringWriter and then calls Programa.Iniciar. Jugar feeds command lines to
 * Programa.Ejecutar one by one, and JugarHasta repeats "1" until some text shows up. Buscar,
 * Jugador and Bichos look up components by type, by the name "Jugador" plus a number, and by
 * active objects tagged "bicho". Parallel runs are disabled because Console.Out and Engine.objects
 * are static and shared by every test.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JuegoTests
{
    /// <summary>
    /// Accumulates all console output for one test; multi-line Contains checks depend on the exact
    /// order of these writes.
    /// </summary>
    private readonly StringWriter salida = new StringWriter();

    /// <summary>
    /// xUnit makes a new instance per test, so each test gets empty output and a fresh Iniciar;
    /// SetOut comes first so Iniciar's own output is captured too.
    /// </summary>
    public JuegoTests()
    {
        Console.SetOut(salida);
        Programa.Iniciar();
    }

    private void Jugar(params string[] lineas)
    {
        foreach (string linea in lineas)
        {
            Programa.Ejecutar(linea);
        }
    }

    /// <summary>
    /// The text is checked before each step, so nothing plays if it is already in the output,
    /// including text printed earlier in the same test; after 400 steps the final Assert.Contains
    /// fails.
    /// </summary>
    private void JugarHasta(string texto)
    {
        for (int segundo = 0; segundo < 400 && !salida.ToString().Contains(texto); segundo++)
        {
            Jugar("1");
        }

        Assert.Contains(texto, salida.ToString());
    }

    /// <summary>
    /// Scans every object in list order, inactive ones included, and returns default (null for
    /// classes) when none has a T.
    /// </summary>
    private static T Buscar<T>()
    {
        return Engine.objects.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    /// <summary>
    /// Find returns null for a missing name, so calling GetComponent on it then throws
    /// NullReferenceException.
    /// </summary>
    private static JugadorScript Jugador(int numero)
    {
        return Engine.objects.Find(o => o.name == "Jugador" + numero).GetComponent<JugadorScript>();
    }

    /// <summary>
    /// Inactive bichos are skipped; one without an EnemyController would appear as a null entry.
    /// </summary>
    private static EnemyController[] Bichos()
    {
        return Engine.objects.Where(o => o.activeSelf && o.CompareTag("bicho")).Select(o => o.GetComponent<EnemyController>()).ToArray();
    }

    [Fact]
    public void CambiarEscenaCargaElJuegoYUnaEscenaDesconocidaSoloDaError()
    {
        Jugar("CambiarEscena Nada");
        // The exact "escenaNada" spelling, with no space, is part of the expected text, and the
        // menu's Controlador must survive the failed load.
        Assert.Contains("Cambiando a la escenaNada\nScene 'Nada' is not in the build settings", salida.ToString());
        Assert.NotNull(Buscar<Controlador>());

        Jugar("CambiarEscena Juego");
        Assert.Contains("Cambiando a la escenaJuego", salida.ToString());
        Assert.NotNull(Buscar<GameManager>());
        // Loading Juego replaces the menu scene: GameManager appears and Controlador is gone.
        Assert.Null(Buscar<Controlador>());
    }

    [Fact]
    public void SalirTerminaElPrograma()
    {
        // Main reads from Console.In; nothing after "Salir" may run, so no "Cambiando" is printed.
        Console.SetIn(new StringReader("Salir\nCambiarEscena Juego\n"));
        Programa.Main();
        Assert.DoesNotContain("Cambiando", salida.ToString());
    }

    [Fact]
    public void LoadMainVuelveAlMenu()
    {
        Jugar("CambiarEscena Juego", "1", "LoadMain");
        Assert.NotNull(Buscar<Controlador>());
        Assert.Null(Buscar<GameManager>());
    }

    [Fact]
    public void ElJuegoEmpiezaConSuMusicaYElFernetLleno()
    {
        Jugar("CambiarEscena Juego", "0.02");
        AudioSource musica = Buscar<AudioSource>();
        Assert.True(musica.isPlaying);
        Assert.Same(Buscar<GameManager>().musicaInGame, musica.clip);
        Assert.Contains("fernetHP: Fernet: 20000 (100%)", salida.ToString());
    }

    [Fact]
    public void LaOleadaCuentaHaciaAtrasYEmpieza()
    {
        Jugar("CambiarEscena Juego", "6");
        // Range(1, 5) gives 1..5, and reversed it gives 5, 4, 3, 2, 1, each as one announcer line.
        string cuenta = string.Concat(Enumerable.Range(1, 5).Reverse().Select(n => "announcer: ¡La oleada 1 comenzará en " + n + " segundos!\n"));
        // After the countdown both scores and both power counts print, then an empty announcer
        // line, in exactly this order.
        Assert.Contains(cuenta + "score1: Puntuación: 0\nscore2: Puntuación: 0\npowers1: Powers: 2\npowers2: Powers: 2\nannouncer: \n", salida.ToString());
    }

    [Fact]
    public void LosBichosAparecenEnLosSpawnsSinPasarElTope()
    {
        Jugar("CambiarEscena Juego", "6");
        // HashSet.Add is true only the first time, so Where(vistos.Add) yields newly seen enemies,
        // each of which must be at x = ±9.
        var vistos = new System.Collections.Generic.HashSet<EnemyController>();

        for (int frame = 0; frame < 2000; frame++)
        {
            Jugar("0.02");
            Assert.True(Bichos().Length <= 4);
            Assert.All(Bichos().Where(vistos.Add), b => Assert.Equal(9, Math.Abs(b.transform.position.x)));
        }

        // Over 2000 steps of 0.02 exactly four distinct enemies appear, never more than four at
        // once.
        Assert.Equal(4, vistos.Count);
    }

    [Fact]
    public void LosBichosSePeganAlFernetYSinCaminoSeVuelvenFantasmas()
    {
        Jugar("CambiarEscena Juego", "9");
        EnemyController bicho = Bichos().Single();
        Assert.True(bicho.completed);
        // The enemy that finished is parented to one of the fernet pivots.
        Assert.Contains(bicho.transform.parent.gameObject, Buscar<GameManager>().fernetPivots);

        Jugar("LoadMain", "CambiarEscena Juego");
        // With plataforms emptied the enemy has no path, so it must turn ghost with a trigger
        // collider and still reach the fernet.
        Buscar<GameManager>().plataforms.Clear();
        Jugar("7.1");
        bicho = Bichos().Single();
        Assert.True(bicho.ghostMode);
        Assert.True(bicho.GetComponent<Collider2D>().isTrigger);
        Jugar("10");
        Assert.True(bicho.completed);
        Assert.True(Buscar<FernetController>().getHP() < 20000);

        Jugar("LoadMain", "CambiarEscena Juego");
        GameManager manager = Buscar<GameManager>();
        manager.enemySpawns.RemoveAt(1);
        manager.plataforms.RemoveAt(1);
        // One spawn, raised 3 units, and one platform are left; this enemy must stay unfinished
        // and end up left of x = -3.
        manager.enemySpawns[0].transform.position += new Vector3(0, 3, 0);
        Jugar("11");
        bicho = Bichos().Single();
        Assert.False(bicho.completed);
        Assert.True(bicho.transform.position.x < -3);
    }

    [Fact]
    public void LosBichosSeTomanElFernet()
    {
        Jugar("CambiarEscena Juego", "9");
        // 19989 / 20000 is 99.945%, which prints as 99.94%, and the liquid's local y drops below
        // 0.
        Assert.Contains("fernetHP: Fernet: 19989 (99.94%)", salida.ToString());
        Assert.True(Buscar<GameManager>().fernetLiquid.transform.localPosition.y < 0);
    }

    [Fact]
    public void SinFernetLosJugadoresPelean()
    {
        Jugar("CambiarEscena Juego", "D 1");
        JugarHasta("announcer: ¡Batalla comenzando en 5!");
        JugadorScript jugador1 = Jugador(1);
        // During the battle countdown player 1 stays at x = -2, unarmed, with no enemies.
        Assert.Equal(-2, jugador1.transform.position.x);
        Assert.False(jugador1.armado);
        Assert.Empty(Bichos());

        Jugar("D 1");
        Assert.Equal(-2, jugador1.transform.position.x);

        // The battle runs until both players reach 3 powers, with the fernet still full at 20000.
        JugarHasta("powers1: Powers: 3\npowers2: Powers: 3");
        Assert.Contains("announcer: ¡Batalla comenzando en 1!", salida.ToString());
        Assert.Equal(20000, Buscar<FernetController>().getHP());
        jugador1.transform.position = new Vector3(1, 1, 0);
        Jugar("F", "0.5");
        // Player 1 is placed at (1, 1) so F reaches player 2, who is pushed past x = 2.5.
        Assert.True(Jugador(2).transform.position.x > 2.5f);

        Jugar("8");
        Assert.Contains("powers1: Powers: 4", salida.ToString());
    }

    [Fact]
    public void GolpearBichosDaPuntosYAlMorirLaOleadaEmpiezaLaSiguiente()
    {
        Jugar("CambiarEscena Juego");

        // Punching and kicking every step, at most 120 steps, until the second wave's countdown is
        // printed.
        for (int segundo = 0; segundo < 120 && !salida.ToString().Contains("¡La oleada 2"); segundo++)
        {
            Jugar("F", "K", "1");
        }

        Assert.Matches("score[12]: Puntuación: 1\n", salida.ToString());
        Assert.Contains("announcer: ¡La oleada 2 comenzará en 10 segundos!", salida.ToString());
        // Five hit points in total across both players, one score line printed as 1.
        Assert.Equal(5, Jugador(1).score + Jugador(2).score);
    }

    [Fact]
    public void ElPoderGastaUnUsoEmpujaYEsperaSuCooldown()
    {
        // G costs one of the 2 powers and pushes player 2 past x = 3.
        Jugar("CambiarEscena Juego", "6.5", "G", "0.5");
        Assert.Contains("powers1: Powers: 1", salida.ToString());
        Assert.True(Jugador(2).transform.position.x > 3);

        Jugar("G", "0.5");
        // A second G within cooldown does not count as a use.
        Assert.Equal(1, Jugador(1).waveUses);

        Jugar("5", "G");
        Assert.Contains("powers1: Powers: 0", salida.ToString());
    }

    [Fact]
    public void ElJugadorSeMueveYSalta()
    {
        Jugar("CambiarEscena Juego", "0.5", "A 0.5");
        Transform jugador = Jugador(1).transform;
        Assert.True(jugador.position.x < -3.5f);

        Jugar("W", "0.1");
        Assert.True(jugador.position.y > 2);
    }

    [Fact]
    public void LaLavaDevuelveAlJugadorCuentaLosBichosGolpeadosYQuitaLoDemas()
    {
        // Walking off into the lava puts player 1 back at x = -2, to 2 decimals.
        Jugar("CambiarEscena Juego", "A 2.5", "2");
        Assert.Equal(-2, Jugador(1).transform.position.x, 2);

        Jugar("8", "F", "K");
        EnemyController bicho = Bichos().Single();
        bicho.transform.position = new Vector3(20, -8, 0);
        GameObject caja = new GameObject("Caja");
        caja.AddComponent<BoxCollider2D>();
        caja.AddComponent<Rigidbody2D>();
        GameObject efecto = new GameObject("Efecto") { tag = "effect" };
        efecto.AddComponent<BoxCollider2D>();
        efecto.AddComponent<Rigidbody2D>();
        // A plain box and an "effect"-tagged object are both placed on the lava at (-20, -8).
        caja.transform.position = efecto.transform.position = new Vector3(-20, -8, 0);
        Jugar("0.02");

        Assert.Matches("score[12]: Puntuación: 1\n", salida.ToString());
        Assert.False(bicho.gameObject.activeSelf);
        Assert.False(caja.activeSelf);
        // The struck enemy scores and is removed, the box is removed, and the effect object stays
        // active.
        Assert.True(efecto.activeSelf);

        Jugar("LoadMain", "CambiarEscena Juego");

        for (int segundo = 0; segundo < 60 && !salida.ToString().Contains("¡La oleada 2"); segundo++)
        {
            Jugar("1");
            // Every step moves all enemies onto the lava, so the wave still ends within 60 steps.
            Array.ForEach(Bichos(), b => b.transform.position = new Vector3(20, -8, 0));
        }

        Assert.Contains("announcer: ¡La oleada 2 comenzará en 10 segundos!", salida.ToString());
    }

    [Fact]
    public void CaerALaLavaEnLaBatallaDaHandicapYVuelveLaOleadaUno()
    {
        Jugar("CambiarEscena Juego");
        JugarHasta("powers2: Powers: 3");
        // Clearing the output means the asserts below see only what follows the fall.
        salida.GetStringBuilder().Clear();
        Jugar("RightArrow 2.5", "6");

        string despues = salida.ToString();
        // Player 2 falls during the battle, gets one of two handicaps, the scores reset, and wave
        // 1 restarts with player 1 armed.
        Assert.Matches("handicap2: Handicap: (NoThrowback|HalfDamage)\n", despues);
        Assert.Contains("score1: Puntuación: 0\nscore2: Puntuación: 0", despues);
        Assert.Contains("announcer: ¡La oleada 1 comenzará en 5 segundos!", despues);
        Assert.Equal(2, Jugador(2).transform.position.x, 2);
        Assert.True(Jugador(1).armado);
    }

    [Fact]
    public void ConHandicapSePegaLaMitadONoSeEmpuja()
    {
        Jugar("CambiarEscena Juego", "8");
        Jugador(1).handicap = Jugador(2).handicap = JugadorScript.Handicap.HalfDamage;
        Jugar("F", "K");
        // HalfDamage leaves the struck enemy at 5 health.
        Assert.Equal(5, Bichos().Single().health);

        JugarHasta("announcer: ¡Batalla comenzando en 1!");
        Jugador(1).handicap = JugadorScript.Handicap.NoThrowback;
        JugarHasta("powers1: Powers: 3");
        // Player 2's handicap is reset to None when the battle ends, while player 1's NoThrowback,
        // set during the battle, is kept.
        Assert.Equal(JugadorScript.Handicap.None, Jugador(2).handicap);
        Assert.Equal(JugadorScript.Handicap.NoThrowback, Jugador(1).handicap);

        Jugar("G", "0.5");
        // Player 1 carries NoThrowback, so its G leaves player 2 at x = 2.
        Assert.Equal(2, Jugador(2).transform.position.x, 2);
    }
}
