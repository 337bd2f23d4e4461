namespace ProjectMage
{
    /// <summary>
    /// Values are not contiguous: there are no 9 or 10. Do not use them as dense array indices.
    /// </summary>
    public enum Language
    {
        Invalid = -1,
        English = 0,
        French = 1,
        Italian = 2,
        German = 3,
        Spanish = 4,
        PortugueseBrazilian = 5,
        Japanese = 6,
        ChineseSimplified = 7,
        Korean = 8,
        ChineseTraditional = 11
    }
}
