namespace IxveRio.EgoProtocol
{
    /// <summary>
    /// A target the hero can shoot; Destroyed is set once it has been shot.
    /// </summary>
    public interface IShootable
    {
        bool Destroyed { get; set; }
    }
}
