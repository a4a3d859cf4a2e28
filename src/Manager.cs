/*
 * Keeps one Manager alive across scenes that plays music and sound effects when PlayerPrefs allow
 * them, and loads the MainMenu scene two seconds after it starts unless dontGo is set.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class Manager : MonoBehaviour
{
	public static Manager instance;

	public AudioSource musicAud;
	public AudioSource sfxAud;

	public AudioClip click;
	public AudioClip win;
	public AudioClip lose;

	public bool reset;
	public bool dontGo;

	private void Awake()
	{
		//Instantiate Manager
		if (instance == null)
		{
			// The first Manager becomes instance and any later copy destroys its own object, so
			// callers reach the copy kept alive by DontDestroyOnLoad.
			instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
		DontDestroyOnLoad(gameObject);

        if(reset==true)
        {
			// Deletes every saved key, including the history and the ads purchase flag.
			PlayerPrefs.DeleteAll();
        }

		Advertisement.Initialize("YOUR_GAME_ID");
    }

    // Start is called before the first frame update
    void Start()
	{
		if (PlayerPrefs.GetInt ("firstplay") == 0) {
			PlayerPrefs.SetInt ("firstplay", 1);
		}

		if (dontGo==false)
		{
			Invoke("GotoMenu", 2f);
		}
	}

	void GotoMenu()
	{
		SceneManager.LoadScene("MainMenu");
	}

	public void PlayBackgroundMusic()
	{
		// A music or sfx key that is unset or 0 means that sound is on.
		if (PlayerPrefs.GetInt("music") == 0)
		{
			if (!musicAud.isPlaying)
			{
				musicAud.Play();
			}
		}
	}
	public void StopBackgroundMusic()
	{
		musicAud.Stop();
	}

	public void PlayClickSound()
	{
		if (PlayerPrefs.GetInt("sfx") == 0)
		{
			sfxAud.PlayOneShot(click);
		}
	}

	public void PlayWinSound()
	{
		if (PlayerPrefs.GetInt("sfx") == 0)
		{
			sfxAud.PlayOneShot(win);
		}
	}

	public void PlayLoseSound()
	{
		if (PlayerPrefs.GetInt("sfx") == 0)
		{
			sfxAud.PlayOneShot(lose);
		}
	}
}
