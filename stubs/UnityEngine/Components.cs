// Stands in for Unity's animation, rendering, sound, UI and scene loading here: nothing is drawn or heard, the start program prints the texts.
using System;

namespace UnityEngine
{
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class Animator : Component
    {
        /// <summary>
        /// Ignores its arguments; Unity's Animator stores the trigger.
        /// </summary>
        public void SetTrigger(string name)
        {
        }

        public void SetBool(string name, bool value)
        {
        }
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
        public bool flipX;
        public bool flipY;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            int index = Engine.scenes.FindIndex(s => s.name == sceneName);

            if (index < 0)
            {
                Console.WriteLine("Scene '" + sceneName + "' is not in the build settings, so it was not loaded");
                return;
            }

            LoadScene(index);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            // Clears and rebuilds during this call; Unity finishes the load in the next frame.
            Engine.objects.Clear();
            Engine.coroutines.Clear();
            Engine.scenes[sceneBuildIndex].build();
        }
    }
}
