namespace SignsOfLife
{
    /// <summary>
    /// Something that is either placed in the world or carried inside a container.
    /// </summary>
    interface IAnchored
    {
        bool IsInWorld { get; }
    }
}
