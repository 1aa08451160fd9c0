/*
 * A dialog where the player chooses a wonder's size, form, finish and gallery from icon groups,
 * sees the cost, rent and bonus text and a preview, and then starts the build. Initialize stores
 * the caller's Args and builds the buttons and icon callbacks. Every selection goes through
 * OnWonderParamChanged, which keeps at most one icon selected per group and refreshes the messages
 * and preview. The Begin button packs the selected keys into a Hashtable for OnBegin and hides the
 * canvas. Initialize must run before any selection, because every handler reads _args.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class WonderBuilderController : ContextView, IDialog
{
    /// <summary>
    /// Maps form keys to the token used in preview sprite names. UpdatePreview indexes this map
    /// directly, so a selected key missing here throws KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<string,string> _formMap = new Dictionary<string, string>
    {
        {"mastaba", "mastaba"},
        {"right_pyramid", "pyramid"},
        {"step_pyramid", "step_pyramid"},
    };

    /// <summary>
    /// Size keys mapped to sprite tokens, so "high" becomes "mid".
    /// </summary>
    private static readonly Dictionary<string, string> _sizeMap = new Dictionary<string, string>
    {
        {"small", "small"},
        {"high", "mid"},
        {"colossal", "big"}
    };

    /// <summary>
    /// Finish keys mapped to sprite tokens. "none" maps to "rude", which leaves the default name
    /// unchanged.
    /// </summary>
    private static readonly Dictionary<string, string> _finishMap = new Dictionary<string, string>
    {
        {"none", "rude"},
        {"white_stone", "limestone"},
        {"red_granite", "granite"}
    };

    /// <summary>
    /// Input supplied by the caller. OnBegin defaults to an empty action, so Begin works even if no
    /// handler is set.
    /// </summary>
    public class Args
    {
        public String TitleId;
        public Wonder Wonder;
        public Action<Hashtable> OnBegin = (settings) => {};
    }

    #region UI

    public IconsRichText SettingsInfo;
    public IconsRichText RentInfo;
    public GameObject ButtonPrefab;

    public WonderIconView[] SizeIcons = new WonderIconView[0];
    public WonderIconView[] FormIcons = new WonderIconView[0];
    public WonderIconView[] FinishIcons = new WonderIconView[0];
    public WonderIconView[] GalleryIcons = new WonderIconView[0];

    public Text Header;
    public IconsRichText Message;
    public GameObject ButtonsGroup;
    public Canvas WonderBuilderCanvas;
    public Image TopPreview;
    public Image BottomPreview;

    #endregion

    /// <summary>
    /// Null until Initialize is called.
    /// </summary>
    private Args _args;

    #region constructor

    protected void Start() {
        MarkDirty();
    }

    #endregion

    #region interface

    public void Hide() {
        WonderBuilderCanvas.gameObject.SetActive(false);
    }

    public void Show() {
        WonderBuilderCanvas.gameObject.SetActive(true);
    }

    public void ShowInQueue() {
        DialogCoroutine.Run(this);
    }

    /// <summary>
    /// Has no work here. The dialog refreshes itself through OnWonderParamChanged instead.
    /// </summary>
    protected override void UpdateState() {

    }

    public bool IsActive() {
        return WonderBuilderCanvas.gameObject.activeSelf;
    }

    public void Initialize(Args args) {
        _args = args;
        Header.text = LocalizationManager.Get(args.TitleId);

        CustomizeWonder();
    }

    public void CustomizeWonder() {
        // Clears the old buttons so that calling this again does not stack duplicate Reset and
        // Begin buttons.
        ButtonsGroup.DeleteAllChildren();

        // Reset to default settings
        CreateButton(LocalizationManager.Get("ui_wonder_button_to_default"),
            LocalizationManager.Get("ui_wonder_button_to_default_tooltip"), () => {
                ResetWonderSettingsToDefault();
        });

        // Submit
        CreateButton(LocalizationManager.Get("ui_wonder_button_begin"),
            LocalizationManager.Get("ui_wonder_button_begin_tooltip"), () => {
                // Settings are read before Hide, while the icons still hold the player's choices.
                var settings = GetCurrentSettings();
                _args.OnBegin(settings);
                Hide();
            });

        // All four groups share one handler. The icon reports its group and key when clicked.
        for (int i = 0; i < SizeIcons.Length; i++) {
            SizeIcons[i].Initialize();
            SizeIcons[i].OnClicked = OnWonderParamChanged;
        }

        for (int i = 0; i < FormIcons.Length; i++) {
            FormIcons[i].Initialize();
            FormIcons[i].OnClicked = OnWonderParamChanged;
        }

        for (int i = 0; i < FinishIcons.Length; i++) {
            FinishIcons[i].Initialize();
            FinishIcons[i].OnClicked = OnWonderParamChanged;
        }

        for (int i = 0; i < GalleryIcons.Length; i++) {
            GalleryIcons[i].Initialize();
            GalleryIcons[i].OnClicked = OnWonderParamChanged;
        }

        // Applies the wonder's current choices. A group that still has no selection makes
        // UpdateInfoMessages return early, so the text can only be complete once all four groups
        // are set.
        OnWonderParamChanged(WonderParamGroup.Size, _args.Wonder.SizeId);
        OnWonderParamChanged(WonderParamGroup.Form, _args.Wonder.FormId);
        OnWonderParamChanged(WonderParamGroup.Finish, _args.Wonder.FinishId);
        OnWonderParamChanged(WonderParamGroup.Gallery, _args.Wonder.GalleryId);

    }

    /// <summary>
    /// Any group value other than Form, Gallery or Finish uses the size icons.
    /// </summary>
    public void OnWonderParamChanged(WonderParamGroup group, String paramKey) {
        var icons = SizeIcons;
        if (group == WonderParamGroup.Form) {
            icons = FormIcons;
        }
        if (group == WonderParamGroup.Gallery) {
            icons = GalleryIcons;
        }
        if (group == WonderParamGroup.Finish) {
            icons = FinishIcons;
        }

        // Clears the whole group first, so at most one icon in it stays selected.
        for (int i = 0; i < icons.Length; i++) {
            icons[i].ChangeState(false);
        }

        // First throws InvalidOperationException if no icon in the group has this key.
        var clickedIcon = icons.First(x => x.Key == paramKey);

        // The clicked icon is selected if its technology is available, or if no icon in the group
        // has technology. Otherwise the first icon with technology is selected instead. For
        // example, clicking a locked "colossal" while "small" is unlocked selects "small".
        if (clickedIcon.HasTechnology || icons.All(x => !x.HasTechnology)) {
            clickedIcon.ChangeState(true);
        } else {
            icons.First(x => x.HasTechnology).ChangeState(true);
        }

        UpdateInfoMessages();
        UpdatePreview();
    }

    private void ResetWonderSettingsToDefault() {
        // Defaults come from the stock wonder with the same id.
        var wonderType = _args.Wonder.Id;
        var basicWonder = GameContext.Current.DefaultWonders[wonderType];

        OnWonderParamChanged(WonderParamGroup.Size, basicWonder.SizeId);
        OnWonderParamChanged(WonderParamGroup.Form, basicWonder.FormId);
        OnWonderParamChanged(WonderParamGroup.Finish, basicWonder.FinishId);
        OnWonderParamChanged(WonderParamGroup.Gallery, basicWonder.GalleryId);
    }

    /// <summary>
    /// Keys are "form", "size", "finish" and "gallery". A group with no selection is left out of
    /// the table.
    /// </summary>
    private Hashtable GetCurrentSettings() {
        var settings = new Hashtable();

        var form = FormIcons.FirstOrDefault(x => x.Selected);
        if (form != null) {
            settings.Add("form", form.Key);
        }

        var size = SizeIcons.FirstOrDefault(x => x.Selected);
        if (size != null) {
            settings.Add("size", size.Key);
        }

        var finish = FinishIcons.FirstOrDefault(x => x.Selected);
        if (finish != null) {
            settings.Add("finish", finish.Key);
        }

        var gallery = GalleryIcons.FirstOrDefault(x => x.Selected);
        if (gallery != null) {
            settings.Add("gallery", gallery.Key);
        }

        return settings;
    }

    /// <summary>
    /// Merges items into source by ResourceId, adding Amount times modifier. It updates an existing
    /// entry in place or appends a new one. For example, source production 10 plus item production
    /// 5 with modifier 0.5 gives 12.5.
    /// </summary>
    private void FillResources(List<ResourceAmount> source, ResourceAmount[] items, float modifier = 1f) {
        foreach (var item in items) {
            var resourceAmount = source.FirstOrDefault(x => x.ResourceId == item.ResourceId);
            if (resourceAmount != null) {
                resourceAmount.Amount += item.Amount * modifier;
            } else {
                source.Add(new ResourceAmount {
                    ResourceId = item.ResourceId,
                    Amount = item.Amount * modifier
                });
            }
        }
    }

    /// <summary>
    /// Builds the top sprite name by replacing tokens in the default name. For example,
    /// right_pyramid, colossal and red_granite give "tomb_constructor_pyramid_big_granite". The
    /// replacements run in order, so a new map value must not contain "small" or "rude", or a later
    /// step would rewrite it.
    /// </summary>
    private void UpdatePreview() {
        var topIconName = "tomb_constructor_mastaba_small_rude";
        var botIconName = "tomb_constructor_crypt_small";

        var form = FormIcons.FirstOrDefault(x => x.Selected);
        if (form != null) {
            topIconName = topIconName.Replace("mastaba", _formMap[form.Key]);
        }

        var size = SizeIcons.FirstOrDefault(x => x.Selected);
        if (size != null) {
            topIconName = topIconName.Replace("small", _sizeMap[size.Key]);
        }

        var finish = FinishIcons.FirstOrDefault(x => x.Selected);
        if (finish != null) {
            topIconName = topIconName.Replace("rude", _finishMap[finish.Key]);
        }

        var gallery = GalleryIcons.FirstOrDefault(x => x.Selected);
        if (gallery != null) {            
            // "single" shows the mid crypt and "palace" the big one. Any other key keeps the small
            // crypt.
            if (gallery.Key == "single") {
                botIconName = "tomb_constructor_crypt_mid";
            }
            if (gallery.Key == "palace") {
                botIconName = "tomb_constructor_crypt_big";
            }
        }

        TopPreview.sprite = CalsatroProvider.GetIcon(topIconName);
        BottomPreview.sprite = CalsatroProvider.GetIcon(botIconName);
    }

    /// <summary>
    /// Adds up cost, rent, bonus, duration and the osiris bonus over form, size, finish and
    /// gallery, in that order. If any group has no selection, it returns before setting any text,
    /// so the previous messages stay.
    /// </summary>
    private void UpdateInfoMessages() {
        var duration = _args.Wonder.Duration;

        List<ResourceAmount> preaparingCost = new List<ResourceAmount>();
        List<ResourceAmount> preaparingRent = new List<ResourceAmount>();
        List<ResourceAmount> preaparingBonus = new List<ResourceAmount>();

        float osiris = 0f;

        // Update Form
        var form = FormIcons.FirstOrDefault(x => x.Selected);
        if (form == null) {
            return;
        }
        // These lookups index the dictionaries directly, so an unknown key throws.
        var wonderForm = GameContext.Current.WonderForms[form.Key];

        FillResources(preaparingCost, wonderForm.Cost);
        FillResources(preaparingRent, wonderForm.Rent);
        FillResources(preaparingBonus, wonderForm.Bonus);

        duration += wonderForm.DurationModifier;
        osiris += wonderForm.OsirisBonus;

        // Update Size
        var size = SizeIcons.FirstOrDefault(x => x.Selected);
        if (size == null) {
            return;
        }
        var wonderSize = GameContext.Current.WonderSizes[size.Key];

        FillResources(preaparingCost, wonderSize.Cost);
        FillResources(preaparingRent, wonderSize.Rent);

        var sizeModifier = 1f;
        // The size modifier scales only the bonus, not cost or rent. Colossal uses the debuff,
        // small the buff, and other sizes 1.
        if (size.Key == "colossal") {
            sizeModifier = Global.ColossalSizeBonusDebuff;
        }
        if (size.Key == "small") {
            sizeModifier = Global.SmallSizeBonusBuff;
        }

        FillResources(preaparingBonus, wonderSize.Bonus, sizeModifier);

        duration += wonderSize.DurationModifier;
        osiris += wonderSize.OsirisBonus;

        // Update Finish
        var finish = FinishIcons.FirstOrDefault(x => x.Selected);
        if (finish == null) {
            return;
        }
        var wonderFinish = GameContext.Current.WonderFinishes[finish.Key];

        FillResources(preaparingCost, wonderFinish.Cost);
        FillResources(preaparingRent, wonderFinish.Rent);
        FillResources(preaparingBonus, wonderFinish.Bonus);

        duration += wonderFinish.DurationModifier;
        osiris += wonderFinish.OsirisBonus;

        // Update Gallery
        var gallery = GalleryIcons.FirstOrDefault(x => x.Selected);
        if (gallery == null) {
            return;
        }
        var wonderGallery = GameContext.Current.WonderGalleries[gallery.Key];

        FillResources(preaparingCost, wonderGallery.Cost);
        FillResources(preaparingRent, wonderGallery.Rent);

        // Only the palace gallery scales its bonus.
        var gallerySizeModifier = gallery.Key == "palace" ? Global.PalaceGalleryBonusDebuff : 1f;
        FillResources(preaparingBonus, wonderGallery.Bonus, gallerySizeModifier);

        duration += wonderGallery.DurationModifier;
        osiris += wonderGallery.OsirisBonus;

        #region Set messages

        // The summed cost must contain both "production" and "luxury", or First throws. Duration
        // is the wonder's base plus all four modifiers.
        var currentSettingsMessage = LocalizationManager.Get("wonder_cost_text_single", 
                                                            preaparingCost.First(x => x.ResourceId == "production").Amount,
                                                            preaparingCost.First(x => x.ResourceId == "luxury").Amount,
                                                            duration);
        // Each rent entry is shown as "-amount <icon=...>" with the "0.#" format, so 12.5 shows as
        // "12.5" and 3 as "3".
        var rentMessage = LocalizationManager.Get("wonder_rent_text",
                                                    string.Join(" ", preaparingRent.Select(x => string.Format("-{0} <icon={1}/>", x.Amount.ToString("0.#"), Consts.Resource.ResourceToIcon[x.ResourceId])).ToArray()));

        // One bonus entry uses the single template. Any other count reads entries 0 and 1 for the
        // two-entry template, so a third entry is not shown and an empty list throws.
        var bonusMessage = preaparingBonus.Count == 1 ? LocalizationManager.Get("wonder_bonus_text", LocalizationManager.Get("wonder_bonus_1", preaparingBonus[0].Amount.ToString("0.#"), Consts.Resource.ResourceToIcon[preaparingBonus[0].ResourceId])) :
                        LocalizationManager.Get("wonder_bonus_text", LocalizationManager.Get("wonder_bonus_2", preaparingBonus[0].Amount.ToString("0.#"), Consts.Resource.ResourceToIcon[preaparingBonus[0].ResourceId],
                                preaparingBonus[1].Amount.ToString("0.#"), Consts.Resource.ResourceToIcon[preaparingBonus[1].ResourceId]));

        // The osiris line is added only when Global.ShowValue approves the total.
        if (Global.ShowValue(osiris)) {
            bonusMessage += "\n" + LocalizationManager.Get("wonder_bonus_text_osiris", osiris.ToString("0.#"));
        }

        #endregion

        SettingsInfo.text = currentSettingsMessage;
        RentInfo.text = rentMessage;
        Message.text = bonusMessage;
    }

    /// <summary>
    /// Creates one dialog button from the prefab under ButtonsGroup, with the given text, tooltip
    /// and click callback.
    /// </summary>
    private void CreateButton(string text, string tooltip, UnityAction callback, bool interactable = true) {
        var button = Instantiate(ButtonPrefab);

        button.transform.SetParent(ButtonsGroup.transform);
        // SetParent keeps the world position by default, which can change the local scale, so the
        // scale is reset to 1.
        button.transform.localScale = Vector3.one;

        // The text is set straight from the string passed in, with the prefab's LocalizeText
        // component turned off.
        button.GetComponentInChildren<LocalizeText>().enabled = false;
        button.GetComponentInChildren<Text>().text = text;

        // Passing true also finds a tooltip on an inactive child.
        var tooltipView = button.GetComponentInChildren<TooltipView>(true);
        tooltipView.text = tooltip;

        button.GetComponent<Button>().interactable = interactable;
        button.GetComponent<Button>().onClick.AddListener(callback);

        button.GetComponent<ButtonWithTooltip>().UseSpecialTooltipLogic = false;
        button.GetComponent<ButtonWithTooltip>().IsDialogButton = true;
    }                                   

    #endregion
}
