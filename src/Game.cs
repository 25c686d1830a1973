/*
 * Boots the app in Awake. It publishes the static instance, initialises preferences, works out
 * which items are unlocked, then initialises the UI and keeps the screen awake. Unlock state is
 * merged from three sources into openItemList.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

using UniRx;

public class Game : MonoBehaviour {

	//Объект для быстрого обращения к коду из других блоков.
	public static Game instance;

	public bool isEnabled;

	[Header("Контроллеры")]
	public UI ui;                               //Контроллер UI
	public RxPopup rxPopup;
    public VSharedPreferences preferences;
    public GameMode gameMode;

    [Header("Настройки")]
    public List<bool> openItemList;

	void Awake() {

		//Инициализация всего необходимого
		instance = this;
        preferences.init();
        loadOpenItem();

        ui.init();
        rxSubscribe();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

    void rxSubscribe()
    {
    }

    void loadOpenItem()
    {
        var list = new List<int>();

        // Keys choose1 to choose4 holding 1 unlock items 0 to 3; for example, choose2 = 1 opens
        // index 1.
        for (var a=1;a<=4;a++)
        {
            var num = 0;
            if (int.TryParse(preferences.getPreferences("choose"+a),out num))
            {
                if (num==1) 
                {
                    list.Add(a-1);
                }
            }
        }

        for (var i=0;i<openItemList.Count;i++)
        {
            // An item is open if it is already true in the Inspector, saved as item{i}=1 in
            // PlayerPrefs, or unlocked by a choose key. Otherwise it is set to false.
            if (openItemList[i] || PlayerPrefs.GetInt("item" + i, 0)==1 || list.Any(x=>x==i))
            {
                openItemList[i] = true;
            }
            else
            {
                openItemList[i] = false;
            }
        }
    }

    [ContextMenu("Delete Prefs")]
    void deletePrefs()
    {
        PlayerPrefs.DeleteAll();
    }
}
