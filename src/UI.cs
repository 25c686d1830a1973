using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using UniRx;

/// <summary>
/// Menu: the item buttons; a locked item's button can't be pressed, an open one chooses its item.
/// </summary>
public class UI : MonoBehaviour
{
    [Header("Предметы")]
    public List<Button> itemButtonList;
    public int chooseItem;

    CompositeDisposable disposable = new();

    // Called by Game.Awake once the unlock state is loaded.
    public void init()
    {
        for (var i = 0; i < itemButtonList.Count; i++)
        {
            var num = i;
            itemButtonList[i].interactable = Game.instance.openItemList[i];
            itemButtonList[i].OnClickAsObservable().Subscribe(_ =>
            {
                chooseItem = num;
            }).AddTo(disposable);
        }
    }
}
