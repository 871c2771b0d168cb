using UnityEngine;

public static class SoundSettings
{
    /// <summary>
    /// 20 * log10 of the linear volume; silence (0) is -80 dB, the mixer's floor.
    /// </summary>
    public static float LinearToDecibel(float linear)
    {
        if (linear != 0)
        {
            return 20f * Mathf.Log10(linear);
        }
        return -80f;
    }
}
