/// <summary>
/// Lists aspect ratios 16:9, 16:10 and 4:3, valued 0 to 2.
/// </summary>
public enum ePicProp
{
    p_16_9,
    p_16_10,
    p_4_3
}
