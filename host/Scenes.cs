/*
 * Builds each scene's object tree by hand and registers the builders by scene name. Each real
 * builder creates a root object carrying the scene's main component, then goes down fixed child
 * paths adding buttons, texts, images, sliders and animators. Along the way it moves children
 * under the groups they belong in, spaces rows apart, and writes serialized fields by reflection
 * through Set. Shared helpers build the repeated shapes: list rows and prefabs, ruler rows, save
 * slots, store goods, battle cards and result marks. The main game's builder also lays out the big
 * map from GameData's cities and arrows.
 */
using System.Reflection;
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
        // These names are the ones that LoadScene and GameHost's scene command take, such as
        // "Scenes/MainGame".
        Runtime.RegisterScene("Scenes/Title", Title);
        Runtime.RegisterScene("Scenes/MainGame", MainGame);
        Runtime.RegisterScene("Scenes/EditMap", EditMapScene);
        // no script of the game belongs to the story scenes
        for (int chap = 1; chap <= 4; chap++) Runtime.RegisterScene("Scenes/Story_Chap_" + chap, () => { });
    }

    /// <summary>A component on the object at path below parent (made where missing).</summary>
    static T Add<T>(Transform parent, string path) where T : Component
    {
        // An empty path puts the component on parent itself.
        return (path == "" ? parent : parent.Find(path)).gameObject.AddComponent<T>();
    }

    /// <summary>Children "0".. of group carrying T, placed apart (the FindClick methods pick the nearest).</summary>
    static void Rows<T>(Transform group, int count, string path = "") where T : Component
    {
        // For example, Rows<Text>(group, 10, "txt_trap") adds a Text to 0/txt_trap through
        // 9/txt_trap.
        for (int i = 0; i < count; i++) Add<T>(group.Find("" + i), path);
        Apart(group);
    }

    static void Apart(Transform group)
    {
        // Every child is spaced, not only those Rows touched: each goes 40 units below the one
        // before, so child 0 is at y 0 and child 3 at y -120.
        for (int i = 0; i < group.childCount; i++) group.GetChild(i).localPosition = new Vector3(0, -40 * i, 0);
    }

    /// <summary>A list's prefab row (inactive, pressed with a click); the box's group_item is the list's content.</summary>
    static void List(Component box, string field)
    {
        // own is looked up with FindExisting, so it is null when the box has no group_item of its
        // own, and the box's fields are then left as they are.
        Transform list = box.transform.Find(field), prefab = list.Find("prefab_item"), own = box.transform.FindExisting("group_item");
        prefab.gameObject.AddComponent<Button>();
        ((RectTransform)prefab).sizeDelta = new Vector2(600, 40);
        prefab.gameObject.SetActive(false);
        if (own == null) return;
        // The box's group_item field is pointed at the list's content before the box's own
        // group_item is destroyed, so the field never names the destroyed object. The field must
        // accept a Transform.
        Set(box, "group_item", list.Find("group_item"));
        Object.Destroy(own.gameObject);
    }

    /// <summary>The label that follows the mouse while something is dragged (it goes with the drop); a
    /// click on it drops it.</summary>
    static void Drag(Transform box)
    {
        Add<Button>(box, "group_drag");
        Add<Text>(box, "drag_name/txt_name");
        // The text is added under drag_name before drag_name is moved, and the move keeps it, so
        // the label ends up under group_drag beside the button.
        Move(box, box.Find("group_drag"), "drag_name");
    }

    /// <summary>A serialized value or reference that the scene would hold.</summary>
    static void Set(Component component, string field, object value)
    {
        // The field is looked up on the component's own runtime type, public or not. A name that
        // doesn't exist there makes GetField return null and the call throw, and a value of the
        // wrong type makes SetValue throw.
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(component, value);
    }

    /// <summary>A ruler's row as the title's selection and the month report read it.</summary>
    static void MasterRow(Transform row)
    {
        // The same row shape serves the title's four ruler rows and the month window's four
        // ranking rows.
        Add<Button>(row, "group_bt_auto/bt_man");
        Add<Button>(row, "group_bt_auto/bt_pc");
        Add<Text>(row, "txt_order");
        foreach (var name in new[] { "txt_money", "txt_soldier", "txt_city", "txt_gen" })
            Add<Text>(row, "group_info/" + name);
    }

    /// <summary>
    /// Four colours: green, blue, red and purple. The one array is written to both the small map's
    /// color_city_master and color_master.
    /// </summary>
    static readonly Color[] MasterColors = { new Color(0.1f, 0.7f, 0.2f), new Color(0.2f, 0.3f, 1f), new Color(1f, 0.2f, 0.2f), new Color(0.6f, 0.2f, 0.8f) };

    /// <summary>Moves the named children of from under to.</summary>
    static void Move(Transform from, Transform to, params string[] names)
    {
        // SetParent with false keeps each child's local position; children are moved in the order
        // given.
        foreach (var name in names) from.Find(name).SetParent(to, false);
    }

    /// <summary>A save/load box's 8 slots (the last is the autosave) and its wait board.</summary>
    static void SaveLoadSlots(Transform box)
    {
        // The slots are children "0" to "7" of group_item, each with a Button on the slot itself
        // and four texts on its board.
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
        // The menu buttons and selection parts are moved under their groups first, so the
        // group_master/i paths below find the rows.
        Move(root, menu, "bt_load", "bt_newgame_1", "bt_newgame_2", "bt_newgame_3", "bt_newgame_4", "bt_credit", "bt_game_exit");
        Move(root, select, "group_master", "group_no_man", "bt_select_ok", "bt_select_exit");
        for (int i = 0; i < 4; i++)
        {
            Transform row = select.Find("group_master/" + i);
            MasterRow(row);
            // Each row's bt_pc button starts not interactable, so GameHost's click reports that it
            // cannot be pressed.
            row.Find("group_bt_auto/bt_pc").GetComponent<Button>().interactable = false;
            // the character menu lights a row under the pointer
            var light = row.gameObject.AddComponent<UIElementHighlighter>();
            // The highlighter's fields are set directly: a sprite loaded from Resources, the row's
            // group_info, white and a light yellow.
            Set(light, "img_highlight", Resources.Load<Sprite>("Images/ui/row_light"));
            Set(light, "group_text", row.Find("group_info"));
            Set(light, "col_txt_origin", Color.white);
            Set(light, "col_txt_light", new Color(1f, 0.9f, 0.3f));
        }
        Add<Text>(select, "group_no_man/board/Text");
        Transform box = root.Find("group_box_saveload");
        SaveLoadSlots(box);
        // The save/load box is fully built and then hidden, so its slots already exist whenever it
        // is shown.
        box.gameObject.SetActive(false);

        AudioSources();
    }

    /// <summary>The persistent music, sound and voice players; a second copy destroys itself.</summary>
    static void AudioSources()
    {
        // These are three separate objects, one per controller; the name MusicSource is the one
        // GameHost's Show looks up for its music line.
        new GameObject("MusicSource").AddComponent<MusicController>();
        new GameObject("SoundSource").AddComponent<SoundController>();
        new GameObject("LiveSource").AddComponent<LiveController>();
    }

    static void MainGame()
    {
        // As in Title, the root object carries the scene's controller, and the music, sound and
        // voice players are made again.
        Transform root = new GameObject("MainGame").AddComponent<GameController>().transform;
        AudioSources();
        var cam = new GameObject("Main Camera");
        cam.AddComponent<Camera>();
        // The camera fit gets a 1280 by 720 reference size through its private fields.
        var fit = cam.AddComponent<CameraAutoSize>();
        Set(fit, "m_width", 1280);
        Set(fit, "m_height", 720);

        var small = Add<BoardSmallMap>(root, "BoardSmallMap");
        Transform prefab = small.transform.Find("prefab_item");
        // The small map's prefab gets one image child per name, road through master, and is then
        // deactivated.
        foreach (var name in new[] { "road", "river", "store", "king", "city", "master" }) Add<Image>(prefab, name);
        prefab.gameObject.SetActive(false);
        Set(small, "color_city_empty", new Color(0.5f, 0.5f, 0.5f));
        Set(small, "color_city_master", MasterColors);
        Set(small, "color_master", MasterColors);

        // three faces a point, 1 to 12; the first is shown
        Transform dice = root.Find("BoardRollDice");
        // Faces are children "0" to "35". Only face 0 starts active, and BoardRollDice is added
        // only after all of them exist.
        for (int i = 0; i < 36; i++) Add<Image>(dice, "" + i).gameObject.SetActive(i == 0);
        dice.gameObject.AddComponent<BoardRollDice>();

        Transform msg = Add<BoxGameMsg>(root, "BoxGameMsg").transform.Find("group_board");
        foreach (var name in new[] { "msg_small", "msg_mid", "msg_big" }) Add<Text>(msg, name + "/txt_msg");
        Add<Image>(msg, "genlvup/img_gen");
        foreach (var name in new[] { "txt_msg", "txt_addstr", "txt_addiq", "txt_addtran" }) Add<Text>(msg, "genlvup/" + name);
        msg.Find("get_city");
        // One image per ruler index, children 0 to 3 of thing/group_master.
        for (int i = 0; i < 4; i++) Add<Image>(msg, "thing/group_master/" + i);
        Add<Text>(msg, "thing/txt_msg");
        msg.Find("map_info").gameObject.AddComponent<Image>();

        Add<BoxOnlyYesNo>(root, "BoxOnlyYesNo");

        Transform month = Add<BoxMonthWindow>(root, "BoxMonthWindow").transform;
        Transform info = month.Find("group_master_info"), rank = month.Find("group_master_rank");
        // The month window's summary texts go under group_master_info and the ranking parts under
        // group_master_rank before the four rows are built there.
        Move(month, info, "img_master", "txt_master_name", "txt_total_money", "txt_total_soldier", "txt_total_city", "txt_total_gen", "txt_month_tax", "txt_month_soldier", "txt_month_bankmoney");
        Move(month, rank, "group_master", "group_talk", "bt_select_exit");
        for (int i = 0; i < 4; i++)
        {
            Transform row = rank.Find("group_master/" + i);
            MasterRow(row);
            Add<Image>(row, "img_master");
            Add<Image>(row, "img_name_master");
            // Talk items are children 0 to 3 of group_talk, one per row index.
            Add<ItemTalk>(rank, "group_talk/" + i);
        }

        Transform option = Add<BoxOption>(root, "BoxOption").transform;
        foreach (var name in new[] { "slider_game_speed", "slider_msg_speed" })
        {
            var speed = option.Find(name).GetComponent<Slider>();
            // Both speed sliders top out at 10 and take whole numbers only; their minimum is left
            // as the slider's own.
            speed.maxValue = 10;
            speed.wholeNumbers = true;
        }
        // the save/load box is a box of its own, beside the options
        Move(option, root, "box_save_load");
        // The box was moved to the root first, so this root.Find reaches it.
        SaveLoadSlots(root.Find("box_save_load"));

        RulerScreens(root);
        Stores(root);
        Battles(root);

        Transform city = Add<BoxCityMsg>(root, "BoxCityMsg").transform;
        Move(city, city.Find("group_board_city"), "img_city_name", "txt_master_name", "txt_leader_name", "txt_soldier", "txt_pass_pay");

        // the big map (the small map's mapController) with its pieces: a city marker for each city, an
        // arrow for each of the game's arrows
        Transform pieces = small.transform.Find("mapController");
        // SetParent(null) lifts mapController out of the small map, and the rename to Map makes
        // "Map" the first part of every path to its pieces, such as "Map/city_" plus an id.
        pieces.SetParent(null, false);
        pieces.gameObject.name = "Map";
        foreach (var data in GameData.get().city_info.Values)
        {
            var piece = Add<MapCity>(pieces, "city_" + data.id);
            piece.gameObject.AddComponent<Animator>();
            Add<Animator>(piece.transform, "flag");
            // map_pos is row times map_width plus column. With a width of 40, map_pos 85 is column
            // 5, row 2, and the second argument is true because 5 is less than 20, in the left
            // half.
            piece.Init(data, data.map_pos % GameData.map_width < GameData.map_width / 2);
            piece.transform.localPosition = MapController.GetPosFromXY(data.map_pos % GameData.map_width, data.map_pos / GameData.map_width);
        }
        for (int i = 0; i < GameData.get().arrow_info.Count; i++)
        {
            Transform arrow = pieces.Find("arrow_" + i);
            for (int frame = 0; frame < 8; frame++) Add<Image>(arrow, "" + frame);
            // Each arrow gets eight frame images, 0 to 7, and its direction from arrow_info at the
            // same index.
            arrow.gameObject.AddComponent<MapArrow>().m_dir = GameData.get().arrow_info[i];
        }
    }

    /// <summary>The ruler's screens: overview, cities, generals, advisor, weapons, traps and the pickers.</summary>
    static void RulerScreens(Transform root)
    {
        // Four texts, rows 0 to 3, under group_info_friend.
        Rows<Text>(Add<BoxMasterView>(root, "BoxMasterView").transform.Find("group_info_friend"), 4);

        var cities = Add<BoxCityView>(root, "BoxCityView");
        Rows<Button>(cities.transform.Find("group_bt_master"), 4);
        List(cities, "board_city_list");

        Transform info = Add<BoxCityInfo>(root, "BoxCityInfo").transform;
        // constructs in ConstructID order, and the 5 general slots that one button covers
        for (int i = 0; i < 6; i++)
        {
            Transform construct = info.Find("group_construct/" + i);
            Add<Button>(construct, "bt");
            Add<Image>(construct, "img");
            Add<Text>(construct, "txt_cost");
        }
        // The five general texts move under group_info_b and are then spaced 40 apart in the order
        // given.
        Move(info, info.Find("group_info_b"), "txt_gen_leader", "txt_gen_teacher", "txt_gen_other_0", "txt_gen_other_1", "txt_gen_other_2");
        Apart(info.Find("group_info_b"));
        Add<BoxSetCityMoney>(root, "BoxSetCityMoney");
        Add<BoxSetCitySoldier>(root, "BoxSetCitySoldier");

        var defend = Add<BoxSelectDefend>(root, "BoxSelectDefend");
        // Five city images and five defend texts, rows 0 to 4.
        Rows<Image>(defend.transform.Find("group_img_city"), 5);
        Rows<Text>(defend.transform.Find("group_defend_list"), 5);
        List(defend, "board_gen_list");
        // This box and BoxSelectWeapon each get a drag label alongside their general list.
        Drag(defend.transform);

        var gens = Add<BoxGenView>(root, "BoxGenView");
        Rows<Button>(gens.transform.Find("group_bt_master"), 4);
        List(gens, "board_gen_list");
        Add<BoxGenInfo>(root, "BoxGenInfo");
        List(Add<BoxSelectTeacher>(root, "BoxSelectTeacher"), "board_gen_list");

        var weapon = Add<BoxSelectWeapon>(root, "BoxSelectWeapon");
        Rows<Text>(weapon.transform.Find("group_weapon_list"), 10);
        List(weapon, "board_gen_list");
        Drag(weapon.transform);

        Transform trap = Add<BoxSelectTrap>(root, "BoxSelectTrap").transform;
        // Trap rows carry their text on a txt_trap child: ten for the list and two for
        // group_trap_use.
        Rows<Text>(trap.Find("group_trap_list"), 10, "txt_trap");
        Rows<Text>(trap.Find("group_trap_use"), 2, "txt_trap");

        var force = Add<BoxSelectAttCityGen>(root, "BoxSelectAttCityGen");
        Rows<Text>(force.transform.Find("group_select_gen"), 5);
        Rows<Text>(force.transform.Find("group_select_trap"), 2);
        List(force, "board_gen_list");

        List(Add<BoxChooseGen>(root, "BoxChooseGen"), "board_gen_list");
        List(Add<BoxSelectGen>(root, "BoxSelectGen"), "board_gen_list");
        // Four MyButton rows, 0 to 3, under group_bt.
        Rows<MyButton>(Add<BoxSelectMaster>(root, "BoxSelectMaster").transform.Find("group_bt"), 4);
    }

    /// <summary>A store's rows of goods, each with a name and a price.</summary>
    static void Goods(Transform group, int count, string name = "txt_name")
    {
        // Row i gets its name text at i/name and its price at i/txt_money, and the group's
        // children are then spaced 40 apart.
        for (int i = 0; i < count; i++)
        {
            Add<Text>(group, i + "/" + name);
            Add<Text>(group, i + "/txt_money");
        }
        Apart(group);
    }

    static void Stores(Transform root)
    {
        Add<BoxStoreBank>(root, "BoxStoreBank");

        Transform book = Add<BoxStoreBook>(root, "BoxStoreBook").transform;
        // The book store's parts are split between its general board and its book board; the Goods
        // and List calls below use paths that exist only after these moves.
        Move(book, book.Find("group_board_gen"), "txt_num", "board_gen_list", "bt_gen_ok", "bt_gen_exit");
        Move(book, book.Find("group_board_book"), "item_talk", "group_store_list", "area_bt_store", "img_gen", "txt_gen_name", "txt_gen_hp",
            "txt_gen_iq", "txt_gen_war_ground", "txt_gen_war_tree", "txt_gen_war_water", "bt_book_exit");
        Goods(book.Find("group_board_book/group_store_list"), 10);
        List(book.GetComponent<BoxStoreBook>(), "group_board_gen/board_gen_list");

        // the casino's bet cells lie on a grid inside the betting area; three bowls over the six dice faces
        Transform casino = Add<BoxStoreCasino>(root, "BoxStoreCasino").transform;
        // Bowls 1 to 3 sit at x -200, 0 and 200.
        for (int i = 1; i <= 3; i++) Add<Image>(casino, "group_bowl_dice/img_bowl_" + i).transform.localPosition = new Vector3(200 * i - 400, 0, 0);
        // The dice faces are named 1 to 6.
        for (int i = 1; i <= 6; i++) Add<Image>(casino, "group_dice/" + i);
        var cells = new[] { "bet_bowl_1", "bet_bowl_2", "bet_bowl_3", "bet_point_1", "bet_point_2", "bet_point_3", "bet_point_4", "bet_point_5", "bet_point_6", "bet_odd", "bet_even" };
        for (int i = 0; i < cells.Length; i++)
            Add<Text>(casino, "group_bet_list/" + cells[i] + "/txt_money").transform.parent.localPosition = new Vector3(100 * (i % 4) - 150, -300 - 60 * (i / 4), 0);
        // The bet area is centred at y -360, the middle row of cells, and sized 600 by 300.
        casino.Find("area_bt_bet").localPosition = new Vector3(0, -360, 0);
        ((RectTransform)casino.Find("area_bt_bet")).sizeDelta = new Vector2(600, 300);

        Transform tavern = Add<BoxStoreGetgen>(root, "BoxStoreGetgen").transform;
        // Each tavern row carries an Image on the row itself and a Text on its txt_name child; the
        // second spacing pass gives the same positions again.
        Rows<Image>(tavern.Find("group_store_list"), 4);
        Rows<Text>(tavern.Find("group_store_list"), 4, "txt_name");
        Rows<ItemTalk>(tavern.Find("group_talk"), 4);

        List(Add<BoxStoreGym>(root, "BoxStoreGym"), "board_gen_list");
        List(Add<BoxStoreHeal>(root, "BoxStoreHeal"), "board_gen_list");

        // five lanes: a horse on the ground, its marker right of the finish (x 0), its row of bets
        Transform horse = Add<BoxStoreHorse>(root, "BoxStoreHorse").transform;
        for (int i = 0; i < 5; i++)
        {
            // Lane i's horse animator sits at x 1170 and its marker at x 680, with the lanes
            // stepping down 60 and 20 units respectively.
            Add<Animator>(horse, "img_ground/" + i).transform.localPosition = new Vector3(1170, -60 * i, 0);
            Add<Image>(horse, "group_point_map/" + i).transform.localPosition = new Vector3(680, -20 * i, 0);
            foreach (var name in new[] { "txt_horse_name", "txt_last_rank", "txt_my_bet", "txt_total_bet", "txt_rate" })
                Add<Text>(horse, "group_info_list/" + i + "/" + name);
        }
        Apart(horse.Find("group_info_list"));
        ((RectTransform)horse.Find("group_info_list")).sizeDelta = new Vector2(600, 400);

        Transform method = Add<BoxStoreMethod>(root, "BoxStoreMethod").transform;
        Goods(method.Find("group_store_list"), 10);
        Goods(method.Find("group_master_list"), 10);

        Transform soldier = Add<BoxStoreSoldier>(root, "BoxStoreSoldier").transform;
        // The soldier store's parts go under three boards, board_soldier_menu, board_add_soldier
        // and board_free_soldier; the last two each get their own slider and ok/exit buttons.
        Move(soldier, soldier.Find("board_soldier_menu"), "txt_info", "bt_add", "bt_free", "bt_exit");
        Move(soldier, soldier.Find("board_add_soldier"), "txt_add_money", "txt_add_soldier", "slider_add_soldier", "txt_add_info", "bt_add_ok", "bt_add_exit");
        Move(soldier, soldier.Find("board_free_soldier"), "txt_free_money", "txt_free_soldier", "slider_free_soldier", "txt_free_info", "bt_free_ok", "bt_free_exit");

        Transform trap = Add<BoxStoreTrap>(root, "BoxStoreTrap").transform;
        // Trap goods use txt_trap for the name text instead of txt_name.
        Goods(trap.Find("group_store_list"), 10, "txt_trap");
        Goods(trap.Find("group_master_list"), 10, "txt_trap");

        Transform weapon = Add<BoxStoreWeapon>(root, "BoxStoreWeapon").transform;
        Goods(weapon.Find("group_store_list"), 10);
        Goods(weapon.Find("group_master_list"), 10);
    }

    /// <summary>A battle board's general card: name, hp bar and talk bubble.</summary>
    static void Card(Transform card)
    {
        Add<Text>(card, "txt_name");
        Add<Image>(card, "img_hp");
        Add<Text>(card, "board_talk/txt_talk");
    }

    /// <summary>Prefabs wait in an inactive holder; their clones are shown.</summary>
    static Transform Prefab(Transform box, string name)
    {
        // name may be a path below box. Only the holder is turned off, so the prefab is inactive
        // in the hierarchy while its own activeSelf stays true.
        Transform holder = box.Find("prefabs"), prefab = box.Find(name);
        prefab.SetParent(holder, false);
        holder.gameObject.SetActive(false);
        return prefab;
    }

    /// <summary>A result's team names (one per ruler, and one for none) and its win/lose/draw marks.</summary>
    static void TeamAndResult(Transform box, string side)
    {
        // Team name images 0 to 3 and none, and result images win, lose and draw, go under groups
        // named for the side, as in group_att_team_name/2.
        foreach (var name in new[] { "0", "1", "2", "3", "none" }) Add<Image>(box, "group_" + side + "_team_name/" + name);
        foreach (var name in new[] { "win", "lose", "draw" }) Add<Image>(box, "group_" + side + "_result/" + name);
    }

    static void Battles(Transform root)
    {
        Transform act = Add<BoxSelectCityAct>(root, "BoxSelectCityAct").transform;
        // All eight board variants get the same four MyButtons, 32 in all, and attcity gets two
        // more.
        foreach (var board in new[] { "board_normal", "board_nopay", "board_nofield", "board_nosoldier", "board_nopayfield", "board_onlypay", "board_onlysf", "board_sffield" })
            foreach (var bt in new[] { "bt_go_pay", "bt_go_sf", "bt_go_field", "bt_go_city" })
                Add<MyButton>(act, "group_board/" + board + "/" + bt);
        Add<MyButton>(act, "group_board/attcity/bt_go_defcity_fight");
        Add<MyButton>(act, "group_board/attcity/bt_go_defcity_base");

        var pk = Add<BoxBoardPK>(root, "BoxBoardPK");
        // Each field gets a one-element array holding the animator on prefabs/gen_att or
        // prefabs/gen_def.
        Set(pk, "prefab_anim_gen_att", new[] { Add<Animator>(pk.transform, "prefabs/gen_att") });
        Set(pk, "prefab_anim_gen_def", new[] { Add<Animator>(pk.transform, "prefabs/gen_def") });
        // gen_att already sits under prefabs, so this call leaves it in place and turns the holder
        // off, which hides gen_def as well.
        Prefab(pk.transform, "prefabs/gen_att");
        var field = Add<BoxBoardField>(root, "BoxBoardField");
        foreach (var name in new[] { "img_ground", "img_tree", "img_water" }) Add<Image>(field.transform, "group_bk/" + name);
        var city = Add<BoxBoardAttCity>(root, "BoxBoardAttCity");
        // All three boards get an attacker card and a defender card; the field and city boards
        // also get a soldier prefab with a SpriteRenderer, while BoxBoardPK's prefabs were set up
        // above.
        foreach (Component board in new Component[] { pk, field, city })
        {
            Card(board.transform.Find("img_gen_att"));
            Card(board.transform.Find("img_gen_def"));
            if (!(board is BoxBoardPK)) Prefab(board.transform, "prefab_anim_soldier").gameObject.AddComponent<SpriteRenderer>();
        }

        // The three result boxes get the same team and result images for both sides.
        foreach (Component result in new Component[] { Add<BoxResultSf>(root, "BoxResultSf"), Add<BoxResultField>(root, "BoxResultField"), Add<BoxResultAttCity>(root, "BoxResultAttCity") })
        {
            TeamAndResult(result.transform, "att");
            TeamAndResult(result.transform, "def");
        }
        Transform siege = root.Find("BoxResultAttCity");
        // The siege result also has five rows per side, each with txt_name, txt_cost_hp and
        // txt_add_exp texts.
        foreach (var side in new[] { "group_att", "group_def" })
            for (int i = 0; i < 5; i++)
                foreach (var name in new[] { "txt_name", "txt_cost_hp", "txt_add_exp" }) Add<Text>(siege, side + "/" + i + "/" + name);
    }

    /// <summary>The map viewer: a tile prefab for every value of the map's encoding, and one for the rest.</summary>
    static void EditMapScene()
    {
        Transform prefab = new GameObject("EditMap").AddComponent<EditMap>().transform.Find("prefab_ground");
        // ToString("X") adds no padding, so these children are named 0x0 to 0x3, not 0x00.
        foreach (int value in new[] { 0x00, 0x01, 0x02, 0x03 }) Add<Image>(prefab, "0x" + value.ToString("X"));
        // Store tiles run from StoreID.Casino to StoreID.King inclusive. Each is named 0x plus the
        // hex of 0x10 added to the store's value, so a value of 2 gives 0x12.
        for (int store = (int)StoreID.Casino; store <= (int)StoreID.King; store++) Add<Image>(prefab, "0x" + (0x10 + store).ToString("X"));
        Add<Image>(prefab, "0xother");
        // The tile prefab is deactivated once all its images exist, and then a plain camera is
        // made.
        prefab.gameObject.SetActive(false);
        new GameObject("Main Camera").AddComponent<Camera>();
    }
}
