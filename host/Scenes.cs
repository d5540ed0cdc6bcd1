using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes' builders: each makes a scene's root objects with their components and supplies only
/// what the code cannot tell (child lists and names, prefab contents, value data).
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Runtime.RegisterScene("Scenes/Title", Title);
        // no script of the game belongs to the story scenes
        for (int chap = 1; chap <= 4; chap++) Runtime.RegisterScene("Scenes/Story_Chap_" + chap, () => { });
    }

    /// <summary>A component on the object at path below parent (made where missing).</summary>
    static T Add<T>(Transform parent, string path) where T : Component
    {
        return parent.Find(path).gameObject.AddComponent<T>();
    }

    /// <summary>Moves the named children of from under to.</summary>
    static void Move(Transform from, Transform to, params string[] names)
    {
        foreach (var name in names) from.Find(name).SetParent(to, false);
    }

    /// <summary>A save/load box's 8 slots (the last is the autosave) and its wait board.</summary>
    static void SaveLoadSlots(Transform box)
    {
        for (int i = 0; i < 8; i++)
        {
            Transform slot = Add<Button>(box.Find("group_item"), "" + i).transform;
            foreach (var name in new[] { "txt_chap", "txt_year", "txt_month", "txt_date" })
                Add<Text>(slot, "board/" + name);
        }
        Add<Text>(box, "board_load/txt_waitload");
    }

    static void Title()
    {
        Transform root = new GameObject("Title").AddComponent<HomeController>().transform;
        Transform menu = root.Find("group_menu"), select = root.Find("group_select_master");
        Move(root, menu, "bt_load", "bt_newgame_1", "bt_newgame_2", "bt_newgame_3", "bt_newgame_4", "bt_credit", "bt_game_exit");
        Move(root, select, "group_master", "group_no_man", "bt_select_ok", "bt_select_exit");
        for (int i = 0; i < 4; i++)
        {
            Transform row = select.Find("group_master/" + i);
            Add<Button>(row, "group_bt_auto/bt_man");
            Add<Button>(row, "group_bt_auto/bt_pc").interactable = false;
            Add<Text>(row, "txt_order");
            foreach (var name in new[] { "txt_money", "txt_soldier", "txt_city", "txt_gen" })
                Add<Text>(row, "group_info/" + name);
        }
        Add<Text>(select, "group_no_man/board/Text");
        Transform box = root.Find("group_box_saveload");
        SaveLoadSlots(box);
        box.gameObject.SetActive(false);

        new GameObject("MusicSource").AddComponent<MusicController>();
        new GameObject("SoundSource").AddComponent<SoundController>();
        new GameObject("LiveSource").AddComponent<LiveController>();
    }
}
