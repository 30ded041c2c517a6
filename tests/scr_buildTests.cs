using UnityEngine;
using Xunit;

// The scene is shared state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class scr_buildTests
{
    [Fact]
    public void timedDeathRemovesItsObjectAfterItsLifetime()
    {
        Host.Clear();
        var particle = new GameObject("particle") { tag = "Particle" };
        particle.AddComponent<scr_timedDeath>().lifeTime = 0.5f;
        for (int i = 0; i < 29; i++)
        {
            Host.Frame();
        }
        Assert.NotNull(GameObject.FindGameObjectWithTag("Particle"));
        Host.Frame();
        Host.Frame();
        Assert.Null(GameObject.FindGameObjectWithTag("Particle"));
    }
}
