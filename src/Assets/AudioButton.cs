/*
 * Toggles the music or sound flag on GameMusic when clicked, stops or plays the shared music
 * AudioSource, and saves both flags to PlayerPrefs. The sprite turns grey while this button's flag
 * is off.
 */
using UnityEngine;

public class AudioButton : MonoBehaviour
{
    public GameMusic.AudioType type;
    // Use this for initialization
    public void Start()
    {
        UpdateColour();
    }

    public void OnMouseUp()
    {
        if (type == GameMusic.AudioType.Music)
        {
            // Flips between 0 and 1: (0+1)%2 = 1 and (1+1)%2 = 0.
            GameMusic.MusicOn = (GameMusic.MusicOn + 1) % 2;
            if (GameMusic.MusicOn == 0)
                GameMusic.GetInstance().GetComponent<AudioSource>().Stop();
            else
                GameMusic.GetInstance().GetComponent<AudioSource>().Play();

        }
        if (type == GameMusic.AudioType.Sound)
            GameMusic.SoundOn = (GameMusic.SoundOn + 1) % 2;

        UpdateColour();
        // Both flags are saved on every click, whichever one changed.
        PlayerPrefs.SetInt("MusicOn", GameMusic.MusicOn);
        PlayerPrefs.SetInt("SoundOn", GameMusic.SoundOn);
    }

    void UpdateColour()
    {
        Color col;

        // Grey (0.65) means this button's own flag is off; white means on.
        if ((type == GameMusic.AudioType.Music && GameMusic.MusicOn == 0) || (type == GameMusic.AudioType.Sound && GameMusic.SoundOn == 0))
            col = new Color(0.65f, 0.65f, 0.65f);
        else
            col = new Color(1, 1, 1);

        gameObject.GetComponent<SpriteRenderer>().color = col;
    }
}
