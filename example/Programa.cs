/*
 * Drives the game from console lines after loading scene 0. A number advances that many seconds,
 * and a key name presses the key for one frame or for the seconds that follow it. Any other first
 * word is looked up among the current scene's buttons. Texts that change while time passes are
 * printed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Programa
{
    /// <summary>
    /// Last printed text per Text; because the comparison starts from "", empty texts are never
    /// printed.
    /// </summary>
    private static Dictionary<Text, string> mostrados = new Dictionary<Text, string>();

    public static void Main()
    {
        Iniciar();
        string linea;

        while (!Engine.quit && (linea = Console.ReadLine()) != null)
        {
            Ejecutar(linea);
        }
    }

    public static void Iniciar()
    {
        Engine.quit = false;
        Engine.scenes = Escenas.orden;
        SceneManager.LoadScene(0);
    }

    public static void Ejecutar(string linea)
    {
        string[] partes = linea.Trim().Split(' ');
        string argumento = partes.Length > 1 ? partes[1] : null;

        // The whole line is tried as a number first, so "A 0.5" falls through to the key branch.
        if (float.TryParse(linea, NumberStyles.Float, CultureInfo.InvariantCulture, out float segundos))
        {
            Pasar(segundos);
        }
        else if (Enum.IsDefined(typeof(KeyCode), partes[0]) && (argumento == null || float.TryParse(argumento, NumberStyles.Float, CultureInfo.InvariantCulture, out segundos)))
        {
            KeyCode tecla = Enum.Parse<KeyCode>(partes[0]);
            Engine.Press(tecla);
            Pasar(argumento == null ? Engine.deltaTime : segundos);
            Engine.Release(tecla);
        }
        else if (Escenas.botones.TryGetValue(partes[0], out Action<string> boton))
        {
            boton(argumento);
        }
        else
        {
            Console.WriteLine("No se entiende: " + linea);
        }
    }

    private static void Pasar(float segundos)
    {
        // Frames are seconds / 0.02, rounded: 0.5 gives 25 steps, while 0.005 gives none.
        for (int frame = 0; frame < Math.Round(segundos / Engine.deltaTime); frame++)
        {
            Engine.Step();

            foreach (GameObject objeto in Engine.objects)
            {
                Text texto = objeto.GetComponent<Text>();

                if (texto != null && texto.text != mostrados.GetValueOrDefault(texto, ""))
                {
                    mostrados[texto] = texto.text;
                    Console.WriteLine(objeto.name + ": " + texto.text);
                }
            }
        }
    }
}
