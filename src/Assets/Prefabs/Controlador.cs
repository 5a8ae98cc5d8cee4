/*
 * Loads a scene by name after printing its name, or quits the application; the two public methods
 * share no state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Controlador : MonoBehaviour
{
   
 public void CambiarEscena(string nombre)

    {
        print("Cambiando a la escena"+nombre);
        SceneManager.LoadScene(nombre);
    }
    public void Salir()
    {
        

        Application.Quit();
    }
}
