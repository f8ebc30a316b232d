/*
 * Singleton that fills and animates the item info panel. ShowInfo localizes the item's texts,
 * tints the rarity, condition and price with inspector colors through rich-text color tags, and
 * slides the panel from 500 units to the right into its local origin in 0.5 s. HideInfo slides it
 * back out in 0.35 s and deactivates it once that tween ends. Both start by killing any running
 * tween on the panel, so rapid show/hide calls do not fight each other.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.SimpleLocalization.Scripts;
using DG.Tweening;
using Unity.VisualScripting;

public class HoverInfoController : MonoBehaviour
{
    public static HoverInfoController instance;

    [SerializeField] private GameObject panel;
    [Header("Colors")]
    [SerializeField] private Color commonColor;
    [SerializeField] private Color rareColor;
    [SerializeField] private Color epicColor;
    [SerializeField] private Color legendaryColor;
    
    [Header("Condition Colors")]
    [SerializeField] private Color badColor;
    [SerializeField] private Color middleColor;
    [SerializeField] private Color goodColor;
    [SerializeField]
    [Header("Ui elements")]
    private Text nameText;
    [SerializeField] private Text rarityText;
    [SerializeField] private Text descriptionText;
    [SerializeField] private Text typeText;
    [SerializeField] private Text conditionText;
    [SerializeField] private Text basePriceText;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // The panel starts at the same off-screen offset HideInfo returns it to, so the first
        // ShowInfo also slides in.
        panel.transform.localPosition = Vector3.right * 500f;
    }

    public void ShowInfo(string name, Rarity rarity, string description, string type, SituationType condition, string basePrice)
    {
        // Killing the tween also drops a pending hide's OnComplete, so a panel that is being
        // hidden is not deactivated after it has been shown again.
        panel.transform.DOKill();
        panel.SetActive(false);
        nameText.text = LocalizationManager.Localize(name);
        // Each rarity has its own color, while the conditions share three colors: Broken is bad,
        // Bad and Normal are middle, and Good and Perfect are good.
        Color rarityColor =  rarity switch
            {
                Rarity.Common => commonColor,
                Rarity.Rare => rareColor,
                Rarity.Epic => epicColor,
                Rarity.Legendary =>legendaryColor
            };
        Color conditionColor = condition switch
            {
                SituationType.Broken => badColor,
                SituationType.Bad => middleColor,
                SituationType.Normal => middleColor,
                SituationType.Good => goodColor,
                SituationType.Perfect => goodColor
            };
        // The localization key is the enum name plus "Item", so Rarity.Rare looks up "RareItem".
        // The color goes into the tag as a hex string.
        rarityText.text = $"<color=#{XColor.ToHexString(rarityColor)}>-{LocalizationManager.Localize(rarity.ToString() + "Item")}-</color>";
        descriptionText.text = LocalizationManager.Localize(description);
        typeText.text = LocalizationManager.Localize(type);
        conditionText.text = $"<color=#{XColor.ToHexString(conditionColor)}>" + LocalizationManager.Localize(condition.ToString()) + "</color>";
        // A Broken item shows its price in the bad color, and every other item shows its price in
        // its rarity color.
        if (conditionColor == badColor) rarityColor = conditionColor;
        basePriceText.text = $"<color=#{XColor.ToHexString(rarityColor)}>" + "$" + basePrice + "</color>";
        panel.SetActive(true);
        panel.transform.DOLocalMove(Vector3.zero, 0.5f);
    }

    public void HideInfo()
    {
        panel.transform.DOKill();
        panel.transform.DOLocalMove(Vector3.right * 500f, .35f).OnComplete(()=> { panel.SetActive(false); });
    }
}
