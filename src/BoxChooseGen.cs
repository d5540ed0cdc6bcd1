/*
 * Runs a modal picker for choosing one general to heal or revive, built on a BoardGenList that
 * reports clicks to OnBtGenList. ShowHeal or ShowDie opens it, forces the cursor visible and
 * clears id_gen_select to -1. Closing puts the cursor back to its saved visibility. The OK button
 * closes and keeps the choice, while Exit first resets it to -1. Decide picks a general by code,
 * shows the highlight, blocks clicks and closes after AIController.m_time_wait.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BoxChooseGen : MonoBehaviour
{
		private static BoxChooseGen instance;
		[SerializeField]
		private Text txt_info;
		[SerializeField]
		private Text txt_num;
		[SerializeField]
		private BoardGenList board_gen_list;
		[SerializeField]
		private Button bt_ok;
		[SerializeField]
		private Button bt_exit;
		[SerializeField]
		private GameObject board_noclick;
		/// <summary>
		/// Cursor visibility saved when the picker opens and restored on close.
		/// </summary>
		private bool origin_has_cursor;
		private MasterID m_master_id;
		/// <summary>
		/// The chosen general's id; -1 means nothing was picked or the picker was cancelled.
		/// </summary>
		public short id_gen_select;
		public static BoxChooseGen get()
		{
				return BoxChooseGen.instance;
		}
		private void Awake()
		{
				BoxChooseGen.instance = base.gameObject.GetComponent<BoxChooseGen>();
				base.gameObject.SetActive(false);
				this.bt_exit.onClick.AddListener(this.OnBtCancel);
				this.bt_ok.onClick.AddListener(this.Close);
		}
		public void Decide(short id_decide)
		{
				// The no-click layer stops manual input while the automatic pick is shown.
				this.board_noclick.SetActive(true);
				Cursor.visible = this.origin_has_cursor;
				this.OnBtGenList(id_decide);
				base.StartCoroutine(this.DelayClose());
		}
		private IEnumerator DelayClose()
		{
				yield return new WaitForSeconds(AIController.m_time_wait);
				this.Close();
				yield break;
		}
		private void Close()
		{
				base.gameObject.SetActive(false);
				Cursor.visible = this.origin_has_cursor;
		}
		private void OnBtCancel()
		{
				this.id_gen_select = -1;
				this.Close();
		}
		public void ShowHeal(MasterID masterID)
		{
				// Moved to last sibling so the picker draws above the rest of the canvas.
				base.transform.SetAsLastSibling();
				base.gameObject.SetActive(true);
				this.board_noclick.SetActive(false);
				this.origin_has_cursor = Cursor.visible;
				Cursor.visible = true;
				this.txt_info.text = MyGameTool.get().StrShow("請選擇要恢復體力的武將");
				this.id_gen_select = -1;
				this.board_gen_list.Init(masterID, GenData.Locate_Master, SortWayID.Hp, true);
				this.board_gen_list.SetClickFun(this.OnBtGenList);
				this.board_gen_list.Refresh(true);
				this.Refresh();
		}
		public void ShowDie()
		{
				base.transform.SetAsLastSibling();
				base.gameObject.SetActive(true);
				this.board_noclick.SetActive(false);
				this.origin_has_cursor = Cursor.visible;
				Cursor.visible = true;
				this.txt_info.text = MyGameTool.get().StrShow("請選擇要復活的武將");
				this.id_gen_select = -1;
				// Revive picker with no master listing the dead (Locate_DIE), sorted by
				// experience.
				this.board_gen_list.Init(MasterID.Null, GenData.Locate_DIE, SortWayID.Exp, false);
				this.board_gen_list.SetClickFun(this.OnBtGenList);
				this.board_gen_list.Refresh(true);
				this.Refresh();
		}
		public void Refresh()
		{
				this.txt_num.text = this.board_gen_list.GetNumItem().ToString();
				// Highlights only the current selection, which is none while it is -1.
				this.board_gen_list.SetLight(new short[]
				{
						this.id_gen_select
				});
		}
		private void OnBtGenList(short id_gen)
		{
				this.id_gen_select = id_gen;
				this.Refresh();
		}
}
