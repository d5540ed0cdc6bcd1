/*
 * An options panel reached through the static get(). Each slider or button handler writes one
 * setting into the static GameData fields or the music and sound controllers, then calls Refresh.
 * Refresh reads every value back into the controls, so they always show the stored state. Load and
 * save open the shared BoxSaveLoad panel. Returning to the title closes this panel and asks for
 * confirmation through BoxGameMsg and BoxOnlyYesNo.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 遊戲設定
/// </summary>
public class BoxOption : MonoBehaviour
{
    /// <summary>
    /// singleton
    /// </summary>
    private static BoxOption instance;

    [SerializeField] Button bt_load;
    [SerializeField] Button bt_save;
    [SerializeField] BoxSaveLoad box_save_load;
    [SerializeField] Slider slider_game_speed;
    [SerializeField] Slider slider_msg_speed;
    [SerializeField] Slider slider_music;
    [SerializeField] Slider slider_sound;
    [SerializeField] Button bt_showbattle_on;
    [SerializeField] Button bt_showbattle_off;
    [SerializeField] Button bt_showpc_on;
    [SerializeField] Button bt_showpc_off;
    [SerializeField] Button bt_gotitle;
    [SerializeField] Button bt_continue;
    [SerializeField] Button bt_lang_tw;
    [SerializeField] Button bt_lang_cn;

    public static BoxOption get()
    {
        return instance;
    }


    void Awake()
    {
        instance = gameObject.GetComponent<BoxOption>();
        gameObject.SetActive(false);

        bt_load.onClick.AddListener(OnBtLoad);
        bt_save.onClick.AddListener(OnBtSave);
        slider_game_speed.onValueChanged.AddListener(OnGameSpeedChange);
        slider_msg_speed.onValueChanged.AddListener(OnMsgSpeedChange);
        slider_music.onValueChanged.AddListener(OnMusicChange);
        slider_sound.onValueChanged.AddListener(OnSoundChange);
        bt_showbattle_on.onClick.AddListener(OnBtShowBattleOn);
        bt_showbattle_off.onClick.AddListener(OnBtShowBattleOff);
        bt_showpc_on.onClick.AddListener(OnBtShowPcOn);
        bt_showpc_off.onClick.AddListener(OnBtShowPcOff);
        bt_gotitle.onClick.AddListener(OnBtGoTitle);
        bt_continue.onClick.AddListener(OnBtContinue);
        bt_lang_tw.onClick.AddListener(OnBtShowLangTw);
        bt_lang_cn.onClick.AddListener(OnBtShowLangCn);
    }

    public void Show()
    {
        transform.SetAsLastSibling();
        gameObject.SetActive(true);


        // The order depends on area_lang_cn, not on the current option_lang_cn, so the first
        // language button stays the same however often the language is switched.
        if (GameData.area_lang_cn) bt_lang_cn.transform.SetAsFirstSibling();
        else bt_lang_tw.transform.SetAsFirstSibling();

        Refresh();
    }

    private void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Each on/off pair disables the button for the state already chosen. For example, with
    /// option_showbattle true, only bt_showbattle_off can be clicked. Since it is called from the
    /// slider handlers, it also writes the stored value back into the slider that just changed.
    /// </summary>
    private void Refresh()
    {
        slider_game_speed.value = GameData.option_gamespeed;
        slider_msg_speed.value = GameData.option_msgspeed;
        slider_music.value = MusicController.get().localVol;
        slider_sound.value = SoundController.get().localVol;

        bt_showbattle_on.interactable = !GameData.option_showbattle;
        bt_showbattle_off.interactable = GameData.option_showbattle;
        bt_showpc_on.interactable = !GameData.option_showpc;
        bt_showpc_off.interactable = GameData.option_showpc;
        bt_lang_tw.interactable = GameData.option_lang_cn;
        bt_lang_cn.interactable = !GameData.option_lang_cn;
    }

    public void OnBtLoad()
    {
        // true opens the save/load panel for loading; OnBtSave passes false for saving.
        box_save_load.Show(true);
    }

    public void OnBtSave()
    {
        box_save_load.Show(false);
    }

    private void OnGameSpeedChange(float val)
    {
        // The value is clamped to the slider's own range before it is stored, so the setting never
        // leaves the range set on the slider.
        if (val < slider_game_speed.minValue) val = slider_game_speed.minValue;
        else if (val > slider_game_speed.maxValue) val = slider_game_speed.maxValue;
        // The cast truncates. A slider value of 2.7 stores 2, and Refresh then moves the slider
        // back to 2, re-entering this handler once with 2.
        GameData.option_gamespeed = (int)val;
        Refresh();
    }

    private void OnMsgSpeedChange(float val)
    {
        if (val < slider_msg_speed.minValue) val = slider_msg_speed.minValue;
        else if (val > slider_msg_speed.maxValue) val = slider_msg_speed.maxValue;
        GameData.option_msgspeed = (int)val;
        Refresh();
    }

    private void OnMusicChange(float val)
    {
        if (val < slider_music.minValue) val = slider_music.minValue;
        else if (val > slider_music.maxValue) val = slider_music.maxValue;
        // Volume is kept as a float, so unlike the speed settings it is not truncated.
        MusicController.get().localVol = val;
        Refresh();
    }

    private void OnSoundChange(float val)
    {
        if (val < slider_sound.minValue) val = slider_sound.minValue;
        else if (val > slider_sound.maxValue) val = slider_sound.maxValue;
        SoundController.get().localVol = val;
        Refresh();
    }

    private void OnBtShowBattleOn()
    {
        GameData.option_showbattle = true;
        Refresh();
    }

    private void OnBtShowBattleOff()
    {
        GameData.option_showbattle = false;
        Refresh();
    }

    private void OnBtShowPcOn()
    {
        GameData.option_showpc = true;
        Refresh();
    }

    private void OnBtShowPcOff()
    {
        GameData.option_showpc = false;
        Refresh();
    }

    private void OnBtGoTitle()
    {
        Close();
        // The question goes into BoxGameMsg, and GoTitle becomes the yes callback. With no null
        // callback, "No" only closes both boxes, and this panel stays closed.
        BoxGameMsg.get().WaitAsk("確定退出遊戲？");
        BoxOnlyYesNo.get().Show(GoTitle, null);
    }

    private void GoTitle()
    {
        MyGameTool.get().GoLoadScene("Scenes/Title", null);
    }

    private void OnBtContinue()
    {
        Close();
    }

    private void OnBtShowLangTw()
    {
        GameData.option_lang_cn = false;
        Refresh();

        // Master info is redrawn right away in the newly chosen language.
        GameController.get().Refresh_master_info();
    }

    private void OnBtShowLangCn()
    {
        GameData.option_lang_cn = true;
        Refresh();

        GameController.get().Refresh_master_info();
    }
}
