/*
 * Shows a message box. Show optionally starts a timer of GameData.GetMsgWaitTime seconds that
 * calls Close, and ShowBlue wraps the text in a rich-text color tag first.
 */
using UnityEngine;
using UnityEngine.UI;

// 訊息框
//
public class ItemTalk : MonoBehaviour
{
	[SerializeField] private Text txt_talk;

	//======================================================
	public void Show(string msg_talk, bool is_auto_close = false)
	{
		gameObject.SetActive(true);
		// Stopping the coroutines first keeps an earlier auto-close timer from hiding this new
		// message early.
		StopAllCoroutines();
		txt_talk.text = MyGameTool.get().StrShow(msg_talk);
		if( is_auto_close )
			StartCoroutine(WaitHideTalk());
	}// end func

	public void ShowBlue(string msg_talk, bool is_auto_close = false)
	{
		Show( "<color=#234C90>" + msg_talk + "</color>" , is_auto_close);
	}// end func

	public void Close()
	{
		StopAllCoroutines();
		gameObject.SetActive(false);
	}// end func

	private System.Collections.IEnumerator WaitHideTalk()
	{
		yield return new WaitForSeconds( GameData.GetMsgWaitTime() );
		Close();
	}// end func
}// end class
