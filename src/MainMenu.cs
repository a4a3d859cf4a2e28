/*
 * Drives a main menu that turns two entered names into a score from 10 to 100, counts it up on
 * screen frame by frame, and saves each result to a history list stored as JSON in PlayerPrefs.
 * Button handlers open and close the result, history, quotes and store panels and play the click
 * sound through Manager.instance, so a Manager must already exist when any of them is clicked. The
 * PlayerPrefs key "ads" is shared between the store and ad display: a value of 1 hides the ad
 * buttons at Start and stops the ad that would otherwise follow a finished count-up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;


public class MainMenu : MonoBehaviour {


    public GameObject MainPanel;
    public GameObject ResultPanel;
    public GameObject QuotesPanel;
    public GameObject HistoryPanel;
    public GameObject StorePanel;
    public GameObject HistoryPrefab;
    public GameObject HistoryParent;

    public InputField name1;
    public InputField name2;
    public string n1;
    public string n2;
    public float result;
    public Text restulText;
    /// <summary>
    /// Set by Calculate and cleared by Update once the count-up reaches result; while it is true,
    /// Update rewrites restulText every frame.
    /// </summary>
    public bool startShowing;
    /// <summary>
    /// Value currently on screen during the count-up; Calculate resets it to 0 for each new result.
    /// </summary>
    private float shownResult;
    public ParticleSystem resultPartclies;
    public History history;
    public Text QuoteText;
    public Animator QuoteAnim;
    List<string> loveQuotes = new List<string>()
    {
      "I am happiest when I’m right next to you.",
      "My night has become a sunny dawn because of you.",
      "The best thing to hold onto in life is each other.",
      "You may hold my hand for a while, but you hold my heart forever.",
      "I know I am in love with you because my reality is finally better than my dreams.",
      "I need you like a heart needs a beat.",
      "Your love is all I need to feel complete.",
      "I will love you until the stars go out, and the tides no longer turn.",
      "Every time I see you, I fall in love all over again.",
      "You are my song. You are my song of love.",
      "If I know what love is, it is because of you.",
      "Our Relationship is meant to be. Something that was written in the stars and drawn into our destiny.",
      "The first time you touched me, I knew I was born to be yours.",
      "Let us Flip the coin and see. Head, I am yours. Tail, you are mine. So, we won’t lose.",
      "There are only two times that I want to be with you. Now and Forever.",
      "Where there is Love, There is Life.",
      "There is only happiness in life, to love and to be loved.",
      "Without his love I can do nothing, with his love, there is nothing I cannot do.",
      "Nobody has the ability to make me as weightless and carefree as you can.",
    };

    /// <summary>
    /// Objects hidden by SetAdButtons when the ads pref is 1.
    /// </summary>
    public List<GameObject> adButtons = new List<GameObject>();
    // Start is called before the first frame update
    void Start()
    {
        // GetString returns an empty string for a key that was never saved, so a first run starts
        // with an empty History instead of parsing JSON.
        if(PlayerPrefs.GetString("history").Length > 0)
        {
            history = JsonUtility.FromJson<History>(PlayerPrefs.GetString("history"));
        }
        else
        {
            history = new History();
        }
        SetAdButtons();
    }

    public void OnResultClick()
    {
        n1 = name1.text;
        n2 = name2.text;

        // If either name is empty, the click does nothing, not even the sound.
        if(n1.Length > 0 && n2.Length > 0)
        {
            Manager.instance.PlayClickSound();
            Calculate();
        }
    }

    void Calculate()
    {
        // Adds the UTF-16 code of every character in both names, then multiplies by their total
        // length; for "A" and "B": (65+66)*2 = 262, 262/99.9 ≈ 2.62, 2.62 % 100 = 2.62, plus 10 =
        // 12.62.
        int number = 0;
        foreach(char c in n1)
        {
            number = number + c;
        }

        foreach (char c in n2)
        {
            number = number + c;
        }

        number = number * (n1.Length + n2.Length);
        result = number / 99.9f;
        // The modulo keeps the value below 100, so after the +10 offset it lies from 10 up to just
        // under 110, and the cap below trims it to 100.
        result = result % 100;

        shownResult = 0;
        result = result + 10;
        if (result > 100)
        {
            result = 100;
        }
        // Stop followed by Play restarts the particle effect even while it is still running from
        // the previous result.
        resultPartclies.Stop();
        resultPartclies.Play();
        // History is saved before the panel opens, so each accepted click adds one entry, even for
        // a name pair already in the list.
        AddToHistory();
        ResultPanel.SetActive(true);
        startShowing = true;
    }

    public void OnTryAgainClick()
    {
        Manager.instance.PlayClickSound();
        ResultPanel.SetActive(false);
    }

    private void Update()
    {
        if(startShowing==true && shownResult<result)
        {
            // Each frame adds a fiftieth of result, so the count-up takes about 50 frames whatever
            // the score; the two clamps stop it from overshooting result or 100.
            shownResult = shownResult + (result / 50);
            if(shownResult>100)
            {
                shownResult = 100;
            }
            if(shownResult>result)
            {
                shownResult = result;
            }
            // The "##.##" format prints at most two decimals and drops trailing zeros, giving text
            // such as 12.62 or 100.
            restulText.text = shownResult.ToString("##.##");
        }else if(startShowing & shownResult >= result)
        {
            // Clearing the flag here means ShowAd runs only once per result, after the display has
            // caught up.
            startShowing = false;
            ShowAd();
        }
    }

    void AddToHistory()
    {
        history.items.Add(new HistoryData(n1, n2, result));
        // The whole list is serialized again and overwritten on every addition; Start reads it
        // back under the same key.
        PlayerPrefs.SetString("history", JsonUtility.ToJson(history));
    }

    public void OnhistoryClick()
    {
        Manager.instance.PlayClickSound();
        ShowHistory();
        HistoryPanel.SetActive(true);
    }

    void ShowHistory()
    {
        for (int i=0; i<HistoryParent.transform.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount stays the same while
            // this loop walks the old rows.
            Destroy(HistoryParent.transform.GetChild(i).gameObject);
        }
        
        for(int i=0; i<history.items.Count; i++)
        {
            HistoryData data = history.items[i];
            GameObject o = Instantiate(HistoryPrefab, HistoryParent.transform);
            o.GetComponent<HistoryObject>().SetData(data);
        }
    }

    public void OnHistoryBackClick()
    {
        HistoryPanel.SetActive(false);
    }

    public void OnQuotesClick()
    {
        Manager.instance.PlayClickSound();
        ShowRandomQuote();
        QuotesPanel.SetActive(true);
    }

    public void OnQuoteAgainClick()
    {
        Manager.instance.PlayClickSound();
        ShowRandomQuote();
    }

    void ShowRandomQuote()
    {
        QuoteAnim.Play("show");
        // The int overload of Random.Range excludes the upper bound, so any index from 0 to
        // Count-1 can be picked, and the same quote can come up twice in a row.
        QuoteText.text = loveQuotes[Random.Range(0,loveQuotes.Count)];
    }

    public void OnQuotesBackClick()
    {
        Manager.instance.PlayClickSound();
        QuotesPanel.SetActive(false);
    }

    public void OnAdClick()
    {
        Manager.instance.PlayClickSound();
        StorePanel.SetActive(true);
    }

    public void OnAdBackClick()
    {
        Manager.instance.PlayClickSound();
        StorePanel.SetActive(false);
    }

    public void OnAdBought()
    {
        Manager.instance.PlayClickSound();
        // This flag is read by ShowAd and by SetAdButtons, which runs only in Start.
        PlayerPrefs.SetInt("ads", 1);
    }

    public void ShowAd()
    {
        // GetInt returns 0 for an unset key, so ads are shown by default until OnAdBought stores
        // 1; nothing is shown if no ad is ready yet.
        if(PlayerPrefs.GetInt("ads")==0)
        {
            Debug.Log("Showing Ad");

            if (Advertisement.IsReady())
            {
                Advertisement.Show();
            }
        }
    }

    void SetAdButtons()
    {
        if(PlayerPrefs.GetInt("ads")==1)
        {
            foreach(GameObject g  in adButtons)
            {
                g.SetActive(false);
            }
        }
    }

    public void OnExitClick()
    {
        Application.Quit();
    }
}

/// <summary>
/// Marked serializable and given public fields so that JsonUtility can write and read the saved
/// history list.
/// </summary>
[System.Serializable]
public class History
{
    public List<HistoryData> items = new List<HistoryData>();
}

[System.Serializable]
public class HistoryData
{
    public string n1;
    public string n2;
    public float result;

    public HistoryData(string name1, string name2, float r)
    {
        n1 = name1;
        n2 = name2;
        result = r;
    }
}
