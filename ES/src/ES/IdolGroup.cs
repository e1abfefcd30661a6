namespace ES
{
    /// <summary>
    /// One idol group; songs belong to it through Music.Group1.
    /// </summary>
    public class IdolGroup
    {
        public string GroupName = "";
    }
}
