/*
 * Shows a loading screen while the "Game Portrait" scene loads in the background, cycling dots on
 * StatusLabel every quarter second until loading finishes.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreenController : MonoBehaviour
{
    public UILabel VersionLabel;
    public UILabel StatusLabel;

    private StringBuilder sb = new StringBuilder();

    private int pipCount = 2;

    private void Awake()
    {
        VersionLabel.gameObject.SetActive(false);
    }

    private IEnumerator Start()
    {
        yield return null;

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Game Portrait");

        while (!asyncLoad.isDone)
        {
            try
            {
                sb.Length = 0;

                sb.Append("Loading");
                // Starting at 2, the first pass shows three dots; after 3 the count wraps to 0,
                // and the space is added only when dots follow, giving "Loading ...", "Loading",
                // "Loading .", "Loading ..".
                pipCount++;

                if (pipCount > 3)
                    pipCount = 0;
                else
                    sb.Append(" ");

                for (int i = 0; i < pipCount; i++)
                    sb.Append(".");

                StatusLabel.text = sb.ToString();

            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            yield return Yielders.WaitFor(0.25f);
        }
    }
}
