/// <summary>
/// Maps an edition name to EditionType by exact match; any other name, including null, yields LAN.
/// </summary>
public class EditionTypeConvertor
{
    public static EditionType convertFromName(string name)
    {
        switch (name)
        {
            case "CD": return EditionType.CD;
            case "LAN": return EditionType.LAN;
            case "BJ": return EditionType.BJ;
            default: return EditionType.LAN;
        }
    }
}
