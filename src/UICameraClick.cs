/*
 * Spawns a touch effect where a new touch lands over an interface element, and runs a white
 * full-screen flash with a panel shake.
 */
using DG.Tweening;
using UnityEngine;
using Helper;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UICameraClick : MonoSingleton<UICameraClick>
{
    Camera uiCamera;
    void Awake()
    {
        uiCamera = GetComponent<Camera>();
    }

    void Update()
    {
        // Only the first touch is read, and nothing is spawned while the game is paused at time
        // scale 0.
        if (Input.touchCount > 0 && Time.timeScale != 0)
        {
            if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
                if (Input.GetTouch(0).phase.Equals(TouchPhase.Began))
                {
                    GameObject hitGO = Instantiate(hitEffectPrefab);
                    // The touch is converted through the interface camera, and the effect is
                    // placed at z -5.
                    hitGO.transform.position = new Vector3(uiCamera.ScreenToWorldPoint(Input.GetTouch(0).position).x,
                        uiCamera.ScreenToWorldPoint(Input.GetTouch(0).position).y, -5);
                    Destroy(hitGO, 1);
                }
            }
        }

    }

    public GameObject hitEffectPrefab;

    public Image whiteScreen;
    public void DoShakeScreen()
    {
        MainPanel.instance.DOShakePosition();
        whiteScreen.gameObject.SetActive(true);
        // The white image fades in over 1 second and out over 2 seconds. It is then hidden and the
        // dialogue event is broadcast, about 3 seconds after the call.
        whiteScreen.DOFade(1, 1.0f).OnComplete(() => { whiteScreen.DOFade(0, 2f).OnComplete(() => { whiteScreen.gameObject.SetActive(false); EventCenter.Broadcast(EventsType.PlayDialogue04jm2); }); });
    }
}
