namespace Syvilin.Mqueue
{
    public interface IQueue
    {
        void Enqueue(object item, Priority priority = Priority.Normal);
    }

    /// <summary>
    /// A queue that hands each item to the processors registered for its type (or a base type). A processor
    /// returns false when it could not handle the item; the item is then offered to it again later.
    /// </summary>
    public interface IProcessQueue : IQueue
    {
        void AddProcessing<T>(System.Func<T, bool> processor);

        void RemoveProcessing<T>(System.Func<T, bool> processor);
    }
}
