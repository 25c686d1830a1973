/*
 * Runs a shake-to-refill drink scene. Device acceleration is sampled into accelV3, which tilts the
 * liquid mask, sets global 2D gravity and pushes the fruit bodies. Tilting to at least 0.7 on x
 * while not refilling drains fillValue and plays the pour sound. A shake beyond 1.7 on x with an
 * empty glass starts DrinkUp, a 2.5-second tween back to full. fillValue drives the mask height
 * and isEmpty, which shows a blinking shake prompt. OnEnable builds everything from
 * game.ui.chooseItem, and OnDisable tears it down through two CompositeDisposables.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;

using UniRx;


public class DrinkMode : MonoBehaviour
{
    public Game game;

	[Header("Звуки")]
    public List<AudioSource> outSoundList;
	public List<AudioSource> inSoundList;

    [Header("Ресурсы и объекты")]
    public List<Sprite> fonList;
    public List<SpriteMass> penaMass;
    public Image fonImage;
    public Vector3 fonStartPositionV3;
    public RectTransform maskTrans;
    public Image penaImage;

    public List<Rigidbody2D> fruitBodyList;
    public List<FruitM> fruitList;

    [Header("UI")]
    public Text textShake;

	[Header("Параметры и Настройки")]
    public Vector3ReactiveProperty accelV3;
    public FloatReactiveProperty fillValue;
    public BoolReactiveProperty isEmpty;
	public bool isDrinkUp;

    /// <summary>
    /// disposable holds every subscription of one enable cycle. disposableShake holds only the
    /// prompt blink timer, so it can be cleared on its own when the glass is no longer empty.
    /// </summary>
    CompositeDisposable disposable, disposableShake;
    Tweener tweener;
	int num;

    public float hightCanvas=1280;
    public float defaultUp = -250;
    public float drinkDownSpeed = 0.1f;

    void OnEnable()
    {
        disposable = new CompositeDisposable();
        disposableShake = new CompositeDisposable();

        // num indexes every per-item list below (sounds, backgrounds, foam frames, fruit sets), so
        // each of those lists needs at least num+1 entries.
        num = game.ui.chooseItem;

        fillValue.Value = 0;
        isEmpty.Value = true;

        isDrinkUp = false;

        DrinkUp();

        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            textShake.text = "Потряси телефон!";
        }

        fonStartPositionV3 = fonImage.transform.position;

        fillValue.Subscribe(x =>
        {
            x = Mathf.Clamp(x, 0, 1);
            // At x=1 the mask sits at defaultUp, and lower fills move it down by
            // (1-x)*(hightCanvas+defaultUp/2). With the defaults 1280 and -250, x=0.5 gives -250 -
            // 0.5*1155 = -827.5.
            maskTrans.anchoredPosition = Vector2.up * (defaultUp - (1 - x) * (hightCanvas + defaultUp / 2));
            isEmpty.Value = Math.Abs(x) < 0.01f;
        }).AddTo(disposable);

        Observable.EveryLateUpdate().Subscribe(_ =>
        {
            // Resets the background's position and rotation every LateUpdate, so any movement of
            // fonImage during the frame is undone before rendering.
            fonImage.transform.position = fonStartPositionV3;
            fonImage.transform.rotation = Quaternion.identity;
        }).AddTo(disposable);

        Observable.EveryUpdate().Subscribe(_ =>
        {
            // Beyond 1.2 on either axis, every listed body gets an impulse with x scaled by 0.5
            // and y by 0.15.
            if (accelV3.Value.x > 1.2f || accelV3.Value.x < -1.2f || accelV3.Value.y > 1.2f || accelV3.Value.y < -1.2f)
            {
                foreach (var rb2d in fruitBodyList)
                {
                    rb2d.AddForce(new Vector2(accelV3.Value.x*0.5f, accelV3.Value.y * 0.15f),ForceMode2D.Impulse);
                }
            }

            if (accelV3.Value.x>1.7f||accelV3.Value.x<-1.7f)
                if (isEmpty.Value && !isDrinkUp)
                {
                    DrinkUp();
                }

            if ((accelV3.Value.x>=0.7f||accelV3.Value.x<=-0.7f) && !isDrinkUp)
            {
                fillValue.Value -= drinkDownSpeed;
                if (!outSoundList[num].isPlaying)
                {
                    outSoundList[num].Play();
                }
            }
            else
            {
                outSoundList[num].Pause();
            }
        }).AddTo(disposable);

        // Buffer(4) emits once every four frames, so acceleration is refreshed at a quarter of the
        // frame rate.
        Observable.EveryUpdate()
            .Buffer(4)
            .Subscribe(_ =>
            {
                accelV3.Value = Input.acceleration;
            }).AddTo(disposable);

        var i = 0;
        penaImage.sprite = penaMass[0].listSprite[num];
        // Cycles foam frames 0, 1, 2 every 0.15 s, so penaMass needs at least three entries.
        Observable.Interval(TimeSpan.FromSeconds(0.15f)).Subscribe(_ =>
        {
            if (i > 2)
            {
                i = 0;
            }
            penaImage.sprite = penaMass[i].listSprite[num];
            i++;
        }).AddTo(disposable);

        isEmpty.Subscribe(b =>
        {
            textShake.gameObject.SetActive(b);
            // DOFade(0,0) hides the text instantly. While the glass is empty, each second a yoyo
            // tween fades it in over 0.5 s and back out.
            textShake.DOFade(0, 0);
            if (b)
            {
                Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ =>
                {
                    textShake.DOFade(1, 0.5f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
                }).AddTo(disposableShake);
            }
            else
            {
                disposableShake.Clear();
            }
        }).AddTo(disposable);

        fonImage.sprite = fonList[num];

        accelV3
            .Subscribe(v =>
            {
                //поворот маски
                maskTrans.rotation = Quaternion.Euler(Vector3.back * (Mathf.Clamp(v.x * -45, -45, 45)));
                //поворот гравитации
                Physics2D.gravity = new Vector2(9.8f * v.x,9.8f*v.y);
            }).AddTo(disposable);

        InstFruits();

        // Adds every Rigidbody2D found in the scene, not only the fruit that InstFruits just
        // created.
        foreach (var body in FindObjectsOfType<Rigidbody2D>())
        {
            fruitBodyList.Add(body);
        }
    }


    void OnDisable()
    {
        // Stops every AudioSource in the scene except those named click.
        var list = FindObjectsOfType<AudioSource>();
        foreach (var s in list)
        {
            if (s.name != "click")
            {
                s.Stop();
            }
        }

        for (var i=0;i<fruitBodyList.Count;i++)
        {
            // UnityEngine.Object equality treats destroyed objects as null, so bodies that are
            // already gone are skipped.
            if (!fruitBodyList[i].Equals(null))
            {
                Destroy(fruitBodyList[i].gameObject);
            }
        }
        fruitBodyList.Clear();

        disposable.Clear();
        disposableShake.Clear();
        tweener?.Complete();
    }
    void Start()
    {
        rxSubscribe();
    }

    void rxSubscribe()
    {
    }
    /// <summary>
    /// isDrinkUp stays true for the tween's 2.5 seconds, which blocks draining and re-triggering
    /// until OnComplete clears it.
    /// </summary>
    public void DrinkUp()
    {
        isDrinkUp = true;
        inSoundList[num].Play();
        tweener = DOVirtual.Float(0, 1, 2.5f, x =>
            {
                fillValue.Value = x;
            }).SetEase(Ease.Linear).OnComplete(() =>
            {
                isDrinkUp = false;
            });
    }

    void InstFruits()
    {
        for (var i=0;i<fruitBodyList.Count;i++)
        {
            if (!fruitBodyList[i].Equals(null))
            {
                Destroy(fruitBodyList[i].gameObject);
            }
        }
        fruitBodyList.Clear();

        for (var i=0;i<fruitList[num].frutList.Count;i++)
        {
            // Each fruit is parented at the background's centre and gets a random downward and
            // sideways impulse plus a spin.
            var item = Instantiate(fruitList[num].frutList[i]);
            item.transform.SetParent(fonImage.transform);
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;

            var rb = item.GetComponent<Rigidbody2D>();
            rb.AddForce(Vector2.down*UnityEngine.Random.value*2 + Vector2.right * UnityEngine.Random.Range(-2f, 2f),ForceMode2D.Impulse);
            rb.AddTorque(UnityEngine.Random.value*3,ForceMode2D.Impulse);
        }
    }

    [System.Serializable]
    public class SpriteMass
    {
        public List<Sprite> listSprite;
    }
    [System.Serializable]
    public class FruitM
    {
        public List<GameObject> frutList;
    }
}
