namespace Syvilin.Bat.Drop.Repository.Models.Enums {
    /// <summary>
    /// Waiting is first, so default(WeighingStatus) is Waiting, not Unknown.
    /// </summary>
    public enum WeighingStatus {
        Waiting,
        Weighing,
        Paused,
        Finished,
        Unknown,
        Idle,
        Manual,
        Unrealized
    }
}
