/*
 * Animates a die whose frames are the child objects, showing one child at a time. GoWait cycles
 * the frames slowly until PlayGoDice is given a point from 1 to 12. PlayGoDice then spins, lands
 * on that point's frame and spins on with a growing delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BoardRollDice : MonoBehaviour {
    /// <summary>
    /// Frames in child order; Awake fills this, so it must run before any frame is shown.
    /// </summary>
    GameObject[] m_obj_dice;
    int m_total_page;
    int m_dice_page;
    /// <summary>
    /// A value from 1 to 12 ends the PlayWait loop; zero keeps it cycling.
    /// </summary>
    int m_target_point;

    void Awake()
	{
        // dice
        m_total_page = transform.childCount;
        m_obj_dice = new GameObject[m_total_page];
        for (int i = 0; i < m_total_page; i++)
        {
            m_obj_dice[i] = transform.GetChild(i).gameObject;
        }
    }
    public void GoWait()
    {
        m_target_point = 0;
        StopAllCoroutines();
        StartCoroutine(PlayWait());
    }
    IEnumerator PlayWait()
    {
        while (m_target_point < 1 || m_target_point > 12)
        {
            ShowNextPage();
            yield return new WaitForSeconds(.1f);
        }
    }
    public IEnumerator PlayGoDice(int point_dice)
    {
        if (point_dice < 1 || point_dice > 12)
            yield break;
        GameData.PlaySound(enPlaySoundType.Dice);
        m_target_point = point_dice;
        // Each point spans three frames and its first one is the target, so point 5 gives page 12.
        int final_page = point_dice * 3 - 3;
        for (int i = 0; i < 36; i++)
        {
            ShowNextPage();
            yield return new WaitForSeconds(.01f);
        }
        // Stepping one frame at a time means this loop ends only when the page counter reaches
        // final_page exactly.
        while(m_dice_page != final_page)
        {            
            ShowNextPage();
            yield return new WaitForSeconds(.01f);
        }

        for (int i = 0; i < 36; i++)
        {
            ShowNextPage();
            // The delay grows from 0.01 s to about 0.06 s at i = 35, which slows the spin down.
            yield return new WaitForSeconds(.01f + i / 700f);
        }
            m_target_point = 0;
        yield return new WaitForSeconds(.25f);
    }
    void ShowNextPage()
    {
        // The modulo wraps the last frame back to the first.
        m_dice_page = (m_dice_page + 1) % m_total_page;
        ShowPage(m_dice_page);
    }
    void ShowPage(int page)
    {
        for (int i = 0; i < m_obj_dice.Length; i++)
        {
            m_obj_dice[i].SetActive(i == page);
        }
    }
}
