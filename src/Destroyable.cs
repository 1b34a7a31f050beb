/*
 * Takes damage through IDamageable and destroys its game object once health reaches zero or below;
 * with m_Health 2, two hits of 1 destroy it.
 */
using UnityEngine;

public class Destroyable : MonoBehaviour, IDamageable
{
    public int m_Health = 2;

    public GameObject m_DamageParticle;
    public GameObject m_DestroyParticle;
    public GameObject m_DestroyedModel;

    private int currentHealth;

    private void Start()
    {
        currentHealth = m_Health;
    }

    public void Damage(DamageSource source, int amount)
    {
        currentHealth -= amount;

        if (currentHealth <= 0)
        {
            Destroy(gameObject);
        }
    }
}
