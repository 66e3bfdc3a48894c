namespace Syvilin.Bat.Drop.Repository.Models.Enums {
    /// <summary>
    /// This is the only member, so default(Bat2ConnectVersion) is v1_11_0.
    /// </summary>
    public enum Bat2ConnectVersion {
        v1_11_0
    }
}
