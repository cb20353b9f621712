/*
 * Ends a particle effect by letting it die out. Close stops every direct child emitter from
 * emitting, and Update destroys the object once none of them has particles left. SetLifeTime can
 * set a delay in seconds after which Close is called automatically.
 */
using UnityEngine;

public class LogoSFXController : MonoBehaviour {
    private bool m_bClose;
    private float m_fLifeTime;
    private float m_fLifeTimer;

	// Update is called once per frame
	void Update () 
    {
        // A lifetime of zero or less means no automatic close; zeroing it after the first close
        // keeps Close from being called again.
        if (m_fLifeTime > 0.0f)
        {
            m_fLifeTimer += Time.deltaTime;
            if (m_fLifeTimer > m_fLifeTime)
            {
                m_fLifeTime = 0.0f;
                Close();
            }
        }

        if (m_bClose)
        {
            // A single emitter still holding particles puts off destruction to a later frame.
            foreach (Transform child in transform)
            {
                ParticleEmitter emitter = child.gameObject.GetComponent<ParticleEmitter>();
                if (emitter && emitter.particleCount > 0)
                {
                    return;
                }
            }
            Destroy(gameObject);            
        }
	}

    public void Close()
    {
        m_bClose = true;
        foreach (Transform child in transform)
        {
            ParticleEmitter emitter = child.gameObject.GetComponent<ParticleEmitter>();
            if (emitter)
            {
                emitter.maxEmission = 0.0f;
                emitter.minEmission = 0.0f;
            }
        }
    }

    public void SetLifeTime(float life_time)
    {
        m_fLifeTime = life_time;
    }
}
