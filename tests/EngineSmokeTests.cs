using UnityEngine;
using Xunit;

public class ActRotatorExampleTests
{
    [Fact]
    public void TurnsAboutYBySpeedTimesDeltaTime()
    {
        using (var scene = new Scene())
        {
            var rotator = scene.Add("rotator").AddComponent<ActRotatorExample>();
            rotator.speed = 90f;
            scene.Frames(10, 0.1f);
            Vector3 f = rotator.transform.forward;
            Assert.Equal(1f, f.x, 3);
            Assert.Equal(0f, f.z, 3);
        }
    }
}
