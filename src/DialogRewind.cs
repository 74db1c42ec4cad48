/*
 * Counts down a rewind cooldown and shows it as minutes and seconds, then lets the player open a
 * popup that pauses the game and offers a rewarded video. Setup supplies the ads and game
 * managers, each checked before use. A received reward resets the countdown and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogRewind : MonoBehaviour
{
    public Text m_TextCooldown;
    public Animator m_PopUp;
    float m_TimeCooldown = 10;
    float m_TimeCooldownMax = 10;
    bool m_CanRewind;

    AdsManager m_adManager;
    PhoenixManager m_phoenixManager;

    // Use this for initialization
    void Start()
    {
        m_TimeCooldown = m_TimeCooldownMax;

        // Centres the popup horizontally on the "UICamera" object's x position, keeping its y and
        // z.
        Vector3 newpos = m_PopUp.transform.position;
        newpos.x = GameObject.Find("UICamera").transform.position.x;
        m_PopUp.gameObject.transform.position = newpos;
    }

    public void Setup(AdsManager am, PhoenixManager pm)
    {
        m_adManager = am;
        m_phoenixManager = pm;
    }

     // Update is called once per frame
    void Update()
    {
        m_TimeCooldown -= Time.deltaTime;
        if (m_TimeCooldown <= 0)
        {
            m_CanRewind = true;
        }

        // The cast applies before dividing. For 75.4 seconds, (int) gives 75, so mins is 1 and
        // secs is 15, shown as "01:15s".
        int mins = (int)m_TimeCooldown / 60;
        int secs = (int)m_TimeCooldown % 60;

        string minsstr = mins.ToString();
        string secstr = secs.ToString();
        if (mins < 10)
        {
            minsstr = "0" + minsstr;
        }
        if (secs < 10)
        {
            secstr = "0" + secstr;
        }

        m_TextCooldown.text = minsstr + ":" + secstr + "s";

        // The timer keeps falling below zero, and this replaces the digits with the rewind prompt.
        if (m_TimeCooldown <= 0)
        {
            m_TextCooldown.text = "time\nrewind";
        }
    }

    public void OnClick()
    {
        if (m_CanRewind)
        {
            // Unity's object test is false for both unassigned and destroyed managers.
            if (m_phoenixManager)
            {
                m_phoenixManager.PauseGame();
            }
            m_PopUp.gameObject.SetActive(true);
            m_PopUp.Play("Open");
        }
    }

    public void OnRewindYes()
    {
        if (m_adManager)
        {
            // Subscribes once before showing the video. The handler removes itself, so one reward
            // resets the countdown once; OnDestroy removes it when no reward came.
            m_adManager.onActionRewardedVideoFyberReceivedRewardEvent -= onActionRewardedVideoFyberReceivedRewardEvent;
            m_adManager.onActionRewardedVideoFyberReceivedRewardEvent += onActionRewardedVideoFyberReceivedRewardEvent;
            m_adManager.LoadFyberRewardVideoInForeground();
        }
    }

    private void onActionRewardedVideoFyberReceivedRewardEvent(string obj)
    {
        m_adManager.onActionRewardedVideoFyberReceivedRewardEvent -= onActionRewardedVideoFyberReceivedRewardEvent;

        m_TimeCooldown = m_TimeCooldownMax;
        m_CanRewind = false;
        m_PopUp.Play("Close");
    }

    /// <summary>
    /// Declining closes the popup and resumes the game, whereas the reward handler closes it
    /// without calling ResumeGame.
    /// </summary>
    public void OnRewindNo()
    {
        m_PopUp.Play("Close");
        if (m_phoenixManager)
        {
            m_phoenixManager.ResumeGame();
        }
    }

    void OnDestroy()
    {
        if (m_adManager)
        {
            m_adManager.onActionRewardedVideoFyberReceivedRewardEvent -= onActionRewardedVideoFyberReceivedRewardEvent;
        }
    }
}
