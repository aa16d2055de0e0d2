namespace HDRExample.Vehicle
{
    /// <summary>
    /// The lane (racing-line node 0, 1 or 2) a node merges into.
    /// </summary>
    public enum Lane_Merge
    {
        Lane_Merge_Zero,
        Lane_Merge_One,
        Lane_Merge_Two
    }
}
