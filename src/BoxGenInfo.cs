/*
 * Shows one general's portrait, health bar and stats in a popup that starts hidden and is reached
 * through the static get(). Show looks the general up by id in GameData and calls Refresh, which
 * fills every field from that record and from the city and master it is tied to. The page buttons
 * do not change the general themselves: they pass the current general's id to callbacks that the
 * caller installs with SetFun.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class BoxGenInfo : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so get() returns null until this component has woken.
    /// </summary>
    private static BoxGenInfo instance;

    [SerializeField]
    private Image img_gen;
    [SerializeField]
    private Image img_hp_gen;
    [SerializeField]
    private Text txt_hp;
    [SerializeField]
    private Text txt_str;
    [SerializeField]
    private Text txt_iq;
    [SerializeField]
    private Text txt_tran;
    [SerializeField]
    private Text txt_lv;
    [SerializeField]
    private Text txt_war_ground;
    [SerializeField]
    private Text txt_war_tree;
    [SerializeField]
    private Text txt_war_water;
    [SerializeField]
    private Text txt_exp;
    [SerializeField]
    private Text txt_next_exp;
    [SerializeField]
    private Text txt_gen_name;
    [SerializeField]
    private Text txt_locate;
    [SerializeField]
    private Text txt_master;
    [SerializeField]
    private Text txt_weapon;
    [SerializeField]
    private Button bt_page_up;
    [SerializeField]
    private Button bt_page_down;
    [SerializeField]
    private Button bt_exit;

    private GenData m_gdata;
    private Action<short> m_fun_pageup;
    private Action<short> m_fun_pagedown;

    public static BoxGenInfo get() { return instance; }

    private void Awake()
    {
        instance = gameObject.GetComponent<BoxGenInfo>();
        // Hidden at start so the popup only appears once Show is called.
        gameObject.SetActive(false);
        bt_page_up.onClick.AddListener(OnBtPageUp);
        bt_page_down.onClick.AddListener(OnBtPageDown);
        bt_exit.onClick.AddListener(OnBtExit);
    }

    public void Show(short idgen)
    {
        // Moving to the last sibling draws the popup above the other UI under the same parent.
        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
        m_gdata = GameData.get().GetGenData(idgen);
        Refresh();
    }

    /// <summary>
    /// Either callback may be null, which disables its button, so a caller with no next or previous
    /// general can switch paging off.
    /// </summary>
    public void SetFun(Action<short> fun_page_up, Action<short> fun_page_down)
    {
        m_fun_pageup = fun_page_up;
        m_fun_pagedown = fun_page_down;
        bt_page_up.interactable = m_fun_pageup != null;
        bt_page_down.interactable = m_fun_pagedown != null;
    }

    private void OnBtPageUp()
    {
        if (m_fun_pageup != null)
        {
            m_fun_pageup(m_gdata.id);
        }
    }

    private void OnBtPageDown()
    {
        if (m_fun_pagedown != null)
        {
            m_fun_pagedown(m_gdata.id);
        }
    }

    private void OnBtExit()
    {
        Close();
    }

    private void Close()
    {
        this.gameObject.SetActive(false);
    }

    public void Refresh()
    {
        // With no general found, only the portrait and bar are cleared; returning early leaves the
        // text fields showing the previous general.
        if (m_gdata == null)
        {
            img_gen.gameObject.SetActive(false);
            img_hp_gen.fillAmount = 0;
            return;
        }
        else
        {
            img_gen.gameObject.SetActive(true);
            img_gen.sprite = Resources.Load<Sprite>(GameData.GetGenPhotoPath(m_gdata.id));
            // The bar fills in proportion to current against maximum health; the cast to float
            // keeps the division from dropping the fraction, so 30 of 60 gives 0.5, which is not
            // above 0.5 and turns the bar red.
            img_hp_gen.fillAmount = ((float)m_gdata.m_hp) / GenData.max_hp;
            img_hp_gen.color = img_hp_gen.fillAmount > 0.5f ? Color.white : Color.red;
        }

        txt_hp.text = m_gdata.m_hp + "";
        txt_str.text = m_gdata.GetAPWithWeapon() + "";
        txt_iq.text = m_gdata.m_iq + "";
        txt_tran.text = m_gdata.m_tran + "";
        txt_lv.text = m_gdata.GetLv() + "";
        txt_war_ground.text = m_gdata.war_ground + "";
        txt_war_tree.text = m_gdata.war_tree + "";
        txt_war_water.text = m_gdata.war_water + "";
        txt_exp.text = m_gdata.m_exp + "";
        txt_next_exp.text = m_gdata.GetNextLvupExp() +"";
        txt_gen_name.text = MyGameTool.get().StrShow(m_gdata.name);

        CityData cdata = GameData.get().GetCityData(m_gdata.locate);
        MasterData mdata = GameData.get().GetMasterData(m_gdata.work_id);
        // A general whose locate is the master value shows the master's name when that master
        // exists; otherwise the city's name, or empty when no city matches.
        txt_locate.text = MyGameTool.get().StrShow((m_gdata.locate == GenData.Locate_Master && mdata != null) ? mdata.name : cdata == null ? "" : cdata.name + "");
        txt_master.text = MyGameTool.get().StrShow(mdata != null ? mdata.name : "");
        txt_weapon.text = MyGameTool.get().StrShow(m_gdata.GetWeaponName());
    }
}
