/*
 * A modal yes/no box reached through the static get(). Show brings it to the front, forces the
 * cursor visible and stores the two callbacks. A button click closes the box and then runs the
 * matching callback. Decide instead shows the chosen button pressed and closes after a delay,
 * without running either callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoxOnlyYesNo : MonoBehaviour
{
    /// <summary>
    /// singleton
    /// </summary>
    private static BoxOnlyYesNo instance;
    [SerializeField] MyButton bt_yes;
    [SerializeField] MyButton bt_no;
    [SerializeField] GameObject board_noclick;

    public bool is_yes;
    System.Action m_fun_yes;
    System.Action m_fun_no;
    /// <summary>
    /// Cursor visibility captured by Show and put back by both Decide and Close.
    /// </summary>
    bool origin_has_cursor = false; 

    public static BoxOnlyYesNo get()
    {
        return instance;
    }


    void Awake()
    {
        instance = gameObject.GetComponent<BoxOnlyYesNo>();
        gameObject.SetActive(false);

        bt_yes.onClick.AddListener(OnBtYes);
        bt_no.onClick.AddListener(OnBtNo);
    }

    public void Show(Action _funyes = null, Action _funno = null)
    {
        transform.SetAsLastSibling();
        gameObject.SetActive(true);

        origin_has_cursor = Cursor.visible;
        Cursor.visible = true;

        board_noclick.SetActive(false);
        // A pending DelayClose from an earlier Decide must not close the box shown again.
        StopAllCoroutines();
        is_yes = false;

        m_fun_yes = _funyes;
        m_fun_no = _funno;
    }

    /// <summary>
    /// 決定執行
    /// </summary>
    public void Decide(bool _set_is_yes)
    {
        is_yes = _set_is_yes;
        board_noclick.SetActive(true);
        Cursor.visible = origin_has_cursor;

        if (is_yes)
        {
            bt_yes.ShowDownImg();
        } else
        {
            bt_no.ShowDownImg();
        }

        // board_noclick stays active after this until the next Show hides it; is_yes keeps the
        // decided answer after the box closes.
        StartCoroutine(DelayClose());
    }

    /// <summary>
    /// 延遲關閉
    /// </summary>
    IEnumerator DelayClose()
    {
        yield return new WaitForSeconds(AIController.m_time_wait);
        Close();
    }

    public void Close()
    {
        // Also closes the BoxGameMsg box, which callers such as BoxOption fill with the question
        // text just before Show.
        BoxGameMsg.get().Close();
        StopAllCoroutines();
        gameObject.SetActive(false);

        Cursor.visible = origin_has_cursor;
    }

    private void OnBtYes()
    {
        is_yes = true;
        // Closing before the callback lets the callback call Show again without the box being
        // hidden straight afterwards.
        Close();
        if (m_fun_yes != null) m_fun_yes();
    }

    private void OnBtNo()
    {
        is_yes = false;
        Close();
        if (m_fun_no != null) m_fun_no();
    }
}
