/*
 * Colours a level progress marker by answer status and reveals up to three power-up icons, in slot
 * order, as powers are used.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelProgressFiller : MonoBehaviour
{

    private Image mainImage;

    public enum IconStatus
    {
        PLACEHOLDER, CORRECT, INCORRECT
    }

    public Image powerIcon1;
    public Image powerIcon2;
    public Image powerIcon3;

    public Sprite iconHeart;
    public Sprite iconWand;
    public Sprite iconMirror;

    // Use this for initialization
    void Start()
    {
        UpdateIcon(IconStatus.PLACEHOLDER);

        powerIcon1.gameObject.SetActive(false);
        powerIcon2.gameObject.SetActive(false);
        powerIcon3.gameObject.SetActive(false);
    }

    /// <summary>
    /// Caches the Image in Awake because Start immediately calls UpdateIcon, which writes its
    /// colour.
    /// </summary>
    void Awake()
    {
        mainImage = GetComponent<Image>();
    }

    /// <summary>
    /// Fills the first hidden slot. Once all three slots are shown, each further call replaces the
    /// third icon.
    /// </summary>
    public void showPowerUsed(Sprite icon)
    {
        if (powerIcon1.gameObject.activeSelf == false)
        {
            powerIcon1.gameObject.SetActive(true);
            powerIcon1.sprite = icon;
        }
        else if (powerIcon2.gameObject.activeSelf == false)
        {
            powerIcon2.gameObject.SetActive(true);
            powerIcon2.sprite = icon;
        }
        else
        {
            powerIcon3.gameObject.SetActive(true);
            powerIcon3.sprite = icon;
        }
    }

    public void UpdateIcon(IconStatus newStatus)
    {
        // Placeholder is faint (alpha 60 of 255, about 24%), while correct and incorrect use alpha
        // 240. Any other value leaves the colour unchanged.
        switch (newStatus)
        {
            case IconStatus.PLACEHOLDER:
                mainImage.color = new Color32(0x64, 0xB4, 0xD0, 60);
                break;
            case IconStatus.CORRECT:
                mainImage.color = new Color32(0, 184, 255, 240);
                break;
            case IconStatus.INCORRECT:
                mainImage.color = new Color32(238, 170, 139, 240); ;
                break;
        }
    }
}
