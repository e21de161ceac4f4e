/*
 * Regenerates the player's Shield value over time once Init supplies a Player and a rate. While
 * enabled, Update adds a fraction of CurrentMaxShield per second. When the shield is full, the
 * component disables itself and listens to Player.EventHealthChanged, re-enabling when the
 * reported value drops below 1. Ship destruction, game over and stage completion stop it and drop
 * that listener.
 */
using UnityEngine;

public class ShipEquipment_HealthRegen : MonoBehaviour 
{
    Player m_COPlayer;
    float m_fHealthRegenSpeed = 0.01f;

    #region Unity Function

    void Awake()
    {
        Player.EventPlayerDestroyed += EvShipDestroyed;
        Stage.EventGameOver += EvGameOver;
        Stage.EventGameCompleted += EvGameCompleted;
    }

    void OnDestroy()
    {
        Player.EventPlayerDestroyed -= EvShipDestroyed;
        Player.EventHealthChanged -= EvPlayerHealthChanged;
        Stage.EventGameOver -= EvGameOver;
        Stage.EventGameCompleted -= EvGameCompleted;
    }

    void Update()
    {
        if (m_COPlayer != null)
        {
            // The rate is a fraction of the maximum per second: 0.01 with a maximum of 200 adds 2
            // per second.
            m_COPlayer.Shield += m_COPlayer.CurrentMaxShield * m_fHealthRegenSpeed * Time.deltaTime;

            if (m_COPlayer.Shield01() >= 1.0f)
            {
                enabled = false;
                // Removing before adding leaves a single subscription even if this runs more than
                // once.
                Player.EventHealthChanged -= EvPlayerHealthChanged;
                Player.EventHealthChanged += EvPlayerHealthChanged;
            }
        }
        else
        {
            enabled = false;
        }
    }
    #endregion


    #region Public Method

    public void Init(Player coPlayer, float fRegenSpeed)
    {
        m_COPlayer = coPlayer;
        m_fHealthRegenSpeed = fRegenSpeed;

        // Regeneration starts only if the shield is not already full. Otherwise the component
        // waits for a health change.
        enabled = coPlayer.Shield01() < 1.0f;
        if (!enabled)
        {
            Player.EventHealthChanged -= EvPlayerHealthChanged;
            Player.EventHealthChanged += EvPlayerHealthChanged;
        }

    }

    #endregion


    #region Events

    void EvShipDestroyed()
    {
        enabled = false;
        Player.EventHealthChanged -= EvPlayerHealthChanged;
    }

    void EvGameOver()
    {
        enabled = false;
        Player.EventHealthChanged -= EvPlayerHealthChanged;
    }

    void EvGameCompleted()
    {
        enabled = false;
        Player.EventHealthChanged -= EvPlayerHealthChanged;
    }

    void EvPlayerHealthChanged(float fCurrentHealth)
    {
        // Any value below 1 restarts regeneration. The handler unsubscribes itself, and Update
        // subscribes it again once the shield is full.
        if(fCurrentHealth<1.0f)
        {
            Player.EventHealthChanged -= EvPlayerHealthChanged;
            enabled = true;
        }
    }

    #endregion
}
