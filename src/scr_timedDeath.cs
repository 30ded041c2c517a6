using UnityEngine;

/// <summary>
/// Destroys its object after lifeTime seconds. Measured in scaled time, so slow motion stretches
/// it.
/// </summary>
public class scr_timedDeath : MonoBehaviour
{
    //Set lifetime in Inspector to destroy particle
    public float lifeTime = 3.0f;
    private float upTime = 0;
    void Update()
    {
        upTime += Time.deltaTime;
        if(upTime >= lifeTime)
        {
            Destroy(this.gameObject);
        }
    }
}
