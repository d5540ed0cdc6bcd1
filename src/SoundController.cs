/*
 * Keeps a single persistent SoundController. Awake destroys the objects of later duplicates, and
 * get() looks up the "SoundSource" object while no instance is set yet.
 */
using UnityEngine;

public class SoundController : AudioController
{
    private static SoundController instance;

    public static SoundController get()
    {
        if (instance == null)
        {
            instance = GameObject.Find("SoundSource").GetComponent<SoundController>();
        }

        return instance;
    }

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
        // Init runs only on the instance that is kept, after it is marked to survive scene loads.
        Init("volSound", Constant.float_one);
    }
}
