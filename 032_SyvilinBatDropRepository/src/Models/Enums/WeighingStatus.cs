namespace Syvilin.Bat.Drop.Repository.Models.Enums {
    /// <summary>
    /// Unknown is last, so default(WeighingStatus) is Waiting, not Unknown.
    /// </summary>
    public enum WeighingStatus {
        Waiting,
        Weighing,
        Paused,
        Finished,
        Unknown
    }
}
