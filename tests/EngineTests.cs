using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SmallEffectTests
{
    [Fact]
    public void FlashingTextPulsesItsAlpha()
    {
        var s = Play.Solo();
        var text = s.Text("waitingText");
        s.Run(0.4f);
        Assert.Equal(Mathf.Sin(0.5f * 3.14f) + 0.8f, text.color.a, 3);
        s.Run(1.0f);
        Assert.Equal(Mathf.Sin(1.5f * 3.14f) + 0.8f, text.color.a, 3);
    }
}
