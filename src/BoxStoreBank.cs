/*
 * Moves a master's money between cash in hand and the bank. The player drags a slider; the AI
 * instead calls Decide with a target bank amount, which PlayAIThink applies either behind a
 * message or between timed waits. Both paths set the amount through DoSetMoney, the one place the
 * bank and cash caps are enforced. Close commits cash as total minus bank and restores the cursor
 * visibility saved by Show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BoxStoreBank : MonoBehaviour
{
	private static BoxStoreBank instance;

	private MasterData m_mdata;
	private int num_total_money;
	private int num_final_bank_money;
	
	[SerializeField] Text txt_master_money;
	[SerializeField] Text txt_bank_money;
	[SerializeField] Slider slider_money;
	[SerializeField] Text txt_info;
	[SerializeField] Button bt_exit;
	/// <summary>
	/// Shown during an AI turn to block clicks; Show hides it for the player.
	/// </summary>
	[SerializeField] GameObject board_noclick;
	/// <summary>
	/// Cursor visibility from before Show, restored by Decide and Close.
	/// </summary>
	private bool origin_has_cursor;

	public static BoxStoreBank get()
	{
		return instance;
	}
	void Awake()
	{
		instance = gameObject.GetComponent<BoxStoreBank>();
		gameObject.SetActive(false);
		
		slider_money.onValueChanged.AddListener(OnSliderChange);
		bt_exit.onClick.AddListener(Close);
	}
	public void Show(MasterID id_master)
	{
		GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		m_mdata = GameData.get().GetMasterData(id_master);
		num_total_money = m_mdata.m_money + m_mdata.bank_money;
		num_final_bank_money = m_mdata.bank_money;

		transform.SetAsLastSibling();
		gameObject.SetActive(true);
		origin_has_cursor = Cursor.visible;
		Cursor.visible = true;
		board_noclick.SetActive(false);
		Refresh();
	}
	public void Decide(int num_bank_money)
	{
		board_noclick.SetActive(true);
		Cursor.visible = origin_has_cursor;
		StartCoroutine(PlayAIThink(num_bank_money));
	}
	IEnumerator PlayAIThink(int num_bank_money)
	{
		// With option_showpc off, the panel is moved off screen, and a deposit or withdrawal
		// message is shown only when the amount changes; the coroutine waits until that message
		// closes. With it on, the panel stays visible and waits before and after the change.
		if (!GameData.option_showpc)
		{
			if (num_bank_money != m_mdata.bank_money)
			{
				GetComponent<RectTransform>().anchoredPosition =
					new Vector2(2560, 1920);

				if (num_bank_money > m_mdata.bank_money)
					BoxGameMsg.get().Show("@進入錢莊存款", m_mdata.name);
				else
					BoxGameMsg.get().Show("@進入錢莊提款", m_mdata.name);
				while (BoxGameMsg.get().gameObject.activeSelf) yield return null;
			}
		}
		else
		{
			yield return new WaitForSeconds(AIController.m_time_wait);
		}

		DoSetMoney(num_bank_money);
		if (GameData.option_showpc)
		{
			yield return new WaitForSeconds(AIController.m_time_wait);
		}
		Close();
	}

	void Close()
	{
		m_mdata.SetMoney(num_total_money - num_final_bank_money);
		m_mdata.bank_money = num_final_bank_money;
		GameController.get().Refresh_master_info();
		gameObject.SetActive(false);
		Cursor.visible = origin_has_cursor;
	}
	public void Refresh()
	{
		txt_master_money.text = (num_total_money - num_final_bank_money) + "";
		txt_bank_money.text = num_final_bank_money + "";
		// A total of 0 puts the slider at 0 instead of dividing by zero.
		slider_money.value = num_total_money > 0 ?
			(float)num_final_bank_money / (float)num_total_money : 0;
		txt_info.text = MyGameTool.get().
			StrShow("現在利息：" + GameData.get().bank_rate + "%");
	}
	void OnSliderChange(float val)
	{
		// The fraction times the total, rounded, then clamped to 0 through the total.
		int new_num_bank_money = Mathf.RoundToInt(num_total_money * val);
		if (new_num_bank_money < 0)
			new_num_bank_money = 0;
		else if (new_num_bank_money > num_total_money)
			new_num_bank_money = num_total_money;

		DoSetMoney(new_num_bank_money);
	}
	private void DoSetMoney(int num_bank_money)
	{
		num_final_bank_money = num_bank_money;
		// The bank is capped at 99999999 first; then, if the cash left would exceed MAX_MONEY, the
		// bank takes the excess, and that second rule wins.
		if (num_final_bank_money > 99999999)
			num_final_bank_money = 99999999;
		if (num_total_money - num_final_bank_money > MasterData.MAX_MONEY)
			num_final_bank_money = num_total_money - MasterData.MAX_MONEY;
		Refresh();
	}
}
