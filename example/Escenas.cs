/*
 * Builds each scene in code: orden pairs a name with the method that creates that scene's objects,
 * and SceneManager runs that method by index. Juego creates the level, an enemy template, both
 * players and the texts, and hands them to one GameManager. Each build replaces botones, so only
 * the last built scene's buttons answer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Las escenas del juego, armadas como las guardaría el editor de Unity, en el orden del build.
public static class Escenas
{
    /// <summary>
    /// Menu is index 0, the scene Programa loads first.
    /// </summary>
    public static readonly List<(string name, Action build)> orden = new List<(string name, Action build)> { ("Menu", Menu), ("Juego", Juego) };
    /// <summary>
    /// Null until a scene is built; each action gets the button's argument, or null when there is
    /// none.
    /// </summary>
    public static Dictionary<string, Action<string>> botones;

    private static void Menu()
    {
        Controlador controlador = new GameObject("Controlador").AddComponent<Controlador>();
        botones = new Dictionary<string, Action<string>> { ["CambiarEscena"] = controlador.CambiarEscena, ["Salir"] = _ => controlador.Salir() };
    }

    private static void Juego()
    {
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        GotoMain volver = new GameObject("Volver").AddComponent<GotoMain>();
        botones = new Dictionary<string, Action<string>> { ["LoadMain"] = _ => volver.LoadMain() };

        Caja("Suelo", 0, -1, 24, 2);
        GameObject lava = Caja("Lava", 0, -8, 60, 2);
        // A trigger collider does not stop bodies, and under this physics a non-trigger box
        // without a Rigidbody2D would be a solid wall.
        lava.GetComponent<BoxCollider2D>().isTrigger = true;
        lava.AddComponent<ComportamientoLava>().manager = manager;
        new GameObject("Musica") { tag = "music" }.AddComponent<AudioSource>();

        manager.fernet = Caja("Fernet", 0, 1, 1, 2);
        manager.fernet.tag = "Fernet";
        manager.fernet.AddComponent<FernetController>();
        manager.animatorF = manager.fernet.AddComponent<Animator>();
        manager.fernetLiquid = Objeto("Liquido", 0, 1);
        manager.fernetLiquid.transform.parent = manager.fernet.transform;
        manager.fernetLiquid.transform.localScale = new Vector3(1, 2, 1);
        manager.fernetPivots = new List<GameObject> { Objeto("Pivote", -0.5f, 1.5f), Objeto("Pivote", 0.5f, 1.5f) };
        manager.plataforms = new List<GameObject> { Caja("Plataforma", -5, 5, 2, 0.5f), Caja("Plataforma", 5, 5, 2, 0.5f) };
        manager.enemySpawns = new List<GameObject> { Objeto("Spawn", -9, 1), Objeto("Spawn", 9, 1) };

        manager.enemyPrefab = Caja("Bicho", 0, 0, 1, 1);
        // Taken out of Engine.objects at once, so the template gets no Start, Update, physics or
        // overlap checks while it waits in enemyPrefab.
        Engine.objects.Remove(manager.enemyPrefab);
        manager.enemyPrefab.tag = "bicho";
        // With 0.02 s frames, gravity takes 9.81 * 6 * 0.02 ≈ 1.18 units/s off its vertical speed
        // each frame, twice the players' rate.
        manager.enemyPrefab.AddComponent<Rigidbody2D>().gravityScale = 6;
        manager.enemyPrefab.AddComponent<Animator>();
        manager.enemyPrefab.AddComponent<SpriteRenderer>();
        EnemyController bicho = manager.enemyPrefab.AddComponent<EnemyController>();
        bicho.jumpHeight = 2;
        bicho.velocity = 3;
        bicho.topVelocity = 3;
        bicho.ghostVelocity = 2;
        bicho.health = 6;

        // Every key passed here must be a KeyCode member, which is also the set of key names the
        // console accepts.
        manager.player1 = Jugador(manager, 1, -2, KeyCode.A, KeyCode.D, KeyCode.W, KeyCode.F, KeyCode.G);
        manager.player2 = Jugador(manager, 2, 2, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.K, KeyCode.L);
        manager.musicaInGame = new AudioClip { name = "musicaInGame" };

        // Programa prints these object names with their text whenever the text changes.
        manager.score1 = Texto("score1");
        manager.score2 = Texto("score2");
        manager.powers1 = Texto("powers1");
        manager.powers2 = Texto("powers2");
        manager.handicap1 = Texto("handicap1");
        manager.handicap2 = Texto("handicap2");
        manager.announcer = Texto("announcer");
        manager.fernetHP = Texto("fernetHP");
    }

    private static GameObject Jugador(GameManager manager, int numero, float x, KeyCode izquierda, KeyCode derecha, KeyCode saltar, KeyCode golpear, KeyCode poder)
    {
        // A 1x2 box centred at y = 1 spans y 0 to 2, so it starts on the floor, whose 2-high box
        // at y = -1 spans -2 to 0.
        GameObject objeto = Caja("Jugador" + numero, x, 1, 1, 2);
        objeto.tag = "Player";
        objeto.AddComponent<Rigidbody2D>().gravityScale = 3;
        JugadorScript jugador = objeto.AddComponent<JugadorScript>();
        jugador.numero = numero;
        jugador.manager = manager;
        jugador.izquierda = izquierda;
        jugador.derecha = derecha;
        jugador.saltar = saltar;
        jugador.golpear = golpear;
        jugador.poder = poder;
        jugador.velocidad = 5;
        // The impulse sets vertical speed to 13; against gravity 9.81 * 3 ≈ 29.4 the player rises
        // about 13² / (2 * 29.4) ≈ 2.9 units.
        jugador.salto = 13;
        return objeto;
    }

    private static GameObject Caja(string nombre, float x, float y, float ancho, float alto)
    {
        GameObject caja = Objeto(nombre, x, y);
        caja.AddComponent<BoxCollider2D>().size = new Vector2(ancho, alto);
        return caja;
    }

    private static GameObject Objeto(string nombre, float x, float y)
    {
        GameObject objeto = new GameObject(nombre);
        objeto.transform.position = new Vector3(x, y, 0);
        return objeto;
    }

    private static Text Texto(string nombre)
    {
        return new GameObject(nombre).AddComponent<Text>();
    }
}
