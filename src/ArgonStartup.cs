/*
 * Runs the title sequence by fading a black CanvasGroup. Without skipSplashScreen, FadeFromBlack
 * reveals the splash screen and chains into FadeToBlack, which hides the splash, enables the tab
 * manager and starts FadeToMenu. With the skip, the tab manager is enabled at once and only
 * FadeToMenu runs. Until then the tab manager stays disabled, so the menu cannot be used while the
 * splash shows. Start also confines the cursor and hides the title background, which
 * PanelSwitchedCallback later shows per panel.
 */
using UnityEngine;
using System.Collections;

public class ArgonStartup : MonoBehaviour {
    public bool skipSplashScreen;
    public GameObject splashScreen;
    public ArgonTabbedPanels tabManager;
    public CanvasGroup black;
    public GameObject titleBackground;

    void Start()
    {
        if (skipSplashScreen)
        {
            black.gameObject.SetActive(true);
            splashScreen.SetActive(false);
            tabManager.enabled = true;
            StartCoroutine("FadeToMenu");
        }
        else
        {
            splashScreen.SetActive(true);
            tabManager.enabled = false;
            black.gameObject.SetActive(true);
            StartCoroutine("FadeFromBlack");
        }
        // The cursor is confined to the window in builds but left free in the editor, and it is
        // visible in both.
        Cursor.lockState = (Application.isEditor) ? CursorLockMode.None : CursorLockMode.Confined;
        Cursor.visible = true;

        titleBackground.SetActive(false);
    }

    public void ExitApplication()
    {
        Application.Quit();
    }

    /// <summary>
    /// Shows the background title screen on every panel but the first. Called from TabManager
    /// </summary>
    public void PanelSwitchedCallback()
    {
        titleBackground.SetActive(tabManager.currentMenu != 0);
    }

    /// <summary>
    /// Fades from black to show the splash screen, then starts fading to black.
    /// </summary>
    /// <returns></returns>
    IEnumerator FadeFromBlack()
    {
        yield return new WaitForSeconds(0.5f);
        float blendTime = 0.5f;
        float timer = 0f;
        while (true)
        {
            timer += Time.deltaTime;
            float t = timer / blendTime;
            // timer/blendTime goes from 0 to 1, and Mathf.Lerp clamps t. So alpha reaches exactly
            // 0 on the first frame after 0.5 s and the loop ends there.
            float alpha = Mathf.Lerp(1, 0, t);
            black.alpha = alpha;
            if (alpha <= 0f)
            {
                break;
            }
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("FadeToBlack");
        yield break;
    }

    /// <summary>
    /// Fades to black and enables the menu.
    /// </summary>
    /// <returns></returns>
    IEnumerator FadeToBlack()
    {
        float blendTime = 1.5f;
        float timer = 0f;
        while (true)
        {
            timer += Time.deltaTime;
            float t = timer / blendTime;
            // Same clamped ramp, reversed. At 0.75 s of 1.5 s the screen is half black, and it is
            // fully black once 1.5 s have passed.
            float alpha = Mathf.Lerp(0, 1, t);
            black.alpha = alpha;
            if (alpha >= 1f)
            {
                break;
            }
            yield return null;
        }
        yield return new WaitForSeconds(0.3f);
        splashScreen.SetActive(false);
        tabManager.enabled = true;
        StartCoroutine("FadeToMenu");
        yield break;
    }

    /// <summary>
    /// Fades from black to menu... Important.
    /// </summary>
    /// <returns></returns>
    IEnumerator FadeToMenu()
    {
        // After a 0.5 s wait this fade takes 5 s, so the menu shows gradually while the tab
        // manager is already enabled.
        yield return new WaitForSeconds(0.5f);
        float blendTime = 5f;
        float timer = 0f;
        while (true)
        {
            timer += Time.deltaTime;
            float t = timer / blendTime;
            float alpha = Mathf.Lerp(1, 0, t);
            black.alpha = alpha;
            if (alpha <= 0)
            {
                break;
            }
            yield return null;
        }
        yield break;
    }
}
