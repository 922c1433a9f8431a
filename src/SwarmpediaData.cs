/*
 * One Swarmpedia entry or section header, loaded from JSON.
 */
using Newtonsoft.Json;
public class SwarmpediaData
{
    public SWARMPEDIA_SECTION Section;
    public bool Header;
    public string Title;
    public string IconName;
    public string Contents;

    public SwarmpediaData()
    {
    }
}
