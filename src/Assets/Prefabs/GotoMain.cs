/*
 * Loads the scene at build index 0 when LoadMain is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GotoMain : MonoBehaviour
{
    public void LoadMain()
    {

        SceneManager.LoadScene(0);
    }
}
