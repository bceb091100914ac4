/*
 * Opens social pages and a score-sharing post from UI buttons. Each page button first tries the
 * native app's URL scheme and waits one second. It then falls back to the web page unless the app
 * was paused in between, which OnApplicationPause records in a shared flag.
 */
using System.Collections;
using System.Collections.Generic;
using PeakyKnives.Managers;
using UnityEngine;
using UnityEngine.UI;

public class SocialLinks : MonoBehaviour {
    /// <summary>
    /// Cleared at the start of each attempt and after it is consumed. Attempts running at the same
    /// time share this one flag.
    /// </summary>
    private bool leftApp;

    public void OnTwitterButton() {
        StartCoroutine(OpenTwitterPage());
    }

    public void OnFacebookButton() {
        StartCoroutine(OpenFacebookPage());
    }

    public void OnInstagramButton() {
        StartCoroutine(OpenInstagramPage());
    }

    static readonly string TWITTER_SHARE_TEXT = "twitter://post?text=OMG%21+I+scored+{0}+points+in+%232KPop%21+Can+you+" +
                                                "beat+my+score%3F%0D%0A" +
                                                "https%3A%2F%2Fgame.example%2Fshare";
    public void OnShareScoreButton() {
        // Fills the {0} placeholder with the saved high score, or 0 if none is stored.
        string url = string.Format(TWITTER_SHARE_TEXT, PlayerPrefs.GetInt("HighScore", 0));
        Application.OpenURL(url);
    }

    private IEnumerator OpenFacebookPage() {
        leftApp = false;

        Application.OpenURL("fb://page/FACEBOOK_PAGE_ID");

        // WaitForSeconds uses scaled time, so a timeScale of 0 would stall the fallback.
        yield return new WaitForSeconds(1f);
        
        if (leftApp){
            leftApp = false;
        	yield break;
        }
        
        Application.OpenURL("https://facebook.com/examplestudio/");
    }

    private IEnumerator OpenInstagramPage() {
        leftApp = false;

        Application.OpenURL("instagram://user?username=examplestudio");

        yield return new WaitForSeconds(1f);
        
        if(leftApp){
            leftApp = false;
            yield break;
        }
        
        Application.OpenURL("https://instagram.com/examplestudio/");
    }
    
    private  IEnumerator OpenTwitterPage() {
        leftApp = false;

        Application.OpenURL("twitter://user?user_id=TWITTER_USER_ID");

        yield return new WaitForSeconds(1f);

        if (leftApp) {
            leftApp = false;
            yield break;
        }

        Application.OpenURL("https://twitter.com/examplestudio");
    }

    /// <summary>
    /// Unity sends this message on both pausing and resuming, so either one sets the flag.
    /// </summary>
    private void OnApplicationPause() {
        leftApp = true;
    }
}
