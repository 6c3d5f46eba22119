using UnityEngine;

/// <summary>
/// Helper class for operations that involve float values.
/// </summary>
public static class Packer
{
    /// <summary>
    /// Converts four float values in RGBA order to a single float value that can be used as vertex color.
    /// </summary>
    /// <param name="x">Red value. First index of the resulting value.</param>
    /// <param name="y">Green value. Second index of the resulting value.</param>
    /// <param name="z">Blue value. Third index of the resulting value.</param>
    /// <param name="w">Alpha value. Fourth index of the resulting value</param>
    /// <returns>Packed float.</returns>
    public static float ToFloat(float x, float y, float z, float w)
    {
        // Each channel is clamped to [0, 1] before quantizing.
        x = x < 0 ? 0 : (1 < x ? 1 : x);
        y = y < 0 ? 0 : (1 < y ? 1 : y);
        z = z < 0 ? 0 : (1 < z ? 1 : z);
        w = w < 0 ? 0 : (1 < w ? 1 : w);
        // Six bits per channel, 24 bits in all. A float holds every integer up to 2^24 exactly, so
        // the packing survives the conversion. FloorToInt maps only 1.0 to 63. Example: (1, 0, 0,
        // 1) gives 63 + (63 << 18) = 16515135.
        return (Mathf.FloorToInt(w * 63) << 18) + (Mathf.FloorToInt(z * 63) << 12) + (Mathf.FloorToInt(y * 63) << 6) + Mathf.FloorToInt(x * 63);
    }

    /// <summary>
    /// Converts a Vector4 in RGBA order to a single float value that can be used as vertex color.
    /// </summary>
    /// <param name="factor">Vector4.</param>
    /// <returns>Packed float.</returns>
    public static float ToFloat(Vector4 factor)
    {
        return ToFloat(Mathf.Clamp01(factor.x), Mathf.Clamp01(factor.y), Mathf.Clamp01(factor.z), Mathf.Clamp01(factor.w));
    }

    /// <summary>
    /// Converts three float values (0-1) in RGB order to a single float value that can be used as vertex color (0-255).
    /// </summary>
    /// <param name="x">Red value. First index of the resulting value.</param>
    /// <param name="y">Green value. Second index of the resulting value.</param>
    /// <param name="z">Blue value. Third index of the resulting value.</param>
    /// <returns>Packed float.</returns>
    public static float ToFloat(float x, float y, float z)
    {
        // map to 0-255;
        x = x < 0 ? 0 : (1 < x ? 1 : x);
        y = y < 0 ? 0 : (1 < y ? 1 : y);
        z = z < 0 ? 0 : (1 < z ? 1 : z);
        // Eight bits per channel; the maximum, 0xFFFFFF = 16777215, is still exactly representable
        // as a float. White gives 16777215.
        return (Mathf.FloorToInt(z * 0xff) << 16) + (Mathf.FloorToInt(y * 0xff) << 8) + Mathf.FloorToInt(x * 0xff);
    }

    /// <summary>
    /// Converts two float values (0-1) in X and Y components and packs them into a single float (0-4095 each) value.
    /// </summary>
    /// <param name="x">X value.</param>
    /// <param name="y">Y value.</param>
    /// <returns>Packed float.</returns>
    public static float ToFloat(float x, float y)
    {
        x = x < 0 ? 0 : (1 < x ? 1 : x);
        y = y < 0 ? 0 : (1 < y ? 1 : y);
        // Twelve bits per component: (1, 1) gives 4095 * 4096 + 4095 = 16777215, again within
        // exact float range.
        return (Mathf.FloorToInt(y * 0x0fff) << 12) + Mathf.FloorToInt(x * 0x0fff);
    }
}
