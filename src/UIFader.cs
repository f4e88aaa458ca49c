/*
 * Fades a full-screen Image through its alpha from a coroutine and is kept across scene loads as a
 * static instance. DoFadeIn goes from opaque to clear and then disables the image, while DoFadeOut
 * goes from clear to opaque after a default one-second delay and leaves it enabled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIFader : MonoBehaviour
{
    public Image img;

    private static UIFader instance;

    public static UIFader Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        // Each Awake overwrites instance, so the last UIFader to wake is the one Instance returns.
        instance = this;

        DontDestroyOnLoad(gameObject);
    }

    public void DoFadeIn(float fadeDuration = 1, float StartDelay = 0)
    {
        if (img != null)
        {
            StartCoroutine(FadeCoroutine(1, 0, fadeDuration, StartDelay,true));
        }
    }

    public void DoFadeOut(float fadeDuration = 1, float StartDelay = 1)
    {
        if (img != null)
        {
            StartCoroutine(FadeCoroutine(0, 1, fadeDuration, StartDelay));
        }
    }
   
    IEnumerator FadeCoroutine(float From, float To, float Duration, float StartDelay, bool DisableOnFinish = false)
    {
        yield return new WaitForSeconds(StartDelay);
        float t = 0f;

        Color col = img.color;

        img.enabled = true;

        //设置起始透明度
        img.color = new Color(col.r, col.g, col.b, From);

        while (t < 1)
        {
            //修改当前颜色
            float alpha = Mathf.Lerp(From, To, t);

            img.color = new Color(col.r, col.g, col.b, alpha);

            // t advances by deltaTime/Duration, so the loop runs for about Duration seconds.
            t += Time.deltaTime / Duration;

            yield return 0;
        }

        //设置为最后的color，并按需禁用img
        img.color = new Color(col.r, col.g, col.b, To);
        // The loop's last Lerp stops short of t = 1, which is why the exact target alpha is set
        // just above; DoFadeIn then turns the image off here.
        img.enabled = !DisableOnFinish;

    }
}
