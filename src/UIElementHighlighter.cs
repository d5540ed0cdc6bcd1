/*
 * Swaps a UI element's look while the pointer is over it. Enter shows the highlight sprite, turns
 * the glow object on and recolors every Text under group_text. Exit restores the sprite saved in
 * Awake, hides the glow and resets the text color. OnEnable runs the exit path, so the element
 * starts each enable unhighlighted.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIElementHighlighter : MonoBehaviour,
IPointerEnterHandler, IPointerExitHandler {
    //Initialize the unselected sprite.
    //Ideally this should be serialized in the editor.
    Sprite img_origin;

    [SerializeField]
    Sprite img_highlight;
    [SerializeField]
    GameObject img_out_light;//當選擇的時候外框光圈增加 (針對角色選單)
    [SerializeField]
    Transform group_text;//用來處理文字
    [SerializeField]
    Color col_txt_origin;
    [SerializeField]
    Color col_txt_light;

    void Awake () {
        // Awake runs before the first OnEnable, so the original sprite is stored before OnEnable's
        // exit call writes it back.
        img_origin = GetComponent <Image>().sprite;
	}

    public void OnPointerEnter (PointerEventData eventData) {
        if (img_highlight != null)
            GetComponent<Image>().sprite = img_highlight;

        if(img_out_light != null)//光圈處理
            img_out_light.SetActive(true);

        if (group_text != null)
            SetTxtColor(group_text, col_txt_light);
    }

    public void OnPointerExit (PointerEventData eventData) {
        // The sprite is restored only when a highlight sprite is set, matching the only case in
        // which enter swapped it.
        if (img_highlight != null)
            GetComponent<Image>().sprite = img_origin;

        if (img_out_light != null)//光圈處理
            img_out_light.SetActive(false);

        if (group_text != null)
            SetTxtColor(group_text, col_txt_origin);
    }
    private void OnEnable()
    {
        OnPointerExit(null);
    }
    /// <summary>
    /// Recurses depth-first, so group_text itself and every descendant holding a Text get the
    /// color.
    /// </summary>
    private void SetTxtColor(Transform tran, Color col)
    {
        var text = tran.GetComponent<Text>();
        if (text != null)
            text.color = col;
        foreach (Transform child in tran)
        {
            SetTxtColor(child, col);

        }
    }
}
