/*
 * Tracks hit points between 0 and maxHP. ChangeHP raises heal or hurt events, and
 * ChangeHP_NoEvents applies the same change silently. Both pass through HPChanged, which clamps
 * the value, reports the health fraction and marks death at 0. Once HP reaches 0, both methods
 * ignore further changes; only SetNewMaximum refills HP.
 */
using UnityEngine;
using UnityEngine.Events;

public class HealthComponent : MonoBehaviour
{
    private float currentHP;
    public float maxHP;
    public FloatUnityEvent OnHealthChangeEvent;
    public UnityEvent OnDeathEvent;
    public UnityEvent OnHealEvent;
    public UnityEvent OnHurtEvent;
    public bool isDead = false;
    /// <summary>
    /// Until Start runs, currentHP is 0, so ChangeHP calls made before then are ignored.
    /// </summary>
    private void Start()
    {
        currentHP = maxHP;
    }
    public void SetNewMaximum(float newMax)
    {
        maxHP = newMax;
        currentHP = maxHP;
    }
    public void ChangeHP(float amount)
    {
        // A zero amount or an empty health pool does nothing, and healing at full HP is skipped,
        // so no heal event fires then.
        if(amount != 0 && currentHP !=0)
        {
            if (amount > 0 && currentHP != maxHP)
            {
                currentHP += amount;
                OnHealEvent.Invoke();
                HPChanged();
            }
            else if (amount < 0)
            {
                currentHP += amount;
                OnHurtEvent.Invoke();
                HPChanged();
            }
        }
    }
    public void ChangeHP_NoEvents(float amount)
    {
        if (amount != 0 && currentHP != 0)
        {
            if (amount > 0 && currentHP != maxHP)
            {
                currentHP += amount;
                HPChanged();
            }
            else if (amount < 0)
            {
                currentHP += amount;
                HPChanged();
            }
        }
    }
    private void HPChanged()
    {
        // Clamping keeps overheal and overkill in range; for example, 90 + 20 with a max of 100
        // gives 100, and listeners receive 1.
        currentHP = Mathf.Clamp(currentHP, 0, maxHP);
        OnHealthChangeEvent.Invoke(currentHP / maxHP);
        // The exact comparison holds because the clamp sets HP to exactly 0 on overkill.
        if (currentHP == 0)
        {
            isDead = true;
            OnDeathEvent.Invoke();
        }
    }
    [System.Serializable]
    public class FloatUnityEvent : UnityEvent<float>
    {

    }
}
