namespace ProjectMage
{
    /// <summary>
    /// Values are not contiguous: there is no 10. Do not use them as dense array indices.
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
        Russian = 9,
        ChineseTraditional = 11
    }
}
