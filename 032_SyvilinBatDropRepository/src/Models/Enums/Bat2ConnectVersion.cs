namespace Syvilin.Bat.Drop.Repository.Models.Enums {
    /// <summary>
    /// v1_11_0 is first, so default(Bat2ConnectVersion) is v1_11_0.
    /// </summary>
    public enum Bat2ConnectVersion {
        v1_11_0,
        None
    }
}
