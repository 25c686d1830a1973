/*
 * Runs the x-ray scene by showing the outline and a random fill sprite for the chosen item.
 * Pressing shot freezes the camera and hides the shot and switch buttons. It then tweens the
 * mask's bottom offset from 1280 to -30 over 3.58 s while the x-ray sound plays, and the restart
 * button appears once that time passes. Restart toggles the object off and on, so OnDisable and
 * OnEnable rebuild the scene.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class GameMode : MonoBehaviour {
    public Game game;

    [Header("UI")]
    public Button restartBtn;
    public Button switchBtn;
    public Button shotBtn;

    [Header("Ресурсы и объекты")]
    public List<Sprite> konturSpriteList;
    [SerializeField]
    public List<itemOnSP> konturFillSpriteList;
    public Image konturImage;
    public Image konturFillImage;
    public RectTransform maskRect;
    public WebCamera webCamera;

    public AudioSource clickSnd; 

    CompositeDisposable disposable;
    Tweener tweener;

    void OnEnable()
    {
        disposable = new CompositeDisposable();

        maskRect.offsetMin = Vector2.up * 1280;
        restartBtn.gameObject.SetActive(false);

        // isOneCam is read after a 0.05 s timer rather than immediately. The switch button shows
        // only when isOneCam is false.
        Observable.Timer(TimeSpan.FromSeconds(0.05f)).Subscribe(_ =>
        {
            switchBtn.gameObject.SetActive(!webCamera.isOneCam);
        });

        shotBtn.gameObject.SetActive(true);

        konturImage.sprite = konturSpriteList[game.ui.chooseItem];
        konturFillImage.sprite = konturFillSpriteList[game.ui.chooseItem].spList.RandomElement();
        switchBtn.OnClickAsObservable().Subscribe(_ =>
            {
                clickSnd.Play();
                webCamera.SwitchCamera(!webCamera.ifFrontCam);
            }).AddTo(disposable);

        restartBtn.OnClickAsObservable().Subscribe(_ =>
        {
            gameObject.SetActive(false);
            gameObject.SetActive(true);
            VSound.Play("repeat");
        }).AddTo(disposable);

        // Do hides the buttons and stops the camera at the moment of the click. The subscriber
        // then starts the sweep tween and the restart timer.
        shotBtn.OnClickAsObservable().Do(_ => { webCamera.PlayCamera(false);shotBtn.gameObject.SetActive(false);switchBtn.gameObject.SetActive(false); }).Delay(TimeSpan.FromSeconds(0f)).Subscribe(_ =>
        {
            const float moveTime = 3.58f;
            VSound.Play("xray");
            tweener = DOVirtual.Float(1280, -30, moveTime, x =>
            {

                maskRect.offsetMin = Vector2.up * x;

            }).SetEase(Ease.Linear);

            // The timer length equals moveTime, so restart appears as the sweep ends.
            Observable.Timer(TimeSpan.FromSeconds(moveTime)).Subscribe(__ =>
            {
                restartBtn.gameObject.SetActive(true);
            }).AddTo(disposable);
        }).AddTo(disposable);
    }

    void OnDisable()
    {
        disposable.Clear();
        // Completing the tween jumps the mask to its final offset.
        tweener?.Complete();
        var list = GameObject.FindObjectsOfType<AudioSource>();
        foreach (var s in list)
        {
            if (s.name != "click")
            {
                s.Stop();
            }
        }
    }
}
[Serializable]
public class itemOnSP
{
    public List<Sprite> spList;
}
