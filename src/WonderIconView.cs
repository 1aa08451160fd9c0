using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One choice of a wonder parameter group. It is locked while its technology is unexplored; a
/// click reports its group and key through OnClicked.
/// </summary>
public class WonderIconView : MonoBehaviour, IPointerClickHandler
{
    public WonderParamGroup Group;
    public string Key;
    public Image Selection;
    public Image Lock;

    [NonSerialized] public Action<WonderParamGroup, string> OnClicked = (group, key) => {};

    public bool Selected { get; private set; }

    public bool HasTechnology { get; private set; }

    public void Initialize()
    {
        var context = GameContext.Current;
        IWonderConstruction part = Group == WonderParamGroup.Form ? context.WonderForms[Key]
            : Group == WonderParamGroup.Finish ? context.WonderFinishes[Key]
            : Group == WonderParamGroup.Gallery ? context.WonderGalleries[Key]
            : context.WonderSizes[Key];
        HasTechnology = string.IsNullOrEmpty(part.RequiredTechnologyId) || context.Techs[part.RequiredTechnologyId].Explored;
        Lock.gameObject.SetActive(!HasTechnology);
    }

    public void ChangeState(bool selected)
    {
        Selected = selected;
        Selection.gameObject.SetActive(selected);
    }

    public void OnPointerClick(PointerEventData eventData) => OnClicked(Group, Key);
}
