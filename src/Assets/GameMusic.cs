/*
 * Keeps a single music player alive across scene loads. A newcomer playing the same clip yields to
 * the existing player; otherwise it replaces that player.
 */
using UnityEngine;

public class GameMusic : MonoBehaviour
{
    public enum AudioType
    {
        Sound,
        Music
    }

    public static int MusicOn = 0;
    public static int SoundOn;

    static private GameMusic instance;

    public static GameMusic GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        // Both flags default to 1 when nothing has been saved yet.
        MusicOn = PlayerPrefs.GetInt("MusicOn", 1);
        SoundOn = PlayerPrefs.GetInt("SoundOn", 1);

        // When the clip name matches, the running track keeps playing and the new copy is
        // discarded.
        if (instance != null && gameObject.GetComponent<AudioSource>().clip.name == instance.GetComponent<AudioSource>().clip.name)
        {
            Destroy(gameObject);
            return;
        }

        if (instance != null)
        {
            instance.GetComponent<AudioSource>().Stop();
            Destroy(instance.gameObject);
        }

        instance = this;

        if (MusicOn == 1)
        {
            gameObject.GetComponent<AudioSource>().Play();
        }
        DontDestroyOnLoad(gameObject);
    }

}
